/*
 * Reads and writes the SQL Server forms of ALTER TABLE column changes and column definitions,
 * escaping identifiers for square brackets. ParseAlterAction turns ADD, ALTER COLUMN and DROP
 * COLUMN into actions that BuildAlterAction later writes back; other forms go to the Dialect base
 * class. Names written out pass through BuildObjectName, which combines EncodeIdentifier with the
 * static rebuildOptions declared at the end of the class. WriteTerm writes @@ parameters by name
 * and builds NEGATE columns, and returns null for everything else.
 */
using EvdeFen.Sql;
using System;
using System.Text;

namespace DataAccess
{
    class SqlServerDialect : EvdeFen.Sql.Dialect
    {
        /// <summary>
        /// Uses the same escaping rule as the PostgreSQL dialect but defaults to brackets. Each ]
        /// is doubled, so a]b becomes a]]b. No enclosing brackets are added, and an opening [
        /// inside the name is left alone.
        /// </summary>
        public override string EncodeIdentifier(string identifier, string oq, string cq)
        {
            if (StringUtil.IsNullOrEmpty(identifier))
                return identifier;

                // An empty quote string on either side means the identifier is returned unescaped.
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

        /// <summary>
        /// Returns a fragment that begins with a space. ADD, ALTER COLUMN and DROP COLUMN each need
        /// exactly one column. Other option kinds, including renames, go to the base class.
        /// </summary>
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
                        throw new ProviderException("SqlServerDialect", "Add column action must have one column definition.");

                    StringBuilder sb = new StringBuilder();

                    // ADD is written without the COLUMN keyword and is followed by the full
                    // definition from BuildColumnDefinition.
                    sb.Append(" ADD ");
                    sb.Append(BuildColumnDefinition(columns.Get(0)));

                    return sb.ToString();
                }
                else if (alterOption == SqlAlterOptions.ALTER_COLUMN)
                {
                    if (columns.Size() != 1)
                        throw new ProviderException("SqlServerDialect", "Alter column action must have one column definition.");

                    StringBuilder sb = new StringBuilder();

                    sb.Append(" ALTER COLUMN");

                    SqlColumnDefinition columnDefinition = columns.Get(0);

                    sb.Append(" ").Append(BuildObjectName(columnDefinition.ColumnName));
                    // Only the name and the type are written, so the column's nullability and
                    // default are not carried into ALTER COLUMN.
                    sb.Append(" ").Append(DialectUtilities.AppendDataType(columnDefinition.DataType, columnDefinition.ColumnSize, columnDefinition.Scale));

                    return sb.ToString();
                }
                else if (alterOption == SqlAlterOptions.DROP_COLUMN)
                {
                    if (columns.Size() != 1)
                        throw new ProviderException("SqlServerDialect", "Drop column action must have one column definition.");

                    StringBuilder sb = new StringBuilder();

                    sb.Append(" DROP COLUMN");

                    SqlColumnDefinition columnDefinition = columns.Get(0);

                    // No IF EXISTS is written, and the parser of this dialect never sets it.
                    sb.Append(" ").Append(BuildObjectName(columnDefinition.ColumnName));

                    return sb.ToString();
                }
            }

