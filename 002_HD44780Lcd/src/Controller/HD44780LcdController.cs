/*
 * Turns strobes on the LCD's parallel pins into HD44780 commands for a CharacterLcdController. One
 * handler watches E, RS, R/W and the eight data pins. On each write strobe it assembles a byte, in
 * one strobe in 8-bit mode or from two in 4-bit mode, and sends it to HandleData when RS is high
 * or to HandleInstruction when RS is low. HandleInstruction picks the command from the highest set
 * bit and passes the lower bits to a helper, which decodes the flags and calls the matching
 * CharacterLcdController method. The controller starts in 8-bit mode, and LcdDebug writes each
 * decoded byte to the console.
 */
using System;

using HD44780Lcd.Controller;
using emulare;

namespace HD44780Lcd.Controller {
	public class HD44780LcdController {
		CharacterLcdController LcdController;

		private enum BitMode {Four, Eight};		
		private BitMode Mode;
		/// <summary>
		/// When true, the next strobe carries the high nibble of a 4-bit transfer; the flag flips
		/// after every strobe in 4-bit mode.
		/// </summary>
		private bool ReadHighNibble;
		/// <summary>
		/// Holds the byte being assembled; in 4-bit mode it keeps the high nibble between the two
		/// strobes.
		/// </summary>
		private int Data;
        private HD44780Pins pins;

        public HD44780LcdController(CharacterLcdController lcdController, HD44780Pins pins) {		    
			Mode = BitMode.Eight;
			LcdController = lcdController;
            this.pins = pins;

            pins.PinE.PinChanged += new EventHandler<PinChangedEventArgs>(Pins_PinChanged);
            pins.PinRS.PinChanged += new EventHandler<PinChangedEventArgs>(Pins_PinChanged);
            pins.PinRW.PinChanged += new EventHandler<PinChangedEventArgs>(Pins_PinChanged);
            for(int i=0; i<8; i++)
                pins.PinData[i].PinChanged += new EventHandler<PinChangedEventArgs>(Pins_PinChanged);
		}

        private void Pins_PinChanged(object sender, PinChangedEventArgs e) {
            // Bus values are latched only on a change of E to low while R/W is low (a write);
            // changes on other pins, and read cycles, are ignored.
            if(sender == pins.PinE && e.Level == PowerLevel.Low && pins.PinRW.Level != PowerLevel.High) {

                // clear raw data
                if(Mode == BitMode.Eight || (Mode == BitMode.Four && ReadHighNibble))
                    Data = 0;

                // read raw data
                if(Mode == BitMode.Eight) {
                    // Data pin i drives bit 7 - i, so PinData[0] is the most significant bit.
                    for(int i=0; i<8; i++)
                        Data |= ((pins.PinData[i].Level == PowerLevel.High ? 1 : 0) << (7-i));

                } else if(Mode == BitMode.Four) {                    
                    // The high nibble moves up before the low one is ORed in: nibbles 0x4 then 0x1
                    // give 0x41, which writes 'A' when RS is high. The high-nibble strobe cleared
                    // Data, so the result fits in a byte.
                    Data <<= 4;
                    for(int i=0; i<4; i++)
                        Data |= ((pins.PinData[i].Level == PowerLevel.High ? 1 : 0) << (3-i));
                }

                // handle data/instruction
                if(Mode == BitMode.Eight || (Mode == BitMode.Four && !ReadHighNibble)) {
                    if(pins.PinRS.Level == PowerLevel.High) {
                        LcdDebug.LogData(Mode, Data);
                        HandleData((byte)Data);
                    } else {
                        LcdDebug.LogInstruction(Mode, Data);
                        HandleInstruction((byte)Data);
                    }
                }

                // add nibble
                if(Mode == BitMode.Four) 
                    ReadHighNibble = !ReadHighNibble;                
            }
        }

        private void HandleInstruction(byte instr) {            
            // Tests run from the highest bit down, so the leading 1 picks the command and the
            // lower bits are its arguments. For example, 0x0C reaches the 0x08 test and calls
            // SetDisplay(0x04): display on, cursor and blink off. A zero byte matches no test and
            // is ignored.
            if((instr & 0x80) != 0) {
                SetDDRamAddress(instr & 0x7f);
                return;
            }

            if((instr & 0x40) != 0) {
                SetCGRamAddress(instr & 0x3f);
                return;
            }

            if((instr & 0x20) != 0) {
                FunctionSet(instr & 0x1f);
                return;
            }

            if((instr & 0x10) != 0) {
                Shift(instr & 0x0f);
                return;
            }

            if((instr & 0x08) != 0) {
                SetDisplay(instr & 0x07);
                return;
            }

            if((instr & 0x04) != 0) {
                SetEntryMode(instr & 0x03);
                return;
            }

            if((instr & 0x02) != 0) {
                CursorHome();
                return;
            }

            if((instr & 0x01) != 0) { 
                ClearDisplay();
                return;
            }
        }

        private void HandleData(byte data) {
            LcdController.AddData(data);
        }

        private void SetDDRamAddress(int address) {
            // Maps the chip's address space onto Memory's flat rows: 0..39 stay on row 0, 40..63
            // collapse to 40, and 64 and up move down by 24, so 0x40 becomes 40 and 0x67 becomes
            // 79. CharacterLcdController.SetDDRamAddress wraps any larger result modulo the memory
            // size.
            if(address > 39 && address < 64) 
                address = 40 + 0;
            if(address >= 64)
                address = (address - (64)) + 40;
            LcdController.SetDDRamAddress(address);
        }

        private void SetCGRamAddress(int address) {
            LcdController.SetCGRamAddress(address);
        }

