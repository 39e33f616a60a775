/*
 * Records one pin's move from oldLevel to newLevel; those three are fixed at construction, while
 * Changed starts true and any caller may reset it.
 */
namespace ATMega
{
    public class PinChange
    {
        public ATMegaPins.Pins pin { get; private set; }
        public emulare.PowerLevel oldLevel { get; private set; }
        public emulare.PowerLevel newLevel { get; private set; }

        public bool Changed { get; set; }

        public PinChange(ATMegaPins.Pins pin, emulare.PowerLevel oldLevel, emulare.PowerLevel newLevel)
        {
            this.pin = pin;
            this.oldLevel = oldLevel;
            this.newLevel = newLevel;
            this.Changed = true;
        }
    }
}
