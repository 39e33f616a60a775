/*
 * Emulates a 16-bit timer/counter that advances on prescaled I/O-clock ticks or on edges of an
 * external pin. Each step goes to a waveform generator chosen from four wave-generation bits, and
 * capture, compare and overflow interrupts are raised from the flags. The clock event calls Tick,
 * which samples the input-capture source and then divides by the selected prescaler before calling
 * TimerTick; PD5 edges call TimerTick directly. TimerTick sets compare flags, runs the generator,
 * drives PB1/PB2 when they are outputs, queues enabled interrupts and reports changed registers.
 * Program access to 16-bit values goes through byte handlers sharing TEMP, while a halted crystal
 * makes them read and write the 16-bit values directly.
 */
using System;
using emulare;

namespace ATMega
{
    /// <summary>
    /// Timer/counter 1 driven by the I/O clock, by edges on PD5, or by TimerTick calls. The 16-bit
    /// registers are reached through byte halves sharing one TEMP latch.
    /// </summary>
    class TimerClock1 : ClockedAVRDevice
    {
        /// <summary>
        /// Member values equal the 4-bit number GetWFGMode builds, so a plain cast maps register
        /// bits to a mode; 13 has no member.
        /// </summary>
        public enum WGMode
        {
            NORMAL = 0,
            PWM_PHASE_CORRECT_8Bit = 1,
            PWM_PHASE_CORRECT_9Bit = 2,
            PWM_PHASE_CORRECT_10Bit = 3,
            CTC = 4,
            FAST_PWM_8Bit = 5,
            FAST_PWM_9Bit = 6,
            FAST_PWM_10Bit = 7,
            PWM_PHASE_FREQUENCY_CORRECT_ICR = 8,
            PWM_PHASE_FREQUENCY_CORRECT_OCR = 9,
            PWM_PHASE_CORRECT_ICR = 10,
            PWM_PHASE_CORRECT_OCR = 11,
            CTC_ICR = 12,
            FAST_PWM_ICR = 14,
            FAST_PWM_OCR = 15,
            
        }
        /// <summary>
        /// Bit positions within TCCR1A, TCCR1B, TCCR1C, TIMSK1 and TIFR1; PRTIM1 indexes PRR and
        /// ACIC indexes the comparator's ACSR.
        /// </summary>
        private const int COM1A1 = 7;
        private const int COM1A0 = 6;
        private const int COM1B1 = 5;
        private const int COM1B0 = 4;
        private const int WGM11 = 1;
        private const int WGM10 = 0;
        private const int ICNC1 = 7;
        private const int ICES1 = 6;
        public const int WGM13 = 4;
        private const int WGM12 = 3;
        private const int CS12 = 2;
        private const int CS11 = 1;
        private const int CS10 = 0;
        internal const int FOC1A = 7;
        internal const int FOC1B = 6;
        private const int ICIE1 = 5;
        private const int OCIE1B = 2;
        private const int OCIE1A = 1;
        private const int TOIE1 = 0;
        internal const int ICF1 = 5;
        internal const int OCF1B = 2;
        internal const int OCF1A = 1;
        internal const int TOV1 = 0;
        private const int PRTIM1 = 3;
        private const int ACIC = 2;
                        
        /// <summary>
        /// Control registers as last written; the low three bits of TCCR1B select the clock source
        /// that Tick and T0Change act on.
        /// </summary>
        private byte TCCR1A,TCCR1B,TCCR1C;
        /// <summary>
        /// Live 16-bit count, changed by the generator on each TimerTick and by the TCNT byte
        /// handlers.
        /// </summary>
        private UInt16 TCNT;
        /// <summary>
        /// Compare values written by the program; OCR byte reads return these, and the generator
        /// receives them alongside the OCR1A and OCR1B it compares against and may update.
        /// </summary>
        private UInt16 OCR1A_DB, OCR1B_DB;
        private UInt16 OCR1A, OCR1B, ICR1;
        /// <summary>
        /// High-byte latch shared by TCNT, OCR1A, OCR1B and ICR1, so touching another 16-bit
        /// register between the two halves of one access mixes their bytes.
        /// </summary>
        private byte TEMP;
        private byte TCNT1H,TCNT1L,OCR1AH,OCR1AL,OCR1BH,OCR1BL,ICR1H,ICR1L,TIMSK1,TIFR1,PRR;

