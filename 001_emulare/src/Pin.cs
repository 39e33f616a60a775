/*
 * Models a pin that holds a voltage and its derived power level and can be attached to a Wire.
 * Driving the pin through Voltage or Level notifies PinChanged listeners, refreshes the level and
 * pushes the value onto the wire. Voltages arriving from the wire come in through
 * WireVoltageChanged instead. Tristate and WireTristate handle the floating case in each
 * direction.
 */
using System;

namespace emulare
{
    public class Pin
    {
        private double _voltage;
        public string Name { get; set; }
        public int PinIndex { get; set; }
        private Wire _Connection = null;
        /// <summary>
        /// Set by Tristate and cleared when the pin drives a voltage again.
        /// </summary>
        private bool floating;

        public event EventHandler<PinChangedEventArgs>  PinChanged;
        public double Voltage
        {
            get { return _voltage; }
            set
            {
                // Cleared even when the value is unchanged, so re-driving the same voltage still
                // ends a tristate.
                floating = false;
                if (_voltage != value)
                {
                    if (PinChanged != null)
                    {
                      // Raised before _voltage is stored, so handlers reading Voltage still see
                      // the old value.
                      PinChanged(this, new PinChangedEventArgs(PinIndex, _voltage, value));
                    }
                    _voltage = value;
                    _level = VoltageReference.GetLevel(Voltage);
                    if (Connection != null)
                    {
                        Connection.SetVoltage(this, Voltage);
                    }
                }
            }
        }
        private PowerLevel _level;
        public PowerLevel Level
        {
            get { return _level; }
            set
            {
                // Goes through Voltage so that the floating flag, the event and the wire push all
                // apply.
                Voltage = VoltageReference.GetVoltage(value);
            }
        }

        public Wire Connection
        {
            get { return _Connection; }
            set 
            {
                _Connection = value;
                // A floating pin takes the wire's voltage and tristates it; any other pin learns
                // that the wire is tristated and pushes its current voltage onto it. Assigning
                // null only detaches.
                if (value == null) return;
                if (floating)
                {
                    WireVoltageChanged(value.Voltage);
                    value.TriState(this);
                }
                else
                {
                    if (value.IsTriState) WireTristate();
                    value.Voltage = Voltage;
                }
            }
        }

        /// <summary>
        /// Unlike the Voltage setter, this leaves the floating flag alone and does not push back to
        /// Connection, so a wire update is not echoed onto the wire.
        /// </summary>
        public void WireVoltageChanged(double voltage)
        {
            if (voltage != _voltage)
            {
                if (PinChanged != null)
                {
                    PinChanged(this, new PinChangedEventArgs(PinIndex, _voltage, voltage));
                }
                _voltage = voltage;
                _level = VoltageReference.GetLevel(Voltage);
            }
        }

        public void Tristate()
        {
            floating = true;
            if (Connection != null)
            {
                Connection.TriState(this);
            }
        }

        public void WireTristate()
        {
            if (WireTristated != null) WireTristated(this, new EventArgs());
        }

        public event EventHandler<EventArgs> WireTristated;
    }
}
