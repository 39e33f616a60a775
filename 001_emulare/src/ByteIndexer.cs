/*
 * Read-only bit view of a byte; this[0] is the lowest bit.
 */
namespace emulare
{
	public class ByteIndexer
	{
		public byte content { get; set; }
		public bool this[int index]
		{
			get { return BitField.Get(content, index); }
		}
	}
}