        /// <summary>
        /// Ticks left until the next prescaled step; UInt16.MaxValue is a sentinel set by
        /// Write_TCCR1B meaning reload on the next Tick.
        /// </summary>
        private int tickCounter;

        private IOPorts ports;
        private InterruptController controller;
        private DataMemory memory;
        private AnalogComparator comparator;
        private ATMegaPins pins;

        /// <summary>
        /// Null until the first sample, so the first call only records a level and detects no edge.
        /// </summary>
        private PowerLevel? prevICP1 = null;
        private bool? prevACO = null;
        /// <summary>
        /// Set by program writes to the TCNT halves and cleared at the end of every TimerTick, so
        /// it is true only between such a write and the next timer step.
        /// </summary>
        internal bool TCNTBlocked { get; private set; }
        /// <summary>
        /// Starting at 4 makes the first filtered sample begin a new run.
        /// </summary>
        private int sameCounter = 4;
        private PowerLevel currentPinExpectation;
        /// <summary>
        /// Looks up peer devices by key and casts them, so the device manager must already hold
        /// devices of those types. Then registers the byte and bit handlers, subscribes Tick to the
        /// I/O clock and T0Change to PD5.
        /// </summary>
        public TimerClock1(DeviceManager deviceManager, RegisterFile f, ClockSource clockSource, ATMegaPins pins)
        {
            this.deviceManager = deviceManager;
            this.pins = pins;
            ports = (IOPorts)deviceManager[DeviceManager.Devices.IO_PORTS];
            controller = (InterruptController)deviceManager[DeviceManager.Devices.INTERRUPTCONTROLLER];
            memory = (DataMemory)deviceManager[DeviceManager.Devices.DATA_MEMORY];
            comparator = (AnalogComparator)deviceManager[DeviceManager.Devices.ANALOG_COMPARATOR];

            f.getRegister(0x80).makeReadWriteRegister(Read_TCCR1A, 0xF3, Write_TCCR1A, 0xF3);
            f.getRegister(0x81).makeReadWriteRegister(Read_TCCR1B, 0xDF, Write_TCCR1B, 0xDF);

            f.getRegister(0x82).registerBitReadHandler(7, Read_bit_FOC1A);
            f.getRegister(0x82).registerBitWriteHandler(7, Write_bit_FOC1A);

            f.getRegister(0x82).registerBitReadHandler(6, Read_bit_OC1B);
            f.getRegister(0x82).registerBitWriteHandler(6, Write_bit_OC1B);
            

            f.getRegister(0x85).makeReadWriteRegister(Read_TCNT1H, Write_TCNT1H);
            f.getRegister(0x84).makeReadWriteRegister(Read_TCNT1L, Write_TCNT1L);

            f.getRegister(0x89).makeReadWriteRegister(Read_OCR1AH, Write_OCR1AH);
            f.getRegister(0x88).makeReadWriteRegister(Read_OCR1AL, Write_OCR1AL);

            f.getRegister(0x8b).makeReadWriteRegister(Read_OCR1BH, Write_OCR1BH);
            f.getRegister(0x8a).makeReadWriteRegister(Read_OCR1BL, Write_OCR1BL);

            f.getRegister(0x87).makeReadWriteRegister(Read_ICR1H, Write_ICR1H);
            f.getRegister(0x86).makeReadWriteRegister(Read_ICR1L, Write_ICR1L);

            f.getRegister(0x6f).makeReadWriteRegister(Read_TIMSK1, 0x27, Write_TIMSK1, 0x27);
            f.getRegister(0x36).makeInterruptFlagRegister(Read_TIFR1, 0x27, Write_TIFR1, 0x27);
            f.getRegister(0x64).registerBitReadHandler(3,Read_bit_PRTIM1);
            f.getRegister(0x64).registerBitWriteHandler(3,Write_bit_PRTIM1);

            ((IOClock)clockSource.getClock(ClockSource.Clocks.clkIO)).tickEvent += new AbstractClock.Tick(Tick);
            
            pins.AddHandler(ATMegaPins.Pins.PD5, T0Change);
            TCNTBlocked = false;
        }

