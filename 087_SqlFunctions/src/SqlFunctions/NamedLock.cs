/*
 * Creates named locks: kind 0 gives a MonitorNamedLock, kind 1 throws ProviderException, and any
 * other kind gives null.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal abstract class NamedLock
	{
		public static NamedLock Create(string name, int kind)
		{
			if (kind == 0)
			{
				return new MonitorNamedLock(name);
			}
			if (kind != 1)
			{
				return null;
			}
			throw new ProviderException("NotImplemented", "This feature is not yet implemented.");
		}

		public abstract void Wait(int timeout);

		public abstract void Pulse();
	}
}
