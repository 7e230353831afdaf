/*
 * Chooses the usable channel, meaning one that is stopped or ready, with the smallest non-negative
 * last retry time, or index 0 when none has one.
 */
using System;

namespace OAuthClient
{
	internal sealed class BestResponseSwitchStrategy : SwitchStrategy {
		public override RefreshScheduler SelectChannel(RefreshScheduler[] channels, RefreshScheduler current) {
			PrepareChannels(channels);
			Int64 ticks = Int64.MaxValue;
			Int32 index = 0;
			for (Int32 j = 0; j < channels.Length; j++) {
				if (channels[j].IsStopped() || channels[j].IsReady()) {
					Int64 last = channels[j].GetLastRetryTime();
					if (last >= (Int64)0 && last < ticks) {
						ticks = last;
						index = j;
					}
				}
			}
			RefreshScheduler channel = channels[index];
			Int64 timeout = channel.GetTimeout();
			// A non-negative timeout is stored as the channel's last retry time. Otherwise the
			// channel is advanced, with errors swallowed, and selection starts again with no
			// current channel. PrepareChannels throws if nothing usable is left.
			if (timeout >= (Int64)0) {
				channel.SetLastRetryTime(timeout);
			}
			else {
				try {
					channel.Advance();
				}
				catch (System.Exception) {
				}
				channel = SelectChannel(channels, null);
			}
			return channel;
		}
	}
}
