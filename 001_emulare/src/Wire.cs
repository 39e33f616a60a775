/*
 * Models a connection between two pins that holds a voltage and forwards changes to the pins at
 * its ends. A pin drives it through SetVoltage or TriState, and the other end is told through
 * WireVoltageChanged or WireTristate.
 */
namespace emulare
{
    public class Wire
    {
        private double _voltage;
        private bool _isTriState;


        public bool IsTriState
        {
            get { return _isTriState; }
            private set { _isTriState = value; }
        }


        public double Voltage
        {
            get { return _voltage; }
            // Notifies both ends on every set, even when the value is unchanged, and leaves
            // IsTriState as it was.
            set
            {
                _voltage = value;
                if (Connections[0] != null) Connections[0].WireVoltageChanged(_voltage);
                if (Connections[1] != null) Connections[1].WireVoltageChanged(_voltage);
            }
        }

        public PowerLevel Level
        {
            get
            {
                return (VoltageReference.GetLevel(Voltage));
            }

            set
            {
                Voltage = VoltageReference.GetVoltage(value);
            }

        }

        /// <summary>
        /// Skips the driving pin so the change isn't echoed back to its source, and notifies only
        /// when the voltage actually differs; re-driving a tri-stated wire at its old voltage
        /// clears the flag without any notification.
        /// </summary>
        public void SetVoltage(Pin fromPin, double voltage)
        {
            IsTriState = false;
            if (_voltage != voltage)
            {
                _voltage = voltage;
                if (Connections[0] != null && Connections[0] != fromPin) Connections[0].WireVoltageChanged(_voltage);
                if (Connections[1] != null && Connections[1] != fromPin) Connections[1].WireVoltageChanged(_voltage);
            }
        }

        public void TriState(Pin fromPin)
        {
            IsTriState = true;
            if (Connections[0] != null && Connections[0] != fromPin) Connections[0].WireTristate();
            if (Connections[1] != null && Connections[1] != fromPin) Connections[1].WireTristate();

        }


        /// <summary>
        /// Two ends; a null slot means nothing is attached there.
        /// </summary>
        public Pin[] Connections = new Pin[2];



        public Wire()
        {
            IsTriState = false;
        }
    }
}
