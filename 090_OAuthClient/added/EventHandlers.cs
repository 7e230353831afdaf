using System.Data.Common;

namespace System.Data.CData.REST
{
	public delegate void RowUpdatedEventHandler(object sender, RowUpdatedEventArgs e);

	public delegate void RowUpdatingEventHandler(object sender, RowUpdatingEventArgs e);

	public delegate void SyncTransformEventHandler(object sender, global::EvdeFen.Sql.TransformEventArgs e);

	/// <summary>The RowUpdated arguments that RESTDataAdapter raises.</summary>
	internal sealed class TemplateRowUpdatedEventArgs : RowUpdatedEventArgs
	{
		public TemplateRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			: base(row, command, statementType, tableMapping)
		{
		}
	}

	/// <summary>The RowUpdating arguments that RESTDataAdapter raises.</summary>
	internal sealed class TemplateRowUpdatingEventArgs : RowUpdatingEventArgs
	{
		public TemplateRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			: base(row, command, statementType, tableMapping)
		{
		}
	}
}
