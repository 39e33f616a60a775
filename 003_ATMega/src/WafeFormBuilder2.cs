/*
 * Maps each waveform generation mode of the second timer to one generator object. A single shared
 * instance builds the generators once, so every caller gets the same objects and any state they
 * keep, such as a counting direction, is shared.
 */
using emulare;

namespace ATMega
{
    class WafeFormBuilder2
    {
        private static WafeFormBuilder2 _instance = new WafeFormBuilder2();
        public static WafeFormBuilder2 Instance()
        {
            return _instance;
        }

        WaveFormGenerator2[] generators;

        private WafeFormBuilder2()
        {
            // Order matters because the indexer picks entries by position. The bool argument makes
            // OCR2A, rather than 0xFF, the top value.
            generators = new WaveFormGenerator2[] { new NormalFormGenerator2(), new CTCFormGenerator2(), new FastPWMGenerator2(false),
            new PhaseCorrectPWM2(false), new FastPWMGenerator2(true), new PhaseCorrectPWM2(true)};
        }

        public WaveFormGenerator2 this[TimerClock2.WGMode mode]
        {
            get
            {
                switch(mode)
                {
                    case TimerClock2.WGMode.NORMAL:
                        return generators[0];                        
                    case TimerClock2.WGMode.CTC:
                        return generators[1];                        
                    case TimerClock2.WGMode.FAST_PWM:
                        return generators[2];                        
                    case TimerClock2.WGMode.PWM_PHASE_CORRECT:
                        return generators[3];                        
                    case TimerClock2.WGMode.FAST_PWM_REGISTER:
                        return generators[4];                        
                    default:
                        // Any mode not named above lands here, on the phase-correct generator that
                        // uses OCR2A as top.
                        return generators[5];                       
                }
            }
        }
    }
}
