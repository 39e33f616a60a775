/*
 * Wraps the chip's devices as a board part. Each board tick first lets the input pins float when a
 * reset or a change of port direction asked for it, and then ticks the clock source. The program
 * memory, EEPROM, IO ports and USART are fetched from the DeviceManager by kind each time they are
 * used. Changes made from the part's menu and dialog run inside Halted, which stops the board
 * clock first. Text that the USART sends is gathered into lines for the log, and SaveState and
 * LoadState keep the program, the EEPROM file and the serial port with the board.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using emulare;

namespace ATMega
{
    /// <summary>
    /// The ATmega328 as a part on the board: its clocks, pins and devices, ticked once per board
    /// tick, running the program loaded into its flash.
    /// </summary>
    public class ATMega328 : ElectronicComponent
    {
        private ClockSource clockSource = new ClockSource();
        private ATMegaPins pins = new ATMegaPins();
        internal DeviceManager deviceManager;
        private string usartLine = "";
        /// <summary>
        /// Set by a reset and by a change of direction; the next tick, which comes after the
        /// board's wires are connected, lets the input pins float.
        /// </summary>
        private bool floatInputs;

        public ATMega328()
        {
            ((T0Clock)clockSource.getClock(ClockSource.Clocks.clkT0)).SetPins(pins);
            deviceManager = new DeviceManager(clockSource, pins);
            // The devices exist only once DeviceManager is built, so the USART and port handlers
            // are attached after it.
            Usart.DataSend += UsartDataSend;
            Ports.DirectionChanged += delegate { floatInputs = true; };
            Reset();
        }

        private ProgramMemory Program
        {
            get { return (ProgramMemory)deviceManager[DeviceManager.Devices.PROGRAMMEMORY]; }
        }

        private EEPROM Eeprom
        {
            get { return (EEPROM)deviceManager[DeviceManager.Devices.EEPROM]; }
        }

        private IOPorts Ports
        {
            get { return (IOPorts)deviceManager[DeviceManager.Devices.IO_PORTS]; }
        }

        private USART0 Usart
        {
            get { return (USART0)deviceManager[DeviceManager.Devices.USART0]; }
        }

        /// <summary>
        /// What the program sends on the USART goes to the log, a line at a time.
        /// </summary>
        private void UsartDataSend(object sender, USARTSendEventArgs e)
        {
            foreach (char c in e.data)
            {
                // Characters collect in usartLine across calls until a newline arrives, and a
                // trailing carriage return is trimmed: OK followed by CR LF logs "USART: OK".
                if (c == '\n')
                {
                    Logger.Add("USART: " + usartLine.TrimEnd('\r'));
                    usartLine = "";
                }
                else
                    usartLine += c;
            }
        }

        public override List<Pin> GetPins()
        {
            return pins.GetList();
        }

        public override string GetCategory()
        {
            return "Microcontrollers";
        }

        public override void Tick()
        {
            // The flag is cleared before the inputs float, so one request floats them once, at the
            // start of a tick.
            if (floatInputs)
            {
                floatInputs = false;
                Ports.FloatInputs();
            }
            clockSource.Tick();
        }

        public override void Reset()
        {
            deviceManager.Reset();
            // Reset restarts every clock and asks for the inputs to float on the next tick.
            clockSource.StartAll();
            floatInputs = true;
        }

        /// <summary>
        /// Runs a change to the chip with the board halted, and resumes it if it was running.
        /// </summary>
        private void Halted(Action change)
        {
            // halt() reports whether the board was already halted; the loop then polls every 10 ms
            // until isHalted confirms that the clock has stopped.
            bool wasHalted = BoardCrystal.Instance().halt();
            while (!BoardCrystal.Instance().isHalted())
                Thread.Sleep(10);
            try
            {
                change();
            }
            finally
            {
                // The board resumes even when change throws, but only if it was running before.
                if (!wasHalted)
                    BoardCrystal.Instance().resume();
            }
        }

        /// <summary>
        /// Loads a .hex or .bin program and resets the chip; a bad file gives a message.
        /// </summary>
        public bool LoadProgram(string file)
        {
            string error = null;
            // Errors are caught inside the halted block and only stored there, so the message box
            // opens after the board has resumed.
            Halted(delegate
            {
                try
                {
                    Program.Load(file);
                    // A successful load resets the chip with the new program in flash.
                    Reset();
                }
                catch (InvalidHexException)
                {
                    error = "The file is not a valid Intel HEX file.";
                }
                catch (UnsupportedHexTypeException)
                {
                    error = "The file holds a HEX record type that is not supported.";
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            });
            if (error != null)
            {
                Logger.Add(error);
                MessageBox.Show(file + ": " + error, GetTitle());
            }
            // True only when nothing went wrong.
            return error == null;
        }

        public override void ShowDialog()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Programs (*.hex;*.bin)|*.hex;*.bin|All files (*.*)|*.*";
            if (dialog.ShowDialog() == DialogResult.OK)
                LoadProgram(dialog.FileName);
        }

        public override void ShowMenu(Control control, Point pos)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add("Load program...", null, delegate { ShowDialog(); });
            menu.Items.Add("Fuse bits...", null, delegate { new Display.FuseBitsScreen(deviceManager).ShowDialog(); });
            menu.Items.Add("ADC...", null, delegate { new Display.ADCConverter(deviceManager, pins).Show(); });
            menu.Items.Add("EEPROM file...", null, delegate
            {
                SaveFileDialog dialog = new SaveFileDialog();
                // An existing file is accepted without an overwrite prompt.
                dialog.OverwritePrompt = false;
                if (dialog.ShowDialog() == DialogResult.OK)
                    Halted(delegate { Eeprom.EepromFile = dialog.FileName; });
            });
            ToolStripMenuItem serial = new ToolStripMenuItem("Serial port");
            foreach (string port in SerialPort.GetPortNames())
            {
                // A per-iteration copy of the port name, captured by that item's handler.
                string name = port;
                ToolStripMenuItem item = new ToolStripMenuItem(name, null, delegate { Halted(delegate { Usart.ChangeSerialPort(name); }); });
                // The port currently in use is shown ticked.
                item.Checked = name == Usart.SerialPortName;
                serial.DropDownItems.Add(item);
            }
            // With no serial ports, the submenu holds one disabled placeholder.
            if (serial.DropDownItems.Count == 0)
                serial.DropDownItems.Add("(none)").Enabled = false;
            menu.Items.Add(serial);
            menu.Show(control, pos);
        }

        /// <summary>
        /// Stores the program's path relative to the board file, the EEPROM file and the serial
        /// port.
        /// </summary>
        public override XmlElement SaveState(XmlDocument provider, string targetFile)
        {
            XmlElement state = provider.CreateElement("atmega");
            string program = Program.FileName;
            if (program != null)
            {
                // The program path is made relative to the board file and unescaped: with the
                // board at C:\b\x.board and the program at C:\b\fw\a.hex, it is stored as
                // fw/a.hex.
                Uri board = new Uri(Path.GetFullPath(targetFile));
                program = Uri.UnescapeDataString(board.MakeRelativeUri(new Uri(Path.GetFullPath(program))).ToString());
            }
            // A missing value is written as an empty element, which LoadState skips.
            state.AppendChild(provider.CreateElement("program")).InnerText = program ?? "";
            state.AppendChild(provider.CreateElement("eeprom")).InnerText = Eeprom.EepromFile ?? "";
            state.AppendChild(provider.CreateElement("serial")).InnerText = Usart.SerialPortName ?? "";
            return state;
        }

        public override void LoadState(XmlNode node, string targetFile)
        {
            // Empty elements leave that setting as it is. The EEPROM file and serial port are set
            // before the program, whose load resets the chip.
            string eeprom = node["eeprom"].InnerText;
            if (eeprom != "")
                Eeprom.EepromFile = eeprom;
            string serial = node["serial"].InnerText;
            if (serial != "")
                Usart.ChangeSerialPort(serial);
            string program = node["program"].InnerText;
            // A relative program path is resolved against the board file's folder, which reverses
            // what SaveState stored.
            if (program != "")
                LoadProgram(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(targetFile)), program));
        }
    }
}