        /// <summary>
        /// Packs WGM10 and WGM11 from TCCR1A with WGM12 and WGM13 from TCCR1B into bits 0..3.
        /// Example: TCCR1A 0x01 and TCCR1B 0x08 give 1 + 4 = 5, FAST_PWM_8Bit; 13 is cast with no
        /// matching member.
        /// </summary>
        internal static WGMode GetWFGMode(byte TCCR1A, byte TCCR1B)
        {
            int v = 0;
            if (BitField.Get(TCCR1A, WGM10)) BitField.Set(ref v, 0);
            if (BitField.Get(TCCR1A, WGM11)) BitField.Set(ref v, 1);
            if (BitField.Get(TCCR1B, WGM12)) BitField.Set(ref v, 2);
            if (BitField.Get(TCCR1B, WGM13)) BitField.Set(ref v, 3);
            return (WGMode)v;
        }


        /// <summary>
        /// One timer step; returns at once while PRTIM1 is set in PRR, whether called from Tick or
        /// from a PD5 edge.
        /// </summary>
        private void TimerTick()
        {
            if (BitField.Get(PRR, PRTIM1)) return;
            
            // Snapshot of the byte registers so changes made during this step can be reported at
            // the end.
            byte _TCCR1A = TCCR1A;
            byte _TCCR1B = TCCR1B;
            byte _TCCR1C = TCCR1C;
            byte _TCNT1H = TCNT1H;
            byte _TCNT1L = TCNT1L;
            byte _OCR1AH = OCR1AH;
            byte _OCR1AL = OCR1AL;
            byte _OCR1BH = OCR1BH;
            byte _OCR1BL = OCR1BL;
            byte _ICR1H = ICR1H;
            byte _ICR1L = ICR1L;
            byte _TIMSK1 = TIMSK1;
            byte _TIFR1 = TIFR1;

            //compare here
            if (TCNT == OCR1A) BitField.Set(ref TIFR1, OCF1A);
            // Like the OCR1A test, this compares the count as it stands before the generator runs,
            // against the active OCR1B rather than OCR1B_DB.
            if (TCNT == OCR1B) BitField.Set(ref TIFR1, OCF1B);

            // Current pin levels seed the generator, which may change them and reports through
            // pcWriteOC1A/B whether they should be driven.
            PowerLevel _pcOC1Av = pins[ATMegaPins.Pins.PB1];
            PowerLevel _pcOC1Bv = pins[ATMegaPins.Pins.PB2];

            WGMode type = GetWFGMode(TCCR1A, TCCR1B);
            WaveFormBuilder.Instance()[type].Tick(TCCR1A, TCCR1B, ref TCCR1C, ref TCNT, ICR1, OCR1A_DB, OCR1B_DB, ref OCR1A, ref OCR1B, ref TIFR1, ref _pcOC1Av, out bool pcWriteOC1A, ref _pcOC1Bv, out bool pcWriteOC1B);

            // A generated level reaches the pin only while that port B bit is an output; otherwise
            // it is discarded.
            if (pcWriteOC1A && ports.GetDirection(IOPorts.Port.B, 1) == IOPorts.Direction.OUTPUT)
            {
                pins[ATMegaPins.Pins.PB1] = _pcOC1Av;
            }
            if (pcWriteOC1B && ports.GetDirection(IOPorts.Port.B, 2) == IOPorts.Direction.OUTPUT)
            {
                pins[ATMegaPins.Pins.PB2] = _pcOC1Bv;
            }

            // Each flag whose enable bit is set queues its vector and registers a clearer that
            // clears just that flag; this repeats on every step while both bits stay set.
            if (BitField.Get(TIFR1, ICF1) &&
                BitField.Get(TIMSK1, ICIE1))
            {
                controller.SetPending(InterruptController.InterruptVectors.TIMER1_CAPT);
                controller.setIntVecClearer(InterruptController.InterruptVectors.TIMER1_CAPT, () => { BitField.Clear(ref TIFR1, ICF1); });
            }
            if (BitField.Get(TIFR1, OCF1A) &&
                BitField.Get(TIMSK1, OCIE1A))
            {
                controller.SetPending(InterruptController.InterruptVectors.TIMER1_COMPA);
                controller.setIntVecClearer(InterruptController.InterruptVectors.TIMER1_COMPA, () => { BitField.Clear(ref TIFR1, OCF1A); });
            }

            if (BitField.Get(TIFR1, OCF1B) &&
                BitField.Get(TIMSK1, OCIE1B))
            {
                controller.SetPending(InterruptController.InterruptVectors.TIMER1_COMPB);
                controller.setIntVecClearer(InterruptController.InterruptVectors.TIMER1_COMPB, () => { BitField.Clear(ref TIFR1, OCF1B); });
            }
            if (BitField.Get(TIFR1, TOV1) &&
                BitField.Get(TIMSK1, TOIE1))
            {
                controller.SetPending(InterruptController.InterruptVectors.TIMER1_OVF);
                controller.setIntVecClearer(InterruptController.InterruptVectors.TIMER1_OVF, () => { BitField.Clear(ref TIFR1, TOV1); });
            }

            // Ends any blocking left by a program write to TCNT since the previous step.
            TCNTBlocked = false;
            // Only byte fields are compared; the 16-bit TCNT, OCR1A, OCR1B and ICR1 are not, so a
            // change to those alone raises no notification here.
            if (_TCCR1A != TCCR1A) memory.IndicateRegisterChange(0x80);
            if (_TCCR1B != TCCR1B) memory.IndicateRegisterChange(0x81);
            if (_TCCR1C != TCCR1C) memory.IndicateRegisterChange(0x82);

            if (_TCNT1H != TCNT1H) memory.IndicateRegisterChange(0x85);
            if (_TCNT1L != TCNT1L) memory.IndicateRegisterChange(0x84);

            if (_OCR1AH != OCR1AH) memory.IndicateRegisterChange(0x89);
            if (_OCR1AL != OCR1AL) memory.IndicateRegisterChange(0x88);

            if (_OCR1BH != OCR1BH) memory.IndicateRegisterChange(0x8b);
            if (_OCR1BL != OCR1BL) memory.IndicateRegisterChange(0x8a);
            if (_ICR1H != ICR1H) memory.IndicateRegisterChange(0x87);
            if (_ICR1L != ICR1L) memory.IndicateRegisterChange(0x86);

            if (_TIMSK1 != TIMSK1) memory.IndicateRegisterChange(0x6f);
            if (_TIFR1 != TIFR1) memory.IndicateRegisterChange(0x36);
        }

