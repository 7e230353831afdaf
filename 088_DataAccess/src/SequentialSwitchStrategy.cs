/*
 * Returns the next available channel after current in array order, wrapping at the end; a null or
 * unknown current starts the search at index 0.
 */
namespace DataAccess
{
	internal sealed class SequentialSwitchStrategy : SwitchStrategy
	{
		public override RetryScheduler SelectChannel(RetryScheduler[] channels, RetryScheduler current)
		{
			CountAvailableChannels(channels);
			int index = -1;
			for (int i = 0; i < channels.Length; i++)
			{
				if (channels[i] == current)
				{
					index = i;
				}
			}
			RetryScheduler result;
			// Ends because at least one channel is available; with three channels and current at
			// index 2, index 0 is checked first.
			do
			{
				index = (index + 1) % channels.Length;
				result = channels[index];
			}
			while (!result.IsPaused() && !result.IsActive());
			return result;
		}
	}
}
