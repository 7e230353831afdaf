/*
 * Declares delegate types for the ADO.NET row-updating and row-updated events, a transform event,
 * and internal template versions of both row events. The global:: prefix makes TransformEventArgs
 * resolve from the root namespace rather than from inside System.Data.CData.Connect.
 */
using System.Data.Common;
namespace System.Data.CData.Connect
{
	public delegate void RowUpdatedEventHandler(object sender, RowUpdatedEventArgs e);

	public delegate void RowUpdatingEventHandler(object sender, RowUpdatingEventArgs e);

	public delegate void SyncTransformEventHandler(object sender, global::EvdeFen.Sql.TransformEventArgs e);

	internal delegate void TemplateRowUpdatedEventHandler(object sender, TemplateRowUpdatedEventArgs e);

	internal delegate void TemplateRowUpdatingEventHandler(object sender, TemplateRowUpdatingEventArgs e);
}
