using System;

namespace SqlFunctions
{
    /// <summary>
    /// Picks the available channel with the smallest non-negative last-check value, then records
    /// its source timeout as the new last-check.
    /// </summary>
    internal sealed class BestResponseSwitchStrategy : SwitchStrategy
    {
        public override RetryBackoff SelectChannel(RetryBackoff[] channels, RetryBackoff current)
        {
            this.CountAvailable(channels);
            long best = 9223372036854775807L;
            // If no channel has a non-negative last-check, index 0 is used even if it is not
            // available.
            int bestIndex = 0;
            for (int i = 0; i < channels.Length; i++)
            {
                bool isAvailable = channels[i].IsWaiting() || channels[i].IsActive();
                if (isAvailable)
                {
                    long lastCheck = channels[i].GetLastCheck();
                    bool isBetter = lastCheck >= 0L && lastCheck < best;
                    if (isBetter)
                    {
                        best = lastCheck;
                        bestIndex = i;
                    }
                }
            }
            RetryBackoff selected = channels[bestIndex];
            long timeout = selected.GetSourceTimeout();
            bool hasTimeout = timeout >= 0L;
            if (hasTimeout)
            {
                selected.SetLastCheck(timeout);
            }
            else
            {
                // A negative timeout means the probe failed. The channel is scheduled for retry
                // and the choice is redone with no current channel.
                try
                {
                    selected.ScheduleNext();
                }
                catch (Exception)
                {
                }
                selected = this.SelectChannel(channels, null);
            }
            return selected;
        }
    }
}
