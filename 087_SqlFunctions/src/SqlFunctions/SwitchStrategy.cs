using System;

namespace SqlFunctions
{
    /// <summary>
    /// Base for channel choice. Available means waiting or active, and scheduled channels whose
    /// retry time has passed are reset first.
    /// </summary>
    internal abstract class SwitchStrategy
    {
        protected internal Exception lastException;

        public abstract RetryBackoff SelectChannel(RetryBackoff[] channels, RetryBackoff current);

        public void SetLastException(Exception error)
        {
            this.lastException = error;
        }

    protected internal ItemList<RetryBackoff> GetOpenChannels(RetryBackoff[] channels)
    {
      // The list capacity comes from the count of available channels, and counting also resets any
      // channels that are due.
      ItemList<RetryBackoff> open = new ItemList<RetryBackoff>(this.CountAvailable(channels));
      for (int index = 0; index < channels.Length; ++index)
      {
        if (channels[index].IsWaiting() || channels[index].IsActive())
          open.Add(channels[index]);
      }
      return open;
    }

        /// <summary>
        /// Resets every channel whose retry time has passed, then counts the available ones. With
        /// none available it throws the last recorded failure, or a ClusterChannelException if
        /// there was none.
        /// </summary>
        protected internal int CountAvailable(RetryBackoff[] channels)
        {
            int count = 0;
            for (int i = 0; i < channels.Length; i++)
            {
                // The comparison is strict, so a channel becomes usable only after its next time,
                // never at it.
                bool isDue = channels[i].IsScheduled() && RetryBackoff.GetUnixSeconds() > channels[i].GetNextTime();
                if (isDue)
                {
                    channels[i].Reset();
                }
                bool isAvailable = channels[i].IsWaiting() || channels[i].IsActive();
                if (isAvailable)
                {
                    count++;
                }
            }
            bool noneAvailable = count == 0;
            if (noneAvailable)
            {
                bool hasLastException = this.lastException != null;
                if (hasLastException)
                {
                    throw this.lastException;
                }
                throw new ClusterChannelException(null);
            }
            return count;
        }
    }
}
