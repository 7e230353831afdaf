/*
 * Base class for channel selection that holds the shared availability rules: a channel counts as
 * available when paused or active, and a channel with a scheduled retry becomes eligible again
 * once its retry time passes.
 */
using System;

namespace DataAccess
{
	internal abstract class SwitchStrategy
	{
		protected internal Exception LastException;

		public void SetException(Exception exception)
		{
			LastException = exception;
		}

		public abstract RetryScheduler SelectChannel(RetryScheduler[] channels, RetryScheduler current);

		protected internal ItemList2<RetryScheduler> GetAvailableChannels(RetryScheduler[] channels)
		{
			// Presized with the count, which also throws when nothing is available.
			ItemList2<RetryScheduler> available = new ItemList2<RetryScheduler>(CountAvailableChannels(channels));
			for (int i = 0; i < channels.Length; i++)
			{
				if (channels[i].IsPaused() || channels[i].IsActive())
				{
					available.Add(channels[i]);
				}
			}
			return available;
		}

		protected internal int CountAvailableChannels(RetryScheduler[] channels)
		{
			int count = 0;
			for (int i = 0; i < channels.Length; i++)
			{
				// Expired schedules are reset before counting, so recovered servers rejoin the
				// available set.
				if (channels[i].IsScheduled() && RetryScheduler.GetCurrentSeconds() > channels[i].GetNextAttemptTime())
				{
					channels[i].Reset();
				}
				if (channels[i].IsPaused() || channels[i].IsActive())
				{
					count++;
				}
			}
			if (count == 0)
			{
				// The last recorded failure is thrown in preference to
				// ClusterChannelsExhaustedException, so the caller sees the original cause.
				if (LastException != null)
				{
					throw LastException;
				}
				throw new ClusterChannelsExhaustedException(null);
			}
			return count;
		}
	}
}
