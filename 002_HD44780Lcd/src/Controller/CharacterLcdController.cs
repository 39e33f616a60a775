/*
 * Keeps the display's character memory, 40 cells per row, and copies it onto the screen object
 * after every change, applying a circular horizontal scroll. HD44780LcdController sends the
 * instruction-level calls, and most mutators end by calling UpdateLcd. UpdateLcd redraws every
 * visible cell and places the cursor from DDRamAddress and ScrollOffset. DDRamAddress is a flat
 * index into Memory, so row y starts at y * 40, and writes past the end of one row carry on into
 * the next.
 */
using HD44780Lcd.Display.Components;

namespace HD44780Lcd.Controller {
    public class CharacterLcdController {                
        public const int MemoryPerRow = 40;

        protected CharacterLcdDisplay LcdDisplay;

        /// <summary>
        /// Sized CharactersY * MemoryPerRow; reallocating it in SetLines drops any text written
        /// before.
        /// </summary>
        public char[] Memory;                
        private bool AutoScrollDisplay;        
        private bool IncreaseCursor = true;

        public int DDRamAddress { get; protected set; }

        public int CGRamAddress { get; protected set; }

        public int ScrollOffset { get; protected set; }

        public CharacterLcdController(CharacterLcdDisplay lcd) {
            this.LcdDisplay = lcd;
            SetLines(1);
        }        

        public void SetLines(int n) {
            LcdDisplay.SetLines(n);
            this.Memory = new char[LcdDisplay.CharactersY * MemoryPerRow];
            UpdateLcd();
        }

        public void SetText(int address, string text) {
            for(int i=0; i<text.Length; i++) {
                // Writing starts at index 0 and wraps modulo Memory.Length: with 40 cells,
                // text[40] overwrites cell 0.
                Memory[i % Memory.Length] = text[i];
            }
            UpdateLcd();
        }

        private void UpdateLcd() {            
            int offset = ScrollOffset;
            for(int y=0; y<LcdDisplay.CharactersY; y++) {
                for(int x=0; x<LcdDisplay.CharactersX; x++) {
                    // Screen column x shows memory column (x - offset + 40) % 40. With offset 1,
                    // column 0 shows memory column 39, so a positive offset moves text right.
                    // ScrollOffset stays in 0..39, which keeps the sum non-negative.
                    LcdDisplay[x, y] = Memory[y * MemoryPerRow + ((x - offset + MemoryPerRow) % MemoryPerRow)];
                }
            }

            // The inverse of the mapping in the loop above: address 45 with offset 0 gives column
            // 5 on row 1.
            LcdDisplay.CursorX = (DDRamAddress + offset + MemoryPerRow) % MemoryPerRow;
            LcdDisplay.CursorY = DDRamAddress / MemoryPerRow;
        }                        

        internal void AddData(byte data) {            
            Memory[DDRamAddress] = (char)data;
            if(IncreaseCursor) {
                if(++DDRamAddress >= Memory.Length)
                    DDRamAddress = 0;
            } else {
                if(--DDRamAddress < 0)
                    DDRamAddress += Memory.Length;
            }

            // The scroll is always by -1, whichever way the cursor moves.
            if(AutoScrollDisplay) 
                ScrollDisplay(-1);
            
            UpdateLcd();
        }

        internal void SetDDRamAddress(int address) {
            this.DDRamAddress = address;
            // Normalizes any integer into 0..Memory.Length-1; with two lines, -1 becomes 79 and 85
            // becomes 5.
            while(DDRamAddress < 0)
                DDRamAddress += Memory.Length;
            while(DDRamAddress >= Memory.Length)
                DDRamAddress -= Memory.Length;
            UpdateLcd();
        }

        internal void SetCGRamAddress(int address) {
            this.CGRamAddress = address;
            UpdateLcd();
        }

        internal void SetDisplay(bool displayOn, bool cursorOn, bool blinkOn) {
            this.LcdDisplay.DisplayOn = displayOn;
            this.LcdDisplay.ShowCursor = cursorOn;
            this.LcdDisplay.BlinkCursor = blinkOn;
            UpdateLcd();
        }

        internal void ScrollDisplay(int n) {
            ScrollOffset += n;
            while(ScrollOffset < 0) 
                ScrollOffset += MemoryPerRow;
            while(ScrollOffset >= MemoryPerRow) 
                ScrollOffset -= MemoryPerRow;            
            UpdateLcd();
        }

        internal void ScrollCursor(int n) {
            SetDDRamAddress(DDRamAddress + n);
            UpdateLcd();
        }

        internal void SetEntryMode(bool increaseCursor, bool scrollDisplay) {
            this.IncreaseCursor = increaseCursor;
            // Takes effect on the next AddData; nothing on screen changes now, so UpdateLcd is not
            // called.
            this.AutoScrollDisplay = scrollDisplay;
        }

        internal void CursorHome() {
            // Unlike ClearDisplay, this leaves Memory's contents in place.
            ScrollOffset = 0;
            DDRamAddress = 0;
            UpdateLcd();
        }

        internal void ClearDisplay() {
            // clear ram
            for(int i=0; i<Memory.Length; i++) 
                Memory[i] = '\0';
            DDRamAddress = 0;
            ScrollOffset = 0;
            UpdateLcd();
        }
    }
}
