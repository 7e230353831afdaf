/*
 * Tracks a retry schedule as bit flags over a timer: 1 active, 2 waiting, 4 scheduled, 16 aborted,
 * and 8 once the delay table is used up, a state that no query method tests. ScheduleNext picks
 * the next delay, stops the timer and marks the state scheduled. Suspend starts the timer and sets
 * waiting, while Resume stops it and sets active. Reset sets active without touching the timer or
 * attempt count. MarkAborted ORs its bit in, so it survives only until the next assignment.
 */
using EvdeFen.Sql;
using EvdeFen.Support;
using EvdeFen.Sql.Expressions;
using EvdeFen.Sql.Lite;
using EvdeFen.Sql.Design;
using EvdeFen.Sql.Connection;
using EvdeFen.Sql.Mapping;
using EvdeFen.Sql.Keys;
using EvdeFen.Sql.Parser;
using EvdeFen.Sql.Serialization;
using EvdeFen.Sql.Metadata;
namespace SqlFunctions
{
	internal class RetryBackoff
	{
		private int state;

		private readonly long[] delays;

		private long nextTime;

		private long lastCheck;

		private int attempt;

		private ITimer source;

		public RetryBackoff(ITimer timer)
		{
			this.state = 1;
			// Delays in minutes, used in order, one per ScheduleNext call.
			this.delays = new long[]
			{
				1L,
				3L,
				10L,
				30L,
				60L,
				120L,
				600L,
				1440L
			};
			this.source = timer;
		}

		public ITimer GetSource()
		{
			return this.source;
		}

		public void ScheduleNext()
		{
			bool flag = this.attempt < this.delays.Length;
			if (flag)
			{
				// Converts minutes to seconds from now. The first call schedules 60 s ahead and
				// the third 600 s ahead.
				this.nextTime = RetryBackoff.GetUnixSeconds() + this.delays[this.attempt++] * 60L;
				this.state = 4;
			}
			else
			{
				this.state = 8;
			}
			this.source.Stop();
		}

		public void MarkAborted()
		{
			this.state |= 16;
		}

		public bool IsWaiting()
		{
			return (this.state & 2) != 0;
		}

		public bool IsActive()
		{
			return (this.state & 1) != 0;
		}

		public bool IsScheduled()
		{
			return (this.state & 4) != 0;
		}

		public bool IsAborted()
		{
			return (this.state & 16) != 0;
		}

		public long GetNextTime()
		{
			return this.nextTime;
		}

		public long GetLastCheck()
		{
			return this.lastCheck;
		}

		public void SetLastCheck(long time)
		{
			this.lastCheck = time;
		}

		public static long GetUnixSeconds()
		{
			return SystemHelpers.NowUnixMillis() / 1000L;
		}

		public long GetSourceTimeout()
		{
			return this.source.ElapsedTicks();
		}

		public void Suspend()
		{
			this.source.Start();
			this.state = 2;
		}

		public void Resume()
		{
			this.source.Stop();
			this.state = 1;
		}

		public void Reset()
		{
			this.state = 1;
		}
	}
}
