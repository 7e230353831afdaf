/*
 * Round-robin selection: current's index (the last match, or -1 when absent) is followed,
 * wrapping, to the next stopped or ready channel. PrepareChannels throws first when none
 * qualifies, and current itself returns only after a full lap.
 */
using System;

namespace OAuthClient
{
	internal sealed class SequenceSwitchStrategy : SwitchStrategy {
		public override RefreshScheduler SelectChannel(RefreshScheduler[] channels, RefreshScheduler current) {
			PrepareChannels(channels);
			Int32 index = -1;
			for (Int32 j = 0; j < channels.Length; j++) {
				if (channels[j] == current) {
					index = j;
				}
			}
			RefreshScheduler channel;
			do {
				index = (index + 1) % channels.Length;
				channel = channels[index];
			}
			while (!channel.IsStopped() && !channel.IsReady());
			return channel;
		}
	}
}
