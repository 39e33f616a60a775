/*
 * Emulates the 8-bit Timer/Counter0. Its control, count, compare, mask, flag and PRR bits are
 * mapped into the register file through read/write delegates. The counter advances either from
 * clkIO ticks, divided by a prescaler, or from edges on PD4. Each count step sets compare flags
 * and hands the registers to a per-mode waveform object from WafeFormBuilder0. It then drives
 * OC0A/OC0B on PD6/PD5, marks interrupts pending and reports changed registers to data memory. The
 * register handlers and the counting path share the private register bytes, and those bytes are
 * the only state they have in common.
 */
using System;
using emulare;

namespace ATMega
{
    /**
     * 8-Bit Timer 0 is supported
     * */
    class TimerClock0 : ClockedAVRDevice
    {
        /// <summary>
        /// Waveform generation modes, numbered by the 3-bit value GetWFGMode builds from
        /// WGM02:WGM01:WGM00; the values 4 and 6 have no member here.
        /// </summary>
        public enum WGMode
        {
            NORMAL = 0,
            PWM_PHASE_CORRECT = 1,
            CTC = 2,
            FAST_PWM = 3,
            PWM_PHASE_CORRECT_REGISTER = 5,
            FAST_PWM_REGISTER = 7
        }

        /// <summary>
        /// Rebuilds the mode from bits spread over two registers, e.g. WGM01 and WGM02 set with
        /// WGM00 clear gives 2 + 4 = 6, which casts to an unnamed value.
        /// </summary>
        private WGMode GetWFGMode()
        {
            int mode = 0;

            if (BitField.Get(TCCR0A, TimerClock0.WGM00))
            {
                BitField.Set(ref mode, TimerClock0.WGM00);
            }
            if (BitField.Get(TCCR0A, TimerClock0.WGM01))
            {
                BitField.Set(ref mode, TimerClock0.WGM01);
            }
            if (BitField.Get(TCCR0B, TimerClock0.WGM02))
            {
                // WGM02 sits at bit 3 of TCCR0B but belongs at bit 2 of the mode number, so the
                // literal 2 is used rather than the WGM02 constant.
                BitField.Set(ref mode, 2);
            }

            return (WGMode)mode;
        }

        /// <summary>
        /// Countdown of clkIO ticks for the prescaled clock selects; 0xffff is a sentinel that
        /// makes Tick reload it with the division factor on its next call.
        /// </summary>
        private int tickCounter = 0;

        public const int COM0A1 = 7;
        public const int COM0A0 = 6;
        public const int COM0B1 = 5;
        public const int COM0B0 = 4;

        private const int WGM01 = 1;
        private const int WGM00 = 0;

        /// <summary>
        /// Backing byte for register 0x44; only the bits allowed by the constructor's masks are
        /// read or written by the program.
        /// </summary>
        private byte TCCR0A = 0;

        public const int FOC0A = 7;
        public const int FOC0B = 6;
        private const int WGM02 = 3;
        private const int CS02 = 2;
        private const int CS01 = 1;
        private const int CS00 = 0;

        /// <summary>
        /// Holds clock select in bits 0..2, WGM02 in bit 3 and any FOC0A/FOC0B bits stored by their
        /// write handlers.
        /// </summary>
        private byte TCCR0B = 0;
        private byte TCNT0 = 0;
        /// <summary>
        /// The _DB bytes are what the program reads and writes at 0x47/0x48, while OCR0A/OCR0B are
        /// what compare matches test; in this file the latter change only in Reset and through the
        /// waveform object's Tick.
        /// </summary>
        private byte OCR0A_DB = 0;
        private byte OCR0B_DB = 0;
        private byte OCR0A = 0;
        private byte OCR0B = 0;

        private const int OCIE0B = 2;
        private const int OCIE0A = 1;
        private const int TOIE0 = 0;

        private byte TIMSK0 = 0;

        public const int OCF0B = 2;
        public const int OCF0A = 1;
        public const int TOV0 = 0;

        private byte TIFR0 = 0;

        /// <summary>
        /// When this bit is set in PRR, TimerTick returns at once, freezing count, flags and pins.
        /// </summary>
        private const int PRTIM0 = 5;

        private byte PRR = 0;

        private IOPorts ports;
        private InterruptController controller;
        private DataMemory memory;
        private ATMegaPins pins;

