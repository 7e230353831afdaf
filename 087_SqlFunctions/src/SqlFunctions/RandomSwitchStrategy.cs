using System;

namespace SqlFunctions
{
    /// <summary>
    /// Picks uniformly among the waiting or active channels. Every channel has equal weight,
    /// whatever its response history.
    /// </summary>
    internal sealed class RandomSwitchStrategy : SwitchStrategy
    {
        public override RetryBackoff SelectChannel(RetryBackoff[] channels, RetryBackoff current)
        {
            ItemList<RetryBackoff> open = this.GetOpenChannels(channels);
            int index = RandomSwitchStrategy.random.Next(open.GetCount());
            return open.GetAt(index);
        }

        /// <summary>
        /// The generator is shared by every instance and is not locked.
        /// </summary>
        private static Random random = new Random();
    }
}
