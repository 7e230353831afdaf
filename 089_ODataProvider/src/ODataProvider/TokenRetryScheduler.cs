/*
 * Keeps a bit-flag state for a cycle of token attempts and computes when the next attempt may run
 * from a fixed ladder of delays, moving the shared IStreamPosition at each transition.
 */
namespace ODataProvider {
    // Tracks the state of token attempts and schedules the next attempt with growing delays.
    internal class TokenRetryScheduler {
        /// <summary>
        /// Bits: 1 idle, 2 active, 4 scheduled, 16 blocked; 8 is set once all delays are used and
        /// matches none of the Is queries. Every setter except MarkBlocked replaces the whole
        /// value, clearing the blocked bit.
        /// </summary>
        private int state;

        /// <summary>
        /// Minutes, multiplied by 60 in ScheduleNextAttempt; retryIndex only grows, so the ninth
        /// scheduling call ends in state 8.
        /// </summary>
        private readonly long[] retryDelays = new long[] {
            1 /* minutes */, 3, 10, 30, 60, 120, 600, 1440
        };

        private long nextAttemptTime;
        private long lastAttemptTime;

        private int retryIndex;

        private IStreamPosition store;

        public TokenRetryScheduler(IStreamPosition store) {
            state = 1;
            this.store = store;
        }

        public IStreamPosition GetStore() {
            return store;
        }

        public void ScheduleNextAttempt() {
            if (retryIndex >= retryDelays.Length) {
                state = 8;
            } else {
                // The first call gives now plus 60 seconds, the second now plus 180.
                nextAttemptTime = GetUnixTimeSeconds() + retryDelays[retryIndex++] * 60L;
                state = 4;
            }

            store.Seek();
        }

        public void MarkBlocked() {
            state |= 16;
        }

        public bool IsActive() {
            return (state & 2) != 0;
        }

        public bool IsIdle() {
            return (state & 1) != 0;
        }

        public bool IsScheduled() {
            return (state & 4) != 0;
        }

        public bool IsBlocked() {
            return (state & 16) != 0;
        }

        public long GetNextAttemptTime() {
            return nextAttemptTime;
        }

        public long GetLastAttemptTime() {
            return lastAttemptTime;
        }

        public void SetLastAttemptTime(long time) {
            lastAttemptTime = time;
        }

        public static long GetUnixTimeSeconds() {
            // nextAttemptTime is kept in these units, Clock.t() divided by 1000.
            return Clock.t() / 1000L;
        }

        public long GetStoreValue() {
            return store.GetPosition();
        }

        public void BeginAttempt() {
            store.Reset();
            state = 2;
        }

        public void CompleteAttempt() {
            store.Seek();
            state = 1;
        }

        public void ResetState() {
            state = 1;
        }
    }
}