        /// <summary>
        /// Looks up the shared port, interrupt and memory devices first, then binds each timer
        /// register address to delegates over the private bytes, and finally subscribes to the
        /// clkIO tick and the PD4 pin.
        /// </summary>
        public TimerClock0(DeviceManager deviceManager, RegisterFile f, ClockSource clockSource, ATMegaPins pins)
        {
            this.deviceManager = deviceManager;
            this.pins = pins;

            // Common Device(s)
            ports = (IOPorts)deviceManager[DeviceManager.Devices.IO_PORTS];
            controller = (InterruptController)deviceManager[DeviceManager.Devices.INTERRUPTCONTROLLER];
            memory = (DataMemory)deviceManager[DeviceManager.Devices.DATA_MEMORY];

            // TCCR0A (0x44)
            const int TCCR0AAddress = 0x44;
            // Mask 243 is binary 11110011, matching the COM0A/COM0B bits 7..4 and WGM01/WGM00 bits
            // 1..0; bits 2 and 3 are not passed through.
            f.getRegister(TCCR0AAddress).makeReadWriteRegister(delegate()
            {
                return TCCR0A;
            }, 243, delegate(byte content)
            {
                TCCR0A = content;
            }, 243);

            // TCCR0B (0x45)

            // FOC0A
            const int TCCR0BAddress = 0x45;
            const int FOC0ABit = 7;
            // Force-compare bits always read back as zero.
            f.getRegister(TCCR0BAddress).registerBitReadHandler(FOC0ABit, delegate(int bit)
            {
                return false;
            });
            f.getRegister(TCCR0BAddress).registerBitWriteHandler(FOC0ABit, delegate(int bit, bool value)
               {
                    // The write is kept only in NORMAL or CTC mode; in any other mode it is
                    // dropped and the stored bit keeps its old value.
                    if (GetWFGMode() == WGMode.CTC || GetWFGMode() == WGMode.NORMAL)
                    {
                        BitField.Set(ref TCCR0B, bit, value);
                    }
                });

            // FCO0B
            const int FCO0BBit = 6;
            f.getRegister(TCCR0BAddress).registerBitReadHandler(FCO0BBit, delegate(int bit)
            {
                return false;
            });
            f.getRegister(TCCR0BAddress).registerBitWriteHandler(FCO0BBit, delegate(int bit, bool value)
               {
                    if (GetWFGMode() == WGMode.CTC || GetWFGMode() == WGMode.NORMAL)
                    {
                        BitField.Set(ref TCCR0B, bit, value);
                    }
                });

            // WGM02, CS02, CS01, CS00
            for (int i = 0; i < 4; i++)
            {
                const int TCCR0BAddress2 = 0x45;

                // One loop serves bits 0..3 because each delegate receives the bit number, so
                // reads and writes pass straight through to that bit of TCCR0B.
                f.getRegister(TCCR0BAddress2).registerBitReadHandler(i, delegate(int bit)
                {
                    return BitField.Get(TCCR0B, bit);
                });
                f.getRegister(TCCR0BAddress2).registerBitWriteHandler(i, delegate(int bit, bool value)
                {
                    BitField.Set(ref TCCR0B, bit, value);
                    // Writing any clock-select bit, even with an unchanged value, sets the
                    // sentinel, so the next prescaled count starts a full period from that write;
                    // a WGM02 write does not.
                    if (bit == CS00 || bit == CS01 || bit == CS02)
                    {
                        tickCounter = 0xffff; // stop timer while C.S. bits are modified
                    }
                });
            }

            // TCNT0 (0x46)
            const int TCNT0Address = 0x46;
            f.getRegister(TCNT0Address).makeReadWriteRegister(delegate()
            {
                return TCNT0;
            }, delegate(byte content)
            {
                TCNT0 = content;
            });

            // OCR0A (0x47)
            const int OCR0AAddress = 0x47;
            // Program reads and writes reach only the buffered value, never the compare value
            // currently used.
            f.getRegister(OCR0AAddress).makeReadWriteRegister(delegate()
            {
                return OCR0A_DB;
            }, delegate(byte content)
            {
                OCR0A_DB = content;
            });

            // OCR0B (0x48)
            const int OCR0BAddress = 0x48;
            f.getRegister(OCR0BAddress).makeReadWriteRegister(delegate()
            {
                return OCR0B_DB;
            }, delegate(byte content)
            {
                OCR0B_DB = content;
            });

            const int TIMSK0Address = 0x6E;

            // Mask 0b111 covers exactly OCIE0B, OCIE0A and TOIE0.
            f.getRegister(TIMSK0Address).makeReadWriteRegister(delegate()
            {
                return TIMSK0;
            }, 0b00000111, delegate(byte content)
            {
                TIMSK0 = content;
            }, 0b00000111);

            const int TIFR0Address = 0x35;

            // Uses the register file's flag-register helper over the same three bits OCF0B, OCF0A
            // and TOV0.
            f.getRegister(TIFR0Address).makeInterruptFlagRegister(delegate()
            {
                return TIFR0;
            }, 0b00000111, delegate(byte content)
            {
                TIFR0 = content;
            }, 0b00000111);

            // PRR.PRTIM0
            const int PRRAddress = 0x64;
            const int PRTIM0Bit = 5;
            // Only bit 5 of PRR is handled here; the handlers take no bit argument, unlike the
            // TCCR0B ones.
            f.getRegister(PRRAddress).registerBitReadHandler(PRTIM0Bit, delegate()
            {
                return BitField.Get(PRR, PRTIM0);
            });

            f.getRegister(PRRAddress).registerBitWriteHandler(PRTIM0Bit, delegate(bool value)
            {
                BitField.Set(ref PRR, PRTIM0, value);
            });

            ((IOClock)clockSource.getClock(ClockSource.Clocks.clkIO)).tickEvent += new AbstractClock.Tick(this.Tick);
            // Level changes on PD4 reach T0Change, which counts external clock edges.
            pins.AddHandler(ATMegaPins.Pins.PD4, new ATMegaPins.Change(this.T0Change));
        }

