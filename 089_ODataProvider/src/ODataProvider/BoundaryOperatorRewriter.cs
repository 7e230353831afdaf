/*
 * Rewrites WHERE criteria that compare a column with a value. The rewrite applies when the
 * column's data type is 5 in the table metadata and the operator is <= or >. The value is rebuilt
 * as a new DateTimeParts boundary, and the operator becomes < or >= to match. Table metadata comes
 * from connection.PrepareStatement on the statement being visited, fetched on first need and
 * cached in tables. Every node, rewritten or not, then goes on to the base visitor.
 */
using System;
using System.Data.Common;
using System.Xml.Serialization;

using EvdeFen.Sql;
using System.Net.Http;
using System.Security.Authentication;

using ODataProvider;

namespace ODataProvider {
  internal sealed class BoundaryOperatorRewriter : EvdeFen.Sql.SqlModifier {
    private IDataConnection2 connection;
    /// <summary>
    /// Stays null until the first column-versus-value criteria is seen, then keeps the metadata for
    /// the rest of this rewriter's visits.
    /// </summary>
    private KeyValueMap<string, ColumnSet> tables;

    public BoundaryOperatorRewriter(IDataConnection2 connection) {
      this.connection = connection;
      tables = null;
    }

    protected override EvdeFen.Sql.SqlConditionNode Visit(EvdeFen.Sql.SqlConditionNode node) {
      if (node is EvdeFen.Sql.SqlCriteria) {
        EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)node;
        EvdeFen.Sql.SqlExpression left = criteria.GetLeft();
        EvdeFen.Sql.SqlExpression right = criteria.GetRight();
        if (left is EvdeFen.Sql.SqlGeneralColumn && right is EvdeFen.Sql.SqlValueExpression) {
          EvdeFen.Sql.SqlColumn column = (EvdeFen.Sql.SqlColumn)left;
          if (tables == null) {
            // This relies on _statement already being set by the base visitor when Visit runs.
            tables = connection.PrepareStatement(_statement);
          }
          // An unqualified column passes a null alias, leaving table resolution to
          // GetResolvedTable.
          EvdeFen.Sql.SqlTable resolvedTable = _statement.GetResolvedTable(column.GetTable() == null ? null : column.GetTable().GetAlias());
          // Metadata is looked up by the lowercased table name, and a missing entry leaves the
          // criteria unchanged.
          ColumnSet columns = tables.N(resolvedTable.GetName().ToLower());
          if (columns != null && columns.d(column.GetColumnName(), column.GetAlias()) != -1 && columns.u(column.GetColumnName()).GetDataType() == 5) {
            EvdeFen.Sql.SqlValueExpression value = (EvdeFen.Sql.SqlValueExpression)right;
            EvdeFen.Sql.ComparisonType op = criteria.GetOperator();
            // Only these two operators are rewritten; <, >=, = and others pass through as they
            // are.
            if (op == EvdeFen.Sql.ComparisonType.SMALLER_EQUAL || op == EvdeFen.Sql.ComparisonType.BIGGER) {
              EvdeFen.Sql.SqlValueExpression boundary = null;
              int dataType = value.GetParameterDataType();
              // A type 16 parameter is parsed from its string form, while types 5 and 6 are cast
              // directly to DateTimeParts. Any other type leaves boundary null, so no rewrite
              // happens.
              if (dataType == 16) {
                DateTimeParts parsed = DateTimeParts.N(value.GetParameterValueAsString(), false);
                parsed.W(1);
                DateTimeParts nextDay = new DateTimeParts(parsed.P(), parsed.j(), parsed.K());
                boundary = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, nextDay.ToString());
              } else if (dataType == 5 || dataType == 6) {
                DateTimeParts date = (DateTimeParts)value.GetParameterValue();
                date.W(1);
                DateTimeParts nextDay = new DateTimeParts(date.P(), date.j(), date.K());
                // The new value keeps the parameter name and data type, so it stays a parameter
                // rather than a literal.
                boundary = new EvdeFen.Sql.SqlValueExpression(value.GetParameterName(), new EvdeFen.Sql.SqlValue(value.GetParameterDataType(), nextDay, EvdeFen.Sql.SqlValue.DEFAULTDATETIMEFORMATS));
              }
              if (boundary != null) {
                // The mapping is that col > v becomes col >= boundary, and col <= v becomes col <
                // boundary.
                if (op == EvdeFen.Sql.ComparisonType.BIGGER) {
                  node = new EvdeFen.Sql.SqlCriteria(left, EvdeFen.Sql.ComparisonType.BIGGER_EQUAL, boundary);
                } else if (op == EvdeFen.Sql.ComparisonType.SMALLER_EQUAL) {
                  node = new EvdeFen.Sql.SqlCriteria(left, EvdeFen.Sql.ComparisonType.SMALLER, boundary);
                }
              }
            }
          }
        }
      }
      return base.Visit(node);
    }
  }
}
