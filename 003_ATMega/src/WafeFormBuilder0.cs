/*
 * Provides one shared set of timer 0 waveform generators, built once in a private constructor and
 * handed out by mode through an indexer. The same objects are returned on every lookup, so any
 * state a generator holds, such as the counting direction in PhaseCorrectPWM0, carries over
 * between calls and between mode changes.
 */
using emulare;

namespace ATMega
{
    class WafeFormBuilder0
    {
        private static WafeFormBuilder0 _instance = new WafeFormBuilder0();
        private WaveFormGenerator0[] generators;

        public static WafeFormBuilder0 Instance()
        {
            return _instance;
        }

        private WafeFormBuilder0()
        {
            // The indexer depends on this array order. The false/true flag chooses whether top is
            // 0xFF or OCR0A.
            generators = new WaveFormGenerator0[] {new NormalFormGenerator0(),
                                                   new CTCFormGenerator0(),
                                                   new FastPWMGenerator0(false),
                                                   new PhaseCorrectPWM0(false),
                                                   new FastPWMGenerator0(true),
                                                   new PhaseCorrectPWM0(true)};
        }

        public WaveFormGenerator0 this[TimerClock0.WGMode mode]
        {
            get
            {
                switch(mode)
                {
                    case TimerClock0.WGMode.NORMAL: return generators[0];
                    case TimerClock0.WGMode.CTC: return generators[1];
                    case TimerClock0.WGMode.FAST_PWM: return generators[2];
                    case TimerClock0.WGMode.PWM_PHASE_CORRECT: return generators[3];
                    case TimerClock0.WGMode.FAST_PWM_REGISTER: return generators[4];
                    // Every mode not matched above gets the phase-correct generator with
                    // useRegister set.
                    default: return generators[5];
                }
            }
        }
    }
}
