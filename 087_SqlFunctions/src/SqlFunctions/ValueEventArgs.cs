/*
 * Event data carrying a code and a message, both set once by the constructor.
 */
using System;

namespace SqlFunctions
{
	public class ValueEventArgs : EventArgs
	{
		private int code;
		private string message;
		public ValueEventArgs(int code, string message)
		{
			this.code = code;
			this.message = message;
		}
	}
}
