/*
 * Selects the waveform generator for a timer 1 mode. A single eagerly created instance holds one
 * generator per mode family, and the indexer maps each wave-generation mode to one of them, so
 * every caller shares the same generator objects. TimerTick looks the generator up on each step.
 */
using emulare;

namespace ATMega
{
    class WaveFormBuilder
    {
        /// <summary>
        /// Created during type initialization, so Instance never returns null.
        /// </summary>
        private static WaveFormBuilder _instance = new WaveFormBuilder();
        private WaveFormBuilder()
        {
            normalGenerator = new NormalFormGenerator1();
            ctcGenerator = new CTCFormGenerator1();
            fastPWMGenerator = new FastPWMFormGenerator1();
            phaseCorrectGenerator = new PhaseCorrectPWMFormGenerator1();
            phaseFrequencyCorrectGenerator = new PhaseFrequencyCorrectPWMFormGenerator1();
        }

        private NormalFormGenerator1 normalGenerator;
        private CTCFormGenerator1 ctcGenerator;
        private FastPWMFormGenerator1 fastPWMGenerator;
        private PhaseCorrectPWMFormGenerator1 phaseCorrectGenerator;
        private PhaseFrequencyCorrectPWMFormGenerator1 phaseFrequencyCorrectGenerator;

        public static WaveFormBuilder Instance()
        {
            return _instance;
        }

        /// <summary>
        /// The 8-, 9- and 10-bit, ICR and OCR variants of a family receive the same generator and
        /// differ only in the arguments TimerTick passes.
        /// </summary>
        public WaveFormGenerator1 this[TimerClock1.WGMode mode]
        {
            get
            {
                switch (mode)
                {
                    case TimerClock1.WGMode.NORMAL:
                        return normalGenerator;
                    case TimerClock1.WGMode.CTC:
                    case TimerClock1.WGMode.CTC_ICR:
                        return ctcGenerator;
                    case TimerClock1.WGMode.FAST_PWM_8Bit:
                    case TimerClock1.WGMode.FAST_PWM_9Bit:
                    case TimerClock1.WGMode.FAST_PWM_10Bit:
                    case TimerClock1.WGMode.FAST_PWM_ICR:
                    case TimerClock1.WGMode.FAST_PWM_OCR:
                        return fastPWMGenerator;
                    case TimerClock1.WGMode.PWM_PHASE_CORRECT_8Bit:
                    case TimerClock1.WGMode.PWM_PHASE_CORRECT_9Bit:
                    case TimerClock1.WGMode.PWM_PHASE_CORRECT_10Bit:
                    case TimerClock1.WGMode.PWM_PHASE_CORRECT_ICR:
                    case TimerClock1.WGMode.PWM_PHASE_CORRECT_OCR:
                        return phaseCorrectGenerator;
                    case TimerClock1.WGMode.PWM_PHASE_FREQUENCY_CORRECT_ICR:
                    case TimerClock1.WGMode.PWM_PHASE_FREQUENCY_CORRECT_OCR:
                        return phaseFrequencyCorrectGenerator;
                    // Values without a member, such as 13 from GetWFGMode, fall back to the normal
                    // generator.
                    default: return normalGenerator;
                }
            }
        }
    }
}
