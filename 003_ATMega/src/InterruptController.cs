/*
 * Keeps one pending flag per interrupt vector and answers which vector to serve next. Devices post
 * requests with SetPending. GetFirstPending returns the lowest-numbered pending slot as a vector
 * address, relocated to the boot section when IVSEL is set, and leaves the flag set. The caller
 * clears it through ClearPending, which first runs any clearer registered for that vector, while
 * reti runs the registered ender. Writing MCUCR's IVCE bit as 1 opens a four-tick window on the
 * CPU clock during which IVSEL may be changed and no vector is returned.
 */
using emulare;
using System.Linq;

namespace ATMega
{
    class InterruptController : ClockedAVRDevice
    {

        /// <summary>
        /// One slot per named vector from RESET to SPM_READY, matching indices 0-25 from
        /// GetPendingIndex.
        /// </summary>
        public const int NUMBER_OF_VECTORS = 26;

        /* MCUCR interrupt control register */
        private const int IVSEL = 1;
        private const int IVCE = 0;

        /// <summary>
        /// Only the IVSEL and IVCE bits are handled; the MCUCR bit handlers read and write this
        /// byte.
        /// </summary>
        private byte MCUCR;

        public enum InterruptVectors
        {
            /// <summary>
            /// Values are vector addresses spaced two apart, so each slot index is the address
            /// divided by two.
            /// </summary>
            RESET = 0x0000,
            INT0 = 0x0002,
            INT1 = 0x0004,
            PCINT0 = 0x0006,
            PCINT1 = 0x0008,
            PCINT2 = 0x000A,
            WDT = 0x000C,
            TIMER2_COMPA = 0x000E,
            TIMER2_COMPB = 0x0010,
            TIMER2_OVF = 0x0012,
            TIMER1_CAPT = 0x0014,
            TIMER1_COMPA = 0x0016,
            TIMER1_COMPB = 0x0018,
            TIMER1_OVF = 0x001A,
            TIMER0_COMPA = 0x001C,
            TIMER0_COMPB = 0x001E,
            TIMER0_OVF = 0x0020,
            SPI_STC = 0x0022,
            USART_RX = 0x0024,
            USART_UDRE = 0x0026,
            USART_TX = 0x0028,
            ADC = 0x002A,
            EE_READY = 0x002C,
            ANALOG_COMP = 0x002E,
            TWI = 0x0030,
            SPM_READY = 0x0032,
            NONE = 0xFFFF // no interrupt pending
        }

        /// <summary>
        /// Remaining CPU ticks of the window opened by writing IVCE as 1; IVSEL writes take effect
        /// only while it is above zero.
        /// </summary>
        private int tickCount;
        /// <summary>
        /// Indexed by slot from GetPendingIndex; a lower index means higher priority in
        /// GetFirstPending.
        /// </summary>
        private bool[] pending;

        public delegate void Clearer();
        /// <summary>
        /// Optional per-slot callbacks run by ClearPending before the pending flag is dropped; null
        /// entries are skipped.
        /// </summary>
        private Clearer[] FlagClearers;

        // Similar to Clearer, but this one is invoked when reti
        // is executed.
        public delegate void Ender();
        private Ender[] enders;

        // this function returns correct index in Pending array
        // for corresponding vector.
        private int GetPendingIndex(InterruptVectors vector)
        {
            // Each listed vector maps to its address divided by two, e.g. INT0 0x0002 to 1 and
            // SPM_READY 0x0032 to 25.
            switch(vector)
            {
                case InterruptVectors.RESET:
                    return 0;
                case InterruptVectors.INT0:
                    return 1;
                case InterruptVectors.INT1:
                    return 2;
                case InterruptVectors.PCINT0:
                    return 3;
                case InterruptVectors.PCINT1:
                    return 4;
                case InterruptVectors.PCINT2:
                    return 5;
                case InterruptVectors.WDT:
                    return 6;
                case InterruptVectors.TIMER2_COMPA:
                    return 7;
                case InterruptVectors.TIMER2_COMPB:
                    return 8;
                case InterruptVectors.TIMER2_OVF:
                    return 9;
                case InterruptVectors.TIMER1_CAPT:
                    return 10;
                case InterruptVectors.TIMER1_COMPA:
                    return 11;
                case InterruptVectors.TIMER1_COMPB:
                    return 12;
                case InterruptVectors.TIMER1_OVF:

                    return 13;
                case InterruptVectors.TIMER0_COMPA:
                    return 14;
                case InterruptVectors.TIMER0_COMPB:
                    return 15;
                case InterruptVectors.TIMER0_OVF:
                    return 16;
                case InterruptVectors.SPI_STC:
                    return 17;
                case InterruptVectors.USART_RX:
                    return 18;
                case InterruptVectors.USART_UDRE:
                    return 19;
                case InterruptVectors.USART_TX:
                    return 20;
                case InterruptVectors.ADC:
                    return 21;
                case InterruptVectors.EE_READY:
                    return 22;
                case InterruptVectors.ANALOG_COMP:
                    return 23;
                case InterruptVectors.TWI:
                    return 24;
                case InterruptVectors.SPM_READY:
                    return 25;
                default:
                    return 0;
            }
        }

        // could be called from any register
        public void SetPending(InterruptVectors vector)
        {
            DataMemory memory = (DataMemory)deviceManager[DeviceManager.Devices.DATA_MEMORY];


            // Posting a slot that is already pending has no further effect; requests are not
            // counted.
            pending[GetPendingIndex(vector)] = true;
        }

