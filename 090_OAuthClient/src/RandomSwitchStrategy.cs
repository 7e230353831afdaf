/*
 * Picks uniformly among stopped or ready channels and ignores current. The static Random is shared
 * without a lock.
 */
using System;

namespace OAuthClient
{
	internal sealed class RandomSwitchStrategy : SwitchStrategy {
		private static Random random = new Random();

		public override RefreshScheduler SelectChannel(RefreshScheduler[] channels, RefreshScheduler current) {
			ItemList<RefreshScheduler> available = GetAvailableChannels(channels);
			Int32 index = random.Next(available.yC());
			return available.bf(index);
		}
	}
}
