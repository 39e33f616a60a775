/*
 * Emulates I/O ports B, C and D by backing register-file bits with private latch and direction
 * bytes and with the chip's pin levels. The constructor installs register handlers. Data-register
 * bits go through ReadData and WriteData. Direction registers use whole-byte handlers that
 * announce each changed bit and then replay the latches onto outputs. Pin registers read live
 * levels or toggle the latches. Every level change on a port pin is reported to the data memory as
 * a change of that port's data register. Reset clears the latches and directions, which leaves
 * every bit an input.
 */
using System;
using System.Linq;
using emulare;

namespace ATMega
{
    public class IOPorts : AVRDevice
    {
        public enum Direction { INPUT = 0, OUTPUT = 1 };
        public enum Port { B, C, D };

        const int PUD = 4;
        internal const int PORTB0 = 0;
        internal const int PORTB1 = 1;
        internal const int PORTB2 = 2;
        internal const int PORTB3 = 3;
        internal const int PORTB4 = 4;
        internal const int PORTB5 = 5;
        internal const int PORTB6 = 6;
        internal const int PORTB7 = 7;
        const int DDB0 = 0;
        const int DDB1 = 1;
        const int DDB2 = 2;
        const int DDB3 = 3;
        const int DDB4 = 4;
        const int DDB5 = 5;
        const int DDB6 = 6;
        const int DDB7 = 7;
        const int PINB0 = 0;
        const int PINB1 = 1;
        const int PINB2 = 2;
        const int PINB3 = 3;
        const int PINB4 = 4;
        const int PINB5 = 5;
        const int PINB6 = 6;
        const int PINB7 = 7;

        internal const int PORTC0 = 0;
        internal const int PORTC1 = 1;
        internal const int PORTC2 = 2;
        internal const int PORTC3 = 3;
        internal const int PORTC4 = 4;
        internal const int PORTC5 = 5;
        internal const int PORTC6 = 6;
        const int DDC0 = 0;
        const int DDC1 = 1;
        const int DDC2 = 2;
        const int DDC3 = 3;
        const int DDC4 = 4;
        const int DDC5 = 5;
        const int DDC6 = 6;
        const int PINC0 = 0;
        const int PINC1 = 1;
        const int PINC2 = 2;
        const int PINC3 = 3;
        const int PINC4 = 4;
        const int PINC5 = 5;
        const int PINC6 = 6;

        internal const int PORTD0 = 0;
        internal const int PORTD1 = 1;
        internal const int PORTD2 = 2;
        internal const int PORTD3 = 3;
        internal const int PORTD4 = 4;
        internal const int PORTD5 = 5;
        internal const int PORTD6 = 6;
        internal const int PORTD7 = 7;
        const int DDD0 = 0;
        const int DDD1 = 1;
        const int DDD2 = 2;
        const int DDD3 = 3;
        const int DDD4 = 4;
        const int DDD5 = 5;
        const int DDD6 = 6;
        const int DDD7 = 7;
        const int PIND0 = 0;
        const int PIND1 = 1;
        const int PIND2 = 2;
        const int PIND3 = 3;
        const int PIND4 = 4;
        const int PIND5 = 5;
        const int PIND6 = 6;
        const int PIND7 = 7;

        /// <summary>
        /// Backs the PUD bit of register 85 through the two handlers installed in the constructor.
        /// </summary>
        private byte MCUCR;

        /// <summary>
        /// A latch keeps the last value written to each bit even while that bit is an input, so the
        /// value can be driven once the direction turns to output.
        /// </summary>
        private byte PORTB;
        /// <summary>
        /// In a direction byte, bit set means OUTPUT and bit clear means INPUT.
        /// </summary>
        private byte DDRB;

        private byte PORTC;
        private byte DDRC;

        private byte PORTD;
        private byte DDRD;

        /// <summary>
        /// Index i of each array holds the pin behind bit i. CPins has seven entries, so a port C
        /// bit index of 7 runs past the end and throws IndexOutOfRangeException.
        /// </summary>
        private ATMegaPins.Pins[] BPins;
        private ATMegaPins.Pins[] CPins;
        private ATMegaPins.Pins[] DPins;

