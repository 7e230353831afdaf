/*
 * Base class for channel selection policies. PrepareChannels first marks scheduled channels whose
 * next retry time has passed as ready, then counts stopped or ready channels. When there are none,
 * it throws the error last stored by SetError, or ChannelsExhaustedException without one.
 * GetAvailableChannels passes that count to the ItemList constructor and collects the same
 * channels.
 */
using System;

namespace OAuthClient
{
	internal abstract class SwitchStrategy {
		protected internal System.Exception LastError;

		public abstract RefreshScheduler SelectChannel(RefreshScheduler[] channels, RefreshScheduler current);

		public void SetError(System.Exception exception) {
			LastError = exception;
		}

		protected internal ItemList<RefreshScheduler> GetAvailableChannels(RefreshScheduler[] channels) {
			ItemList<RefreshScheduler> available = new ItemList<RefreshScheduler>(PrepareChannels(channels));
			for (Int32 j = 0; j < channels.Length; j++) {
				if (channels[j].IsStopped() || channels[j].IsReady()) {
					available.Add(channels[j]);
				}
			}
			return available;
		}

		protected internal Int32 PrepareChannels(RefreshScheduler[] channels) {
			Int32 num = 0;
			for (Int32 j = 0; j < channels.Length; j++) {
				// The comparison is strict, so a channel whose retry time equals NowSeconds stays
				// scheduled for this pass.
				if (channels[j].IsScheduled() && RefreshScheduler.NowSeconds() > channels[j].GetNextRetryTime()) {
					channels[j].SetReady();
				}
				if (channels[j].IsStopped() || channels[j].IsReady()) {
					num++;
				}
			}
			if (num == 0) {
				if (LastError != null) {
					throw LastError;
				}
				else {
					throw new ChannelsExhaustedException(null);
				}
			}
			return num;
		}
	}
}