        // should only be called from reti instruction
        public void ClearPending(InterruptVectors vector)
        {
            // When a clearer is registered it runs before the pending flag is dropped, so it can
            // reset the device's own flag for the same request.
            if (FlagClearers[GetPendingIndex(vector)] != null)
            {
                FlagClearers[GetPendingIndex(vector)]();
            }

            pending[GetPendingIndex(vector)] = false;
        }

        // should only be called from reti instruction
        public void reti(InterruptVectors vector)
        {
            // Unlike ClearPending, this leaves the pending flag untouched and only runs the
            // registered ender, if any.
            if (enders[GetPendingIndex(vector)] != null)
            {
                enders[GetPendingIndex(vector)]();
            }
        }

        public InterruptVectors GetFirstPending()
        {
            // no interrupt is served while the vector change is enabled
            if (BitField.Get(MCUCR, IVCE))
            {
                return InterruptVectors.NONE;
            }
            
            
            // interrupt vectors in order of priority
            InterruptVectors[] vectors = new InterruptVectors[] { InterruptVectors.RESET, InterruptVectors.INT0, 
                InterruptVectors.INT1, InterruptVectors.PCINT0, InterruptVectors.PCINT1, InterruptVectors.PCINT2,
                InterruptVectors.WDT, InterruptVectors.TIMER2_COMPA, InterruptVectors.TIMER2_COMPB, InterruptVectors.TIMER2_OVF,
                InterruptVectors.TIMER1_CAPT, InterruptVectors.TIMER1_COMPA, InterruptVectors.TIMER1_COMPB, InterruptVectors.TIMER1_OVF,
                InterruptVectors.TIMER0_COMPA, InterruptVectors.TIMER0_COMPB, InterruptVectors.TIMER0_OVF, InterruptVectors.SPI_STC,
                InterruptVectors.USART_RX, InterruptVectors.USART_UDRE, InterruptVectors.USART_TX, InterruptVectors.ADC, InterruptVectors.EE_READY,
                InterruptVectors.ANALOG_COMP, InterruptVectors.TWI, InterruptVectors.SPM_READY
                };


            // Scans slots in index order, so RESET beats INT0 and INT0 beats everything after it;
            // the array above turns a slot back into its vector address. The pending flag is not
            // cleared here.
            for (int vector = 0; vector < InterruptController.NUMBER_OF_VECTORS; vector++)
            {
                if (pending[vector])
                {
                    // With IVSEL set, the boot-section start is added to the address, so the
                    // result may not be a named enum member.
                    if (BitField.Get(MCUCR, IVSEL))
                    {
                        // put interrupt vector to boot section
                        return (InterruptController.InterruptVectors)(ProgramMemory.GetBootStart() + (int)(vectors[vector]));
                        
                    }
                    else
                    {
                        // put interrupt vector to application section
                        return (vectors[vector]);
                    }
                }
            }

            // no vector is pending
            return InterruptController.InterruptVectors.NONE;
        }

        /// <summary>
        /// Sets the clearer that resets a vector's flag when its interrupt is entered.
        /// </summary>
        public void setIntVecClearer(InterruptVectors vector, Clearer clearer)
        {
            FlagClearers[GetPendingIndex(vector)] = clearer;
        }

        /// <summary>
        /// Sets the ender that runs when the vector's handler returns with RETI.
        /// </summary>
        public void setIntVecEnder(InterruptVectors vector, Ender ender)
        {
            enders[GetPendingIndex(vector)] = ender;
        }

        /// <summary>
        /// Reads the slot without changing it.
        /// </summary>
        public bool HasPending(InterruptVectors vector)
        {
            return pending[GetPendingIndex(vector)];
        }

        public InterruptController(DeviceManager deviceManager, RegisterFile f, ClockSource clockSource)
        {
            this.deviceManager = deviceManager;
            pending = new bool[NUMBER_OF_VECTORS];
            FlagClearers = new Clearer[NUMBER_OF_VECTORS];
            enders = new Ender[NUMBER_OF_VECTORS];

            /********** MCUCR - MCU Control Register ************/
            Register MCUCRRegister = f.getRegister(0x55);
            // The read handlers return the stored bits; only IVSEL and IVCE get handlers here.
            MCUCRRegister.registerBitReadHandler(IVSEL, () => BitField.Get(MCUCR, IVSEL));
            MCUCRRegister.registerBitWriteHandler(IVSEL, (bool value) =>
            {
                // Outside the four-tick window a write to IVSEL is dropped and the old value is
                // kept.
                if (tickCount > 0)
                {
                    BitField.Set(ref MCUCR, IVSEL, value);
                }
            });
            MCUCRRegister.registerBitReadHandler(IVCE, () => BitField.Get(MCUCR, IVCE));
            MCUCRRegister.registerBitWriteHandler(IVCE, (bool value) =>
            {
                // Only writing IVCE as 1 opens the four-tick window.
                if (value) tickCount = 4;
                // Writing IVCE as 0 clears the bit but leaves any running count, so IVSEL stays
                // writable until the count runs out.
                BitField.Set(ref MCUCR, IVCE, value);
            });

            ((CPUClock)clockSource.getClock(ClockSource.Clocks.clkCPU)).tickEvent += Tick;
        }

        public override void Tick()
        {
            // Counts the window down once per CPU tick and clears IVCE when it reaches zero;
            // writing IVCE as 1 gives four ticks, after which GetFirstPending serves vectors
            // again.
            if (tickCount > 0)
            {
                tickCount--;
                if (tickCount == 0) MCUCR &= unchecked((byte)~(1 << IVCE));
            }
        }

        public override void Reset()
        {
            // Only the pending flags are cleared; MCUCR, the tick count, clearers and enders
            // survive a reset.
            for (int i = 0; i < NUMBER_OF_VECTORS; i++)
            {
                pending[i] = false;
            }
        }
    }
}
