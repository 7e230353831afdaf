/*
 * Base for named replicate locks. CreateLock returns the monitor-based lock for syncMode 0, throws
 * ProviderException for 1, and returns null for any other mode.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    abstract class ReplicateLock
    {
        public static ReplicateLock CreateLock(string name, int syncMode)
        {
            if (syncMode == 0)
            {
                return new MonitorReplicateLock(name);
            }
            else if (syncMode == 1)
            {
                throw new ProviderException("NotImplemented", "This feature is not yet implemented.");
            }
            return null;
        }

        public abstract void WaitForReplicate(int timeout);

        public abstract void SignalReplicate();
    }
}
