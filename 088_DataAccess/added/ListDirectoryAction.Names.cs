namespace DataAccess
{
	// ListDirectoryAction's receiver method under IPageHandler.AddItem's name, one line.
	internal partial class ListDirectoryAction { void IPageHandler.AddItem(ConnectionProperties2 item) { Complete(item); } }
}
