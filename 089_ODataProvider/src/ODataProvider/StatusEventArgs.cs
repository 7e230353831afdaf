/*
 * Event data with an integer Code and an IsCompleted flag, defaulting to 0 and false.
 */
using System;

namespace ODataProvider
{
	internal sealed class StatusEventArgs : EventArgs
	{
		public int Code = 0;

		public bool IsCompleted = false;
	}
}
