/*
 * A dialect that adds a named primary key constraint when rebuilding CREATE TABLE text. It quotes
 * key columns with a clone of the given rebuild options, or of the SQLite defaults when none are
 * given.
 */
using System;

namespace ODataProvider {
  using EvdeFen.Sql;

  /// <summary>
  /// Summary description for DatabricksDialect.
  /// </summary>
  internal sealed class RebuildSqlDialect : Dialect {

    // declare user-defined options
    private RebuildOptions tableRebuildOptions;
    private SqlTable _table;

    // initial constructor (takes build options)
    public RebuildSqlDialect(RebuildOptions options) {
      if (options == null) {
        tableRebuildOptions = RebuildOptions.SQLite.Clone();
      } else {
        tableRebuildOptions = options.Clone();
      }
    }

    public void SetTable(SqlTable table) {
      _table = table;
    }

    // generate a table constraint statement using the provided rebuild options
    public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> columns) {
      SqlStringBuilder keys = new SqlStringBuilder();

      foreach (SqlColumnDefinition column in columns) {
        if (column.IsKey) {
          if (keys.Length() > 0) {
            keys.Append(", ");
          }

          keys.Append(tableRebuildOptions.QuoteIdentifier(column.ColumnName));
        }
      }

      if (keys.Length() > 0) {
        SqlStringBuilder constraint = new SqlStringBuilder();

        constraint.Append("CONSTRAINT pk_");
        String keyString = (_table != null ? _table.GetFullName() : "") + "_" + keys.ToString();
        constraint.Append(StringUtil.ToHashHex(keyString).Substring(0, 8));
        constraint.Append("_").Append(StringUtil.GetTicksHex().Substring(0, 8));
        constraint.Append(" PRIMARY KEY(").Append(keys.ToString()).Append(")");

        return constraint.ToString();
      }

      return null;
    }
  }
}