        /// <summary>
        /// Samples the capture source once per I/O clock Tick, before prescaling, and copies TCNT
        /// into ICR1 on the selected edge.
        /// </summary>
        private void HandleInputCapture()
        {
            bool ctcMode = true;
            PowerLevel current, prev;
            // With ACIC set in ACSR the source is bit 5 of the comparator's ACSR; otherwise it is
            // pin PB0.
            if (BitField.Get(comparator.ACSR, ACIC))
            {
                if (!prevACO.HasValue) { prevACO = BitField.Get(comparator.ACSR, 5); return; }
                current = BitField.Get(comparator.ACSR, 5) ? PowerLevel.HI : PowerLevel.LO;
                prev = prevACO.Value ? PowerLevel.HI : PowerLevel.LO;
            }
            else
            {
                if (!this.prevICP1.HasValue) { prevICP1 = pins[ATMegaPins.Pins.PB0]; return; }
                current = pins[ATMegaPins.Pins.PB0];
                prev = prevICP1.Value;
            }
            // With bit 7 set, a sample counts only after four equal consecutive samples. Example:
            // LO, LO, LO, LO moves sameCounter 1, 2, 3, 4 and continues; LO then HI restarts at 1
            // expecting HI. Early returns keep the stored previous level, so the edge is judged
            // between the level before the run and the settled one.
            if (BitField.Get(TCCR1B, 7))
            {
                if (sameCounter == 4) { currentPinExpectation = current; sameCounter = 1; }
                else if (current != currentPinExpectation)
                {
                    // A mismatch starts a new run at the new level, so four equal samples reach 4.
                    currentPinExpectation = current;
                    sameCounter = 1;
                }
                else ++sameCounter;
                if (sameCounter != 4) return;
            }



            // Bit 6 of TCCR1B picks the edge: clear captures HI to LO, set captures LO to HI.
            bool save = false;
            bool edge = BitField.Get(TCCR1B, 6);
            if (!edge) save = prev == PowerLevel.HI && current == PowerLevel.LO;
            else if (edge == ctcMode) save = prev == PowerLevel.LO && current == PowerLevel.HI;

            if (save)
            {
                // Copies the live count and sets ICF1 (bit 5); TimerTick queues the interrupt
                // later if ICIE1 is set.
                ICR1 = TCNT;
                BitField.Set(ref TIFR1, 5);
            }

            // Both histories are refreshed whichever source is selected, so toggling ACIC compares
            // against a level sampled on the previous Tick.
            prevACO = BitField.Get(comparator.ACSR, 5);
            prevICP1 = pins[ATMegaPins.Pins.PB0];
        }
        /// <summary>
        /// External clock T1 on PD5: clock select 6 counts falling edges and 7 counts rising edges.
        /// Each qualifying edge is one timer step with no prescaler.
        /// </summary>
        private void T0Change(PowerLevel before, PowerLevel after)
        {
            // Tick's switch has no case for 6 or 7, so with these selections only PD5 edges
            // advance the timer; input capture is still sampled by Tick.
            if ((TCCR1B & 7) == 6)
            {
                //external source falling edge
                if (before == PowerLevel.HI && after == PowerLevel.LO)
                {
                    TimerTick();
                }
            }
            if ((TCCR1B & 7) == 7)
            {
                //external source rising edge
                if (before == PowerLevel.LO && after == PowerLevel.HI)
                {
                    TimerTick();
                }
            }
        }
        /// <summary>
        /// Runs on every I/O clock tick. Input capture is sampled first, even with clock select 0,
        /// then the prescaler decides whether this tick becomes a timer step.
        /// </summary>
        public override void Tick()
        {
            if (BitField.Get(PRR, PRTIM1)) return;

            HandleInputCapture();
            switch (TCCR1B & 7)
            {
                case 0:
                    //no clock source
                    return;
                case 1:
                    // Prescaler 1 steps the timer on every tick.
                    TimerTick();
                    break;
                // After a start, the first Tick turns the sentinel into 8 and each Tick
                // decrements, so the first step lands on the ninth Tick and then every eighth.
                // Cases 3 to 5 follow the same pattern with 64, 256 and 1024.
                case 2:
                    //divide system clock by 8

                    //inicializacia
                    if (tickCounter == UInt16.MaxValue) tickCounter = 8;

                    //pocka pokial counter nedojde do nuly
                    if (tickCounter == 0)
                    {
                        TimerTick();
                        //a znova casuje
                        tickCounter = 8;
                    }
                    break;
                case 3:
                    //divide system clock by 64
                    if (tickCounter == UInt16.MaxValue) tickCounter = 64;
                    if (tickCounter == 0)
                    {
                        TimerTick();
                        //a znova casuje
                        tickCounter = 64;
                    }
                    break;
                case 4:
                    //divide system clock by 256
                    if (tickCounter == UInt16.MaxValue) tickCounter = 256;
                    if (tickCounter == 0)
                    {
                        TimerTick();
                        //a znova casuje
                        tickCounter = 256;
                    }
                    break;
                case 5:
                    //divide system clock by 1024
                    if (tickCounter == UInt16.MaxValue) tickCounter = 1024;
                    if (tickCounter == 0)
                    {
                        TimerTick();
                        //a znova casuje
                        tickCounter = 1024;
                    }
                    break;
            }
            // Decrements for every clock select except 0, including 1, 6 and 7 where the count is
            // not used.
            tickCounter--;
        }

