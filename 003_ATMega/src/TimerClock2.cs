using emulare;

namespace ATMega
{
    /// <summary>
    /// Second 8-bit timer/counter; ticks from the IO clock when AS2 is clear, or from TOSC1 (PB6)
    /// edges when AS2 and EXCLK are both set.
    /// </summary>
    public class TimerClock2 : ClockedAVRDevice
    {
        /////////////////////////////////////////////////////////////////////
        //                              constants
        //

        public enum WGMode
        {
            NORMAL=0,
            PWM_PHASE_CORRECT=1,
            CTC=2,
            FAST_PWM=3,
            PWM_PHASE_CORRECT_REGISTER=5,
            FAST_PWM_REGISTER=7
        };

        // TCCR2A
        const int COM2A1=7;
        const int COM2A0=6;
        const int COM2B1=5;
        const int COM2B0=4;
        const int WGM21=1;
        const int WGM20 = 0;

        // TCCR2B
        internal const int FOC2A = 7;
        internal const int FOC2B = 6;
        internal const int WGM22 = 3;
        internal const int CS22 = 2;
        internal const int CS21 = 1;
        internal const int CS20 = 0;

        // TIMSK2
        const int OCIE2B = 2;
        const int OCIE2A = 1;
        const int TOIE2 = 0;

        // TIFR2
        internal const int OCF2B   = 2;
        internal const int OCF2A   = 1;
        internal const int TOV2 = 0;

        //  ASSR
        const int EXCLK = 6;
        const int AS2 = 5;
        const int TCN2UB = 4;
        const int OCR2AUB = 3;
        const int OCR2BUB = 2;
        const int TCR2AUB = 1;
        const int TCR2BUB = 0;

        // GTCCR
        const int TSM = 7;
        const int PSRASY = 1;
        const int PSRSYNC = 0;

        // PRR
        const int PRTIM2 = 6;

        ////////////////////////////////////////////////////////////////////
        //                              private data
        //

        // variables simulating the timer
        //
        private int tickCounter;
        private static readonly int[] Prescalers = { 0, 1, 8, 32, 64, 128, 256, 1024 };

        // registers
        //
        private byte TCCR2A;
        private byte TCCR2B;
        private byte TCNT2;
        private byte OCR2A_DB;
        private byte OCR2B_DB;
        private byte OCR2A;
        private byte OCR2B;
        private byte TIMSK2;
        private byte TIFR2;
        private byte ASSR;
        private byte GTCCR;
        private byte PRR;

        // dependencies
        //
        private IOPorts ports;
        private InterruptController controller;
        private DataMemory memory;
        private ATMegaPins pins;

        ////////////////////////////////////////////////////////////////////
        //                              private methods
        //

        private WGMode GetWFGMode()
        {
            // Builds the 3-bit mode from WGM22:WGM21:WGM20, so e.g. WGM22=1, WGM21=1, WGM20=1
            // gives 7, FAST_PWM_REGISTER. Values 4 and 6 have no WGMode member.
            int mode = 0;

            if (BitField.Get(TCCR2A, WGM20))
                BitField.Set(ref mode, 0);
            if (BitField.Get(TCCR2A, WGM21))
                BitField.Set(ref mode, 1);
            if (BitField.Get(TCCR2B, WGM22))
                BitField.Set(ref mode, 2);

            return (WGMode)mode;
        }  

        ////////////////////////////////////////////////////////////////////
        //                              constructors
        //

