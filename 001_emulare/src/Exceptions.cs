/*
 * Five sealed exception types, each derived from ApplicationException and only passing its message
 * to the base constructor. Callers tell failures apart by catching these types; the message is the
 * only data each carries.
 */
namespace emulare
{
	using System;

	public sealed class InvalidXMLException : ApplicationException
	{
		public InvalidXMLException(String message)
			: base(message)
		{
		}
	}
	
	public sealed class TitleCollisionException : ApplicationException
	{
		public TitleCollisionException(String message)
			: base(message)
		{
		}
	}

	public sealed class ComponentNotFoundException : ApplicationException
	{
		public ComponentNotFoundException(String message)
			: base(message)
		{
		}
	}

	public sealed class IncompatibleException : ApplicationException
	{
		public IncompatibleException(String message)
			: base(message)
		{
		}
	}

	public sealed class InvalidPositionException : ApplicationException
	{
		public InvalidPositionException(String message)
			: base(message)
		{
		}
	}
}
