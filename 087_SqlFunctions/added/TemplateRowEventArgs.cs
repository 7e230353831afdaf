using System.Data.Common;

namespace System.Data.CData.Connect
{
	/// <summary>The row events that ConnectDataAdapter raises around each row it sends.</summary>
	internal sealed class TemplateRowUpdatedEventArgs : RowUpdatedEventArgs
	{
		public TemplateRowUpdatedEventArgs(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			: base(dataRow, command, statementType, tableMapping)
		{
		}
	}

	internal sealed class TemplateRowUpdatingEventArgs : RowUpdatingEventArgs
	{
		public TemplateRowUpdatingEventArgs(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			: base(dataRow, command, statementType, tableMapping)
		{
		}
	}
}
