// VerticaDialect, the dialect VerticaDataAccess builds its statements and quotes its names with, like its twin at the
// same place of 087's VerticaMetadataProvider, which 087 reads as AnsiIdentifierDialect (087_SqlFunctions/src/
// VerticaDialect.alias.cs): ANSI double-quoted names (a close quote inside a name doubled) and @ parameters; a column
// definition as name, type with its size and scale, NOT NULL for a key or a column that takes no null, its auto-increment
// text and DEFAULT; ALTER COLUMN ... SET DATA TYPE; the key columns as PRIMARY KEY(...); NEGATE(x) written as -x.
// ParseColumnDefinition is not written: VerticaDataAccess only builds with it.
using System.Text;
using EvdeFen.Sql;
using SqlFunctions;

namespace ODataProvider {
    internal class VerticaDialect : Dialect {
        private static readonly RebuildOptions buildOptions = new RebuildOptions("\"{0}\"", "@{0}", true, false, true, true, false);

        /// <summary>The name with its close quote doubled; a name given an empty quote stays as it is, a null quote is a double quote.</summary>
        public override string EncodeIdentifier(string identifier, string openQuote, string closeQuote) {
            if (StringUtil.IsNullOrEmpty(identifier) || (openQuote != null && openQuote.Length == 0) || (closeQuote != null && closeQuote.Length == 0)) {
                return identifier;
            }
            char close = closeQuote == null || openQuote == null ? '"' : closeQuote[0];
            return identifier.Replace(close.ToString(), new string(close, 2));
        }

        public override string BuildAlterAction(AlterAction action) {
            AlterTableAction tableAction = (AlterTableAction)action;
            if (tableAction.GetAlterOption() == SqlAlterOptions.ALTER_COLUMN) {
                return " ALTER COLUMN" + BuildColumnDefinition(tableAction.GetColumnDefinitions().Get(0), true);
            }
            return null;
        }

        public override string BuildColumnDefinition(SqlColumnDefinition column) {
            return BuildColumnDefinition(column, false);
        }

        private string BuildColumnDefinition(SqlColumnDefinition column, bool alter) {
            string[] quotes = buildOptions.GetOpenCloseQuote();
            StringBuilder text = new StringBuilder(" ").Append(buildOptions.QuoteIdentifierWithDot(EncodeIdentifier(column.ColumnName, quotes[0], quotes[1])));
            text.Append(alter ? " SET DATA TYPE" : "").Append(' ').Append(DialectUtilities.AppendDataType(column.DataType, column.ColumnSize, column.Scale));
            if (!column.IsNullable || column.IsKey) {
                text.Append(" NOT NULL");
            }
            if (!column.AutoIncrement.Equals("")) {
                text.Append(' ').Append(column.AutoIncrement);
            }
            if (!StringUtil.IsNullOrEmpty(column.DefaultValue)) {
                text.Append(" DEFAULT ").Append(column.DefaultValue);
            }
            return text.ToString();
        }

        public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> columns) {
            string[] quotes = buildOptions.GetOpenCloseQuote();
            StringBuilder keys = new StringBuilder();
            foreach (SqlColumnDefinition column in columns) {
                if (column.IsKey) {
                    keys.Append(keys.Length > 0 ? ", " : "").Append(buildOptions.QuoteIdentifierWithDot(EncodeIdentifier(column.ColumnName, quotes[0], quotes[1])));
                }
            }
            return keys.Length > 0 ? "PRIMARY KEY(" + keys + ")" : base.BuildTableConstraint(columns);
        }

        public override string WriteTerm(SqlExpression expression) {
            SqlFormulaColumn formula = expression as SqlFormulaColumn;
            if (formula != null && StringUtil.EqualsIgnoreCase(formula.GetColumnName(), "NEGATE")) {
                SqlBuilder builder = SqlBuilder.CreateBuilder(this);
                builder.SetBuildOptions(buildOptions);
                return DialectUtilities.BuildNegateColumn(formula, builder);
            }
            return base.WriteTerm(expression);
        }
    }
}
