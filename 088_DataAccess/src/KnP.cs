using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The column metadata of a schema-only query, built one column at a time as the statement analyzer binds them
	/// (QueryExecutionBase: new KnP(FlexibleSchema), l the join query's nullable override, n the PseudoColumns property, g the
	/// first error, J the columns). It follows its twin 087's ColumnMetaBuilder, which zJD runs at the same place: a pseudo or
	/// hidden column is dropped only when a wildcard brings it, a named column takes its alias; the pseudo columns listed for
	/// the table are read with 088's PseudoColumnFilter (087's SqlMetadataHelpers.PseudoColumnsFor/MatchesPseudoColumn).
	/// </summary>
	internal sealed class KnP : IColumnBinder
	{
		private System.Exception error;
		private ColumnInfoCollection columns;
		private bool nullableOverride;
		private bool allowUnknownColumns;
		private PseudoColumnFilter pseudoColumns;
		private string dataSource;

		public KnP(bool allowUnknown)
		{
			columns = new ColumnInfoCollection();
			allowUnknownColumns = allowUnknown;
		}

		// 087: SetNullableOverride(parser.GetStatement().IsJoinQuery()).
		public void l(bool value)
		{
			nullableOverride = value;
		}

		// 087: SetDataSource(Host.GetConnectionProperty("PseudoColumns")).
		public void n(string value)
		{
			dataSource = value;
		}

		// 087's MapColumn.
		public void BindColumn(ColumnMetaInfoProvider provider, SqlTable table, SqlColumn column, ColumnInfo info)
		{
			if (allowUnknownColumns)
			{
				string name = table != null ? table.GetName() : "";
				if (info == null)
				{
					info = new ColumnInfo(-1, "", "", name, column.GetColumnName(), 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
				}
			}
			string tableName = info.GetTableName();
			string columnName = info.GetColumnName();
			if (table != null)
			{
				tableName = table.GetAlias();
			}
			bool skip = false;
			if (column is SqlWildcardColumn)
			{
				try
				{
					if (StringUtil.ToBoolean(info.GetExtraInfo("IsPseudoColumn"), false) && !IsPseudoColumnMatch(tableName, columnName))
					{
						skip = true;
					}
					else if (info.GetIsHidden())
					{
						skip = true;
					}
				}
				catch (System.Exception ex)
				{
					error = ex;
				}
			}
			else
			{
				columnName = column.GetAlias();
			}
			if (!skip)
			{
				columns.Append(CreateMetaInfo(columns.Y(), info, tableName, columnName));
			}
		}

		// 087's MapColumnValues: with unknown columns allowed a missing column is accepted.
		public void BindValue(ColumnMetaInfoProvider provider, SqlTable table, SqlColumn column, ProviderException exception, bool[] handled)
		{
			if (allowUnknownColumns && StringUtil.EqualsIgnoreCase(exception.GetErrorCode(), "COLUMN_NOT_FOUND"))
			{
				handled[0] = true;
			}
		}

		// 087's GetResults.
		public ColumnInfoCollection J()
		{
			return columns;
		}

		// 087's GetError.
		public System.Exception g()
		{
			return error;
		}

		private MetaInfo CreateMetaInfo(int index, ColumnInfo info, string tableAlias, string columnAlias)
		{
			if (nullableOverride)
			{
				return new MetaInfo(index, info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), tableAlias, columnAlias, columnAlias, info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), true, info.GetIsReadonly(), false, false, info.GetDescription(), info.GetReference(), InfoUtilities.CloneExtraInfo(info));
			}
			return new MetaInfo(index, info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), tableAlias, columnAlias, columnAlias, info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), InfoUtilities.CloneExtraInfo(info));
		}

		// 087's IsPseudoColumnMatch: the option parsed once per builder.
		private bool IsPseudoColumnMatch(string tableName, string columnName)
		{
			if (pseudoColumns == null)
			{
				pseudoColumns = PseudoColumnFilter.Parse(dataSource);
			}
			return pseudoColumns.IsPseudoColumn(tableName, columnName);
		}
	}
}
