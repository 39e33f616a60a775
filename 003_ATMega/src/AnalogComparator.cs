/*
 * Emulates the analog comparator. The constructor binds the ACSR bits at 0x50, the ACME bit at
 * 0x7B and DIDR1 at 0x7F to fields here, and subscribes Tick to the asynchronous timer clock. Each
 * enabled tick reads the two input pins in millivolts and compares the chosen positive input
 * against AIN1 into ACO. It then sets ACI on the edge that ACIS1:0 selects, raises the ANALOG_COMP
 * interrupt when ACI and ACIE are both set, and reports any ACSR change to data memory.
 */
using emulare;

namespace ATMega
{
    public class AnalogComparator : ClockedAVRDevice
    {
        //ADCSRB - ADC_Control_and_Status_Register_B
        const int ACME = 6;
        //ACSR- AnalogComparatorControlRegister
        const int ACD = 7;
        const int ACBG = 6;
        const int ACO = 5;
        const int ACI = 4;
        const int ACIE = 3;
        const int ACIC = 2;
        const int ACIS1 = 1;
        const int ACIS0 = 0;
        //DIDR1 - ADC/ACMP-PinDigitalInputDisableRegister
        const int AIN1D = 1;
        const int AIN0D = 0;
        #region Registers
        byte ADCSRB;
        /// <summary>
        /// Public, and written both by the register handlers and by Tick.
        /// </summary>
        public byte ACSR;
        byte DIDR1;
        #endregion

        /// <summary>
        /// Pin voltages in whole millivolts from the last enabled Tick, truncated; for example,
        /// 2.3456 V becomes 2345.
        /// </summary>
        public int AIN0
        {
            get; set;
        }
        public int AIN1
        {
            get; set;
        }
        /// <summary>
        /// Used in place of AIN0 when ACBG is set and compared as is against the millivolt AIN1
        /// value; nothing in this class assigns it.
        /// </summary>
        public int bandgap
        {
            get; set;
        }

        readonly DataMemory memory;
        readonly InterruptController controller;
        readonly ATMegaPins pins;

        public AnalogComparator(DeviceManager deviceManager, RegisterFile f, ClockSource clockSource, ATMegaPins pins)
        {
            this.deviceManager = deviceManager;
            this.pins = pins;
            memory = (DataMemory)deviceManager[DeviceManager.Devices.DATA_MEMORY];
            controller = (InterruptController)deviceManager[DeviceManager.Devices.INTERRUPTCONTROLLER];
            // ADCSRB
            f.getRegister(0x7B).registerBitReadHandler(ACME, _ => BitField.Get(ADCSRB, ACME));
            f.getRegister(0x7B).registerBitWriteHandler(ACME, (_, value) => BitField.Set(ref ADCSRB, ACME, value));
            // ACSR
            f.getRegister(0x50).registerBitReadHandler(ACD, () => BitField.Get(ACSR, ACD));
            f.getRegister(0x50).registerBitWriteHandler(ACD, content => BitField.Set(ref ACSR, ACD, content));
            f.getRegister(0x50).registerBitReadHandler(ACBG, () => BitField.Get(ACSR, ACBG));
            f.getRegister(0x50).registerBitWriteHandler(ACBG, content => BitField.Set(ref ACSR, ACBG, content));
            f.getRegister(0x50).registerBitReadHandler(ACO, () => BitField.Get(ACSR, ACO));
            // ACO gets a read handler only, so program writes leave it unchanged and Tick alone
            // sets it.
            f.getRegister(0x50).registerBitReadHandler(ACI, () => BitField.Get(ACSR, ACI));
            // Writing a one clears ACI; writing a zero does nothing.
            f.getRegister(0x50).registerBitWriteHandler(ACI, content =>
            {
                if (content == true)
                {
                    BitField.Clear(ref ACSR, ACI);
                }
            });
            f.getRegister(0x50).registerBitReadHandler(ACIE, () => BitField.Get(ACSR, ACIE));
            f.getRegister(0x50).registerBitWriteHandler(ACIE, content => BitField.Set(ref ACSR, ACIE, content));
            f.getRegister(0x50).registerBitReadHandler(ACIC, () => BitField.Get(ACSR, ACIC));
            f.getRegister(0x50).registerBitWriteHandler(ACIC, content => BitField.Set(ref ACSR, ACIC, content));
            f.getRegister(0x50).registerBitReadHandler(ACIS1, () => BitField.Get(ACSR, ACIS1));
            f.getRegister(0x50).registerBitWriteHandler(ACIS1, content => BitField.Set(ref ACSR, ACIS1, content));
            f.getRegister(0x50).registerBitReadHandler(ACIS0, () => BitField.Get(ACSR, ACIS0));
            f.getRegister(0x50).registerBitWriteHandler(ACIS0, content => BitField.Set(ref ACSR, ACIS0, content));
            // DIDR1
            f.getRegister(0x7F).makeReadWriteRegister(() => DIDR1, 0b_0000_0011, content => { DIDR1 = content; }, 0b_0000_0011);
            ((AsyncTimerClock)clockSource.getClock(ClockSource.Clocks.clkASY)).tickEvent += Tick;
        }

