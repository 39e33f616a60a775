using emulare;

namespace ATMega
{
    /// <summary>
    /// Singleton that maps a waveform generation mode to the generator object that advances the
    /// counter for it; one shared instance per generator kind.
    /// </summary>
    class WaveFormBuilder
    {
        private static WaveFormBuilder _instance = new WaveFormBuilder();
        private WaveFormBuilder()
        {
            normalGenerator = new NormalFormGenerator();
            ctcGenerator = new CTCFormGenerator();
            fastPWMGenerator = new FastPWMFormGenerator();
            phaseCorrectGenerator = new PhaseCorrectPWMFormGenerator();
            phaseFrequencyCorrectGenerator = new PhaseFrequencyCorrectPWMFormGenerator();
        }

        private NormalFormGenerator normalGenerator;
        private CTCFormGenerator ctcGenerator;
        private FastPWMFormGenerator fastPWMGenerator;
        private PhaseCorrectPWMFormGenerator phaseCorrectGenerator;
        private PhaseFrequencyCorrectPWMFormGenerator phaseFrequencyCorrectGenerator;

        public static WaveFormBuilder Instance()
        {
            return _instance;
        }

        /// <summary>
        /// Several modes share one generator, which tells them apart by the TCCR1A/TCCR1B values
        /// passed to its Tick. Unlisted values such as 13 fall back to the normal generator.
        /// </summary>
        public WaveFormGenerator this[TimerClock.WGMode mode]
        {
            get
            {
                switch (mode)
                {
                    case TimerClock.WGMode.NORMAL:
                        return normalGenerator;
                    case TimerClock.WGMode.CTC:
                    case TimerClock.WGMode.CTC_ICR:
                        return ctcGenerator;
                    case TimerClock.WGMode.FAST_PWM_8Bit:
                    case TimerClock.WGMode.FAST_PWM_9Bit:
                    case TimerClock.WGMode.FAST_PWM_10Bit:
                    case TimerClock.WGMode.FAST_PWM_ICR:
                    case TimerClock.WGMode.FAST_PWM_OCR:
                        return fastPWMGenerator;
                    case TimerClock.WGMode.PWM_PHASE_CORRECT_8Bit:
                    case TimerClock.WGMode.PWM_PHASE_CORRECT_9Bit:
                    case TimerClock.WGMode.PWM_PHASE_CORRECT_10Bit:
                    case TimerClock.WGMode.PWM_PHASE_CORRECT_ICR:
                    case TimerClock.WGMode.PWM_PHASE_CORRECT_OCR:
                        return phaseCorrectGenerator;
                    case TimerClock.WGMode.PWM_PHASE_FREQUENCY_CORRECT_ICR:
                    case TimerClock.WGMode.PWM_PHASE_FREQUENCY_CORRECT_OCR:
                        return phaseFrequencyCorrectGenerator;
                    default: return normalGenerator;
                }
            }
        }
    }
}
