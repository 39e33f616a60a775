/*
 * Models the chip's 28 pins as a list of Pin objects, where the list slot is the Pins enum value
 * minus one, so enum values follow package pin numbers 1 to 28. The constructor builds the pins
 * with default levels and names, then subscribes one private handler to every pin. When a pin
 * changes, that handler sets HasChange, stores the change in PinChanges, runs any Change delegates
 * added through AddHandler for that pin, and re-raises the event as PinChanged.
 */
using System;
using System.Collections.Generic;
using emulare;

namespace ATMega
{
    public class ATMegaPins
    {
        /// <summary>
        /// Receives a pin's old and new levels, both derived from voltages through
        /// VoltageReference.GetLevel.
        /// </summary>
        public delegate void Change(PowerLevel from, PowerLevel to);

        /// <summary>
        /// Values are package pin numbers, and alternate function names reuse the value of the pin
        /// they share, so MOSI, OC2A, PCINT3 and PB3 all equal 17. NotConnected is 0 and has no pin
        /// behind it.
        /// </summary>
        public enum Pins
        {
            NotConnected = 0,
            PC6 = 1,
            PD0 = 2,
            PD1 = 3,
            PD2 = 4,
            PD3 = 5,
            PD4 = 6,
            VCC = 7,
            GND = 8,
            PB6 = 9,
            PB7 = 10,
            PD5 = 11,
            PD6 = 12,
            PD7 = 13,
            PB0 = 14,
            PB1 = 15,
            PB2 = 16,
            PB3 = 17,
            PB4 = 18,
            PB5 = 19,
            AVCC = 20,
            AREF = 21,
            GND1 = 22,
            PC0 = 23,
            PC1 = 24,
            PC2 = 25,
            PC3 = 26,
            PC4 = 27,
            PC5 = 28,
            PCINT14 = 1,
            RESET = 1,
            PCINT16 = 2,
            RXD = 2,
            PCINT17 = 3,
            TXD = 3,
            PCINT18 = 4,
            INT0 = 4,
            PCINT19 = 5,
            OC2B = 5,
            INT1 = 5,
            PCINT20 = 6,
            XCK = 6,
            T0 = 6,
            PCINT6 = 9,
            XTAL1 = 9,
            TOSC1 = 9,
            PCINT7 = 10,
            XTAL2 = 10,
            TOSC2 = 10,
            PCINT21 = 11,
            OC0B = 11,
            T1 = 11,
            PCINT22 = 12,
            OC0A = 12,
            AIN0 = 12,
            PCINT23 = 13,
            AIN1 = 13,
            PCINT0 = 14,
            CLK0 = 14,
            ICP1 = 14,
            OC1A = 15,
            PCINT1 = 15,
            SS = 16,
            OC1B = 16,
            PCINT2 = 16,
            MOSI = 17,
            OC2A = 17,
            PCINT3 = 17,
            MISO = 18,
            PCINT4 = 18,
            SCK = 19,
            PCINT5 = 19,
            ADC0 = 23,
            PCINT8 = 23,
            ADC1 = 24,
            PCINT9 = 24,
            ADC2 = 25,
            PCINT10 = 25,
            ADC3 = 26,
            PCINT11 = 26,
            ADC4 = 27,
            SDA = 27,
            PCINT12 = 27,
            ADC5 = 28,
            SCL = 28,
            PCINT13 = 28
        }

        /// <summary>
        /// Holds the latest change for each pin, indexed from 0 (pin number minus one); a newer
        /// change on the same pin overwrites the older entry.
        /// </summary>
        public PinChange[] PinChanges = new PinChange[28];
        /// <summary>
        /// Holds the combined per-pin delegates, indexed by pin number minus one; the change
        /// handler only reaches slots 0 to 27.
        /// </summary>
        private Change[] changeHandlers = new Change[29];

        private List<Pin> pins = new List<Pin>();

