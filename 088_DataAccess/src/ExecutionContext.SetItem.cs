namespace DataAccess
{
	internal partial class ExecutionContext
	{
		/// <summary>Binds a name to an item (087's GetItems().a/Put; the call keyword binds its out and meta names to its own items while it runs).</summary>
		public void SetItem(string name, DataItem item) { this.items[name] = item; }
	}
}