        private ATMegaPins pins;

        private DataMemory dmemory;

        private EventHandler<DirectionChangedEventArgs> directionChanged;

        /// <summary>
        /// Reads the live level of the pin behind a port bit. Only PowerLevel._1 counts as high,
        /// and any other level returns false. It serves the input bits of the data registers and
        /// every bit of the pin registers.
        /// </summary>
        private bool IsPinHigh(Port port, int bit)
        {
            PowerLevel pLevel = 0;

            switch (port)
            {
                case Port.B:
                    pLevel = pins[BPins[bit]];
                    break;
                case Port.C:
                    pLevel = pins[CPins[bit]];
                    break;
                case Port.D:
                    pLevel = pins[DPins[bit]];
                    break;
            }
            return (pLevel == PowerLevel._1);
        }

        /// <summary>
        /// Returns INPUT when the bit is clear and OUTPUT when it is set. dd starts at 0xFF, so a
        /// Port value outside B, C and D reports OUTPUT. For port C, bit 7 reads DDRC bit 7 even
        /// though no pin is mapped to it.
        /// </summary>
        public Direction GetDirection(Port port, int bit)
        {
            byte dd = 0xFF;
            switch (port)
            {
                case Port.B: dd = DDRB; break;
                case Port.C: dd = DDRC; break;
                case Port.D: dd = DDRD; break;
            }

            if (BitField.Get(dd, bit) == false)
            {
                return Direction.INPUT;
            }
            return Direction.OUTPUT;

        }

        /// <summary>
        /// An output bit reads back its latch whatever the pin carries, and an input bit reads the
        /// pin. Example: with DDRB=0x01 and PORTB=0x01, bit 0 reads true without looking at PB0.
        /// </summary>
        private bool ReadData(byte datareg, byte directionreg, int bit, Port port)
        {
            if (BitField.Get(directionreg, bit) == true)
            {
                return BitField.Get(datareg, bit);
            }
            else
            {
                return IsPinHigh(port, bit);
            }
        }

        /// <summary>
        /// Drives the pin only when the bit is an output, but always stores the value in the latch.
        /// The latch is passed by ref, so the caller's field itself changes. A write to an input
        /// bit updates only the latch, and the direction handlers push it onto the pin later.
        /// </summary>
        private void WriteData(ref byte datareg, byte directionreg, int bit, bool value, Port port)
        {
            if (BitField.Get(directionreg, bit) == true)
            {
                switch (port)
                {
                    case Port.B: pins[BPins[bit]] = (value) ? PowerLevel._1 : PowerLevel._0; break;
                    case Port.C: pins[CPins[bit]] = (value) ? PowerLevel._1 : PowerLevel._0; break;
                    case Port.D: pins[DPins[bit]] = (value) ? PowerLevel._1 : PowerLevel._0; break;
                }
            }
            BitField.Set(ref datareg, bit, value);
        }

        /// <summary>
        /// Tristates every pin whose direction bit is 0, so that a part such as a resistor may
        /// drive it; an output keeps driving its latch.
        /// </summary>
        public void FloatInputs()
        {
            for (int bit = 0; bit < 8; bit++)
            {
                // Indexes GetList by the pin's enum value minus one. The bit < 7 guard on the next
                // line keeps port C within its seven pins.
                if (GetDirection(Port.B, bit) == Direction.INPUT) pins.GetList()[(int)BPins[bit] - 1].Tristate();
                if (bit < 7 && GetDirection(Port.C, bit) == Direction.INPUT) pins.GetList()[(int)CPins[bit] - 1].Tristate();
                if (GetDirection(Port.D, bit) == Direction.INPUT) pins.GetList()[(int)DPins[bit] - 1].Tristate();
            }
        }

