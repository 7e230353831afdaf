using System;
namespace ODataProvider {
	/// <summary>
	/// Thrown by ReentryGuard when it is checked while suspended.
	/// </summary>
	internal class GuardException : System.Exception {
		public GuardException() :base() {}
	}

	/// <summary>
	/// Flag that can be set, checked and cleared.
	/// Set -> check -> clear
	/// </summary>
	internal class ReentryGuard {
        /// <summary>
        /// Not synchronized; one guard must not be shared between threads without outside locking.
        /// </summary>
        private bool suspended;
		//
		// Set the flag.  Setting it twice is not an error.
		//
		public void Suspend() {
			suspended = true;
		}
		//
		// Throw if the flag is set
		//
		public void ThrowIfSuppressed() {
			// Resume must run once the guarded work ends, or every later check throws.
			if (suspended) {
				throw new GuardException();
			}
		}
		//
		// Clear the flag
		//

		public void Resume() {
			suspended = false;
		}
	}
}
