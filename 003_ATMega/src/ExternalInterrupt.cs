/*
 * Emulates the external and pin-change interrupt unit. It backs EICRA, EIMSK, EIFR, PCICR, PCIFR
 * and the three PCMSK registers with byte fields, and raises events when mask bits change. On each
 * sleep-clock tick it turns pin transitions into interrupt flags. Tick reads the change records
 * kept by ATMegaPins, sets INTF0/INTF1 according to the two-bit sense fields in EICRA, and sets
 * PCIF0-2 for enabled pin-change inputs. It then marks the examined changes consumed and hands
 * each flag whose enable bit is set to the InterruptController as a pending vector, clearing the
 * flag as it does so.
 */
using emulare;
using System;

namespace ATMega
{
    /// <summary>
    /// Carries one EIMSK bit whose value differs between the stored mask and a newly written byte;
    /// index is the bit position and enabled is the new bit value.
    /// </summary>
    public class IntEnabledChangedEventArgs : EventArgs
    {
        public int index { get; private set; }
        public bool enabled { get; private set; }

        public IntEnabledChangedEventArgs(int index, bool enabled)
        {
            this.index = index;
            this.enabled = enabled;
        }
    }

    /// <summary>
    /// Carries one pin-change mask bit that flipped on a write; index is the PCINT number, so
    /// PCMSK0 bit i gives i, PCMSK1 bit i gives 8 + i and PCMSK2 bit i gives 16 + i.
    /// </summary>
    public class PCIntEnabledChangedEventArgs : EventArgs
    {
        public int index { get; private set; }
        public bool enabled { get; private set; }

        public PCIntEnabledChangedEventArgs(int index, bool enabled)
        {
            this.index = index;
            this.enabled = enabled;
        }
    }

    public class ExternalInterrupt : ClockedAVRDevice
    {
        /* 
         * Registers
         */ 
        private enum SenseControl 
        { 
            /// <summary>
            /// Values of each two-bit sense field in EICRA: bits 0-1 select INT0 sensing and bits
            /// 2-3 INT1, so EICRA 0x0E means INT0 falling (0x2) and INT1 rising (0x3).
            /// </summary>
            LEVEL_LOW  = 0x00,
            ANY_CHANGE = 0x01,
            FALLING    = 0x02,
            RISING     = 0x03
        };
        /// <summary>
        /// Bit positions of the sense bits inside EICRA; shifting 1 by each and OR-ing them gives
        /// 0x0F, the mask passed for that register.
        /// </summary>
        const int ISC11 = 0x03;
        const int ISC10 = 0x02;
        const int ISC01 = 0x01;
        const int ISC00 = 0x00;
        
        /// <summary>
        /// Bit positions in EIMSK; Tick requires the matching bit before turning an INTF flag into
        /// a pending vector.
        /// </summary>
        const int INT1 = 0x01;
        const int INT0 = 0x00;

        const int INTF1 = 0x01;
        const int INTF0 = 0x00;

        /// <summary>
        /// Group enable bits in PCICR; a PCIFx flag is posted only while PCIEx is set.
        /// </summary>
        const int PCIE2 = 0x02;
        const int PCIE1 = 0x01;
        const int PCIE0 = 0x00;

        const int PCIF2 = 0x02;
        const int PCIF1 = 0x01;
        const int PCIF0 = 0x00;

        const int PCINT16 = 0x00;
        const int PCINT17 = 0x01;
        const int PCINT18 = 0x02;
        const int PCINT19 = 0x03;
        const int PCINT20 = 0x04;
        const int PCINT21 = 0x05;
        const int PCINT22 = 0x06;
        const int PCINT23 = 0x07;

        /// <summary>
        /// PCMSK1 has only seven named bits, matching the 0x7F mask and the seven-iteration loops
        /// used for it.
        /// </summary>
        const int PCINT8 = 0x00;
        const int PCINT9 = 0x01;
        const int PCINT10 = 0x02;
        const int PCINT11= 0x03;
        const int PCINT12 = 0x04;
        const int PCINT13 = 0x05;
        const int PCINT14= 0x06;
        
        const int PCINT0 = 0x00;
        const int PCINT1 = 0x01;
        const int PCINT2 = 0x02;
        const int PCINT3 = 0x03;
        const int PCINT4 = 0x04;
        const int PCINT5 = 0x05;
        const int PCINT6 = 0x06;
        const int PCINT7 = 0x07;

