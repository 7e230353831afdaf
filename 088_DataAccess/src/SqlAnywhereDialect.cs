using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>087's SqlAnywhereDialect (SingleStoreProvider.cs) under 088's names: SqlAnywhereDatabaseInfo's dialect and its
	/// rebuild options Y (087's DefaultRebuildOptions): bracketed identifiers, "?" parameters, TOP n START AT m.</summary>
	internal sealed class SqlAnywhereDialect : Dialect
	{
		public override string BuildAlterAction(AlterAction action)
		{
			if (action is AlterTableAction)
			{
				AlterTableAction tableAction = (AlterTableAction)action;
				SqlAlterOptions option = tableAction.GetAlterOption();
				SqlCollection<SqlColumnDefinition> definitions = tableAction.GetColumnDefinitions();
				if (option == SqlAlterOptions.ALTER_COLUMN)
				{
					if (definitions.Size() != 1)
					{
						throw new ProviderException("SQLAnywhere", "Alter column action must have one column definition.");
					}
					TextBuffer alterSql = new TextBuffer();
					alterSql.Append(" ALTER");
					SqlColumnDefinition alterColumn = definitions.Get(0);
					alterSql.Append(" ").Append(Y.QuoteIdentifierWithDot(IdentifierQuoter.J(alterColumn.ColumnName, Y)));
					alterSql.Append(" ").Append(DialectUtilities.AppendDataType(alterColumn.DataType, alterColumn.ColumnSize, alterColumn.Scale));
					return alterSql.ToString();
				}
				else if (option == SqlAlterOptions.DROP_COLUMN)
				{
					if (definitions.Size() != 1)
					{
						throw new ProviderException("SQLAnywhere", "Drop column action must have one column definition.");
					}
					TextBuffer dropSql = new TextBuffer();
					dropSql.Append(" DROP");
					SqlColumnDefinition dropColumn = definitions.Get(0);
					dropSql.Append(" ").Append(Y.QuoteIdentifierWithDot(IdentifierQuoter.J(dropColumn.ColumnName, Y)));
					return dropSql.ToString();
				}
				else if (option == SqlAlterOptions.RENAME_TABLE)
				{
					ReNameTableAction renameTable = (ReNameTableAction)tableAction;
					TextBuffer renameTableSql = new TextBuffer();
					renameTableSql.Append(" RENAME ");
					renameTableSql.Append(FormatTableName(renameTable.GetNameToTable()));
					return renameTableSql.ToString();
				}
				else if (option == SqlAlterOptions.RENAME_COLUMN)
				{
					ReNameColumnAction renameColumn = (ReNameColumnAction)tableAction;
					TextBuffer renameColumnSql = new TextBuffer();
					renameColumnSql.Append(" RENAME");
					renameColumnSql.Append(" ").Append(Y.QuoteIdentifierWithDot(IdentifierQuoter.J(renameColumn.GetSrcColumn().GetColumnName(), Y)));
					renameColumnSql.Append(" TO ").Append(Y.QuoteIdentifierWithDot(IdentifierQuoter.J(renameColumn.GetNameToColumn().GetColumnName(), Y)));
					return renameColumnSql.ToString();
				}
			}
			return base.BuildAlterAction(action);
		}

		/// <summary>TOP n [START AT m]: START AT is 1-based, so an offset of 10 gives START AT 11; no limit, nothing.</summary>
		public override string BuildLimitOffset(SqlExpression limit, SqlExpression offset)
		{
			TextBuffer sql = new TextBuffer();
			if (limit != null)
			{
				sql.Append("TOP ").Append(limit.Evaluate().GetValueAsString(""));
				if (offset != null)
				{
					int start = StringUtil.ToInt(offset.Evaluate().GetValueAsString(""), 0);
					if (start > 0)
					{
						start++;
						sql.Append(" START AT ").Append(start).Append(" ");
					}
				}
			}
			return sql.ToString();
		}

		private string FormatTableName(SqlTable table)
		{
			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetBuildOptions(Y);
			return builder.BuildTable(table);
		}

		public static RebuildOptions Y = new RebuildOptions("[{0}]", "?", false, true, false, false, false);
	}
}
