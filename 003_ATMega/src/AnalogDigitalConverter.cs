/*
 * Emulates the 10-bit ADC. The constructor binds ADMUX, ADCSRA, ADCL, ADCH, the ADTS bits of
 * ADCSRB, DIDR0 and the PRADC bit of PRR to fields here, and subscribes Tick to the ADC clock.
 * Tick divides that clock by the ADPS prescaler, and on each prescaled step it either counts down
 * a running conversion or checks the start conditions: ADSC, free running, or a rising flag in
 * another peripheral's register chosen by ADTS. A start samples the selected input at once. The
 * result reaches ADCH:ADCL, with ADIF set and ADSC cleared, 13 steps later, or 25 for the first
 * start after ADEN is turned on.
 */
using emulare;

namespace ATMega
{
    public class AnalogDigitalConverter : ClockedAVRDevice
    {
        //ADMUX - ADC_Multiplexer_Selection_Register
        const int REFS1 = 7;
        const int REFS0 = 6;
        const int ADLAR = 5;
        const int MUX3 = 3;
        const int MUX2 = 2;
        const int MUX1 = 1;
        const int MUX0 = 0;
        //ADCSRA - ADC_Control_and_Status_Register_A
        const int ADEN = 7;
        const int ADSC = 6;
        const int ADATE = 5;
        const int ADIF = 4;
        const int ADIE = 3;
        const int ADPS2 = 2;
        const int ADPS1 = 1;
        const int ADPS0 = 0;
        //ADCSRB - ADC_Control_and_Status_Register_B
        const int ADTS2 = 2;
        const int ADTS1 = 1;
        const int ADTS0 = 0;
        //DIDR0 - Digital_Input_Disable_Register_0
        const int ADC5D = 5;
        const int ADC4D = 4;
        const int ADC3D = 3;
        const int ADC2D = 2;
        const int ADC1D = 1;
        const int ADC0D = 0;
        //PRR - Power_Reduction_Register
        const int PRADC = 0;
        #region Registers
        byte ADMUX;
        byte ADCSRA;
        byte ADCL;
        byte ADCH;
        byte ADCSRB;
        byte DIDR0;
        byte PRR;
        #endregion

        /// <summary>
        /// Set by an ADEN 0-to-1 write and consumed by the next start, which then takes 25 steps
        /// instead of 13.
        /// </summary>
        private bool ADENTurnedOn;
        /// <summary>
        /// Used as the mux value for channel 8 and scaled like a voltage; only SetTemperature
        /// assigns it.
        /// </summary>
        private float Temperature;
        /// <summary>
        /// Latched once free-running mode sees ADSC, so later conversions restart without ADSC. It
        /// is cleared whenever ADATE is off or another trigger source is chosen.
        /// </summary>
        private bool prevAutoTriggered;

        readonly DataMemory memory;
        readonly InterruptController controller;
        readonly ATMegaPins pins;
        /// <summary>
        /// Indexed by MUX3:0 values 0 to 5.
        /// </summary>
        readonly ATMegaPins.Pins[] ADCPins = new[] { ATMegaPins.Pins.PC0, ATMegaPins.Pins.PC1, ATMegaPins.Pins.PC2, ATMegaPins.Pins.PC3, ATMegaPins.Pins.PC4, ATMegaPins.Pins.PC5 };
        /// <summary>
        /// ADC clock ticks since the last prescaled step.
        /// </summary>
        private int prescalerCount;
        private bool awaitingConversion;
        private int conversionTicks;
        /// <summary>
        /// Result computed when the conversion starts and held until conversionTicks reaches zero.
        /// </summary>
        private ushort conversionValue;
        /// <summary>
        /// Flag states for ADTS values 1 to 7, refreshed on each idle step; index 0 is unused
        /// because ADTS 0 means free running.
        /// </summary>
        readonly bool[] IntStates = new bool[8];
        /// <summary>
        /// State of the selected source flag at the previous idle step, so that a start happens
        /// only on a 0-to-1 change.
        /// </summary>
        private bool ActiveIntState;