        public ATMegaPins()
        {
            for (int i = 0; i < 28; i++)
            {
                pins.Add(new Pin());
                // PinIndex is the zero-based slot, and the change handler adds one to it when
                // turning it back into a Pins value.
                pins[i].PinIndex = i;
            }

            // Defaults are set before the change handler is subscribed below, so this setup
            // records nothing in PinChanges and leaves HasChange false.
            pins[0].Level = PowerLevel.High;  //pc6
            pins[1].Level = PowerLevel.Low;   //pd0
            pins[2].Level = PowerLevel.Low;   //pd1
            pins[3].Level = PowerLevel.High;  //pd2
            pins[4].Level = PowerLevel.High;  //pd3
            pins[5].Level = PowerLevel.Low;   //pd4
            pins[6].Level = PowerLevel.High;  //vcc
            pins[7].Level = PowerLevel.Low;   //gnd
            pins[8].Level = PowerLevel.Low;   //pb6
            pins[9].Level = PowerLevel.Low;   //pb7
            pins[10].Level = PowerLevel.Low;  //pd5
            pins[11].Level = PowerLevel.Low;  //pd6
            pins[12].Level = PowerLevel.Low;  //pd7
            pins[13].Level = PowerLevel.Low;  //pb0
            pins[14].Level = PowerLevel.Low;  //pb1
            pins[15].Level = PowerLevel.Low;  //pb2
            pins[16].Level = PowerLevel.Low;  //pb3
            pins[17].Level = PowerLevel.Low;  //pb4
            pins[18].Level = PowerLevel.Low;  //pb5
            pins[19].Level = PowerLevel.High; //avcc
            pins[20].Level = PowerLevel.High; //aref
            pins[21].Level = PowerLevel.Low;  //gnd
            pins[22].Level = PowerLevel.Low;  //pc0
            pins[23].Level = PowerLevel.Low;  //pc1
            pins[24].Level = PowerLevel.Low;  //pc2
            pins[25].Level = PowerLevel.Low;  //pc3
            pins[26].Level = PowerLevel.Low;  //pc4
            pins[27].Level = PowerLevel.Low;  //pc5

            pins[0].Name = "PC6";
            pins[1].Name = "PD0";
            pins[2].Name = "PD1";
            pins[3].Name = "PD2";
            pins[4].Name = "PD3";
            pins[5].Name = "PD4";
            pins[6].Name = "VCC";
            pins[7].Name = "GND";
            pins[8].Name = "PB6";
            pins[9].Name = "PB7";
            pins[10].Name = "PD5";
            pins[11].Name = "PD6";
            pins[12].Name = "PD7";
            pins[13].Name = "PB0";
            pins[14].Name = "PB1";
            pins[15].Name = "PB2";
            pins[16].Name = "PB3";
            pins[17].Name = "PB4";
            pins[18].Name = "PB5";
            pins[19].Name = "AVCC";
            pins[20].Name = "AREF";
            pins[21].Name = "GND1";
            pins[22].Name = "PC0";
            pins[23].Name = "PC1";
            pins[24].Name = "PC2";
            pins[25].Name = "PC3";
            pins[26].Name = "PC4";
            pins[27].Name = "PC5";
            for (int i = 0; i < 28; i++)
            {
                pins[i].PinChanged += new EventHandler<PinChangedEventArgs>(PinChangeHandler);
            }
            HasChange = false;
        }

        public event EventHandler<emulare.PinChangedEventArgs> PinChanged;

        public PowerLevel this[ATMegaPins.Pins index]
        {
            get
            {
                // Enum values start at 1 for the first pin, so one is subtracted: Pins.PB0 (14)
                // reads pins[13], which is named PB0.
                return pins[(int)(index) - 1].Level;
            }
            set
            {
                pins[(int)(index) - 1].Level = value;
            }
        }

        public double GetVoltage(Pins index)
        {
            return pins[(int)(index) - 1].Voltage;
        }

        /// <summary>
        /// Every pin change sets this to true, and nothing in this class sets it back to false
        /// after construction.
        /// </summary>
        public bool HasChange
        {
            get;
            set;
        }

        private void PinChangeHandler(object sender, PinChangedEventArgs e)
        {
            HasChange = true;
            // The Pins value is rebuilt from the zero-based index, so PinIndex 13 becomes Pins.PB0
            // (14).
            PinChanges[e.PinIndex] = new PinChange((Pins)(e.PinIndex + 1), VoltageReference.GetLevel(e.OldVoltage), VoltageReference.GetLevel(e.Voltage));
            if (changeHandlers[e.PinIndex] != null)
            {
                // The per-pin delegates run before the class-wide PinChanged event below.
                changeHandlers[e.PinIndex].Invoke(VoltageReference.GetLevel(e.OldVoltage), VoltageReference.GetLevel(e.Voltage));
            }
            if (PinChanged != null)
            {
                // Forwards the original sender and arguments, so subscribers see the Pin that
                // changed rather than this object.
                PinChanged.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Adds a handler for a pin's level changes; several handlers on one pin all run.
        /// </summary>
        public void AddHandler(Pins pin, Change handler)
        {
            // Using += on an empty slot just stores the handler, and later additions combine into
            // a multicast delegate; Pins.NotConnected would index slot -1.
            changeHandlers[(int)pin - 1] += handler;
        }

        public List<Pin> GetList()
        {
            // Returns the internal list itself, so any changes made through it affect this
            // object's pins.
            return pins;
        }
    }
}