        private void FunctionSet(int instr) {
            // bit 5
            Mode = ((instr & 0x10) != 0) ? BitMode.Eight : BitMode.Four;
            
            // bit 4
            int n = ((instr & 0x08) != 0) ? 2 : 1;
            // Reallocates Memory, so text already written is lost; the font bit 0x04 is only
            // logged, not used here.
            LcdController.SetLines(n);

            // ReadHighNibble is cleared here, but the strobe handler flips it after this
            // instruction returns, so the next strobe is read as a high nibble. A switch from
            // 8-bit mode works the same way, because the flip tests Mode after this method has
            // changed it.
            if(Mode == BitMode.Four)
                ReadHighNibble = false;
        }

        /// <summary>
        /// Bit 0x04 picks right (+1) or left (-1), and bit 0x08 moves the whole view instead of the
        /// cursor; under UpdateLcd's mapping, a +1 display shift moves text one column right.
        /// </summary>
        private void Shift(int instr) {
            // bit 3
            int shiftBy = ((instr & 0x04) != 0) ? 1 : -1;

            // bit 4
            if((instr & 0x08) != 0) 
                LcdController.ScrollDisplay(shiftBy);
            else 
                LcdController.ScrollCursor(shiftBy);
        }

        private void SetDisplay(int instr) {
            bool displayOn = ((instr & 0x04) != 0);

            bool cursorOn = ((instr & 0x02) != 0);

            bool blinkOn = ((instr & 0x01) != 0);

            LcdController.SetDisplay(displayOn, cursorOn, blinkOn);
        }

        private void SetEntryMode(int instr) {
            // Bit 0x02 selects increment and bit 0x01 auto-scroll for later data writes.
            bool increaseCursor = ((instr & 0x02) != 0);

            bool scrollDisplay = ((instr & 0x01) != 0);

            LcdController.SetEntryMode(increaseCursor, scrollDisplay);
        }

        private void CursorHome() {
            LcdController.CursorHome();
        }

        private void ClearDisplay() {
            LcdController.ClearDisplay();
        }

        /// <summary>
        /// Console logging for the strobe handler, gated by the static LoggingEnabled switch shared
        /// by all instances.
        /// </summary>
        private static class LcdDebug {
            /*
             * local logging switch
             */
            internal static bool LoggingEnabled = true;

            internal static void LogData(BitMode mode, int data) {
                if(!LoggingEnabled)
                    return;
                char c = (char)data;
                // Outside printable ASCII 0x20..0x7E a space is shown, so control bytes do not
                // disturb the console line.
                if((c < 0x20) || (c > 0x7e))
                    c = ' ';
                LogLine("data", mode, data + ", 0x" + data.ToString("X") + " (" + c + ")");
            }
            internal static void LogInstruction(BitMode mode, int data) {
                if(!LoggingEnabled)
                    return;
                LogLine("inst", mode, GetInstruction(data));
            }

            private static void LogLine(string type, BitMode mode, String msg) {                
                Console.WriteLine("LCD [" + type + "] [" + GetModeStr(mode) + "]: " + msg);                
            }

            private static string GetModeStr(BitMode mode) {
                switch(mode) {
                    case BitMode.Four: return "4 bit";
                    case BitMode.Eight: return "8 bit";
                    default: return "? bit";
                }
            }

            /// <summary>
            /// Uses the same highest-bit order as HandleInstruction; the DDRAM address it shows is
            /// the raw 7-bit value, before the remapping in SetDDRamAddress.
            /// </summary>
            private static String GetInstruction(int instr) {

                if((instr & 0x80) != 0) 
                    return GetDDRamAddressInstruction(instr & 0x7f);

                if((instr & 0x40) != 0)
                    return GetCGRamAddressInstruction(instr & 0x3f);

                if((instr & 0x20) != 0) 
                    return GetFunctionSetInstruction(instr & 0x1f);

                if((instr & 0x10) != 0)
                    return GetShiftInstruction(instr & 0x0f);

                if((instr & 0x08) != 0) 
                    return GetDisplayInstruction(instr & 0x07);

                if((instr & 0x04) != 0) 
                    return GetEntryModeInstruction(instr & 0x03);

                if((instr & 0x02) != 0) 
                    return "Cursor Home";

                if((instr & 0x01) != 0) 
                    return "Clear Display";

                return "Invalid instruction";
            }

            private static string GetDDRamAddressInstruction(int p) {
                return "Set DDRAM address to " + p;
            }

            private static string GetCGRamAddressInstruction(int p) {
                return "Set CGRAM address to " + p;
            }

            private static string GetFunctionSetInstruction(int p) {
                return "Set mode: " + ((p & 0x10) != 0 ? "8 bit" : "4 bit") + ((p & 0x08) != 0 ? ", 2 lines" : ", 1 line") + ((p & 0x04) != 0 ? ", 5x10 font" : ", 5x8 font");
            }

            private static string GetShiftInstruction(int p) {
                return "Shift " + ((p & 0x08) != 0 ? "display " : "cursor ") + ((p & 0x04) != 0 ? "right" : "left");
            }

            private static string GetDisplayInstruction(int p) {
                return "Set display: " + ((p & 0x04) != 0 ? "on" : "off") + ", cursor: " + ((p & 0x02) != 0 ? "on" : "off") + ", blink: " + ((p & 0x01) != 0 ? "on" : "off");
            }

            private static string GetEntryModeInstruction(int p) {
                return "Entry mode: " + ((p & 0x02) != 0 ? "increase" : "decrease") + " cursor position" + ", scroll display " + ((p & 0x01) != 0 ? "on" : "off");
            }
        }
    }
}