        public void SetTemperature(float temp)
        {
            Temperature = temp;
        }
        /// <summary>
        /// Splits a 10-bit result into ADCH and ADCL. Left adjusted, 1023 becomes 0xFFC0, giving
        /// high 0xFF and low 0xC0; right adjusted, it gives high 0x03 and low 0xFF.
        /// </summary>
        private void MakeADCValue(ushort value, out byte high, out byte low)
        {
            if (BitField.Get(ADMUX, ADLAR))
            {
                value <<= 6;
                high = (byte)(value >> 8);
            }
            else
            {
                high = (byte)((value & 0b_0000_0011_0000_0000) >> 8);
            }
            low = (byte)(value & 0b_0000_0000_1111_1111);
        }
        /// <summary>
        /// Inverse of MakeADCValue under the current ADLAR, so changing ADLAR after a conversion
        /// changes what this returns for the same bytes. Example: left-adjusted bytes 0xFF and 0xC0
        /// give 0xFFC0 &gt;&gt; 6 = 1023.
        /// </summary>
        public ushort GetADCValue()
        {
            if (BitField.Get(ADMUX, ADLAR))
            {
                return (ushort)(((ADCH << 8) | ADCL) >> 6);
            }
            else
            {
                return (ushort)(((ADCH & 0b_0000_0011) << 8) | ADCL);
            }
        }
        /// <summary>
        /// The layout follows ADLAR at the moment the result is written, not when the conversion
        /// started.
        /// </summary>
        private void WriteADC(ushort value)
        {
            MakeADCValue(value, out byte AdcHValue, out ADCL);
            ADCH = AdcHValue;
        }

        public AnalogDigitalConverter(DeviceManager deviceManager, RegisterFile f, ClockSource clockSource, ATMegaPins pins)
        {
            this.pins = pins;
            this.deviceManager = deviceManager;
            memory = (DataMemory)deviceManager[DeviceManager.Devices.DATA_MEMORY];
            controller = (InterruptController)deviceManager[DeviceManager.Devices.INTERRUPTCONTROLLER];
            // ADMUX
            f.getRegister(0x7C).makeReadWriteRegister(() => ADMUX, 0b_1110_1111, content => { ADMUX = content; }, 0b_1110_1111);
            // ADCSRA
            f.getRegister(0x7A).registerBitReadHandler(ADEN, () => BitField.Get(ADCSRA, ADEN));
            f.getRegister(0x7A).registerBitWriteHandler(ADEN, content =>
            {
                if ((BitField.Get(ADCSRA, ADEN) == false) && (content == true))
                {
                    // Required by data sheet
                    ADENTurnedOn = true;
                }
                // Turning the ADC off ends a conversion in progress.
                if (content == false)
                {
                    awaitingConversion = false;
                    BitField.Clear(ref ADCSRA, ADSC);
                }
                BitField.Set(ref ADCSRA, ADEN, content);
            });
            f.getRegister(0x7A).registerBitReadHandler(ADSC, () => BitField.Get(ADCSRA, ADSC));
            // Need to be able to only set this one, to true.
            f.getRegister(0x7A).registerBitWriteHandler(ADSC, content => { if (content == true) BitField.Set(ref ADCSRA, ADSC); });
            f.getRegister(0x7A).registerBitReadHandler(ADATE, () => BitField.Get(ADCSRA, ADATE));
            f.getRegister(0x7A).registerBitWriteHandler(ADATE, content => BitField.Set(ref ADCSRA, ADATE, content));
            f.getRegister(0x7A).registerBitReadHandler(ADIF, () => BitField.Get(ADCSRA, ADIF));
            // Writing a one clears ADIF; writing a zero is ignored.
            f.getRegister(0x7A).registerBitWriteHandler(ADIF, content => { if (content == true) BitField.Clear(ref ADCSRA, ADIF); });
            f.getRegister(0x7A).registerBitReadHandler(ADIE, () => BitField.Get(ADCSRA, ADIE));
            f.getRegister(0x7A).registerBitWriteHandler(ADIE, content => BitField.Set(ref ADCSRA, ADIE, content));
            f.getRegister(0x7A).registerBitReadHandler(ADPS2, () => BitField.Get(ADCSRA, ADPS2));
            f.getRegister(0x7A).registerBitWriteHandler(ADPS2, content => BitField.Set(ref ADCSRA, ADPS2, content));
            f.getRegister(0x7A).registerBitReadHandler(ADPS1, () => BitField.Get(ADCSRA, ADPS1));
            f.getRegister(0x7A).registerBitWriteHandler(ADPS1, content => BitField.Set(ref ADCSRA, ADPS1, content));
            f.getRegister(0x7A).registerBitReadHandler(ADPS0, () => BitField.Get(ADCSRA, ADPS0));
            f.getRegister(0x7A).registerBitWriteHandler(ADPS0, content => BitField.Set(ref ADCSRA, ADPS0, content));
            // ADCL
            f.getRegister(0x78).makeReadWriteRegister(() => ADCL, content => { ADCL = content; });
            // ADCH
            f.getRegister(0x79).makeReadWriteRegister(() => ADCH, content => { ADCH = content; });
            // ADCSRB
            f.getRegister(0x7B).registerBitReadHandler(ADTS2, () => BitField.Get(ADCSRB, ADTS2));
            f.getRegister(0x7B).registerBitWriteHandler(ADTS2, content => BitField.Set(ref ADCSRB, ADTS2, content));
            f.getRegister(0x7B).registerBitReadHandler(ADTS1, () => BitField.Get(ADCSRB, ADTS1));
            f.getRegister(0x7B).registerBitWriteHandler(ADTS1, content => BitField.Set(ref ADCSRB, ADTS1, content));
            f.getRegister(0x7B).registerBitReadHandler(ADTS0, () => BitField.Get(ADCSRB, ADTS0));
            f.getRegister(0x7B).registerBitWriteHandler(ADTS0, content => BitField.Set(ref ADCSRB, ADTS0, content));
            // DIDR0
            f.getRegister(0x7E).makeReadWriteRegister(() => DIDR0, 0b_0011_1111, content => { DIDR0 = content; }, 0b_0011_1111);
            // PRR
            f.getRegister(0x64).registerBitReadHandler(PRADC, () => BitField.Get(PRR, PRADC));
            f.getRegister(0x64).registerBitWriteHandler(PRADC, content => BitField.Set(ref PRR, PRADC, content));
            ((ADCClock)clockSource.getClock(ClockSource.Clocks.clkADC)).tickEvent += Tick;
        }

