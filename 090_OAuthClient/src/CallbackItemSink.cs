/*
 * Forwards each item to a MIRORELCallback as a writable ItemWrapper; with a null callback, items
 * are dropped.
 */
using MelmeTro;

namespace OAuthClient
{
	internal sealed partial class CallbackItemSink : ICompilable
	{
		private MIRORELCallback callback;
		public CallbackItemSink(MIRORELCallback callback)
		{
			this.callback = callback;
		}
		public void HandleItem(ExecutionContext2 context, Item item)
		{
			if (this.callback != null)
			{
				ItemWrapper wrapper = new ItemWrapper(item);
				wrapper.SetWritable(true);
				this.callback.FireItem(wrapper);
			}
		}
	}
}
