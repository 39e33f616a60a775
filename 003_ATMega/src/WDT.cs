/*
 * Emulates the AVR watchdog: a countdown driven by the watchdog clock's tick event. On timeout it
 * either raises the WDT interrupt or resets through the device manager. WDTCSR (0x60) and the WDRF
 * bit of MCUSR (0x54) are stored in this class and reached through register-file handlers, so
 * program accesses and Tick share the same fields. A WDTCSR write, WDR and Reset each restart the
 * count from the prescaler length.
 */
using emulare;

namespace ATMega
{
    class WDT : AVRDevice
    {
        public WDT(DeviceManager deviceManager, RegisterFile file, ClockSource clockSource)
        {
            this.deviceManager = deviceManager;
            controller = (InterruptController)(deviceManager[DeviceManager.Devices.INTERRUPTCONTROLLER]);
            controller.setIntVecClearer(InterruptController.InterruptVectors.WDT, WDIFClearer);
            controller.setIntVecEnder(InterruptController.InterruptVectors.WDT, FinishPendingReset);

            memory = (DataMemory)deviceManager[DeviceManager.Devices.DATA_MEMORY];

            // The loop body runs eight times but registers the same handlers on 0x60 and 0x54 each
            // pass, so the last pass's delegates are the ones that stay in place.
            RegisterWriteHandler write_handler = null;
            for (int i = 0; i < 8; ++i)
            {
                file.getRegister(0x60).makeReadWriteRegister(delegate()
                {
                    return WDTCSR;
                },
                write_handler = delegate(byte contents)
                {
                    // Bits are walked from 0 upward. WDE and prescaler bits 0 to 2 therefore test
                    // WDCE as it stood before this write, while bit 5 sees the WDCE value just
                    // written.
                    for (int bit = 0; bit < 8; ++bit)
                    {
                        bool val = BitField.Get(contents, bit);
                        switch (bit)
                        {
                            case WDIF:  // Write 1 to clear
                                if (val)
                                    BitField.Set(ref WDTCSR, bit, false);
                                break;
                            case WDIE:
                                BitField.Set(ref WDTCSR, bit, val);
                                break;
                            case WDCE:
                                BitField.Set(ref WDTCSR, bit, val);
                                // Starts the WDCE window that Tick counts down: WDCE survives
                                // three ticks and is cleared on the fourth. Writing WDCE as 0 also
                                // restarts this count.
                                WDCEstart = 4;
                                break;
                            case WDE:
                                if (val)
                                {
                                    BitField.Set(ref WDTCSR, bit, true);
                                }
                                else
                                {
                                    // Clearing WDE needs WDCE already set and WDRF clear;
                                    // otherwise a 0 written to WDE is ignored.
                                    if (BitField.Get(WDTCSR, WDCE) && !BitField.Get(MCUSR, WDRF))
                                    {
                                        BitField.Set(ref WDTCSR, bit, false);
                                    }
                                }
                                break;
                            // The remaining bits 0, 1, 2 and 5 are the prescaler bits read by
                            // GetOscilations, and they can be written only while WDCE is set.
                            default:
                                if (BitField.Get(WDTCSR, WDCE))
                                    BitField.Set(ref WDTCSR, bit, val);
                                break;
                        }
                    }

                        // Reset the counter
                        WDValue = GetOscilations() + 1;
                    }
                );

                file.SetRegisterBitReadHandler(0x54, WDRF, delegate(int bit)
                    {
                        return BitField.Get(MCUSR, bit);
                    }
                );

                file.SetRegisterBitWriteHandler(0x54, WDRF, delegate(int bit, bool value)
                {
                    BitField.Set(ref MCUSR, bit, value);
                    // Setting WDRF also forces WDE on; clearing it leaves WDE as is.
                    if (value)
                        BitField.Set(ref WDTCSR, WDE, value);
                }
                );
            }

            ((WDTClock)clockSource.getClock(ClockSource.Clocks.clkWDT)).tickEvent += new AbstractClock.Tick(Tick);
        }