        /// <summary>
        /// Clears the timer registers; PRR, tickCounter, TCNTBlocked and the input-capture history
        /// keep their values.
        /// </summary>
        public override void Reset()
        {
            TCCR1A = 0;
            TCCR1B = 0;
            TCCR1C = 0;
            TCNT1H = 0;
            TCNT1L = 0;
            OCR1AH = 0;
            OCR1AL = 0;
            OCR1BH = 0;
            OCR1BL = 0;
            ICR1H = 0;
            ICR1L = 0;
            TIMSK1 = 0;
            TIFR1 = 0;
            TCNT = 0;
            OCR1A = 0;
            OCR1B = 0;
            ICR1 = 0;
            TEMP = 0;
            OCR1A_DB = 0;
            OCR1B_DB = 0;
        }

        private byte Read_TCCR1A()
        {
            return TCCR1A;
        }
        private void Write_TCCR1A(byte content)
        {
            TCCR1A = content;
        }

        private byte Read_TCCR1B()
        {
            return TCCR1B;
        }
        /// <summary>
        /// Any nonzero clock select arms the sentinel, so the prescaler restarts from a full period
        /// even when the same selection is rewritten.
        /// </summary>
        private void Write_TCCR1B(byte content)
        {
            //pokial zacina casovac zacni odpocet
            if (BitField.Get(content, 0) || BitField.Get(content, 1) || BitField.Get(content, 2))
            {
                tickCounter = UInt16.MaxValue;
            }
            TCCR1B = content;
        }

