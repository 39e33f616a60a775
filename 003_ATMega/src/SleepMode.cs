/*
 * Models the sleep controller. sleep() halts a set of clocks chosen by the mode bits in SMCR, and
 * wakeup() resumes them. Tick runs on the sleep-timer clock, which sleep() never halts; on each
 * tick it checks whether a pending interrupt may wake the stored mode, and if so it calls
 * wakeup(). The mode field is set by sleep() and returned to ACTIVE by wakeup(). The two MCUCR
 * bits BODS and BODSE are handled bit by bit by a small state machine in the constructor's
 * handlers, and Tick counts down and expires its timed windows.
 */
using emulare;

namespace ATMega
{
    internal class SleepMode : ClockedAVRDevice
    {
        /// <summary>
        /// Each value is a full SMCR byte with SE (bit 0) set and SM2..SM0 in bits 3..1. For
        /// example, STANDBY has SM bits 110, giving 0b1101 = 13 = 5+8. sleep() and wakeup() cast
        /// SMCR straight to this type, so they only match when bits 7..4 are zero.
        /// </summary>
        public enum Mode
        {
            ACTIVE = 0,
            IDLE = 1,
            ADC_NOISE_REDUCTION = 3,
            POWER_DOWN = 5,
            POWER_SAVE = 7,
            STANDBY = 5+8,
            EXTENDED_STANDBY = 7+8
        }

        /// <summary>
        /// Stages of the two-write BODS sequence. AWAITING_ON_ON waits for BODS and BODSE both
        /// written as 1. AWAITING_ON_OFF waits for BODS written as 1 with BODSE as 0.
        /// AWAITING_OFF_OFF keeps BODS set until the window ends.
        /// </summary>
        private enum BODSSequence
        {
            AWAITING_ON_ON = 0,
            AWAITING_ON_OFF = 1,
            AWAITING_OFF_OFF = 2
        }

        private const int SM2 = 3;
        private const int SM1 = 2;
        private const int SM0 = 1;
        private const int SE = 0;

        private const int BODS = 6;
        private const int BODSE = 5;

        private byte SMCR;
        private byte MCUCR;

        /// <summary>
        /// Remembers a BODS 1 write seen before the matching BODSE state, because the two bit
        /// handlers of one register write may run in either order.
        /// </summary>
        private bool tempBODS;
        private BODSSequence seq;
        private Mode mode;
        /// <summary>
        /// Ticks left in the current BODS window: 4 after the first step and 3 after BODS is set. A
        /// value of 0 means no window is open.
        /// </summary>
        private int tickCount;

        /* other modules */
        private ClockSource clockSource;

        public SleepMode(DeviceManager deviceManager, RegisterFile file, ClockSource clockSource)
        {
            this.clockSource = clockSource;
            this.deviceManager = deviceManager;

            // SMCR is a plain register and nothing happens on a write; the mode only takes effect
            // when sleep() is called.
            file.getRegister(0x53).makeReadWriteRegister(
                delegate () { return SMCR; }, 
                delegate (byte content) { SMCR = content; }
            );
            // Only the BODS and BODSE bits of MCUCR get handlers here, and both read back from the
            // MCUCR field.
            file.getRegister(0x55).registerBitReadHandler(BODS,
                delegate(int bit) { return BitField.Get(MCUCR, bit); }
            );
            // A 0 written to BODS is ignored; only writing 1 advances the sequence.
            file.getRegister(0x55).registerBitWriteHandler(BODS,
                delegate(bool value) {
                    if (value)
                    {
                        // A first step with BODSE already set opens the 4-tick window. Control
                        // then falls into the next check, which sees BODSE still set and sets
                        // tempBODS, so a later BODSE 0 write can finish the second step.
                        if (seq == BODSSequence.AWAITING_ON_ON)
                        {
                            if (BitField.Get(MCUCR, BODSE))
                            {
                                tickCount = 4;
                                seq = BODSSequence.AWAITING_ON_OFF;
                                tempBODS = false;
                            }
                            else
                            {
                                tempBODS = true;
                            }
                        }
                        // Second step: BODS 1 with BODSE already clear sets BODS and starts the
                        // 3-tick window.
                        if (seq == BODSSequence.AWAITING_ON_OFF)
                        {
                            if (!BitField.Get(MCUCR, BODSE))
                            {
                                BitField.Set(ref MCUCR, BODS);
                                seq = BODSSequence.AWAITING_OFF_OFF;
                                tickCount = 3;
                            }
                            else
                            {
                                tempBODS = true;
                            }
                        }
                    }
                }
            );
            file.getRegister(0x55).registerBitReadHandler(BODSE,
                delegate(int bit) { return BitField.Get(MCUCR, bit); }
            );
            // BODSE is only set in the first stage and only cleared in the second; writes in other
            // stages leave it unchanged.
            file.getRegister(0x55).registerBitWriteHandler(BODSE, 
                delegate(bool value) {
                    if (value)
                    {
                        if (seq == BODSSequence.AWAITING_ON_ON)
                        {
                            // BODS was written as 1 earlier in the same sequence, so BODSE
                            // completes the pair and opens the 4-tick window.
                            if (tempBODS)
                            {
                                tickCount = 4;
                                seq = BODSSequence.AWAITING_ON_OFF;
                            }
                            BitField.Set(ref MCUCR, BODSE);
                        }
                    }
                    else
                    {
                        if (seq == BODSSequence.AWAITING_ON_OFF)
                        {
                            // Finishes the second step, setting BODS, when BODS came earlier; the
                            // BODS handler itself does not act on a 0 write.
                            if (tempBODS)
                            {
                                BitField.Set(ref MCUCR, BODS);
                                tickCount = 3;
                                seq = BODSSequence.AWAITING_OFF_OFF;
                            }

                            BitField.Clear(ref MCUCR, BODSE);
                        }
                    }
                }
            );
            ((SleepTimerClock)(clockSource.getClock(ClockSource.Clocks.clkSLEEP))).tickEvent += new AbstractClock.Tick(Tick);
        }