        /// <summary>
        /// Turns the prescaler bits (mask 0x27) into a timeout in ticks, doubling from 2048. For
        /// example, 0x06 gives 131072 and 0x21 gives 1048576; the other codes with bit 5 set also
        /// give 1048576.
        /// </summary>
        private int GetOscilations()
        {
            switch (WDTCSR & 0x27)
            {
                case 0: return 2048;
                case 1: return 4096;
                case 2: return 8192;
                case 3: return 16384;
                case 4: return 32768;
                case 5: return 65536;
                case 6: return 131072;
                case 7: return 262144;
                case 0x20: return 524288;
                case 0x21: return 1048576;
                default:
                    return 1048576;
            }
        }

        /// <summary>
        /// Called by the interrupt controller when the WDT vector is taken. With WDE set it clears
        /// WDIE as well as WDIF, so a second timeout without WDIE re-enabled goes to reset; in
        /// interrupt mode WDIE stays and every timeout interrupts.
        /// </summary>
        private void WDIFClearer()
        {
            BitField.Clear(ref WDTCSR, WDIF);
            if (BitField.Get(WDTCSR, WDE))
                BitField.Clear(ref WDTCSR, WDIE);
        }

        public void WDR()
        {
            WDValue = GetOscilations() + 1;
        }

        /// <summary>
        /// WDValue is loaded with N + 1, and WDIF is raised when it falls to 1, so the timeout
        /// comes after N ticks. For N = 2048 it counts from 2049 down to 1.
        /// </summary>
        private void Tick()
        {
            byte oldWDTCSR = WDTCSR, oldMCUSR = MCUSR;

            // While WDRF is set, WDE is forced on every tick, so WDE cannot stay clear until WDRF
            // is cleared.
            if (BitField.Get(MCUSR, WDRF))
                BitField.Set(ref WDTCSR, WDE);

            if (WDCEstart > 0)
                WDCEstart--;

            if (BitField.Get(WDTCSR, WDCE) && WDCEstart == 0)
                BitField.Set(ref WDTCSR, WDCE, false);

            if (WDValue > 0)
                WDValue--;

            if (BitField.Get(WDTCSR, WDE) || BitField.Get(WDTCSR, WDIE))
                if (GetOscilations() > 0)
                    if (WDValue == 1)
                        BitField.Set(ref WDTCSR, WDIF, true);

            if (BitField.Get(WDTCSR, WDIF))
            {
                // A programmed WDTON fuse sends the timeout to the reset path even with WDIE set.
                // While WDIF stays set with WDIE on, this branch repeats each tick, re-requesting
                // the interrupt and restarting the count.
                if (BitField.Get(WDTCSR, WDIE) && !FuseBits.IsFuseProgrammed(FuseBits.Bits.WDTON))
                {
                    controller.SetPending(InterruptController.InterruptVectors.WDT);
                    WDValue = GetOscilations() + 1;
                }
                else
                {
                    FinishPendingReset();
                }
            }
            // Indicate any register change
            if (oldWDTCSR != WDTCSR)
                memory.IndicateRegisterChange(0x60);
            if (oldMCUSR != MCUSR)
                memory.IndicateRegisterChange(0x54);
        }

        /// <summary>
        /// Does nothing unless WDE is set. bWatchdogReset is raised before the reset so that Reset
        /// can record the cause in WDRF.
        /// </summary>
        public void FinishPendingReset()
        {
            if (BitField.Get(WDTCSR, WDE))
            {
                Logger.Add("Watchdog reset");
                bWatchdogReset = true;
                deviceManager.Reset();
            }
        }

        public override void Reset()
        {
            WDTCSR = 0x00;
            WDValue = 0;
            // After a watchdog reset WDRF is therefore set, and the next Tick turns WDE back on.
            BitField.Set(ref MCUSR, WDRF, bWatchdogReset);
            bWatchdogReset = false;
            WDValue = GetOscilations() + 1;
        }

        byte WDTCSR, MCUSR;
        /// <summary>
        /// WDValue is the remaining count, loaded as timeout + 1; WDCEstart is the number of ticks
        /// left in the WDCE window.
        /// </summary>
        int WDValue, WDCEstart;
        bool bWatchdogReset;

        /// <summary>
        /// Bit positions in WDTCSR; WDRF below is a bit position in MCUSR.
        /// </summary>
        const int WDE = 3;
        const int WDCE = 4;
        const int WDIE = 6;
        const int WDIF = 7;

        const int WDRF = 3;

        InterruptController controller;
        DataMemory memory;
    }
}