        public TimerClock2(DeviceManager deviceManager, RegisterFile f, ClockSource clockSource, ATMegaPins pins)
        {
           // setup
           //
           this.deviceManager = deviceManager;
           this.pins = pins;
           ports = (IOPorts)deviceManager[DeviceManager.Devices.IO_PORTS];
           controller = (InterruptController) deviceManager[DeviceManager.Devices.INTERRUPTCONTROLLER];
           memory = (DataMemory)deviceManager[DeviceManager.Devices.DATA_MEMORY];

           // regsiters
           //
           f.getRegister(0xB0).makeReadWriteRegister(
              () => { return TCCR2A; },
              0xf3,
              (content) => { TCCR2A = content; },
              0xf3);

           // The bit handlers on 0xB1 read and write TCCR2B, so COM2A1 and COM2A0 here stand for
           // bit positions 7 and 6 of TCCR2B, which match FOC2A and FOC2B. They always read as
           // zero and are stored only in NORMAL or CTC mode.
           f.getRegister(0xB1).registerBitReadHandler(COM2A1, (bit) => { return false; });
           f.getRegister(0xB1).registerBitWriteHandler(COM2A1, (bit, value) =>
           {
               if (GetWFGMode() == WGMode.CTC || GetWFGMode() == WGMode.NORMAL)
                   BitField.Set(ref TCCR2B, bit, value);
           });
           f.getRegister(0xB1).registerBitReadHandler(COM2A0, (bit) => { return false; });
           f.getRegister(0xB1).registerBitWriteHandler(COM2A0, (bit, value) =>
           {
               if (GetWFGMode() == WGMode.CTC || GetWFGMode() == WGMode.NORMAL)
                   BitField.Set(ref TCCR2B, bit, value);
           });
           // Bits 0..3 of 0xB1 (CS20..CS22 and WGM22) pass straight through to TCCR2B.
           for (int i = 0; i < 4; i++)
           {
               f.getRegister(0xB1).registerBitReadHandler(i, (bit) => { return BitField.Get(TCCR2B, bit); });
               // A write of the clock select restarts the prescaler, as in timers 0 and 1.
               f.getRegister(0xB1).registerBitWriteHandler(i, (bit, value) => { BitField.Set(ref TCCR2B, bit, value); if (bit < 3) tickCounter = 0xffff; });
           }

            // CPU writes to 0x0B3 and 0x0B4 land in the double buffers; the waveform builder
            // decides when OCR2A and OCR2B take those values.
            f.getRegister(0xB2).makeReadWriteRegister(
               () => { return TCNT2; },
               (content) => { TCNT2 = content; });
            f.getRegister(0xB3).makeReadWriteRegister(
               () => { return OCR2A_DB; },
               (content) => { OCR2A_DB = content; });
            f.getRegister(0xB4).makeReadWriteRegister(
               () => { return OCR2B_DB; },
               (content) => { OCR2B_DB = content; });

            f.getRegister(0x70).makeReadWriteRegister(
               () => { return TIMSK2; },
               0x7,
               (content) => { TIMSK2 = content; },
               0x7);
            // Registered as an interrupt flag register rather than a plain read-write register, so
            // writes go through that register's own rules; only the low three flag bits are
            // mapped.
            f.getRegister(0x37).makeInterruptFlagRegister(
               () => { return TIFR2; },
               0x7,
               (content) => { TIFR2 = content; },
               0x7);


            // Only EXCLK and AS2 are writable; the update-busy bits of ASSR can only be read.
            f.getRegister(0xB6).registerBitReadHandler(EXCLK, (bit) => { return BitField.Get(ASSR, bit); });
            f.getRegister(0xB6).registerBitWriteHandler(EXCLK, (bit, value) => { BitField.Set(ref ASSR, bit, value); });
            f.getRegister(0xB6).registerBitReadHandler(AS2, (bit) => { return BitField.Get(ASSR, bit); });
            f.getRegister(0xB6).registerBitWriteHandler(AS2, (bit, value) => { BitField.Set(ref ASSR, bit, value); });
            f.getRegister(0xB6).registerBitReadHandler(TCN2UB, (bit) => { return BitField.Get(ASSR, bit); });
            f.getRegister(0xB6).registerBitReadHandler(OCR2AUB, (bit) => { return BitField.Get(ASSR, bit); });
            f.getRegister(0xB6).registerBitReadHandler(OCR2BUB, (bit) => { return BitField.Get(ASSR, bit); });
            f.getRegister(0xB6).registerBitReadHandler(TCR2AUB, (bit) => { return BitField.Get(ASSR, bit); });
            f.getRegister(0xB6).registerBitReadHandler(TCR2BUB, (bit) => { return BitField.Get(ASSR, bit); });

            f.getRegister(0x43).registerBitReadHandler(PSRASY, (bit) => { return BitField.Get(GTCCR, PSRASY); });
            f.getRegister(0x43).registerBitWriteHandler(PSRASY, (bit, value) => { BitField.Set(ref GTCCR, PSRASY, value); });
            f.getRegister(0x43).registerBitReadHandler(PSRSYNC, () => { return BitField.Get(GTCCR, PSRSYNC); });
            f.getRegister(0x43).registerBitWriteHandler(PSRSYNC, (content) => { BitField.Set(ref GTCCR, PSRSYNC, content); });
            f.getRegister(0x43).registerBitReadHandler(TSM, () => { return BitField.Get(GTCCR, TSM); });
            // TSM reads from GTCCR but writes to it are discarded, so it stays at its reset value.
            f.getRegister(0x43).registerBitWriteHandler(TSM, (content) => { });

            f.getRegister(0x64).registerBitReadHandler(PRTIM2, () => { return BitField.Get(PRR, PRTIM2); });
            f.getRegister(0x64).registerBitWriteHandler(PRTIM2, (content) => { BitField.Set(ref PRR, PRTIM2, content); });

            // get clock events (the device synchronous clock)
            //
            ((IOClock)clockSource.getClock(ClockSource.Clocks.clkIO)).tickEvent += Tick;

            // add pin change handlers
            //
            pins.AddHandler(ATMegaPins.Pins.PB6, TOSC1Change);
        }

