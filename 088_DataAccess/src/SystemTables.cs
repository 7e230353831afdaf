using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// sys_tableTypes (MetadataDataAccess.cs's system table lookup makes it as SEW): one row per table type and one per view type
	/// of the connection's table type extension, TABLE and VIEW without one. It follows 087's TableTypesTable
	/// (engine_metadata_tables.cs), in the names of 088's MetadataTable (InitializeColumns, QueryRows, ...).
	/// </summary>
	internal sealed class SEW : MetadataTable
	{
		public static readonly int NameOrdinal = 0;
		public static readonly int TypeOrdinal = 1;

		public SEW() : base("sys_tableTypes") { }

		// 087's TableTypesTable.Initialize: two text columns of length 50.
		public override void InitializeColumns()
		{
			ColumnOffset = 2;
			ExtraColumns = new ColumnDefinition[0];
			Columns = new ColumnInfo[ColumnOffset + ExtraColumns.Length];
			Columns[NameOrdinal] = new MetaInfo(NameOrdinal, Options.UpperCaseIdentifiers ? StringUtil.ax("EvdeFen") : "EvdeFen", Options.UpperCaseIdentifiers ? StringUtil.ax("GoogleAnalytics") : "GoogleAnalytics", Options.UpperCaseIdentifiers ? StringUtil.ax(TableName) : TableName, Options.UpperCaseIdentifiers ? StringUtil.ax(TableName) : TableName, Options.UpperCaseIdentifiers ? StringUtil.ax("Name") : "Name", Options.UpperCaseIdentifiers ? StringUtil.ax("Name") : "Name", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);
			Columns[TypeOrdinal] = new MetaInfo(TypeOrdinal, Options.UpperCaseIdentifiers ? StringUtil.ax("EvdeFen") : "EvdeFen", Options.UpperCaseIdentifiers ? StringUtil.ax("GoogleAnalytics") : "GoogleAnalytics", Options.UpperCaseIdentifiers ? StringUtil.ax(TableName) : TableName, Options.UpperCaseIdentifiers ? StringUtil.ax(TableName) : TableName, Options.UpperCaseIdentifiers ? StringUtil.ax("Type") : "Type", Options.UpperCaseIdentifiers ? StringUtil.ax("Type") : "Type", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);
			base.InitializeColumns();
		}

		// 087's TableTypesTable.FetchRows: the table types tagged TABLE, then the view types tagged VIEW.
		public override ItemList2<ConnectionProperties2> QueryRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters)
		{
			ProviderConnection connection = (ProviderConnection)((MetadataDataAccess)dataAccess).GetConnection();
			string[] tableTypes, viewTypes;
			ITableTypeExtension extension = connection.GetTableTypeExtension();
			if (extension != null)
			{
				tableTypes = extension.GetTableTypes();
				viewTypes = extension.GetViewTypes();
			}
			else
			{
				tableTypes = new string[] { "TABLE" };
				viewTypes = new string[] { "VIEW" };
			}
			ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
			for (int i = 0; i < tableTypes.Length; i++)
			{
				rows.Add(CreateRow(tableTypes[i], "TABLE"));
			}
			for (int i = 0; i < viewTypes.Length; i++)
			{
				rows.Add(CreateRow(viewTypes[i], "VIEW"));
			}
			return rows;
		}

		ConnectionProperties2 CreateRow(string name, string kind)
		{
			ObjectList values = new ObjectList(Columns.Length);
			values.Add(name);
			values.Add(kind);
			return new MirorelItemView(new DataItem("", new MirorelItem(false, ColumnIndex, values, null)), true);
		}
	}
}
