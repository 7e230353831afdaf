/*
 * Holds one parsed WHERE condition: the column it targets, its comparison, its value and related
 * parse details such as table, alias, logical operators and raw text. CriteriaRewriter creates
 * instances with the parameterless constructor and then fills only the column name, value and
 * comparison through the three setters, so every other field keeps the value given at
 * construction.
 */
using System.Web;
using System.Data.Common;
using System.Data.CData;
using MelmeTro;
using MelmeTro.providers;
using System.Runtime.Serialization.Json;
using EvdeFen.Sql;
using OAuthClient;

namespace OAuthClient {
   internal class ColumnCriteria {
      private SqlLogicalOperator logicalOperator = SqlLogicalOperator.Unknown;
      private SqlLogicalOperator nextLogicalOperator = SqlLogicalOperator.Unknown;
      private ColumnInfo columnInfo = null;
      private string columnName = null;
      private ComparisonType comparison = ComparisonType.NONE;
      private string rawText = null;
      private string value = null;
      private ProviderUtilities.FieldKind fieldKind = ProviderUtilities.FieldKind.Unknown;
      private string alias = null;
      private SqlTable table = null;
      private SqlExpression expression = null;
      private bool flag = false;
      private ItemList<string> values = null;
      /// <summary>
      /// Chains to the full constructor with null references, false, Unknown operators and field
      /// kind, and ComparisonType.NONE, giving the same state as the field initializers.
      /// </summary>
      public ColumnCriteria() : this(null, false, null, null, null, null, ComparisonType.NONE, null, ProviderUtilities.FieldKind.Unknown, null, SqlLogicalOperator.Unknown, SqlLogicalOperator.Unknown, null) {}
      public ColumnCriteria(SqlExpression expression, bool flag, ColumnInfo columnInfo, SqlTable table, string columnName, string alias, ComparisonType comparison, string value, ProviderUtilities.FieldKind fieldKind, ItemList<string> values, SqlLogicalOperator logicalOperator, SqlLogicalOperator nextLogicalOperator, string rawText) {
         this.logicalOperator = logicalOperator;
         this.nextLogicalOperator = nextLogicalOperator;
         this.columnInfo = columnInfo;
         this.columnName = columnName;
         this.comparison = comparison;
         this.rawText = rawText;
         this.value = value;
         this.fieldKind = fieldKind;
         this.alias = alias;
         this.table = table;
         this.expression = expression;
         this.flag = flag;
         this.values = values;
      }
      /// <summary>
      /// Each setter overwrites one field and runs no checks, so a null name, a null value or a
      /// NONE comparison is stored as given.
      /// </summary>
      public void SetColumnName(string columnName) {
         this.columnName = columnName;
      }
      public void SetComparison(ComparisonType comparison) {
         this.comparison = comparison;
      }
      public void SetValue(string value) {
         this.value = value;
      }
   }
}
