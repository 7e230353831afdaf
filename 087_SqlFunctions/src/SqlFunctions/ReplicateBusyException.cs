/*
 * Message-only exception thrown when MonitorNamedLock.Wait cannot take its lock.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
	internal class ReplicateBusyException : Exception
	{
		public ReplicateBusyException(string message) : base(message)
		{
		}
	}
}
