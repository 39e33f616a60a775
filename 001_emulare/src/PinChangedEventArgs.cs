/*
 * Carries one pin's index with its previous and new voltage to pin-change handlers; the values are
 * fixed at construction.
 */
using System;

namespace emulare
{
    public class PinChangedEventArgs : EventArgs
    {
        private double _oldvoltage;

        public double OldVoltage
        {
            get { return _oldvoltage; }
            private set { _oldvoltage = value; }
        }

        private double _voltage;

        public double Voltage
        {
            get { return _voltage; }
            private set { _voltage = value; }
        }

        private int _index;

        public int PinIndex
        {
            get { return _index; }
            private set { _index = value; }
        }

        /// <summary>
        /// Computed on each read against the current VCC threshold, so it reflects VCC when read
        /// rather than when the event was raised.
        /// </summary>
        public PowerLevel Level
        {
            get
            {
                return (VoltageReference.GetLevel(Voltage));
            }
        }



        public PinChangedEventArgs(int index, double oldvoltage, double voltage)
        {
            OldVoltage = oldvoltage;
            Voltage = voltage;
            PinIndex = index;
        }
    }

}
