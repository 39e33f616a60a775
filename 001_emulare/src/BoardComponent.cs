/*
 * Pairs an IElectronicComponent with a DiagramObject.
 */
namespace emulare
{
	using SimpleDiag;

	public class BoardComponent
	{
		public IElectronicComponent component;
		public DiagramObject diagobject;
	}
}
