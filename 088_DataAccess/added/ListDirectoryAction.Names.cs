namespace DataAccess
{
	// ListDirectoryAction's receiver method under IPageHandler.AddItem's name, one line (moved from added/knot/Handlers.Names.cs
	// when the action came into the build).
	internal partial class ListDirectoryAction { void IPageHandler.AddItem(ConnectionProperties2 item) { Complete(item); } }
}
