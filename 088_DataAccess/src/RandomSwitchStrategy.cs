/*
 * Picks uniformly among the available channels; the list is never empty, because counting throws
 * when no channel is available.
 */
using System;

namespace DataAccess
{
	internal sealed class RandomSwitchStrategy : SwitchStrategy
	{
		private static Random random = new Random();

		public override RetryScheduler SelectChannel(RetryScheduler[] channels, RetryScheduler current)
		{
			ItemList2<RetryScheduler> available = GetAvailableChannels(channels);
			int index = random.Next(available.GetSize());
			return available.GetAt(index);
		}
	}
}
