using MelmeTro;

namespace OAuthClient
{
	/// <summary>The items that a request's script or operation gives out, kept in order (087's StatementCollector): GetItems/u give them.</summary>
	internal sealed partial class ResultCollector : MIRORELCallback
	{
		private readonly ItemList<MIRORELItem> items = new ItemList<MIRORELItem>();

		public void FireItem(MIRORELItem item)
		{
			lock (this.items)
			{
				this.items.Add(item);
			}
		}

		public ItemList<MIRORELItem> GetItems() { return this.items; }

		public ItemList<MIRORELItem> u() { return this.items; }
	}

	/// <summary>The receiver of the items that a request collects, attached after the context was made (087's InsertCallback, at the bottom of the callback stack): the context's own receiver, which pushed items reach past the calls entered (EM).</summary>
	internal sealed partial class ExecutionContext2
	{
		public void Eo(ICompilable receiver) { this.receiver = receiver; }
	}
}