        public override void Tick()
        {
            // With PRADC set or ADEN clear the tick returns before the prescaler counts, so no
            // step and no interrupt check happen.
            if (BitField.Get(PRR, PRADC))
            {
                return;
            }
            if (!(BitField.Get(ADCSRA, ADEN)))
            {
                return;
            }
            prescalerCount++;
            // ADPS2:0 selects the divider: 0 and 1 both give 2, then 4 and 8, up to 128 for 7.
            // Example: ADPS 5 makes every 32nd ADC clock tick a step.
            switch (ADCSRA & 0b_0000_0111)
            {
                case 0:
                case 1:
                    // A count already past a lowered limit fires on the next tick.
                    if (prescalerCount < 2) return;
                    break;
                case 2:
                    if (prescalerCount < 4) return;
                    break;
                case 3:
                    if (prescalerCount < 8) return;
                    break;
                case 4:
                    if (prescalerCount < 16) return;
                    break;
                case 5:
                    if (prescalerCount < 32) return;
                    break;
                case 6:
                    if (prescalerCount < 64) return;
                    break;
                case 7:
                    if (prescalerCount < 128) return;
                    break;
            }
            prescalerCount = 0;
            // Snapshots for the change notifications after this step.
            byte prevADCSRA = ADCSRA;
            byte prevADCL = ADCL;
            byte prevADCH = ADCH;
            if (awaitingConversion)
            {
                // The step that starts a conversion does not count down, so a 13-step conversion
                // completes on the 13th following step.
                conversionTicks--;
                if (conversionTicks == 0)
                {
                    WriteADC(conversionValue);
                    BitField.Set(ref ADCSRA, ADIF);
                    BitField.Clear(ref ADCSRA, ADSC);
                    awaitingConversion = false;
                }
            }
            else
            {
                bool eval = false;
                // Check triggers
                byte ACSR = memory[0x50];
                byte EIFR = memory[0x3C];
                byte TIFR0 = memory[0x35];
                byte TIFR1 = memory[0x36];
                IntStates[1] = BitField.Get(ACSR, 4);
                IntStates[2] = BitField.Get(EIFR, 0);
                IntStates[3] = BitField.Get(TIFR0, 1);
                IntStates[4] = BitField.Get(TIFR0, 0);
                IntStates[5] = BitField.Get(TIFR1, 2);
                IntStates[6] = BitField.Get(TIFR1, 0);
                IntStates[7] = BitField.Get(TIFR1, 5);
                if (BitField.Get(ADCSRA, ADATE))
                {
                    // Apart from free running, a source starts a conversion only when its flag
                    // goes from 0 to 1 between idle steps. Example: with ADTS 4, TIFR0 bit 0
                    // reading 0 and then 1 starts one conversion; while the flag stays 1, no
                    // further start happens.
                    switch (ADCSRB & 0b_0000_0111)
                    {
                        case 0:
                            if (prevAutoTriggered)
                            {
                                eval = true;
                            }
                            else
                            {
                                // Free running needs ADSC once to start; after that,
                                // prevAutoTriggered keeps eval true on every idle step.
                                eval = BitField.Get(ADCSRA, ADSC);
                                if (eval)
                                {
                                    prevAutoTriggered = true;
                                }
                            }
                            break;
                        default:
                            bool currentState = IntStates[ADCSRB & 0b_0000_0111];
                            eval = (ActiveIntState ? false : currentState);
                            prevAutoTriggered = false;
                            break;
                    }
                }
                else
                {
                    // Without ADATE only ADSC starts a conversion, and ADSC stays set until that
                    // conversion ends.
                    eval = BitField.Get(ADCSRA, ADSC);
                    prevAutoTriggered = false;
                }
                if (eval)
                {
                    BitField.Set(ref ADCSRA, ADSC);
                    awaitingConversion = true;
                    float VRef, MuxVal;
                    // REFS1:0 picks the reference: 0 is AREF, 1 is AVcc and 3 is a fixed 1.1 V.
                    // The value 2 falls to 0, which makes the result 0.
                    switch (ADMUX >> 6) // REFSn
                    {
                        case 0:
                            VRef = (float)VoltageReference.AREF;
                            break;
                        case 1:
                            VRef = (float)VoltageReference.AVcc;
                            break;
                        case 3:
                            VRef = 1.1F;
                            break;
                        default:
                            VRef = 0.0F;
                            break;
                    }
                    // MUX3:0 values 0 to 5 read pins PC0 to PC5, 8 reads the stored temperature
                    // value, 14 a fixed 1.1 and 15 zero.
                    switch (ADMUX & 0b_0000_1111) // MUXn
                    {
                        case 0x00:
                        case 0x01:
                        case 0x02:
                        case 0x03:
                        case 0x04:
                        case 0x05:
                            MuxVal = (float)pins.GetVoltage(ADCPins[ADMUX & 0b_0000_1111]);
                            break;
                        case 0x08:
                            MuxVal = Temperature;
                            break;
                        case 0x0E:
                            MuxVal = 1.1F;
                            break;
                        case 0x0F:
                            MuxVal = 0.0F;
                            break;
                        // Channels 6 and 7 have no pin in this package and read 0 V.
                        default:
                            MuxVal = 0.0F;
                            break;

                    }
                    // A zero reference skips the division and yields 0.
                    if (VRef > 0)
                    {
                        // The scaled result is clamped to 10 bits. Example: 2.5 V against a 5 V
                        // reference gives 512, and an input at or above VRef gives 1023.
                        conversionValue = (ushort)System.Math.Min(1023, MuxVal * 1024 / VRef);
                    }
                    else
                    {
                        conversionValue = (ushort)0;
                    }
                    if (ADENTurnedOn)
                    {
                        conversionTicks = 25;
                        ADENTurnedOn = false;
                    }
                    else
                    {
                        conversionTicks = 13;
                    }
                }
                // ActiveIntState is refreshed on every idle step, including the one that starts a
                // conversion, but not while a conversion runs.
                if ((ADCSRB & 0b_0000_0111) != 0)
                {
                    ActiveIntState = IntStates[ADCSRB & 0b_0000_0111];
                }
            }
            // Only bytes that changed in this step are reported to data memory.
            if (prevADCSRA != ADCSRA)
            {
                memory.IndicateRegisterChange(0x7A);
            }
            if (prevADCL != ADCL)
            {
                memory.IndicateRegisterChange(0x78);
            }
            if (prevADCH != ADCH)
            {
                memory.IndicateRegisterChange(0x79);
            }
            // Check interrupt
            if (BitField.Get(ADCSRA, ADIF) && (BitField.Get(ADCSRA, ADIE)))
            {
                // Pending is set again on each prescaled step while ADIF and ADIE stay set; the
                // clearer handed to the controller clears ADIF.
                controller.SetPending(InterruptController.InterruptVectors.ADC);
                controller.setIntVecClearer(InterruptController.InterruptVectors.ADC, () =>
                {
                    BitField.Clear(ref ADCSRA, ADIF);
                });
            }
        }
        /// <summary>
        /// PRR is left as it was; a conversion in progress ends.
        /// </summary>
        public override void Reset()
        {
            // The prescaler count, ADENTurnedOn and the trigger state fields are not reset.
            awaitingConversion = false;
            ADMUX = 0x00;
            ADCSRA = 0x00;
            ADCL = 0x00;
            ADCH = 0x00;
            ADCSRB = 0x00;
            DIDR0 = 0x00;
        }
    }
}
