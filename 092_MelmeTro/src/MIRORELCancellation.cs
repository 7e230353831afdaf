/*
 * Holds a volatile cancelled flag: Cancel sets it, IsCancelled reads it, and nothing here resets
 * it.
 */
using System;

namespace MelmeTro {
	public class MIRORELCancellation {
		public const string CONTEXT_NAME = "cancellation";
		private volatile Boolean cancelled;
		public Boolean IsCancelled() {
			return cancelled;
		}
		public void Cancel() {
			cancelled = true;
		}
	}
}
