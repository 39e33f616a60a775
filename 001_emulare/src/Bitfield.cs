/*
 * Static helpers read, set, clear and toggle one bit of an integer, where pos 0 is the lowest bit;
 * the ushort and uint readers serve OpCode and the byte reader serves ByteIndexer.
 */
namespace emulare
{
	public class BitField
	{
		public static bool Get(byte x, int pos)
		{
			return ((x & (1 << pos)) > 0);
		}

		/// <summary>
		/// Tests != 0, not &gt; 0, because at pos 31 a set bit makes the masked int negative.
		/// </summary>
		public static bool Get(int x, int pos)
		{
			return ((x & (1 << pos)) != 0);
		}
		public static bool Get(ushort x, int pos)
		{
			return ((x & (1 << pos)) > 0);
		}
		public static bool Get(uint x, int pos)
		{
			return ((x & (1 << pos)) > 0);
		}

		/// <summary>
		/// Only pos 0 to 7 change a byte: a higher mask casts to 0 for setting and to 0xFF for
		/// clearing, so x stays as it was.
		/// </summary>
		public static void Set(ref byte x, int pos, bool value)
		{
			if(value)
				x |= ((byte)(1 << pos));
			else
				x &= ((byte)~(1 << pos));
		}
		public static void Set(ref int x, int pos, bool value)
		{
			if(value)
				x |= (1 << pos);
			else
				x &= (~(1 << pos));
		}

		public static void Set(ref byte x, int pos)
		{
			Set(ref x, pos, true);
		}

		public static void Clear(ref byte x, int pos)
		{
			Set(ref x, pos, false);
		}

		public static void Set(ref int x, int pos)
		{
			Set(ref x, pos, true);
		}

		public static void Clear(ref int x, int pos)
		{
			Set(ref x, pos, false);
		}

		/// <summary>
		/// Reads the bit first, then clears it or sets it through the helpers above.
		/// </summary>
		public static void Toggle(ref byte x, int pos)
		{
			if(Get(x, pos))
				Clear(ref x, pos);
			else
				Set(ref x, pos);
		}
		public static void Toggle(ref int x, int pos)
		{
			if(Get(x, pos))
				Clear(ref x, pos);
			else
				Set(ref x, pos);
		}
	}
}
