/*
 * Cancel calls Pd on the handle at most once, then clears it.
 */
namespace DataAccess {
	internal class ResourceHolder : ITicket {
		public IMirorelIterable Handle;

		#region Methods
		public void Cancel() {
			if (Handle != null) {
				Handle.Pd();
				Handle = null;
			}
		}
		#endregion
	}
}