        private static bool Read_bit_FOC1A(int bit) { return false; } // always reads 0
        /// <summary>
        /// The force bit is stored into TCCR1C only in NORMAL, CTC and CTC_ICR; in other modes the
        /// write is dropped. The generator receives TCCR1C by reference on each step.
        /// </summary>
        private void Write_bit_FOC1A(int bit, bool value)
        {
            switch (GetWFGMode(TCCR1A, TCCR1B))
            {
                case WGMode.CTC:
                case WGMode.CTC_ICR:
                case WGMode.NORMAL:
                    BitField.Set(ref TCCR1C, bit, value);
                    break;
                default: break;
            }
        }
        private static bool Read_bit_OC1B(int bit) { return false; } // always reads 0
        /// <summary>
        /// Same mode gate as Write_bit_FOC1A, applied to bit 6.
        /// </summary>
        private void Write_bit_OC1B(int bit, bool value)
        {
            switch (GetWFGMode(TCCR1A, TCCR1B))
            {
                case WGMode.CTC:
                case WGMode.CTC_ICR:
                case WGMode.NORMAL:
                    BitField.Set(ref TCCR1C, bit, value);
                    break;
                default: break;
            }
        }
        /// <summary>
        /// While running, the high byte comes from TEMP, so it matches the value latched by the
        /// last low-byte read; read low first, then high. While halted the live value is returned
        /// directly.
        /// </summary>
        private byte Read_TCNT1H()
        {
            if (BoardCrystal.Instance().isHalted()) return (byte)(TCNT >> 8);
            TCNT1H = TEMP;
            return TCNT1H;
        }
        /// <summary>
        /// Running writes only latch the high byte in TEMP; TCNT changes when the low byte is
        /// written. Example: 0x12 here then 0x34 to TCNT1L sets TCNT to 0x1234.
        /// </summary>
        private void Write_TCNT1H(byte content)
        {
            if (BoardCrystal.Instance().isHalted()) { TCNT = (UInt16)((content << 8) + (TCNT & 0xff)); return; }
            TCNT1H = content;
            TEMP = TCNT1H;
            TCNTBlocked = true;
        }

        /// <summary>
        /// Reading the low byte latches the high byte into TEMP, so a following high read returns
        /// the matching half even if the timer steps in between. Example: TCNT 0x01FF returns 0xFF
        /// and leaves TEMP at 0x01.
        /// </summary>
        private byte Read_TCNT1L()
        {
            if (BoardCrystal.Instance().isHalted()) return (byte)(TCNT & 0xff);
            TEMP = (byte)(TCNT >> 8);
            TCNT1L = (byte)(TCNT & 0xff);
            return TCNT1L;
        }
        /// <summary>
        /// Combines TEMP with the new low byte, so whatever high byte was last latched, from any
        /// 16-bit register, is used. Halted writes replace only the low byte.
        /// </summary>
        private void Write_TCNT1L(byte content)
        {
            if (BoardCrystal.Instance().isHalted()) { TCNT = (UInt16)((TCNT & 0xff00) + content); return; }
            TCNT1L = content;
            TCNT = (UInt16)((TEMP << 8) + TCNT1L);
            TCNTBlocked = true;
        }
        private byte Read_OCR1AH()
        {
            if (BoardCrystal.Instance().isHalted()) return (byte)(OCR1A_DB >> 8);
            OCR1AH = TEMP;
            return OCR1AH;
        }
        /// <summary>
        /// OCR1A byte handlers follow the TCNT scheme but target OCR1A_DB, never the active OCR1A.
        /// </summary>
        private void Write_OCR1AH(byte content)
        {
            if (BoardCrystal.Instance().isHalted()) { OCR1A_DB = (UInt16)((content << 8) + (OCR1A_DB & 0xff)); return; }
            OCR1AH = content;
            TEMP = OCR1AH;
        }
        private byte Read_OCR1AL()
        {
            if (BoardCrystal.Instance().isHalted()) return (byte)(OCR1A_DB & 0xff);
            TEMP = (byte)(OCR1A_DB >> 8);
            OCR1AL = (byte)(OCR1A_DB & 0xff);
            return OCR1AL;
        }
        private void Write_OCR1AL(byte content)
        {
            if (BoardCrystal.Instance().isHalted()) { OCR1A_DB = (UInt16)((OCR1A_DB & 0xff00) + content); return; }
            OCR1AL = content;
            OCR1A_DB = (UInt16)((TEMP << 8) + OCR1AL);
        }