        /// <summary>
        /// Counts INT0 or INT1 as a wake-up source only when its two sense bits in the byte at data
        /// address 0x69 are both 0: bits 1..0 for INT0 and bits 3..2 for INT1. For example, with
        /// 0x04 a pending INT0 wakes the device but a pending INT1 does not.
        /// </summary>
        private bool checkINT0_INT1(InterruptController controller, DataMemory memory)
        {
            byte regEICRA = memory[0x69];
            if (controller.HasPending(InterruptController.InterruptVectors.INT0) && ((regEICRA & 0x3) == 0))
            {
                return true;
            }

            if (controller.HasPending(InterruptController.InterruptVectors.INT1) && ((regEICRA & 0xc) == 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false in every case, so this check never adds a wake-up source.
        /// </summary>
        private bool checkTWIAddressMatch(InterruptController controller)
        {
            return false;
        }

        private bool checkTimer2(InterruptController controller)
        {
            return controller.HasPending(InterruptController.InterruptVectors.TIMER2_COMPA) ||
                controller.HasPending(InterruptController.InterruptVectors.TIMER2_COMPB) ||
                controller.HasPending(InterruptController.InterruptVectors.TIMER2_OVF);
        }

        /// <summary>
        /// Timer2 interrupts count only while bit 5 of the byte at data address 0xb6 is set; a
        /// pending vector with that bit clear returns false.
        /// </summary>
        private bool checkTimer2Asynchronous(InterruptController controller, DataMemory memory)
        {
            if (controller.HasPending(InterruptController.InterruptVectors.TIMER2_COMPA) ||
                controller.HasPending(InterruptController.InterruptVectors.TIMER2_COMPB) ||
                controller.HasPending(InterruptController.InterruptVectors.TIMER2_OVF))
            {
                byte regASSR = memory[0xb6];
                return BitField.Get(regASSR, 5);
            }

            return false;
        }

        private bool checkSPMReady(InterruptController controller)
        {
            return controller.HasPending(InterruptController.InterruptVectors.SPM_READY);
        }

        private bool checkADC(InterruptController controller)
        {
            return controller.HasPending(InterruptController.InterruptVectors.ADC);
        }

        private bool checkWDT(InterruptController controller)
        {
            return controller.HasPending(InterruptController.InterruptVectors.WDT);
        }

        /// <summary>
        /// The sleep-timer clock driving this is not halted by sleep(), so BODS windows expire and
        /// wake-up checks continue while the CPU clock is stopped.
        /// </summary>
        public override void Tick()
        {
            byte origMCUCR = MCUCR;

            /* if required, decrement the clock counter, and deactivate BODS possibility */
            if (tickCount > 0)
            {
                tickCount--;
                // When the window runs out, both bits are cleared and the sequence starts over.
                // For example, after the first step sets the count to 4, the fourth Tick without a
                // second step resets it.
                if(tickCount == 0) {
                    BitField.Clear(ref MCUCR, BODS);
                    BitField.Clear(ref MCUCR, BODSE);
                    seq = SleepMode.BODSSequence.AWAITING_ON_ON;
                    tempBODS = false;
                }
            }

            bool wakeup = false;
            InterruptController controller = (InterruptController) (deviceManager[DeviceManager.Devices.INTERRUPTCONTROLLER]);
            DataMemory memory = (DataMemory)(deviceManager[DeviceManager.Devices.DATA_MEMORY]);
            // ACTIVE matches no case, so wakeup stays false until sleep() has stored a sleep mode.
            switch (mode)
            {
                case Mode.IDLE:
                    // Every enabled interrupt wakes the chip from IDLE.
                    wakeup = controller.GetFirstPending() != InterruptController.InterruptVectors.NONE;
                    break;
                case Mode.ADC_NOISE_REDUCTION:
                    wakeup = checkINT0_INT1(controller, memory) ||
                        checkTWIAddressMatch(controller) ||
                        checkTimer2Asynchronous(controller, memory) ||
                        checkSPMReady(controller) ||
                        checkADC(controller) ||
                        checkWDT(controller);
                    break;
                case Mode.POWER_DOWN:
                    wakeup = checkINT0_INT1(controller, memory) ||
                        checkTWIAddressMatch(controller) ||
                        checkWDT(controller);
                    break;
                case Mode.POWER_SAVE:
                    wakeup = checkINT0_INT1(controller, memory) ||
                        checkTWIAddressMatch(controller) ||
                        checkTimer2(controller) ||
                        checkWDT(controller);
                    break;
                case Mode.STANDBY:
                    wakeup = checkINT0_INT1(controller, memory) ||
                        checkTWIAddressMatch(controller) ||
                        checkWDT(controller);
                    break;
                case Mode.EXTENDED_STANDBY:
                    wakeup = checkINT0_INT1(controller, memory) ||
                        checkTWIAddressMatch(controller) ||
                        checkTimer2(controller) ||
                        checkWDT(controller);
                    break;
            }

            if (wakeup)
            {
                this.wakeup();
            }

            // Only changes made during this Tick, such as a window expiring, are compared here;
            // data memory is told about them at address 0x55.
            if (origMCUCR != MCUCR)
            {
                memory.IndicateRegisterChange(0x55);
            }
        }

        /// <summary>
        /// Does nothing unless SE is set. Which clocks are halted depends on the mode: POWER_DOWN
        /// and STANDBY halt the same five, and POWER_SAVE and EXTENDED_STANDBY halt the same four.
        /// </summary>
        public void sleep()
        {
            if (BitField.Get(SMCR, SE))
            {
                switch ((Mode)SMCR)
                {
                    case Mode.IDLE:
                        Logger.Add("sleep: IDLE mode");
                        /* stop clkCPU, clkFLASH */
                        clockSource.getClock(ClockSource.Clocks.clkCPU).halt();
                        clockSource.getClock(ClockSource.Clocks.clkFLASH).halt();
                        break;
                    case Mode.ADC_NOISE_REDUCTION:
                        Logger.Add("sleep: ADC noise reduction");
                        /* stop clkCPU, clkFLASH, clkIO */
                        clockSource.getClock(ClockSource.Clocks.clkCPU).halt();
                        clockSource.getClock(ClockSource.Clocks.clkFLASH).halt();
                        clockSource.getClock(ClockSource.Clocks.clkIO).halt();
                        break;
                    case Mode.POWER_DOWN:
                        Logger.Add("sleep: power down");
                        /* stop clkCPU, clkFLASH, clkIO, clkASY, clkADC */
                        clockSource.getClock(ClockSource.Clocks.clkCPU).halt();
                        clockSource.getClock(ClockSource.Clocks.clkFLASH).halt();
                        clockSource.getClock(ClockSource.Clocks.clkIO).halt();
                        clockSource.getClock(ClockSource.Clocks.clkASY).halt();
                        clockSource.getClock(ClockSource.Clocks.clkADC).halt();
                        break;
                    case Mode.POWER_SAVE:
                        Logger.Add("sleep: power save");
                        /* stop clkCPU, clkFLASH, clkIO, clkADC */
                        clockSource.getClock(ClockSource.Clocks.clkCPU).halt();
                        clockSource.getClock(ClockSource.Clocks.clkFLASH).halt();
                        clockSource.getClock(ClockSource.Clocks.clkIO).halt();
                        clockSource.getClock(ClockSource.Clocks.clkADC).halt();
                        break;
                    case Mode.STANDBY:
                        Logger.Add("sleep: standby");
                        /* stop clkCPU, clkFLASH, clkIO, clkASY, clkADC */
                        clockSource.getClock(ClockSource.Clocks.clkCPU).halt();
                        clockSource.getClock(ClockSource.Clocks.clkFLASH).halt();
                        clockSource.getClock(ClockSource.Clocks.clkIO).halt();
                        clockSource.getClock(ClockSource.Clocks.clkASY).halt();
                        clockSource.getClock(ClockSource.Clocks.clkADC).halt();
                        break;
                    case Mode.EXTENDED_STANDBY:
                        Logger.Add("sleep: external standby");
                        /* stop clkCPU, clkFLASH, clkIO, clkADC */
                        clockSource.getClock(ClockSource.Clocks.clkCPU).halt();
                        clockSource.getClock(ClockSource.Clocks.clkFLASH).halt();
                        clockSource.getClock(ClockSource.Clocks.clkIO).halt();
                        clockSource.getClock(ClockSource.Clocks.clkADC).halt();
                        break;
                }

                // Stored after the clocks are halted, so Tick checks wake-up sources for this mode
                // from its next call on.
                mode = (Mode)(SMCR);
            }
        }

        /// <summary>
        /// The clocks resumed follow the current SMCR contents rather than the stored mode, and for
        /// each value they match the set that sleep() halts.
        /// </summary>
        public void wakeup()
        {
            switch ((Mode) SMCR)
            {
                case Mode.IDLE:
                    /* resume the halted clocks */
                    clockSource.getClock(ClockSource.Clocks.clkCPU).resume();
                    clockSource.getClock(ClockSource.Clocks.clkFLASH).resume();
                    break;
                case Mode.ADC_NOISE_REDUCTION:
                    /* resume the halted clocks */
                    clockSource.getClock(ClockSource.Clocks.clkCPU).resume();
                    clockSource.getClock(ClockSource.Clocks.clkFLASH).resume();
                    clockSource.getClock(ClockSource.Clocks.clkIO).resume();
                    break;
                case Mode.POWER_DOWN:
                    /* resume the halted clocks */
                    clockSource.getClock(ClockSource.Clocks.clkCPU).resume();
                    clockSource.getClock(ClockSource.Clocks.clkFLASH).resume();
                    clockSource.getClock(ClockSource.Clocks.clkIO).resume();
                    clockSource.getClock(ClockSource.Clocks.clkASY).resume();
                    clockSource.getClock(ClockSource.Clocks.clkADC).resume();
                    break;
                case Mode.POWER_SAVE:
                    /* resume the halted clocks */
                    clockSource.getClock(ClockSource.Clocks.clkCPU).resume();
                    clockSource.getClock(ClockSource.Clocks.clkFLASH).resume();
                    clockSource.getClock(ClockSource.Clocks.clkIO).resume();
                    clockSource.getClock(ClockSource.Clocks.clkADC).resume();
                    break;
                case Mode.STANDBY:
                    /* resume the halted clocks */
                    clockSource.getClock(ClockSource.Clocks.clkCPU).resume();
                    clockSource.getClock(ClockSource.Clocks.clkFLASH).resume();
                    clockSource.getClock(ClockSource.Clocks.clkIO).resume();
                    clockSource.getClock(ClockSource.Clocks.clkASY).resume();
                    clockSource.getClock(ClockSource.Clocks.clkADC).resume();
                    break;
                case Mode.EXTENDED_STANDBY:
                    /* resume the halted clocks */
                    clockSource.getClock(ClockSource.Clocks.clkCPU).resume();
                    clockSource.getClock(ClockSource.Clocks.clkFLASH).resume();
                    clockSource.getClock(ClockSource.Clocks.clkIO).resume();
                    clockSource.getClock(ClockSource.Clocks.clkADC).resume();
                    break;
            }

            // ACTIVE stops further wake-up checks in Tick until sleep() is called again.
            mode = Mode.ACTIVE;
            Logger.Add("woke up from sleep");
        }

        /// <summary>
        /// Resumes all five clocks whatever the mode; the mode field, the BODS stage and the window
        /// count are not reset here.
        /// </summary>
        public override void Reset()
        {
            SMCR = 0;
            MCUCR = 0;
            clockSource.getClock(ClockSource.Clocks.clkCPU).resume();
            clockSource.getClock(ClockSource.Clocks.clkFLASH).resume();
            clockSource.getClock(ClockSource.Clocks.clkIO).resume();
            clockSource.getClock(ClockSource.Clocks.clkASY).resume();
            clockSource.getClock(ClockSource.Clocks.clkADC).resume();
        }
    }
}