        /// <summary>
        /// Backing bytes for the registers; the lambdas handed to the register file read and write
        /// these fields directly, and Tick sets and clears the flag bytes.
        /// </summary>
        private byte EICRA;
        private byte EIMSK;
        private byte EIFR;
        private byte PCICR;
        private byte PCIFR;
        private byte PCMSK0;
        private byte PCMSK1;
        private byte PCMSK2;

        /// <summary>
        /// Raised from the EIMSK and PCMSK write handlers, once per bit that flips, before the new
        /// byte is stored.
        /// </summary>
        public event EventHandler<IntEnabledChangedEventArgs> IntEnabledChanged;
        public event EventHandler<PCIntEnabledChangedEventArgs> PCIntEnabledChanged;
        
        // map pin change numbers to device pin numbers
        private int[] PCINT_PIN;

        private InterruptController controller;
        private DataMemory memory;

        private ATMegaPins pins;
        /// <summary>
        /// Levels of PD2 and PD3 sampled at the start of each Tick; being nullable, a missing level
        /// never compares equal to Low.
        /// </summary>
        private PowerLevel? INT0_value;
        private PowerLevel? INT1_value;


        public ExternalInterrupt(DeviceManager deviceManager, RegisterFile f, ClockSource clockSource, ATMegaPins pins)
        {
            this.deviceManager = deviceManager;
            this.pins = pins;

            // Looked up once here; Tick uses the controller to post vectors and the memory to
            // announce flag register changes.
            controller = (InterruptController)deviceManager[DeviceManager.Devices.INTERRUPTCONTROLLER];
            memory = (DataMemory)deviceManager[DeviceManager.Devices.DATA_MEMORY];


            /********** EICRA Register ************/
            Register r = f.getRegister(0x69);

            // The 0x0F mask is passed on both the read and the write side, covering exactly the
            // four sense bits.
            r.makeReadWriteRegister(() =>
            {
                return EICRA;
            }, (byte)((0x01 << ISC10) | (0x01 << ISC11) |
                      (0x01 << ISC00) | (0x01 << ISC01)),
            (byte content) =>
            {
                EICRA = content;
            }, (byte)((0x01 << ISC10) | (0x01 << ISC11) |
                      (0x01 << ISC00) | (0x01 << ISC01)));


            /********** EIMSK Register ************/
            r = f.getRegister(0x3d);

            r.makeReadWriteRegister(() =>
            {
                return EIMSK;
            }, (byte)((0x01 << INT0) | (0x01 << INT1)),
            (byte content) =>
            {
                // The stored EIMSK is compared with the incoming byte bit by bit and the field is
                // assigned only after the loop, so a handler that calls IsINTEnabled during the
                // event still sees the previous mask.
                if (IntEnabledChanged != null)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (BitField.Get(EIMSK, i) != BitField.Get(content, i))
                            IntEnabledChanged(this, new IntEnabledChangedEventArgs(i, BitField.Get(content, i)));
                    }
                }
                EIMSK = content;
            }, (byte)((0x01 << INT0) | (0x01 << INT1)));

            /********** EIFR Register ************/
            r = f.getRegister(0x3c);


            // Unlike EICRA this is a flag register: Tick sets its bits and clears them again when
            // it posts the interrupt.
            r.makeInterruptFlagRegister(() =>
            {
                return EIFR;
            }, (byte)((0x01 << INTF0) | (0x01 << INTF1)),
            (byte content) =>
            {
                EIFR = content;
            },
            // these bits are cleared by writing logic one to them
            (byte)((0x01 << INTF0) | (0x01 << INTF1)));

            /*********** PCICR Register ********/
            r = f.getRegister(0x68);
            // Only the three low bits, one per pin-change group, are passed as mask.
            r.makeReadWriteRegister(() =>
            {
                return PCICR;
            }, (byte)((0x01 << PCIE0) | (0x01 << PCIE1) | (0x01 << PCIE2)),
            (byte content) =>
            {
                PCICR = content;
            }, (byte)((0x01 << PCIE0) | (0x01 << PCIE1) | (0x01 << PCIE2)));


            /*********** PCIFR Register ********/
            r = f.getRegister(0x3b);
            // Writing one to a flag bit clears it, as in EIFR.
            r.makeInterruptFlagRegister(() =>
            {
                return PCIFR;
            }, (byte)((0x01 << PCIF0) | (0x01 << PCIF1) | (0x01 << PCIF2)),
            (byte content) =>
            {
                PCIFR = content;
            }, (byte)((0x01 << PCIF0) | (0x01 << PCIF1) | (0x01 << PCIF2)));


