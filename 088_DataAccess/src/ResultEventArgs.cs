/*
 * Plain event data with a public result code and a success flag.
 */
using System;

namespace DataAccess
{
	internal sealed class ResultEventArgs : EventArgs
	{
		public int ResultCode;

		public bool Succeeded;
	}
}
