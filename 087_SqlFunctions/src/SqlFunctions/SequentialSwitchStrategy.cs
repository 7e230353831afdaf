namespace SqlFunctions
{
    /// <summary>
    /// Round-robin: takes the next available channel after the current one, wrapping at the end.
    /// </summary>
    internal sealed class SequentialSwitchStrategy : SwitchStrategy
    {
        public override RetryBackoff SelectChannel(RetryBackoff[] channels, RetryBackoff current)
        {
            this.CountAvailable(channels);
            // When current is null or not in the array, index stays -1, so the search starts at
            // channel 0.
            int index = -1;
            for (int i = 0; i < channels.Length; i++)
            {
                bool isCurrent = channels[i] == current;
                if (isCurrent)
                {
                    index = i;
                }
            }
            RetryBackoff candidate;
            do
            {
                index = (index + 1) % channels.Length;
                candidate = channels[index];
            }
            while (!candidate.IsWaiting() && !candidate.IsActive());
            return candidate;
        }
    }
}
