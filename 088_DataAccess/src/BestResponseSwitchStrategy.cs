/*
 * Picks the available channel with the smallest non-negative GetLastTime and refreshes that time
 * from the owner's status. When the owner reports a negative status, it schedules a retry on that
 * channel and chooses again.
 */
using System;

namespace DataAccess
{
	internal sealed class BestResponseSwitchStrategy : SwitchStrategy
	{
		public override RetryScheduler SelectChannel(RetryScheduler[] channels, RetryScheduler current)
		{
			CountAvailableChannels(channels);
			long bestTime = long.MaxValue;
			// Stays 0 when no available channel has a non-negative time; times [-1, 40, 25] pick
			// index 2, and all -1 picks index 0.
			int bestIndex = 0;
			for (int i = 0; i < channels.Length; i++)
			{
				if (channels[i].IsPaused() || channels[i].IsActive())
				{
					long lastTime = channels[i].GetLastTime();
					if (lastTime >= 0L && lastTime < bestTime)
					{
						bestTime = lastTime;
						bestIndex = i;
					}
				}
			}
			RetryScheduler selected = channels[bestIndex];
			long status = selected.GetOwnerStatus();
			if (status >= 0L)
			{
				selected.SetLastTime(status);
			}
			else
			{
				try
				{
					selected.ScheduleNextAttempt();
				}
				catch (Exception)
				{
				}
				// The recursion ends once a status is non-negative or CountAvailableChannels
				// throws because retries have left nothing available.
				selected = SelectChannel(channels, null);
			}
			return selected;
		}
	}
}