            return base.BuildAlterAction(action);
        }

        /// <summary>
        /// Inspects the first word without consuming it. Anything other than ADD, ALTER or DROP is
        /// left for the base parser.
        /// </summary>
        public override AlterAction ParseAlterAction(SqlTokenizer tokenizer)
        {
            SqlToken token = tokenizer.LookaheadToken2();

            if (token.Equals("ADD"))
            {
                // Everything after ADD is read as one column definition.
                tokenizer.NextToken();

                SqlCollection<SqlColumnDefinition> columnDefinitions = new SqlCollection<SqlColumnDefinition>();

                columnDefinitions.Add(ParseColumnDefinition(tokenizer));

                return new AddColumnAction(columnDefinitions, false, false);
            }
            else if (token.Equals("ALTER"))
            {
                tokenizer.NextToken();

                // Sql Server requires the word 'COLUMN' after alter table name
                tokenizer.EnsureNextToken("COLUMN");

                SqlCollection<SqlColumnDefinition> columnDefinitions = new SqlCollection<SqlColumnDefinition>();

                // The new type comes straight after the column name. The first factor is kept as
                // the size and the second as the scale.
                columnDefinitions.Add(DialectUtilities.ParseColumnDefinition(tokenizer, null, this));

                return new AlterColumnAction(columnDefinitions);
            }
            else if (token.Equals("DROP"))
            {
                tokenizer.NextToken();

                // Unlike the PostgreSQL form, COLUMN is mandatory after DROP and IF EXISTS is not
                // read, so the action's flag is always false.
                tokenizer.EnsureNextToken("COLUMN");

                token = tokenizer.NextToken();

                SqlCollection<SqlColumnDefinition> columnDefinitions = new SqlCollection<SqlColumnDefinition>();

                SqlColumnDefinition columnDefinition = new SqlColumnDefinition();
                columnDefinition.ColumnName = DialectUtilities.ParseIdentifierName(token, this);

                columnDefinitions.Add(columnDefinition);

                return new DropColumnAction(columnDefinitions, false);
            }

            return base.ParseAlterAction(tokenizer);
        }

        /// <summary>
        /// Writes the name and the type, then NOT NULL, UNIQUE, IDENTITY and DEFAULT in that order.
        /// A non-nullable auto-increment column gives &lt;id&gt; &lt;type&gt; NOT NULL IDENTITY,
        /// with no seed or increment.
        /// </summary>
        public override string BuildColumnDefinition(SqlColumnDefinition column)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(BuildObjectName(column.ColumnName));
            sb.Append(" ").Append(DialectUtilities.AppendDataType(column.DataType, column.ColumnSize, column.Scale));

            if (!column.IsNullable)
                sb.Append(" NOT NULL");

            if (column.IsUnique)
                sb.Append(" UNIQUE");

            if (!StringUtil.IsNullOrEmpty(column.AutoIncrement))
                sb.Append(" IDENTITY");

            // The default value is written verbatim.
            if (!StringUtil.IsNullOrEmpty(column.DefaultValue))
                sb.Append(" DEFAULT ").Append(column.DefaultValue);

            return sb.ToString();
        }

        public override SqlColumnDefinition ParseColumnDefinition(SqlTokenizer tokenizer)
        {
            return DialectUtilities.ParseColumnDefinition(tokenizer, null, this);
        }

        /// <summary>
        /// Key columns are joined in input order into one PRIMARY KEY(...) clause. When no column
        /// is a key, the base class decides the result.
        /// </summary>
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

        /// <summary>
        /// A constant whose value is a parameter whose name starts with @@ is written as that bare
        /// name. NEGATE formula columns are built with the SQL options. Any other term gives null,
        /// and the base class is not consulted.
        /// </summary>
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

                if (StringUtil.Iq(col.GetColumnName(), "NEGATE"))
                {
                    SqlBuilder builder = SqlBuilder.CreateBuilder(this);

                    builder.SetBuildOptions(rebuildOptions);

                    return DialectUtilities.BuildNegateColumn(col, builder);
                }
            }

            return null;
        }

        /// <summary>
        /// Escapes the name for brackets, then applies the SQL rebuild options.
        /// </summary>
        private String BuildObjectName(String objectName)
        {
            return rebuildOptions.QuoteIdentifierWithDot(EncodeIdentifier(objectName, "[", "]"));
        }

        /// <summary>
        /// Shared by all instances. It is used by BuildObjectName and by the builder for NEGATE
        /// terms.
        /// </summary>
        static RebuildOptions rebuildOptions = RebuildOptions.SQL;
    }
}
