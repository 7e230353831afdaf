// SqlDialect2, as 088's SqlServerDialect: brackets, and single-column ADD, ALTER COLUMN and DROP COLUMN built and parsed.
using EvdeFen.Sql;
using System;
using System.Text;

namespace ODataProvider
{
    internal class SqlDialect2 : EvdeFen.Sql.Dialect
    {
        public override string EncodeIdentifier(string identifier, string oq, string cq)
        {
            if (StringUtil.IsNullOrEmpty(identifier))
                return identifier;

                if ((oq != null && oq.Length == 0) || (cq != null && cq.Length == 0))
                return identifier;

                if (oq == null || cq == null)
                {
                    oq = "[";
                    cq = "]";
                }

            char closeq = cq[0];

            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < identifier.Length; i++)
            {
                char c = identifier[i];

                if (c == closeq)
                {
                    builder.Append(c);
                }

                builder.Append(c);
            }
            return builder.ToString();
        }

        public override string BuildAlterAction(AlterAction action)
        {
            if (action is AlterTableAction)
            {
                AlterTableAction tableAction = (AlterTableAction)action;

                SqlCollection<SqlColumnDefinition> columns = tableAction.GetColumnDefinitions();

                SqlAlterOptions alterOption = tableAction.GetAlterOption();

                if (alterOption == SqlAlterOptions.ADD_COLUMN)
                {
                    if (columns.Size() != 1)
                        throw new ConnectorException("SqlServerDialect", "Add column action must have one column definition.");

                    StringBuilder sb = new StringBuilder();

                    sb.Append(" ADD ");
                    sb.Append(BuildColumnDefinition(columns.Get(0)));

                    return sb.ToString();
                }
                else if (alterOption == SqlAlterOptions.ALTER_COLUMN)
                {
                    if (columns.Size() != 1)
                        throw new ConnectorException("SqlServerDialect", "Alter column action must have one column definition.");

                    StringBuilder sb = new StringBuilder();

                    sb.Append(" ALTER COLUMN");

                    SqlColumnDefinition columnDefinition = columns.Get(0);

                    sb.Append(" ").Append(BuildObjectName(columnDefinition.ColumnName));
                    sb.Append(" ").Append(global::SqlFunctions.DialectUtilities.AppendDataType(columnDefinition.DataType, columnDefinition.ColumnSize, columnDefinition.Scale));

                    return sb.ToString();
                }
                else if (alterOption == SqlAlterOptions.DROP_COLUMN)
                {
                    if (columns.Size() != 1)
                        throw new ConnectorException("SqlServerDialect", "Drop column action must have one column definition.");

                    StringBuilder sb = new StringBuilder();

                    sb.Append(" DROP COLUMN");

                    SqlColumnDefinition columnDefinition = columns.Get(0);

                    sb.Append(" ").Append(BuildObjectName(columnDefinition.ColumnName));

                    return sb.ToString();
                }
            }

            return base.BuildAlterAction(action);
        }