        public override void Tick()
        {
            // With ACD set the tick returns before sampling, so ACO, ACI and the interrupt keep
            // their last state.
            if (BitField.Get(ACSR, ACD))
            {
                // Disabled
                return;
            }
            // Snapshot used for the edge detection and for the change notification at the end.
            byte prevACSR = ACSR;
            // The inputs are read in millivolts from AIN0 (PD6) and AIN1 (PD7).
            AIN0 = (int)(pins.GetVoltage(ATMegaPins.Pins.AIN0) * 1000);
            AIN1 = (int)(pins.GetVoltage(ATMegaPins.Pins.AIN1) * 1000);
            int signal1, signal2;
            if (BitField.Get(ADCSRB, ACME))
            {
                byte ADCSRA = memory[0x7A];
                if (!(BitField.Get(ADCSRA, 6)))
                {
                    signal2 = AIN1;
                }
                else
                {
                    signal2 = AIN1;
                }
            }
            else
            {
                signal2 = AIN1;
            }
            // Bit 6 is ACBG: when it is set, the bandgap value replaces AIN0 as the positive
            // input.
            if (BitField.Get(ACSR, 6))
            {
                signal1 = bandgap;
            }
            else
            {
                signal1 = AIN0;
            }
            // Equal inputs give ACO 0; for example, 2500 mV against 2499 mV gives 1.
            BitField.Set(ref ACSR, ACO, signal1 > signal2);
            // Edge detection
            switch (ACSR & 0b_0000_0011)
            {
                case 0:
                    if (BitField.Get(prevACSR, ACO) != BitField.Get(ACSR, ACO))
                    {
                        BitField.Set(ref ACSR, ACI);
                    }
                    break;
                case 2:
                    if ((BitField.Get(prevACSR, ACO) == true) && (BitField.Get(ACSR, ACO) == false))
                    {
                        BitField.Set(ref ACSR, ACI);
                    }
                    break;
                case 3:
                    if ((BitField.Get(prevACSR, ACO) == false) && (BitField.Get(ACSR, ACO) == true))
                    {
                        BitField.Set(ref ACSR, ACI);
                    }
                    break;
            }
            // SetPending repeats on each tick while ACI and ACIE stay set; the clearer handed to
            // the controller clears ACI for this vector.
            if (BitField.Get(ACSR, ACI) && (BitField.Get(ACSR, ACIE)))
            {
                controller.SetPending(InterruptController.InterruptVectors.ANALOG_COMP);
                controller.setIntVecClearer(InterruptController.InterruptVectors.ANALOG_COMP, () =>
                {
                    BitField.Clear(ref ACSR, ACI);
                });
            }
            // Only a changed ACSR byte is reported to memory.
            if (prevACSR != ACSR)
            {
                memory.IndicateRegisterChange(0x50);
            }
        }
        public override void Reset()
        {
            // AIN0, AIN1 and bandgap keep their values across a reset.
            ADCSRB = 0x00;
            ACSR = 0x00;
            DIDR1 = 0x00;
        }
    }
}
