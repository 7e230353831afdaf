/*
 * Walks a parsed SQL condition tree and handles each comparison on a column in one of two modes,
 * fixed by the constructor used. With a criteria dictionary it records the column name, the
 * literal value and the operator as a ColumnCriteria keyed by the lower-cased column name, and it
 * leaves the tree unchanged. Without a dictionary it looks for an IN condition on the configured
 * column and swaps it for a condition parsed from a generated query.
 */
using System;
using System.Web;
using System.Data.Common;
using System.Data.CData;
using MelmeTro;
using MelmeTro.providers;
using EvdeFen.Sql;

namespace OAuthClient {
   internal sealed class CriteriaRewriter : SqlModifier {
      private string columnName = null;
      private string values = null;
      private int valueCount = -1;
      private VariableDictionary<string, ColumnCriteria> criteria = null;
      public CriteriaRewriter(VariableDictionary<string, ColumnCriteria> criteria) { this.criteria = criteria; }
      public CriteriaRewriter(string columnName, string values, int valueCount) {
         this.columnName = columnName;
         this.values = values;
         this.valueCount = valueCount;
      }
      protected override SqlConditionNode Visit(SqlConditionNode node) {
         if (node is SqlCriteria) {
            SqlCriteria condition = (SqlCriteria) node;
            ComparisonType comparison = condition.GetOperator();
            SqlExpression operand = null;
            string name = null;
            string value = null;
            // The column may sit on either side of the operator. The other side's text is kept
            // only when that side can be evaluated, so a non-constant operand leaves value null.
            if (condition.GetLeft() is SqlGeneralColumn && !(condition.GetRight() is SqlExpressionList)) {
               name = ((SqlGeneralColumn) condition.GetLeft()).GetColumnName();
               operand = condition.GetRight();
               if (operand.IsEvaluatable()) value = operand.Evaluate().GetValueAsString(null);
            }
            else if (condition.GetRight() is SqlGeneralColumn && !(condition.GetLeft() is SqlExpressionList)) {
               name = ((SqlGeneralColumn) condition.GetRight()).GetColumnName();
               operand = condition.GetLeft();
               if (operand.IsEvaluatable()) value = operand.Evaluate().GetValueAsString(null);
            }
            else if (condition.GetLeft() is SqlGeneralColumn && condition.GetRight() is SqlExpressionList) {
               name = ((SqlGeneralColumn) condition.GetLeft()).GetColumnName();
               ItemList<string> inValues = new ItemList<string>();
               ProviderUtilities.CollectInValueBatches((SqlExpression) condition, inValues, name, -1);
               if (inValues.yC() == 1) value = inValues.bf(0);
            }
            if (this.criteria != null) {
               if (name != null) {
                  ColumnCriteria columnCriteria = new ColumnCriteria();
                  columnCriteria.SetColumnName(name);
                  columnCriteria.SetValue(value);
                  columnCriteria.SetComparison(comparison);
                  this.criteria.S(name.ToLower(), columnCriteria);
               }
            }
            else if (comparison == ComparisonType.IN && StringUtil2.kC(name, this.columnName)) {
               // A positive valueCount means values is inserted between the parentheses unchanged,
               // so it must already be a formatted list. Otherwise values becomes one quoted
               // literal with each quote doubled, so it's becomes 'it''s'. In both cases the
               // criteria of the parsed query replaces this node.
               if (this.valueCount > 0) return SqlParser.Parse("select * from t where [" + this.columnName + "] IN (" + this.values + ")").GetSelect().GetCriteria();
               else return SqlParser.Parse("select * from t where [" + this.columnName + "]='" + (this.values == null ? null : this.values.Replace("'", "''")) + "'").GetSelect().GetCriteria();
            }
         }
         // Nodes that were not replaced, including every node seen in collecting mode, continue
         // through the base visitor.
         return base.Visit(node);
      }
   }
}
