/*
 * Declares a callback that receives one item per FireItem call.
 */
namespace MelmeTro {
	public interface MIRORELCallback {
		void FireItem(MIRORELItem item);
	}
}
