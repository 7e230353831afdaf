using System.Data.Common;

namespace System.Data.CData.GoogleAnalytics
{
	/// <summary>The RowUpdated arguments that GoogleAnalyticsDataAdapter raises.</summary>
	internal sealed class TemplateRowUpdatedEventArgs : RowUpdatedEventArgs
	{
		public TemplateRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			: base(row, command, statementType, tableMapping)
		{
		}
	}

	/// <summary>The RowUpdating arguments that GoogleAnalyticsDataAdapter raises.</summary>
	internal sealed class TemplateRowUpdatingEventArgs : RowUpdatingEventArgs
	{
		public TemplateRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			: base(row, command, statementType, tableMapping)
		{
		}
	}
}
