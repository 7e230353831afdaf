/*
 * Produces SQLite-dialect text for ALTER TABLE actions and row limits, with every column and table
 * identifier bracket-quoted through the shared BracketQuoteOptions. BuildAlterAction returns a
 * fragment beginning with a space for the four handled alter options and defers any other action
 * to the base dialect.
 */
using EvdeFen.Sql;

namespace DataAccess {
  /// <summary>
  /// The SQLite dialect.
  /// </summary>
  internal sealed class SqliteDialect2 : EvdeFen.Sql.Dialect {
    /// <summary>
    /// Options for building the ALTER command.
    /// </summary>
    public static RebuildOptions BracketQuoteOptions = new RebuildOptions("[{0}]", "?", false, true, false, false, false);
    /// <summary>
    /// ALTER_COLUMN and DROP_COLUMN require exactly one column definition and throw
    /// ProviderException otherwise. RENAME_TABLE and RENAME_COLUMN cast the action to
    /// ReNameTableAction or ReNameColumnAction, so an action carrying those options must be of that
    /// subtype or the cast throws InvalidCastException.
    /// </summary>
    public override string BuildAlterAction(AlterAction action) {
      if (action is AlterTableAction) {
        AlterTableAction tableAction = (AlterTableAction)action;
        SqlAlterOptions option = tableAction.GetAlterOption();
        SqlCollection<SqlColumnDefinition> definitions = ((AlterTableAction)action).GetColumnDefinitions();
        if (tableAction.GetAlterOption() == SqlAlterOptions.ALTER_COLUMN) {
          if (definitions.Size() != 1) {
            throw new ProviderException("SQLAnywhere", "Alter column action must have one column definition.");
          }
          TextBuffer alterText = new TextBuffer();
          alterText.Append(" ALTER");
          SqlColumnDefinition alteredColumn = definitions.Get(0);
          // The name passes through IdentifierQuoter.J with the same bracket options before
          // QuoteIdentifierWithDot. The type text that follows comes from
          // DialectUtilities.AppendDataType using the definition's size and scale.
          alterText.Append(" ").Append(BracketQuoteOptions.QuoteIdentifierWithDot(IdentifierQuoter.J(alteredColumn.ColumnName, BracketQuoteOptions)));
          alterText.Append(" ").Append(DialectUtilities.AppendDataType(alteredColumn.DataType, alteredColumn.ColumnSize, alteredColumn.Scale));
          return alterText.ToString();
        } else if (option == SqlAlterOptions.DROP_COLUMN) {
          if (definitions.Size() != 1) {
            throw new ProviderException("SQLAnywhere", "Drop column action must have one column definition.");
          }
          TextBuffer dropText = new TextBuffer();
          dropText.Append(" DROP");
          SqlColumnDefinition droppedColumn = definitions.Get(0);
          dropText.Append(" ").Append(BracketQuoteOptions.QuoteIdentifierWithDot(IdentifierQuoter.J(droppedColumn.ColumnName, BracketQuoteOptions)));
          return dropText.ToString();
        } else if (option == SqlAlterOptions.RENAME_TABLE) {
          ReNameTableAction renameTable = (ReNameTableAction)tableAction;
          TextBuffer renameTableText = new TextBuffer();
          renameTableText.Append(" RENAME ");
          renameTableText.Append(BuildTableName(renameTable.GetNameToTable()));
          return renameTableText.ToString();
        } else if (option == SqlAlterOptions.RENAME_COLUMN) {
          ReNameColumnAction renameColumn = (ReNameColumnAction)tableAction;
          TextBuffer renameColumnText = new TextBuffer();
          renameColumnText.Append(" RENAME");
          renameColumnText.Append(" ").Append(BracketQuoteOptions.QuoteIdentifierWithDot(IdentifierQuoter.J(renameColumn.GetSrcColumn().GetColumnName(), BracketQuoteOptions)));
          renameColumnText.Append(" TO ").Append(BracketQuoteOptions.QuoteIdentifierWithDot(IdentifierQuoter.J(renameColumn.GetNameToColumn().GetColumnName(), BracketQuoteOptions)));
          return renameColumnText.ToString();
        }
      }
      return base.BuildAlterAction(action);
    }

    /// <summary>
    /// A null limit yields an empty string, and offset is then ignored. An offset above zero is
    /// incremented before being written: limit 5 with offset 10 gives TOP 5 START AT 11 followed by
    /// a space, while an offset of 0 adds nothing.
    /// </summary>
    public override string BuildLimitOffset(SqlExpression limit, SqlExpression offset) {
      TextBuffer result = new TextBuffer();
      if (limit != null) {
        result.Append("TOP ").Append(limit.Evaluate().GetValueAsString(""));
        if (offset != null) {
          int start = StringUtil.Kh(offset.Evaluate().GetValueAsString(""), 0);
          if (start > 0) {
            start++;
            result.Append(" START AT ").Append((object)start).Append(" ");
          }
        }
      }
      return result.ToString();
    }

    /// <summary>
    /// A new builder is set to BracketQuoteOptions so the renamed table is quoted the same way as
    /// columns.
    /// </summary>
    private string BuildTableName(SqlTable table) {
      SqlBuilder builder = SqlBuilder.CreateBuilder();
	  builder.SetBuildOptions(BracketQuoteOptions);
      return builder.BuildTable(table);
    }
  }
}