        /// <summary>
        /// OCR2A_DB, OCR2B_DB, PRR and tickCounter keep their values across a reset.
        /// </summary>
        public override void Reset()
        {
            TCCR2A = 0;
            TCCR2B = 0;
            TCNT2 = 0;
            OCR2A = 0;
            OCR2B = 0;
            TIMSK2 = 0;
            TIFR2 = 0;
            ASSR = 0;
            GTCCR = 0;
        }    
        /////////////////////////////////////////////////////////////////////
        //                              public clock functions
        //

        // this is ticked by the device synchronous clock
        //
        // it simulates the 8 bit timer by counting up to 0xff,
        // overflowing to zero, generating interrupts for COMPA, COMPB,
        // and overflow
        //
        // it also evaluates wafeform generation and PWM
        //
        // notice that updating the values of the registers is 
        // NOT reflected in the registers themselves but in the
        // doublebuffers OCR2A_DB and OCR2B_DB - they are updated
        // synchronously in application code as defined in 
        // waveform generator implementations
        //
        private void TimerTick()
        {
            // bit helper variables
            //
            bool OCA, OCB;

            // if the timer is switched off, we're done here
            //
            if (BitField.Get(PRR, PRTIM2))
                return;

            // get values of registers we need here; we need them
            // only to decide if a register was changed, and if so,
            // notify the memory manager of the change
            //
            byte oTCCR2A = TCCR2A;
            byte oTCCR2B = TCCR2B;
            byte oTCNT2 = TCNT2;
            byte oOCR2A = OCR2A;
            byte oOCR2B = OCR2B;
            byte oTIMSK2 = TIMSK2;
            byte oTIFR2 = TIFR2;

            // get the pin registers
            //
            emulare.PowerLevel oc2, oc0;
            // Read the current pin levels first so the waveform builder can change them from their
            // present state.
            oc2 = pins[ATMegaPins.Pins.PB3];
            oc0 = pins[ATMegaPins.Pins.PD3];

            // setting the compare match flags
            //
            if (TCNT2 == OCR2A)
                BitField.Set(ref TIFR2, OCF2A);
            if (TCNT2 == OCR2B)
                BitField.Set(ref TIFR2, OCF2B );
            
            // setting and getting variables for pin modifications
            //
            WGMode mode;

            mode = GetWFGMode();

            // building up the next timer period
            //
            WafeFormBuilder2.Instance()[mode].Tick(
                TCCR2A, 
                ref TCCR2B, 
                ref TCNT2, 
                OCR2A_DB, 
                OCR2B_DB, 
                ref OCR2A, 
                ref OCR2B, 
                ref TIFR2,
                ref oc2, 
                out OCA, 
                ref oc0, 
                out OCB);

            // The pin is driven only if the builder reports a change on that output and its port
            // bit is an output.
            if (OCA && ports.GetDirection(IOPorts.Port.B, 3) == IOPorts.Direction.OUTPUT)
                pins[ATMegaPins.Pins.PB3] = oc2;

            if (OCB && ports.GetDirection(IOPorts.Port.D, 3) == IOPorts.Direction.OUTPUT)
                pins[ATMegaPins.Pins.PD3] = oc0;

            // generate interrupts
            //
            if (BitField.Get(TIMSK2, OCIE2B) && BitField.Get(TIFR2, OCF2B))
            {
                controller.SetPending(InterruptController.InterruptVectors.TIMER2_COMPB);
                // The clearer runs when the controller serves the vector and clears the flag, so
                // the interrupt is not raised again.
                controller.setIntVecClearer(InterruptController.InterruptVectors.TIMER2_COMPB, () => { BitField.Clear(ref TIFR2, OCF2B); });
            }
            if (BitField.Get(TIMSK2, OCIE2A) && BitField.Get(TIFR2, OCF2A))
            {
                controller.SetPending(InterruptController.InterruptVectors.TIMER2_COMPA);
                controller.setIntVecClearer(InterruptController.InterruptVectors.TIMER2_COMPA, () => { BitField.Clear(ref TIFR2, OCF2A); });
            }
            if (BitField.Get(TIMSK2, TOIE2) && BitField.Get(TIFR2, TOV2))
            {
                controller.SetPending(InterruptController.InterruptVectors.TIMER2_OVF);
                controller.setIntVecClearer(InterruptController.InterruptVectors.TIMER2_OVF, () => { BitField.Clear(ref TIFR2, TOV2); });
            }

            // notify memory of writes
            //
            if (oTCCR2A != TCCR2A)
                memory.IndicateRegisterChange(0xb0);

            if (oTCCR2B != TCCR2B)
                memory.IndicateRegisterChange(0xb1);

            if (oTCNT2 != TCNT2)
                memory.IndicateRegisterChange(0xb2);

            if (oOCR2A != OCR2A)
                memory.IndicateRegisterChange(0xb3);

            if (oOCR2B != OCR2B)
                memory.IndicateRegisterChange(0xb4);

            if (oTIMSK2 != TIMSK2)
                memory.IndicateRegisterChange(0x70);

            if (oTIFR2 != TIFR2)
                memory.IndicateRegisterChange(0x37);
        }

