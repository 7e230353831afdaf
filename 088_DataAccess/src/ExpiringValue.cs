/*
 * A value expires once Clock.Y() minus timestamp reaches seconds times 1000; negative seconds
 * never expire.
 */
using System;

using EvdeFen.Sql;
using EvdeFen.Sql.Exceptions;

namespace DataAccess {
	internal sealed partial class ExpiringValue {
		public long timestamp;
		public Object value;

		public bool IsExpired(int seconds) {
			if (seconds < 0) {
				return false;
			}
			return Clock.Y() - this.timestamp >= ((long)seconds) * 1000;
		}
	}
}
