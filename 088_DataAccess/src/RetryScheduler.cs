/*
 * Tracks retry backoff for an IClock owner: state holds bit flags (1 active, 2 paused, 4
 * scheduled, 8 attempts used up, 16 abandoned), ScheduleNextAttempt walks the backoffMinutes
 * table, and Pause and Resume start and stop the clock.
 */
namespace DataAccess {
    internal class RetryScheduler {
        private int state;
        private readonly long[] backoffMinutes;
        public RetryScheduler(IClock d) {
            this.state = 1;
            // Minutes before each successive attempt: the first call schedules 60 seconds ahead,
            // the eighth 1440 minutes ahead, and a ninth sets state 8.
            this.backoffMinutes = new long[] {1, 3, 10, 30, 60, 120, 600, 1440};
            this.clock = d;
        }
        public IClock GetOwner() {
            return this.clock;
        }

        public void ScheduleNextAttempt() {
            // attemptIndex only grows; Reset does not rewind it.
            if (this.attemptIndex >= this.backoffMinutes.Length) {
                this.state = 8;
            } else {
                this.nextAttempt = RetryScheduler.GetCurrentSeconds() + (this.backoffMinutes[this.attemptIndex++] * 60);
                this.state = 4;
            }
            this.clock.Stop();
        }

        public void MarkAbandoned() {
            // The only update that adds a bit; Pause, Resume, Reset and ScheduleNextAttempt
            // replace state and so clear 16.
            this.state |= 16;
        }

        public bool IsPaused() {
            return (this.state & 2) != 0;
        }

        public bool IsActive() {
            return (this.state & 1) != 0;
        }

        public bool IsScheduled() {
            return (this.state & 4) != 0;
        }

        public bool IsAbandoned() {
            return (this.state & 16) != 0;
        }

        public long GetNextAttemptTime() {
            return this.nextAttempt;
        }

        public long GetLastTime() {
            return this.lastTime;
        }

        public void SetLastTime(long d) {
            this.lastTime = d;
        }
        static public long GetCurrentSeconds() {
            return Clock.Y() / 1000;
        }

        public long GetOwnerStatus() {
            return this.clock.GetElapsedTicks();
        }

        public void Pause() {
            this.clock.Start();
            this.state = 2;
        }

        public void Resume() {
            this.clock.Stop();
            this.state = 1;
        }

        public void Reset() {
            this.state = 1;
        }

        private long nextAttempt;
        private long lastTime;
        private int attemptIndex;
        private IClock clock;
    }
}