        // called when the oscillator pin changes
        //
        private void TOSC1Change(emulare.PowerLevel before, emulare.PowerLevel after)
        {
            // if we're not in asynchronous mode, we're done here
            //
            if (!BitField.Get(ASSR, AS2))
                return;

            // if the external clock is not enabled, we're done here
            //
            if (!BitField.Get(ASSR, EXCLK))
                return;

            // the timer counts the rising edges only
            //
            if (after != emulare.PowerLevel.High)
                return;

            // do a timer tick
            //
            TimerTick();
        }

        // this Tick function is called by the device synchronous clock
        //
        public override void Tick()
        {
            // if we're not in synchronous mode, we're done here
            //
            if (BitField.Get(ASSR, AS2))
                return;

            // this looks at the CS2x register bits
            //
            // 0 is the signal to turn off, so we're done if 
            // the device isn't configured
            //
            // 1 means act in every cpu clock tick
            //
            // 2..7 use prescalers of 8,32,64,128,256,1024
            //
            // see page 103 in the ebook for these
            //
            int select = TCCR2B & 0x7;
            if (select == 0)
                return;

            if (select == 1)
            {
                TimerTick();
            }
            else
            {
                // 0xffff marks a counter that has not been loaded with this divisor yet; it
                // then counts down from the divisor, and a timer tick occurs each time it
                // reaches zero. Example: with divisor 8 the counter is 8 after loading and
                // falls to 0 at the eighth IO tick.
                if (tickCounter == 0xffff)
                    tickCounter = Prescalers[select];

                if (tickCounter == 0)
                {
                    TimerTick();
                    tickCounter = Prescalers[select];
                }
            }

            // The decrement also runs for select 1, so tickCounter keeps falling there; a later switch
            // to a prescaler is a clock-select write, which reloads it.
            tickCounter--;
        }
    }
}
