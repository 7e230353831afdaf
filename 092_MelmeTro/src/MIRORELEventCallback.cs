/*
 * Callback receiving an array of result items; FireEventAsync takes it.
 */
namespace MelmeTro {
	public interface MIRORELEventCallback {
		void OnComplete(MIRORELItem[] results);
	}
}
