/*
 * Sealed exception type that only carries a message, with no inner exception.
 */
using System;

namespace GalroVik.FW.MyException
{
	public sealed class TelbeZaException : Exception
	{
        public TelbeZaException (string message) : base(message) { }
	}
}
