namespace emulare
{
	/// <summary>
	/// Logic level of a pin; the other names are aliases used across the parts.
	/// </summary>
	public enum PowerLevel
	{
		LOW = 0,
		HIGH = 1,
		Low = LOW, LO = LOW, _0 = LOW, LOW_POWER = LOW, GND = LOW,
		High = HIGH, HI = HIGH, _1 = HIGH, HIGH_POWER = HIGH, VCC = HIGH
	}
}