            /********** PCMSK2 Register ************/
            r = f.getRegister(0x6D);
            r.makeReadWriteRegister(() =>
            {
                return PCMSK2;
            },
            (byte content) =>
            {
                // Bit i of PCMSK2 is reported as PCINT 16 + i; as with EIMSK, the byte is stored
                // after the events so handlers see the old mask.
                if (PCIntEnabledChanged != null)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        if (BitField.Get(PCMSK2, i) != BitField.Get(content, i))
                            PCIntEnabledChanged(this, new PCIntEnabledChangedEventArgs(16 + i, BitField.Get(content, i)));
                    }
                }
                PCMSK2 = content;
            });

            /********** PCMSK1 Register ************/
            r = f.getRegister(0x6C);
            r.makeReadWriteRegister(() =>
            {
                return PCMSK1;
            }, (byte)0x7F,
            (byte content) =>
            {
                // Only seven bits are compared, reported as PCINT 8 + i, matching the 0x7F mask.
                if (PCIntEnabledChanged != null)
                {
                    for (int i = 0; i < 7; i++)
                    {
                        if (BitField.Get(PCMSK1, i) != BitField.Get(content, i))
                            PCIntEnabledChanged(this, new PCIntEnabledChangedEventArgs(8 + i, BitField.Get(content, i)));
                    }
                }
                PCMSK1 = content;
            }, (byte)0x7F);

            /********** PCMSK0 Register ************/
            r = f.getRegister(0x6B);
            r.makeReadWriteRegister(() =>
            {
                return PCMSK0;
            },
            (byte content) =>
            {
                if (PCIntEnabledChanged != null)
                {
                    // PCMSK0 bits map one to one onto PCINT 0-7.
                    for (int i = 0; i < 8; i++)
                    {
                        if (BitField.Get(PCMSK0, i) != BitField.Get(content, i))
                            PCIntEnabledChanged(this, new PCIntEnabledChangedEventArgs(i, BitField.Get(content, i)));
                    }
                }
                PCMSK0 = content;
            });


            // Indexed by PCINT number, each entry holds the slot in pins.PinChanges to watch;
            // PCINT18 and PCINT19 use slots 3 and 4, the same slots INT0 and INT1 read in Tick.
            PCINT_PIN = new int[24];
            PCINT_PIN[0] = 13;
            PCINT_PIN[1] = 14;
            PCINT_PIN[2] = 15;
            PCINT_PIN[3] = 16;
            PCINT_PIN[4] = 17;
            PCINT_PIN[5] = 18;
            PCINT_PIN[6] = 8;
            PCINT_PIN[7] = 9;
            PCINT_PIN[8] = 22;
            PCINT_PIN[9] = 23;
            PCINT_PIN[10] = 24;
            PCINT_PIN[11] = 25;
            PCINT_PIN[12] = 26;
            PCINT_PIN[13] = 27;
            PCINT_PIN[14] = 0;
            PCINT_PIN[16] = 1;
            PCINT_PIN[17] = 2;
            PCINT_PIN[18] = 3;
            PCINT_PIN[19] = 4;
            PCINT_PIN[20] = 5;
            PCINT_PIN[21] = 10;
            PCINT_PIN[22] = 11;
            PCINT_PIN[23] = 12;


            ((SleepTimerClock)clockSource.getClock(ClockSource.Clocks.clkSLEEP)).tickEvent += Tick;
        }

        /// <summary>
        /// Runs on each sleep-clock tick in a fixed order: sense INT0 and INT1 from slots 3 and 4,
        /// scan the enabled pin-change inputs, mark slots 3 and 4 consumed, then post flags.
        /// Consuming the INT slots before the PCINT scan would hide PD2 and PD3 edges from
        /// PCINT18/19.
        /// </summary>
        public override void Tick()
        {
            // Get the state of INT on every tick, whatever the sense, so a switch to low-level
            // sense sees a pin that went low before.
            INT0_value = pins[ATMegaPins.Pins.PD2];
            INT1_value = pins[ATMegaPins.Pins.PD3];
            // The tick is skipped when no pin changed and neither input is in low-level mode with
            // its pin low; a held low level has to be rechecked every tick even without a new
            // change.
            if (!pins.HasChange &&
                !((EICRA & 0x03) == (int)SenseControl.LEVEL_LOW && INT0_value == PowerLevel.Low) &&
                !(((EICRA >> 2) & 0x03) == (int)SenseControl.LEVEL_LOW && INT1_value == PowerLevel.Low))
                return;


            // Copies used at the end to report only those flag registers whose value differs after
            // this tick.
            byte old_EIFR = EIFR;
            byte old_PCIFR = PCIFR;
            // Slot 3 is the change record for the INT0 pin; it is null when no change has been
            // recorded there.
            PinChange change = pins.PinChanges[3];

            switch ((EICRA >> 0) & 0x03)
            {
                case (int)SenseControl.LEVEL_LOW:
                    // A low level requests the interrupt only while it is enabled; the flag is
                    // never latched, so a masked low level leaves nothing behind.
                    BitField.Set(ref EIFR, INTF0, INT0_value == PowerLevel.Low && BitField.Get(EIMSK, INT0));
                    break;


                case (int)SenseControl.ANY_CHANGE: 
                    if (change != null)
                    {
                        // A transition counts only when exactly one of the old and new levels is
                        // High, so a move between two non-High levels is ignored.
                        if (change.Changed && (change.oldLevel == PowerLevel.High) != (change.newLevel == PowerLevel.High))
                            BitField.Set(ref EIFR, INTF0);
                    }
                    break;

                case (int)SenseControl.FALLING:
                    if (change != null)
                    {
                        // Needs High then Low; once set, an edge flag stays in EIFR until it is
                        // posted, even while INT0 is masked.
                        if (change.Changed && change.oldLevel == PowerLevel.High && change.newLevel == PowerLevel.Low)
                        BitField.Set(ref EIFR, INTF0);
                    }
                    break;

                case (int)SenseControl.RISING:
                    if (change != null)
                    {
                        if (change.Changed && change.oldLevel == PowerLevel.Low && change.newLevel == PowerLevel.High)
                            BitField.Set(ref EIFR, INTF0);
                    }
                    break;
            }

            // Slot 4 feeds INT1 the same way, using EICRA bits 2-3.
            change = pins.PinChanges[4];
            switch ((EICRA >> 2) & 0x03)
            {
                case (int)SenseControl.LEVEL_LOW:
                    // A low level requests the interrupt only while it is enabled; the flag is
                    // never latched, so a masked low level leaves nothing behind.
                    BitField.Set(ref EIFR, INTF1, INT1_value == PowerLevel.Low && BitField.Get(EIMSK, INT1));
                    break;


                case (int)SenseControl.ANY_CHANGE:
                    if (change != null)
                    {
                        if (change.Changed && (change.oldLevel == PowerLevel.High) != (change.newLevel == PowerLevel.High))
                            BitField.Set(ref EIFR, INTF1);
                    }
                    break;

                case (int)SenseControl.FALLING:
                    if (change != null)
                    {
                        if (change.Changed && change.oldLevel == PowerLevel.High && change.newLevel == PowerLevel.Low)
                            BitField.Set(ref EIFR, INTF1);
                    }
                    break;

                case (int)SenseControl.RISING:
                    if (change != null)
                    {
                        if (change.Changed && change.oldLevel == PowerLevel.Low && change.newLevel == PowerLevel.High)
                            BitField.Set(ref EIFR, INTF1);
                    }
                    break;
            }

            // looping throught pin x mask For port pins x0xx and 1 means enabled mask for pin0
            for (int i = 0; i < 8; i++)
            {
                // Only enabled mask bits are examined, and only their records are marked consumed;
                // any toggle sets the single group flag PCIF0, so two pins toggling in one tick
                // still yield one flag.
                if (BitField.Get(PCMSK0, i)) 
                {
                    change = pins.PinChanges[PCINT_PIN[i]];

                        if (change != null)
                        {
                            if (change.Changed && (change.oldLevel == PowerLevel.High) != (change.newLevel == PowerLevel.High))
                                BitField.Set(ref PCIFR, PCIF0);
                        // Cleared whether or not the level flipped, so the same record is not
                        // counted again on a later tick.
                        change.Changed = false;
                        }
                }
            }

            for (int i = 8; i < 15; i++)
            {
                // PCINT 8-14 use PCMSK1 bits 0-6 and set PCIF1.
                if (BitField.Get(PCMSK1, i-8))
                {
                    change = pins.PinChanges[PCINT_PIN[i]];

                    if (change != null)
                    {
                        if (change.Changed && (change.oldLevel == PowerLevel.High) != (change.newLevel == PowerLevel.High))
                            BitField.Set(ref PCIFR, PCIF1);
                        change.Changed = false;
                    }
                }
            }

            for (int i = 16; i < 24; i++)
            {
                // PCINT 16-23 use PCMSK2 bits 0-7 and set PCIF2; PCINT18 and 19 read slots 3 and
                // 4, the INT0 and INT1 records.
                if (BitField.Get(PCMSK2, i-16))
                {
                    change = pins.PinChanges[PCINT_PIN[i]];

                    if (change != null)
                    {
                        if (change.Changed && (change.oldLevel == PowerLevel.High) != (change.newLevel == PowerLevel.High))
                            BitField.Set(ref PCIFR, PCIF2);
                        change.Changed = false;
                    }
                }
            }

            // The PD2 and PD3 changes are marked consumed after PCINT18/19 have seen them, even
            // when the sense mode ignored them, so an edge is never seen on a later tick.
            for (int slot = 3; slot <= 4; slot++)
                if (pins.PinChanges[slot] != null)
                    pins.PinChanges[slot].Changed = false;

            // A flag is posted only when its enable bit is set, and is cleared as it is posted. A
            // set flag whose enable is clear stays set and is posted on a later tick that passes
            // the early-return check; for example, INTF0 set with EIMSK 0x00 remains in EIFR until
            // INT0 is enabled.
            if (BitField.Get(EIFR, INTF0) && BitField.Get(EIMSK, INT0))
            {
                BitField.Set(ref EIFR, INTF0, false);
                controller.SetPending(InterruptController.InterruptVectors.INT0);
            }
            if (BitField.Get(EIFR, INTF1) && BitField.Get(EIMSK, INT1))
            {
                BitField.Set(ref EIFR, INTF1, false);
                controller.SetPending(InterruptController.InterruptVectors.INT1);
            }
            // Pin-change groups post PCINT0-2 using PCICR as the enable, not the PCMSK bits.
            if (BitField.Get(PCIFR, PCIF0) && BitField.Get(PCICR, PCIE0))
            {
                BitField.Set(ref PCIFR, PCIF0, false);
                controller.SetPending(InterruptController.InterruptVectors.PCINT0);
            }
            if (BitField.Get(PCIFR, PCIF1) && BitField.Get(PCICR, PCIE1))
            {
                BitField.Set(ref PCIFR, PCIF1, false);
                controller.SetPending(InterruptController.InterruptVectors.PCINT1);
            }
            if (BitField.Get(PCIFR, PCIF2) && BitField.Get(PCICR, PCIE2))
            {
                BitField.Set(ref PCIFR, PCIF2, false);
                controller.SetPending(InterruptController.InterruptVectors.PCINT2);
            }

            // Compares with the values saved before sensing, so a flag set and posted in the same
            // tick leaves EIFR unchanged and raises no notification.
            if (old_EIFR != EIFR) memory.IndicateRegisterChange(0x3C);
            if (old_PCIFR != PCIFR) memory.IndicateRegisterChange(0x3B);

        }

        /// <summary>
        /// index is an EIMSK bit position, 0 for INT0 and 1 for INT1.
        /// </summary>
        public bool IsINTEnabled(int index)
        {
            return BitField.Get(EIMSK, index);
        }

        public bool IsPCINTEnabled(int index)
        {
            // Index 0-7 reads PCMSK0, 8-14 reads PCMSK1 at index - 8, and 16-23 reads PCMSK2 at
            // index - 16; 24 and above return false.
            if (index < 8) return BitField.Get(PCMSK0, index);
            else if (index < 15) return BitField.Get(PCMSK1, (index -8));
            else if (index < 24) return BitField.Get(PCMSK2, (index -16));

            return false;
        }

        public override void Reset()
        {
            // Clears only the register bytes; PCINT_PIN, the sampled INT levels and event
            // subscriptions are left as they are.
            EICRA = 0;
            EIMSK = 0;
            EIFR = 0;
            PCICR = 0;
            PCIFR = 0;
            PCMSK0 = 0;
            PCMSK1 = 0;
            PCMSK2 = 0;
        }
    }

}