        /// <summary>
        /// Same scheme for OCR1B_DB.
        /// </summary>
        private byte Read_OCR1BH()
        {
            if (BoardCrystal.Instance().isHalted()) return (byte)(OCR1B_DB >> 8);
            OCR1BH = TEMP;
            return OCR1BH;
        }
        private void Write_OCR1BH(byte content)
        {
            if (BoardCrystal.Instance().isHalted()) { OCR1B_DB = (UInt16)((content << 8) + (OCR1B_DB & 0xff)); return; }
            OCR1BH = content;
            TEMP = OCR1BH;
        }
        private byte Read_OCR1BL()
        {
            if (BoardCrystal.Instance().isHalted()) return (byte)(OCR1B_DB & 0xff);
            TEMP = (byte)(OCR1B_DB >> 8);
            OCR1BL = (byte)(OCR1B_DB & 0xff);
            return OCR1BL;
        }
        private void Write_OCR1BL(byte content)
        {
            if (BoardCrystal.Instance().isHalted()) { OCR1B_DB = (UInt16)((OCR1B_DB & 0xff00) + content); return; }
            OCR1BL = content;
            OCR1B_DB = (UInt16)((TEMP << 8) + OCR1BL);
        }
        /// <summary>
        /// Same TEMP scheme applied to ICR1 directly, so a program write replaces the value input
        /// capture also writes.
        /// </summary>
        private byte Read_ICR1H()
        {
            if (BoardCrystal.Instance().isHalted()) return (byte)(ICR1 >> 8);
            ICR1H = TEMP;
            return ICR1H;
        }
        private void Write_ICR1H(byte content)
        {
            if (BoardCrystal.Instance().isHalted()) { ICR1 = (UInt16)((content << 8) + (ICR1 & 0xff)); return; }
            ICR1H = content;
            TEMP = ICR1H;
        }
        private byte Read_ICR1L()
        {
            if (BoardCrystal.Instance().isHalted()) return (byte)(ICR1 & 0xff);
            TEMP = (byte)(ICR1 >> 8);
            ICR1L = (byte)(ICR1 & 0xff);
            return ICR1L;
        }
        private void Write_ICR1L(byte content)
        {
            if (BoardCrystal.Instance().isHalted()) { ICR1 = (UInt16)((ICR1 & 0xff00) + content); return; }
            ICR1L = content;
            ICR1 = (UInt16)((TEMP << 8) + ICR1L);
        }
        private byte Read_TIMSK1() { return TIMSK1; }
        private void Write_TIMSK1(byte content) { TIMSK1 = content; }

        private byte Read_TIFR1() { return TIFR1; }
        private void Write_TIFR1(byte content) { TIFR1 = content; }
        /// <summary>
        /// PRTIM1 gates both Tick and TimerTick, freezing counting, input capture and
        /// external-clock steps.
        /// </summary>
        private bool Read_bit_PRTIM1() { return BitField.Get(PRR, PRTIM1); }
        private void Write_bit_PRTIM1(bool content) { BitField.Set(ref PRR, PRTIM1, content); }

        //handlers for interrupt flag - removes pending int. if it is generated
        private void Handler_ICF1() { BitField.Clear(ref TIFR1, ICF1); }
        private void Handler_OCF1A() { BitField.Clear(ref TIFR1, OCF1A); }
        private void Handler_OCF1B() { BitField.Clear(ref TIFR1, OCF1B); }
        private void Handler_TOV1() { BitField.Clear(ref TIFR1, TOV1); }

    }
}
