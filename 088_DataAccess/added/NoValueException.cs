using System;

namespace DataAccess
{
	/// <summary>
	/// The error by which a result set tells that a column holds no value in the current row (ResultSetReader catches it: a
	/// missing value reads as absent or null). No part holds it, and no result set of the engine or of this driver throws it.
	/// </summary>
	internal class NoValueException : Exception
	{
		public NoValueException(string message) : base(message)
		{
		}
	}
}