        /// <summary>
        /// Clears the timer's register bytes; PRR and tickCounter are left as they are.
        /// </summary>
        public override void Reset()
        {
            TCCR0A = 0;
            TCCR0B = 0;
            TCNT0 = 0;
            OCR0A_DB = 0;
            OCR0B_DB = 0;
            OCR0A = 0;
            OCR0B = 0;
            TIMSK0 = 0;
            TIFR0 = 0;
        }

        private void TimerTick()
        {
            if (BitField.Get(PRR, PRTIM0))
            {
                return;
            }

            // Snapshots taken before anything changes, compared at the end to report which
            // registers this step altered.
            byte oldTCCR0A = TCCR0A;
            byte oldTCCR0B = TCCR0B;
            byte oldTCNT0 = TCNT0;
            byte oldOCR0A = OCR0A;
            byte oldOCR0B = OCR0B;
            byte oldTIMSK0 = TIMSK0;
            byte oldTIFR0 = TIFR0;

            // Current pin levels are passed by ref so the waveform object can compute new ones and
            // report through the out flags whether each changed.
            emulare.PowerLevel OC0A = pins[ATMegaPins.Pins.PD6];
            emulare.PowerLevel OC0B = pins[ATMegaPins.Pins.PD5];

            // The match tests the count as it stands before the waveform step, and the flag is set
            // whether or not its interrupt is enabled.
            if (TCNT0 == OCR0A) // Compare Match A
            {
                BitField.Set(ref TIFR0, TimerClock0.OCF0A);
            }
            if (TCNT0 == OCR0B) // Compare Match B
            {
                BitField.Set(ref TIFR0, TimerClock0.OCF0B);
            }

            WGMode mode = GetWFGMode();
            bool OC0AChanged = false;
            bool OC0BChanged = false;
            // The mode selects which waveform object advances TCNT0 and may update OCR0A/OCR0B,
            // TIFR0 and TCCR0B.
            WafeFormBuilder0.Instance()[mode].Tick(
                TCCR0A, ref TCCR0B, ref TCNT0, OCR0A_DB, OCR0B_DB,
                     ref OCR0A, ref OCR0B, ref TIFR0, ref OC0A, out OC0AChanged, ref OC0B, out OC0BChanged);

            // A computed level reaches the pin only when it changed and port D bit 6 is an output;
            // otherwise it is discarded.
            if (OC0AChanged && ports.GetDirection(IOPorts.Port.D, 6) == IOPorts.Direction.OUTPUT)
            {
                pins[ATMegaPins.Pins.PD6] = OC0A;
            }
            if (OC0BChanged && ports.GetDirection(IOPorts.Port.D, 5) == IOPorts.Direction.OUTPUT)
            {
                pins[ATMegaPins.Pins.PD5] = OC0B;
            }

            // Compare Match B Interrupt
            if (BitField.Get(TIMSK0, TimerClock0.OCIE0B) && BitField.Get(TIFR0, OCF0B))
            {
                // Pending is set again on every TimerTick while enable and flag are both set; the
                // delegate given to the controller clears OCF0B.
                controller.SetPending(InterruptController.InterruptVectors.TIMER0_COMPB);
                controller.setIntVecClearer(InterruptController.InterruptVectors.TIMER0_COMPB, delegate()
                    {
                        BitField.Clear(ref TIFR0, OCF0B);
                    });
            }

            // Compare Match A Interrupt
            if (BitField.Get(TIMSK0, TimerClock0.OCIE0A) && BitField.Get(TIFR0, OCF0A))
            {
                controller.SetPending(InterruptController.InterruptVectors.TIMER0_COMPA);
                controller.setIntVecClearer(InterruptController.InterruptVectors.TIMER0_COMPA, delegate()
                    {
                        BitField.Clear(ref TIFR0, OCF0A);
                    });
            }

            // Overflow Interrupt
            if (BitField.Get(TIMSK0, TimerClock0.TOIE0) && BitField.Get(TIFR0, TimerClock0.TOV0))
            {
                controller.SetPending(InterruptController.InterruptVectors.TIMER0_OVF);
                controller.setIntVecClearer(InterruptController.InterruptVectors.TIMER0_OVF, delegate()
                    {
                        BitField.Clear(ref TIFR0, TimerClock0.TOV0);
                    });
            }

            // Hack to Say that Something (or Another) has happened throughout this
            // to the Memory Panel that Is Supporting the Emulator Debugger

            if (oldTCCR0A != TCCR0A)
            {
                // Addresses match the register file mappings above; OCR0A/OCR0B are compared on
                // their active values, so buffer writes alone are not reported here.
                memory.IndicateRegisterChange(0x44);
            }
            if (oldTCCR0B != TCCR0B)
            {
                memory.IndicateRegisterChange(0x45);
            }
            if (oldTCNT0 != TCNT0)
            {
                memory.IndicateRegisterChange(0x46);
            }
            if (oldOCR0A != OCR0A)
            {
                memory.IndicateRegisterChange(0x47);
            }
            if (oldOCR0B != OCR0B)
            {
                memory.IndicateRegisterChange(0x48);
            }
            if (oldTIMSK0 != TIMSK0)
            {
                memory.IndicateRegisterChange(0x6E);
            }
            if (oldTIFR0 != TIFR0)
            {
                memory.IndicateRegisterChange(0x35);
            }
        }

