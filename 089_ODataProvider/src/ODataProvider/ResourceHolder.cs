/*
 * Initialize passes any held resource to Dr once, then clears the field.
 */
using ODataProvider;

namespace ODataProvider {
	internal class ResourceHolder : ILifecycle {
		public DisposableHandle Resource;

		public void Initialize()
		{
			if (Resource != null) {
				Resource.Dr();
				Resource = null;
			}
		}
	}
}
