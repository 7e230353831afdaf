/*
 * Holds a flag that Cancel sets and ThrowIfCancelled checks. ThrowIfCancelled keeps throwing
 * CancelledException until Reset clears the flag.
 */
namespace DataAccess {
	internal class CancelToken {
		private bool cancelled;

		public void Cancel() {
			cancelled = true;
		}

		public void ThrowIfCancelled() {
			if (cancelled) {
				throw new CancelledException();
			}
		}

		public void Reset() {
			cancelled = false;
		}
	}
}