        /// <summary>
        /// External clock: clock select 6 counts on a falling PD4 edge, 7 on a rising edge, one
        /// TimerTick per edge with no prescaler.
        /// </summary>
        private void T0Change(emulare.PowerLevel before, emulare.PowerLevel after)
        {
            if (((TCCR0B & 0x7) == 6) && (before == PowerLevel.HIGH_POWER && after == PowerLevel.LOW_POWER))
            {
                TimerTick();
            }
            if (((TCCR0B & 0x7) == 7) && (before == PowerLevel.LOW_POWER && after == PowerLevel.HIGH_POWER))
            {
                TimerTick();
            }
        }

        /// <summary>
        /// Runs on every clkIO tick; clock selects 6 and 7 match no case, so counting comes only
        /// from T0Change and this call just decrements tickCounter.
        /// </summary>
        public override void Tick()
        {
            switch (TCCR0B & 0x7)
            {
                case 0:
                    // Returning here skips the decrement, so tickCounter holds while the timer is
                    // stopped.
                    return; // Timer stopped
                case 1: // No pre-scaling
                    TimerTick();
                    break;
                // Divide by 8: from the sentinel the counter is set to 8 and decremented to 7,
                // reaches 0 on the 8th call and fires on the 9th, then fires every 8 calls.
                case 2:
                    if (tickCounter == 0xffff)
                    {
                        tickCounter = 8;
                    }

                    if (tickCounter == 0)
                    {
                        TimerTick();
                        tickCounter = 8;
                    }
                    break;
                case 3:
                    if (tickCounter == 0xffff)
                    {
                        tickCounter = 64;
                    }

                    if (tickCounter == 0)
                    {
                        TimerTick();
                        tickCounter = 64;
                    }
                    break;
                case 4:
                    if (tickCounter == 0xffff)
                    {
                        tickCounter = 256;
                    }

                    if (tickCounter == 0)
                    {
                        TimerTick();
                        tickCounter = 256;
                    }
                    break;
                case 5:
                    if (tickCounter == 0xffff)
                    {
                        tickCounter = 1024;
                    }

                    if (tickCounter == 0)
                    {
                        TimerTick();
                        tickCounter = 1024;
                    }
                    break;
            }
            // Runs for every clock select except 0, including selects 1, 6 and 7, where the value
            // is not reloaded.
            tickCounter--;
        }
    }
}
