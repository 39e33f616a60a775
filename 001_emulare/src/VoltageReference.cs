/*
 * Holds the shared supply voltages for the whole simulation in static state and converts between
 * voltages and logic levels.
 */
namespace emulare
{
    public class VoltageReference
    {
        static private double _VCC = 5.0;

        static public double GND
        {
            get
            {
                return (0.0);
            }
        }


        static public double VCC
        {
            get { return VoltageReference._VCC; }
            set { VoltageReference._VCC = value; }
        }

        static private double _AREF = 5.0;

        static public double AREF
        {
            get { return VoltageReference._AREF; }
            set { VoltageReference._AREF = value; }
        }


        static private double _AVcc = 5.0;

        static public double AVcc
        {
            get { return _AVcc; }
            set { _AVcc = value; }
        }


        /// <summary>
        /// The threshold is half of VCC: with VCC at 5.0, 2.5 reads HIGH and 2.49 reads LOW.
        /// </summary>
        static public PowerLevel GetLevel(double voltage)
        {
            if (voltage < VCC / 2) return (PowerLevel.LOW);
            else return (PowerLevel.HIGH);
        }

        /// <summary>
        /// Any level other than HIGH maps to 0 volts, the same value as GND.
        /// </summary>
        static public double GetVoltage(PowerLevel level)
        {
            if (level == PowerLevel.HIGH)
                return (VCC);
            else
                return (0);
        }






    }
}
