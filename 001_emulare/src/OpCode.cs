/*
 * Gathers the bits of value picked by mask and packs them, in order, into the low bits of the
 * result: value 0x00A5 with mask 0x00F0 gives 0xA.
 */
namespace emulare
{
	public class OpCode
	{
		public static ushort Extract(ushort value, ushort mask)
		{
			ushort result = 0;
	
			int BitInResult = 0;
	
			for(int Bit=0;Bit<16;Bit++)
			{
				if(BitField.Get(mask, Bit))
				{
					if(BitField.Get(value, Bit))
					{
						result |= (ushort)(1 << BitInResult);
					}
					BitInResult++;
				}
			}
	
			return result;
		}

		public static uint Extract(uint value, uint mask)
		{
			uint result = 0;
	
			int BitInResult = 0;
	
			for(int Bit=0;Bit<32;Bit++)
			{
				if(BitField.Get(mask, Bit))
				{
					if(BitField.Get(value, Bit))
					{
						result |= (uint)(1 << BitInResult);
					}
					BitInResult++;
				}
			}
	
			return result;
		}


	}
}