        public override AlterAction ParseAlterAction(EvdeFen.Sql.SqlTokenizer tokenizer)
        {
            SqlToken token = tokenizer.LookaheadToken2();

            if (token.Equals("ADD"))
            {
                tokenizer.NextToken();

                SqlCollection<SqlColumnDefinition> columnDefinitions = new SqlCollection<SqlColumnDefinition>();

                columnDefinitions.Add(ParseColumnDefinition(tokenizer));

                return new AddColumnAction(columnDefinitions, false, false);
            }
            else if (token.Equals("ALTER"))
            {
                tokenizer.NextToken();

                tokenizer.EnsureNextToken("COLUMN");

                token = tokenizer.NextToken();

                SqlCollection<SqlColumnDefinition> columnDefinitions = new SqlCollection<SqlColumnDefinition>();

                SqlColumnDefinition columnDefinition = new SqlColumnDefinition();
                columnDefinition.ColumnName = global::SqlFunctions.DialectUtilities.ParseIdentifierName(token, this);

                DataTypeDefinition dataType = global::SqlFunctions.DialectUtilities.ParseDataType(tokenizer, null);

                columnDefinition.DataType = dataType.GetDataType();

                if (dataType.GetFactors().Length >= 1)
                    columnDefinition.ColumnSize = dataType.GetFactors()[0];
                if (dataType.GetFactors().Length >= 2)
                    columnDefinition.Scale = dataType.GetFactors()[1];

                columnDefinitions.Add(columnDefinition);

                return new AlterColumnAction(columnDefinitions);
            }
            else if (token.Equals("DROP"))
            {
                tokenizer.NextToken();

                tokenizer.EnsureNextToken("COLUMN");

                token = tokenizer.NextToken();

                SqlCollection<SqlColumnDefinition> columnDefinitions = new SqlCollection<SqlColumnDefinition>();

                SqlColumnDefinition columnDefinition = new SqlColumnDefinition();
                columnDefinition.ColumnName = global::SqlFunctions.DialectUtilities.ParseIdentifierName(token, this);

                columnDefinitions.Add(columnDefinition);

                return new DropColumnAction(columnDefinitions, false);
            }

            return base.ParseAlterAction(tokenizer);
        }

        public override string BuildColumnDefinition(SqlColumnDefinition column)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(BuildObjectName(column.ColumnName));
            sb.Append(" ").Append(global::SqlFunctions.DialectUtilities.AppendDataType(column.DataType, column.ColumnSize, column.Scale));

            if (!column.IsNullable)
                sb.Append(" NOT NULL");

            if (column.IsUnique)
                sb.Append(" UNIQUE");

            if (!StringUtil.IsNullOrEmpty(column.AutoIncrement))
                sb.Append(" IDENTITY");

            if (!StringUtil.IsNullOrEmpty(column.DefaultValue))
                sb.Append(" DEFAULT ").Append(column.DefaultValue);

            return sb.ToString();
        }

        public override SqlColumnDefinition ParseColumnDefinition(EvdeFen.Sql.SqlTokenizer tokenizer)
        {
            return global::SqlFunctions.DialectUtilities.ParseColumnDefinition(tokenizer, null, this);
        }

        public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> columns)
        {
            StringBuilder sb = new StringBuilder();

            foreach (SqlColumnDefinition column in columns)
            {
                if (column.IsKey)
                {
                    if (sb.Length > 0) sb.Append(", ");

                    sb.Append(BuildObjectName(column.ColumnName));
                }
            }

            if (sb.Length > 0) {
                sb.Insert(0, "PRIMARY KEY(");
                sb.Append(")");

                return sb.ToString();
            }

            return base.BuildTableConstraint(columns);
        }

        public override string WriteTerm(SqlExpression term)
        {
            if (term is SqlConstantColumn) {
                SqlConstantColumn constantTerm = (SqlConstantColumn)term;

                if (constantTerm.GetExpr() is SqlValueExpression)
                {
                    SqlValueExpression valueExpression = (SqlValueExpression)constantTerm.GetExpr();
                    if (valueExpression.IsParameter() && valueExpression.GetParameterName().StartsWith("@@"))
                    {
                        return valueExpression.GetParameterName();
                    }
                }
            }
            else if (term is SqlFormulaColumn)
            {
                SqlFormulaColumn col = (SqlFormulaColumn)term;

                if (StringUtil.EqualsIgnoreCase(col.GetColumnName(), "NEGATE"))
                {
                    SqlBuilder builder = SqlBuilder.CreateBuilder(this);

                    builder.SetBuildOptions(rebuildOptions);

                    return global::SqlFunctions.DialectUtilities.BuildNegateColumn(col, builder);
                }
            }

            return null;
        }

        private String BuildObjectName(String objectName)
        {
            return rebuildOptions.QuoteIdentifierWithDot(EncodeIdentifier(objectName, "[", "]"));
        }

        static RebuildOptions rebuildOptions = RebuildOptions.SQL;
    }
}