        /// <summary>
        /// Explicit accessors over the private field let the direction-register setters test for
        /// null and invoke the delegate directly.
        /// </summary>
        public event EventHandler<DirectionChangedEventArgs> DirectionChanged
        {
            add { directionChanged += value; }
            remove { directionChanged -= value; }
        }

        /// <summary>
        /// Wires every register the ports own into the register file f, then adds pin-change
        /// handlers to pins. deviceManager must already hold the data-memory device.
        /// </summary>
        public IOPorts(DeviceManager deviceManager, RegisterFile f, ClockSource clockSource, ATMegaPins pins)
        {
            this.deviceManager = deviceManager;
            this.pins = pins;
            BPins = new ATMegaPins.Pins[8] { 
                ATMegaPins.Pins.PB0, 
                ATMegaPins.Pins.PB1, 
                ATMegaPins.Pins.PB2, 
                ATMegaPins.Pins.PB3, 
                ATMegaPins.Pins.PB4, 
                ATMegaPins.Pins.PB5, 
                ATMegaPins.Pins.PB6, 
                ATMegaPins.Pins.PB7 
            };
            CPins = new ATMegaPins.Pins[7] { 
                ATMegaPins.Pins.PC0, 
                ATMegaPins.Pins.PC1, 
                ATMegaPins.Pins.PC2, 
                ATMegaPins.Pins.PC3, 
                ATMegaPins.Pins.PC4, 
                ATMegaPins.Pins.PC5, 
                ATMegaPins.Pins.PC6
            };
            DPins = new ATMegaPins.Pins[8] { 
                ATMegaPins.Pins.PD0, 
                ATMegaPins.Pins.PD1, 
                ATMegaPins.Pins.PD2, 
                ATMegaPins.Pins.PD3, 
                ATMegaPins.Pins.PD4, 
                ATMegaPins.Pins.PD5, 
                ATMegaPins.Pins.PD6, 
                ATMegaPins.Pins.PD7
            };

            // Only the PUD bit of register 85 is handled here, and its value lives in MCUCR.
            f.SetRegisterBitReadHandler(85, PUD, delegate(int bit) { return BitField.Get(MCUCR, bit); });
            f.SetRegisterBitWriteHandler(85, PUD, delegate(int bit, bool value) { BitField.Set(ref MCUCR, bit, value); });

            // Port B
            for (int i = 0; i < 8; i++)
            {
                // The handler gets the bit from the register file rather than capturing i, so one
                // body serves every bit. PORTB and DDRB are read through this at call time, not at
                // registration.
                f.SetRegisterBitReadHandler(37, i, delegate(int bit) { return ReadData(PORTB, DDRB, bit, Port.B); });
                f.SetRegisterBitWriteHandler(37, i, delegate(int bit, bool value) { WriteData(ref PORTB, DDRB, bit, value, Port.B); });
            }

            // Register 36 is handled as a whole byte: the getter returns DDRB and the setter below
            // runs on each write.
            f.getRegister(36).makeReadWriteRegister(delegate { return DDRB; }, delegate(byte content)
            {
                // DirectionChanged fires once per differing bit, before DDRB is updated, so a
                // subscriber calling GetDirection still sees the old direction. Example: writing
                // 0x06 over 0x03 raises bit 0 INPUT and bit 2 OUTPUT; bit 1 stays OUTPUT and
                // raises nothing.
                if (directionChanged != null)
                {
                    for (int bit = 0; bit < 8; bit++)
                    {
                        if (BitField.Get(DDRB, bit) != BitField.Get(content, bit))
                        {
                            directionChanged(this, new DirectionChangedEventArgs(Port.B, bit, (BitField.Get(content, bit) ? Direction.OUTPUT : Direction.INPUT)));
                        }
                    }
                }
                // Stored before the replay loop because WriteData drives a pin only when DDRB
                // marks that bit as an output.
                DDRB = content;
                // A pin that becomes an output takes the latched PORTB value.
                for (int bit = 0; bit < 8; bit++)
                    if (BitField.Get(DDRB, bit)) WriteData(ref PORTB, DDRB, bit, BitField.Get(PORTB, bit), Port.B);
            });

            // Register 35 reads the live pin for every bit, whatever its direction.
            for (int i = 0; i < 8; i++)
            {
                f.SetRegisterBitReadHandler(35, i, delegate(int bit) { return IsPinHigh(Port.B, bit); });
                // Writing 1 flips the PORTB latch bit, and the pin with it when it is an output;
                // writing 0 does nothing.
                f.SetRegisterBitWriteHandler(35, i, delegate(int bit, bool value) { if (value) WriteData(ref PORTB, DDRB, bit, !BitField.Get(PORTB, bit), Port.B); });
            }

            // Port C
            for (int i = 0; i < 7; i++)
            {
                // Port C repeats port B's scheme on registers 40, 39 and 38, with handlers for
                // bits 0 to 6 only.
                f.SetRegisterBitReadHandler(40, i, delegate(int bit) { return ReadData(PORTC, DDRC, bit, Port.C); });
                f.SetRegisterBitWriteHandler(40, i, delegate(int bit, bool value) { WriteData(ref PORTC, DDRC, bit, value, Port.C); });
            }


            f.getRegister(39).makeReadWriteRegister(delegate
            {
                return DDRC;
            }, delegate(byte content)
            {
                // This loop checks all eight bits, so a change to DDRC bit 7 also raises
                // DirectionChanged with index 7, even though the replay below stops at bit 6.
                if (directionChanged != null)
                {
                    for (int bit = 0; bit < 8; bit++)
                    {
                        if (BitField.Get(DDRC, bit) != BitField.Get(content, bit))
                        {
                            directionChanged(this, new DirectionChangedEventArgs(Port.C, bit, (BitField.Get(content, bit) ? Direction.OUTPUT : Direction.INPUT)));
                        }
                    }
                }
                // Stored first so that WriteData in the replay sees the new outputs.
                DDRC = content;
                // A pin that becomes an output takes the latched PORTC value.
                for (int bit = 0; bit < 7; bit++)
                    if (BitField.Get(DDRC, bit)) WriteData(ref PORTC, DDRC, bit, BitField.Get(PORTC, bit), Port.C);
            });


            for (int i = 0; i < 7; i++)
            {
                // Register 38 reads the port C pins, and a written 1 toggles the PORTC latch the
                // same way register 35 does for port B.
                f.SetRegisterBitReadHandler(38, i, delegate(int bit) { return IsPinHigh(Port.C, bit); });
                f.SetRegisterBitWriteHandler(38, i, delegate(int bit, bool value) { if (value) WriteData(ref PORTC, DDRC, bit, !BitField.Get(PORTC, bit), Port.C); });
            }

            // Port D
            for (int i = 0; i < 8; i++)
            {
                // Port D uses registers 43, 42 and 41 over all eight bits and mirrors port B step
                // for step.
                f.SetRegisterBitReadHandler(43, i, delegate(int bit) { return ReadData(PORTD, DDRD, bit, Port.D); });
                f.SetRegisterBitWriteHandler(43, i, delegate(int bit, bool value) { WriteData(ref PORTD, DDRD, bit, value, Port.D); });
            }

            f.getRegister(42).makeReadWriteRegister(delegate
            {
                return DDRD;
            }, delegate(byte content)
            {
                if (directionChanged != null)
                {
                    for (int bit = 0; bit < 8; bit++)
                    {
                        if (BitField.Get(DDRD, bit) != BitField.Get(content, bit))
                        {
                            directionChanged(this, new DirectionChangedEventArgs(Port.D, bit, (BitField.Get(content, bit) ? Direction.OUTPUT : Direction.INPUT)));
                        }
                    }
                }
                // Stored before the replay for the same reason as DDRB.
                DDRD = content;
                // A pin that becomes an output takes the latched PORTD value.
                for (int bit = 0; bit < 8; bit++)
                    if (BitField.Get(DDRD, bit)) WriteData(ref PORTD, DDRD, bit, BitField.Get(PORTD, bit), Port.D);
            });


            for (int i = 0; i < 8; i++)
            {
                // Register 41 reads the port D pins, and a written 1 toggles the PORTD latch.
                f.SetRegisterBitReadHandler(41, i, delegate(int bit) { return IsPinHigh(Port.D, bit); });
                f.SetRegisterBitWriteHandler(41, i, delegate(int bit, bool value) { if (value) WriteData(ref PORTD, DDRD, bit, !BitField.Get(PORTD, bit), Port.D); });
            }

            // If the entry is a non-null object of another type, the explicit cast throws
            // InvalidCastException. It is assigned before the pin handlers below, which call
            // dmemory on every pin change.
            this.dmemory = (DataMemory)deviceManager[DeviceManager.Devices.DATA_MEMORY];

            // Any level change on a port B pin reports register 37, the data register whose input
            // bits ReadData takes from these pins. The from and to levels are ignored.
            pins.AddHandler(ATMegaPins.Pins.PB0, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(37); });
            pins.AddHandler(ATMegaPins.Pins.PB1, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(37); });
            pins.AddHandler(ATMegaPins.Pins.PB2, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(37); });
            pins.AddHandler(ATMegaPins.Pins.PB3, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(37); });
            pins.AddHandler(ATMegaPins.Pins.PB4, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(37); });
            pins.AddHandler(ATMegaPins.Pins.PB5, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(37); });
            pins.AddHandler(ATMegaPins.Pins.PB6, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(37); });
            pins.AddHandler(ATMegaPins.Pins.PB7, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(37); });

            // Port C pins report register 40, their data register.
            pins.AddHandler(ATMegaPins.Pins.PC0, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(40); });
            pins.AddHandler(ATMegaPins.Pins.PC1, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(40); });
            pins.AddHandler(ATMegaPins.Pins.PC2, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(40); });
            pins.AddHandler(ATMegaPins.Pins.PC3, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(40); });
            pins.AddHandler(ATMegaPins.Pins.PC4, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(40); });
            pins.AddHandler(ATMegaPins.Pins.PC5, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(40); });
            pins.AddHandler(ATMegaPins.Pins.PC6, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(40); });

            // Port D pins report register 43, their data register.
            pins.AddHandler(ATMegaPins.Pins.PD0, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(43); });
            pins.AddHandler(ATMegaPins.Pins.PD1, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(43); });
            pins.AddHandler(ATMegaPins.Pins.PD2, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(43); });
            pins.AddHandler(ATMegaPins.Pins.PD3, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(43); });
            pins.AddHandler(ATMegaPins.Pins.PD4, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(43); });
            pins.AddHandler(ATMegaPins.Pins.PD5, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(43); });
            pins.AddHandler(ATMegaPins.Pins.PD6, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(43); });
            pins.AddHandler(ATMegaPins.Pins.PD7, delegate(PowerLevel from, PowerLevel to) { dmemory.IndicateRegisterChange(43); });


        }

        /// <summary>
        /// Clears every latch and direction byte, so all bits become inputs that read pin levels.
        /// It raises no DirectionChanged events, leaves the pin levels as they are, and keeps
        /// MCUCR.
        /// </summary>
        public override void Reset()
        {
            PORTB = 0x00;
            DDRB = 0x00;

            PORTC = 0x00;
            DDRC = 0x00;

            PORTD = 0x00;
            DDRD = 0x00;

        }


    }

    /// <summary>
    /// Carries one direction-bit change: the port, the bit index, and the direction that bit now
    /// has. The setters are private, so the values stay fixed after construction.
    /// </summary>
    public class DirectionChangedEventArgs : EventArgs
    {
        public IOPorts.Port port { get; private set; }
        public int index { get; private set; }
        public IOPorts.Direction direction { get; private set; }

        public DirectionChangedEventArgs(IOPorts.Port port, int index, IOPorts.Direction direction)
        {
            this.port = port;
            this.index = index;
            this.direction = direction;
        }
    }

}
