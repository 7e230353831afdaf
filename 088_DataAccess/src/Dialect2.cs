/*
 * Turns PostgreSQL-specific statement text into parsed objects and writes parsed schema changes
 * back out as PostgreSQL text. Parse acts only on statements that start with COPY and returns null
 * for anything else. ParseAlterAction and BuildAlterAction handle the ALTER TABLE forms this
 * dialect knows and pass the rest to the Dialect base class. Each identifier that is written out
 * goes through EncodeIdentifier with double quotes and then through the shared static
 * rebuildOptions, so the escaping rule lives in one place. ReplicateBusyException is the error
 * MonitorReplicateLock raises when a wait fails.
 */
using EvdeFen.Sql;
using System;
using System.Text;

namespace DataAccess
{
    class PostgreSqlDialect : Dialect
    {
        /// <summary>
        /// Shared by all instances. It is passed to QuoteIdentifierWithDot for every identifier
        /// written, and it is set on the SqlBuilder used for NEGATE terms.
        /// </summary>
        static RebuildOptions rebuildOptions = RebuildOptions.PostgreSQL;

        /// <summary>
        /// Consumes tokens only when the next token is the word COPY; otherwise nothing is read and
        /// null is returned. For COPY t (a, b) FROM 'x,y' WITH CSV, the result holds table t,
        /// columns a and b, the data x,y, and the options StringSlicer.T takes from the text after
        /// WITH. The tokenizer is left at EOF.
        /// </summary>
        public override SqlStatement Parse(SqlTokenizer tokenizer)
        {
            // check to see if this is COPY command
            SqlToken token = tokenizer.LookaheadToken2();

            if (token.Kind == SqlToken.KIND_WORD && token.Equals("COPY"))
            {
                tokenizer.NextToken();  // skip "COPY"

                // set the table name
                SqlTable table = TableNameParser.iY(tokenizer, this);

                // A missing or empty table name stops parsing with a malformed-SQL error before
                // any column is read.
                if (StringUtil.IsNullOrEmpty(table.GetName()))
                    throw tokenizer.MalformedSql(SqlErrors.w("Expected table name but statement ended prematurely."));
              
                // Every column built below is bound to this table, which carries the parsed
                // catalog, schema and name.
                SqlTable qualifiedTable = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName());

                // set the column names
                SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();

                // The column list is optional. Without it, a single wildcard column stands for all
                // columns of the table.
                if (tokenizer.LookaheadToken2().Equals("("))
                {
                    tokenizer.NextToken();

                    // Each pass reads one name, skipping a leading comma first, so the list a, b
                    // yields two columns. The loop stops once the next token is the closing
                    // parenthesis.
                    do
                    {
                        // Try to see if there is a comma
                        token = tokenizer.NextToken();

                        if (token.Equals(","))
                        {
                            token = tokenizer.NextToken(); // Get the next chunk
                        }
                    
                        String name;

                        // A quoted name is stored with its open and close quote characters around
                        // the value.
                        if (token.WasQuoted)
                            name = token.OpenQuote + token.Value + token.CloseQuote;
                        else
                            name = token.Value;

                        columns.Add(new SqlGeneralColumn(qualifiedTable, name));
                    } while (!tokenizer.LookaheadToken2().Equals(")"));

                    tokenizer.NextToken(); //eat the close paren
                }
                else
                {
                    // no column names specified. we'll use all of them using wild cards
                    SqlWildcardColumn col = new SqlWildcardColumn(qualifiedTable);
                    columns.Add(col);
                } // otherwise, we are using all columns from the table

                // The FROM keyword is required after the table name and the optional column list.
                tokenizer.EnsureNextToken("FROM");

                // we need to read 'data' in a special way so scan for each Text/Chars structure
                // get a string version of our remaining sql data
                String data = tokenizer.GetInputText();

                // start at the current offset
                int offset = tokenizer.CurrentPosition();

                // The data is read from the raw input text rather than from tokens, so its
                // contents are kept character for character.
                StringBuilder sb = new StringBuilder();

                // skip over any ignored text like 'BEGIN;  DROP....etc
                while (offset < data.Length && data[offset] != '\'')
                    ++offset;

                // If there is no single quote anywhere after FROM, the statement is malformed.
                if (offset >= data.Length)
                    throw tokenizer.MalformedSql(SqlErrors.w("Expected quoted data after FROM but statement ended prematurely."));
                
                // Steps past the opening quote so it is not copied into the data.
                offset++;

                // If no closing quote follows, the statement is reported as malformed SQL.
                while (offset < data.Length && data[offset] != '\'')
                {
                    // The first single quote after the opening one ends the data. No quote
                    // doubling is interpreted, so for 'a,b' the kept data is a,b.
                    sb.Append(data[offset]);
                    offset++;
                }

                if (offset >= data.Length)
                    throw tokenizer.MalformedSql(SqlErrors.w("Expected closing quote but statement ended prematurely."));

                // Moves past the closing quote so the tokenizer resumes after the data.
                offset++;

                // Change the tokenizers offset to the new location
                tokenizer.Backtrack(offset);
                // Looks at the first token after the closing quote.
                token = tokenizer.LookaheadToken2();

                // see if there is a WITH statement at the end
                if (token.Equals("WITH"))
                    tokenizer.NextToken();

                // Options are taken from the raw text at this position: after WITH when it is
                // present, otherwise right after the data.
                offset = tokenizer.CurrentPosition();

                // Parse the WITH options
                String options = StringSlicer.T(data, offset);

                // forward this tokenizer to EOF
                while (!tokenizer.EOF())
                {
                    // Draining the tokenizer marks all remaining input as consumed, because the
                    // options were read from the raw text.
                    tokenizer.NextToken();
                }

                // return the COPY FROM statement
                SqlCopyFromStatement statement = new SqlCopyFromStatement(qualifiedTable, columns, sb.ToString(), options, this);

                return statement;
            }
            else return null;
        }

        /// <summary>
        /// Doubles each occurrence of the closing quote's first character and adds no enclosing
        /// quotes; callers pass the result to QuoteIdentifierWithDot. Null or empty identifiers
        /// come back unchanged. Any identifier also comes back unchanged when either quote is an
        /// empty string. A null quote means the double quote is used, so my"col becomes my""col.
        /// </summary>
        public override string EncodeIdentifier(string identifier, string oq, string cq)
        {
            if (StringUtil.IsNullOrEmpty(identifier))
                return identifier;

            if ((oq != null && oq.Length == 0) || (cq != null && cq.Length == 0))
                return identifier;

            if (oq == null || cq == null)
            {
                oq = "\"";
                cq = "\"";
            }

            // Only the first character of a multi-character closing quote is escaped.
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
        /// A quoted name is returned exactly as the tokenizer read it. An unquoted name goes
        /// through StringUtil.av.
        /// </summary>
        public override String ParseIdentifierName(SqlToken token)
        {
            if (token.WasQuoted)
                return token.Value;

            return StringUtil.av(token.Value);
        }

        /// <summary>
        /// Each handled action returns a fragment that begins with a space. Non-table actions, and
        /// option kinds not listed here, fall back to the base class.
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
                    // ADD, ALTER and DROP each need exactly one column definition. Zero or several
                    // definitions raise a ProviderException and no SQL is emitted.
                    if (columns.Size() != 1)
                        throw new ProviderException("PostgreSqlDialect", "Add column action must have one column definition.");

                    StringBuilder sb = new StringBuilder();

                    sb.Append(" ADD COLUMN");
                    // The full column text, including the serial type and DEFAULT handling, comes
                    // from BuildColumnDefinition.
                    sb.Append(" ").Append(BuildColumnDefinition(columns.Get(0)));

                    return sb.ToString();
                }
                else if (alterOption == SqlAlterOptions.ALTER_COLUMN)
                {
                    if (columns.Size() != 1)
                        throw new ProviderException("PostgreSqlDialect", "Alter column action must have one column definition.");

                    StringBuilder sb = new StringBuilder();

                    sb.Append(" ALTER COLUMN");

                    SqlColumnDefinition columnDefinition = columns.Get(0);

                    sb.Append(" ").Append(rebuildOptions.QuoteIdentifierWithDot(EncodeIdentifier(columnDefinition.ColumnName, "\"", "\"")));
                    // Only the type, with its size and scale, is written. The column's default and
                    // nullability are not part of this fragment.
                    sb.Append(" SET DATA TYPE ").Append(DialectUtilities.AppendDataType(columnDefinition.DataType, columnDefinition.ColumnSize, columnDefinition.Scale));

                    return sb.ToString();
                }
                else if (alterOption == SqlAlterOptions.DROP_COLUMN)
                {
                    if (columns.Size() != 1)
                        throw new ProviderException("PostgreSqlDialect", "Drop column action must have one column definition.");

                    StringBuilder sb = new StringBuilder();

                    sb.Append(" DROP COLUMN");

                    // IF EXISTS is written only when the parsed action carries it, as set by the
                    // DROP branch of ParseAlterAction.
                    if (tableAction.HasIfExistsForColumn())
                        sb.Append(" IF EXISTS");

                    SqlColumnDefinition columnDefinition = columns.Get(0);

                    sb.Append(" ").Append(rebuildOptions.QuoteIdentifierWithDot(EncodeIdentifier(columnDefinition.ColumnName, "\"", "\"")));

                    return sb.ToString();
                }
                else if (alterOption == SqlAlterOptions.RENAME_TABLE)
                {
                    // A RENAME_TABLE action must be a ReNameTableAction, or this cast throws
                    // InvalidCastException.
                    ReNameTableAction renameTableAction = (ReNameTableAction)tableAction;

                    StringBuilder sb = new StringBuilder();

                    sb.Append(" RENAME TO");

                    // Only the new table's bare name is written; its catalog and schema are not.
                    sb.Append(" ").Append(rebuildOptions.QuoteIdentifierWithDot(EncodeIdentifier(renameTableAction.GetNameToTable().GetName(), "\"", "\"")));

                    return sb.ToString();
                }
                else if (alterOption == SqlAlterOptions.RENAME_COLUMN)
                {
                    ReNameColumnAction renameColumnAction = (ReNameColumnAction)tableAction;

                    StringBuilder sb = new StringBuilder();

                    sb.Append(" RENAME COLUMN");

                    sb.Append(" ").Append(rebuildOptions.QuoteIdentifierWithDot(EncodeIdentifier(renameColumnAction.GetSrcColumn().GetColumnName(), "\"", "\"")));
                    sb.Append(" TO ").Append(rebuildOptions.QuoteIdentifierWithDot(EncodeIdentifier(renameColumnAction.GetNameToColumn().GetColumnName(), "\"", "\"")));

                    return sb.ToString();
                }
            }

            return base.BuildAlterAction(action);
        }

        /// <summary>
        /// Looks at the first word without consuming it. ADD, ALTER, DROP and RENAME are handled
        /// here. Any other word goes to the base parser with the tokenizer untouched. Some ALTER
        /// forms return null instead of an action.
        /// </summary>
        public override AlterAction ParseAlterAction(SqlTokenizer tokenizer)
        {
            SqlToken token = tokenizer.LookaheadToken2();

            if (token.Equals("ADD"))
            {
                SqlCollection<SqlColumnDefinition> columnDefinitions = new SqlCollection<SqlColumnDefinition>();

                tokenizer.NextToken();

                token = tokenizer.LookaheadToken2();

                // After CONSTRAINT, TableNameParser.b reads a SqlTable. That table is passed
                // together with the constraint that TableNameParser.iH parses.
                if (token.Equals("CONSTRAINT"))
                {
                    tokenizer.NextToken();

                    SqlTable table = TableNameParser.b(tokenizer, this);
                    TableConstraint constraint = TableNameParser.iH(tokenizer, new SqlAlterTableStatement(this));

                    return new AddConstraintAction(table, constraint);
                }
                else if (token.Equals("PRIMARY") || token.Equals("UNIQUE") || token.Equals("CHECK"))
                {
                    // For an unnamed PRIMARY, UNIQUE or CHECK constraint, the keyword is left
                    // unread so that TableNameParser.iH starts at it.
                    return new AddConstraintAction(TableNameParser.iH(tokenizer, new SqlAlterTableStatement(this)));
                }

                // COLUMN is optional, so ADD COLUMN c int and ADD c int parse the same way.
                if (token.Equals("COLUMN"))
                    tokenizer.NextToken();

                columnDefinitions.Add(ParseColumnDefinition(tokenizer));

                return new AddColumnAction(columnDefinitions, false, false);
            }
            else if (token.Equals("ALTER"))
            {
                tokenizer.NextToken();

                // This token is either the COLUMN keyword or already the column name.
                token = tokenizer.NextToken();

                if (token.Equals("COLUMN"))
                    token = tokenizer.NextToken();

                SqlCollection<SqlColumnDefinition> columnDefinitions = new SqlCollection<SqlColumnDefinition>();

                SqlColumnDefinition columnDefinition = new SqlColumnDefinition();

                columnDefinition.ColumnName = DialectUtilities.ParseIdentifierName(token, this);

                token = tokenizer.LookaheadToken2();

                // Both SET DATA TYPE and the short TYPE form are accepted. SET followed by any
                // word other than DATA returns null.
                if (token.Equals("SET"))
                {
                    tokenizer.NextToken();
                    token = tokenizer.LookaheadToken2();
                    if (token.Equals("DATA"))
                    {
                        tokenizer.NextToken();
                        token = tokenizer.LookaheadToken2();
                    }
                    else
                    {
                        // Unsupported PosgtreSql syntax
                        return null;
                    }
                }
                // Without TYPE, no action is built and the method returns null, with the column
                // name already consumed.
                if (token.Equals("TYPE"))
                {
                    tokenizer.NextToken();

                    DataTypeDefinition dataType = DialectUtilities.ParseDataType(tokenizer, null);

                    columnDefinition.DataType = dataType.GetDataType();

                    // The first type factor is kept as the size and the second as the scale. For
                    // numeric(10,2) the size is 10 and the scale is 2.
                    if (dataType.GetFactors().Length >= 1)
                        columnDefinition.ColumnSize = dataType.GetFactors()[0];
                    if (dataType.GetFactors().Length >= 2)
                        columnDefinition.Scale = dataType.GetFactors()[1];

                    columnDefinitions.Add(columnDefinition);
                    // No support of USING expression at the moment

                    return new AlterColumnAction(columnDefinitions);
                }

                return null;

            }
            else if (token.Equals("DROP"))
            {
                tokenizer.NextToken();

                token = tokenizer.NextToken();

                if (token.Equals("COLUMN"))
                    token = tokenizer.NextToken();

                Boolean hasIfExists = false;

                // IF must be followed by EXISTS, which EnsureNextToken checks. The column name is
                // the token after EXISTS.
                if (token.Equals("IF"))
                {
                    tokenizer.EnsureNextToken("EXISTS");
                    token = tokenizer.NextToken();

                    hasIfExists = true;
                }

                SqlCollection<SqlColumnDefinition> columnDefinitions = new SqlCollection<SqlColumnDefinition>();

                SqlColumnDefinition columnDefinition = new SqlColumnDefinition();
                columnDefinition.ColumnName = DialectUtilities.ParseIdentifierName(token, this);

                columnDefinitions.Add(columnDefinition);

                return new DropColumnAction(columnDefinitions, hasIfExists);
            }
            else if (token.Equals("RENAME"))
            {
                tokenizer.NextToken();

                token = tokenizer.LookaheadToken2();

                // RENAME TO renames the table and records only the new bare name. Any other form
                // is read as RENAME [COLUMN] old TO new.
                if (token.Equals("TO"))
                {
                    tokenizer.NextToken();

                    token = tokenizer.NextToken();

                    return new ReNameTableAction(new SqlTable(DialectUtilities.ParseIdentifierName(token, this)));
                }
                else
                {
                    token = tokenizer.LookaheadToken2();

                    if (token.Equals("COLUMN"))
                        tokenizer.NextToken();

                    // The old column is read by TableNameParser.iN, while the new name is a single
                    // identifier token.
                    SqlGeneralColumn fromColumn = TableNameParser.iN(tokenizer, this);

                    tokenizer.EnsureNextToken("TO");
                    token = tokenizer.NextToken();

                    string toColumn = DialectUtilities.ParseIdentifierName(token, this);

                    return new ReNameColumnAction(fromColumn, new SqlGeneralColumn(toColumn));
                }
            }

            return base.ParseAlterAction(tokenizer);
        }


        /// <summary>
        /// Writes the name, the type and an optional DEFAULT. NOT NULL, UNIQUE and key markers are
        /// not written here; the primary key comes from BuildTableConstraint.
        /// </summary>
        public override string BuildColumnDefinition(SqlColumnDefinition column)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(rebuildOptions.QuoteIdentifierWithDot(EncodeIdentifier(column.ColumnName, "\"", "\"")));

            // When AutoIncrement is set, serial or bigserial replaces the data type, so size and
            // scale are dropped. For example, an integer column becomes <name> serial, while a
            // varchar auto-increment column is rejected.
            if (StringUtil.IsNullOrEmpty(column.AutoIncrement))
            {
                sb.Append(" ").Append(DialectUtilities.AppendDataType(column.DataType, column.ColumnSize, column.Scale));
            }
            else
            {
                if (StringUtil.Iq(column.DataType, "integer"))
                    sb.Append(" serial");
                else if (StringUtil.Iq(column.DataType, "bigint"))
                    sb.Append(" bigserial");
                else
                {
                   throw new ProviderException("PostgreSQLDialect", "The datatype \"" + column.DataType + "\" does not support auto increment.");
                }
            }

            // The default value is appended as given, with no quoting or escaping.
            if (!StringUtil.IsNullOrEmpty(column.DefaultValue))
                sb.Append(" DEFAULT ").Append(column.DefaultValue);

            return sb.ToString();
        }

        /// <summary>
        /// Collects key columns in input order: id and code give PRIMARY KEY(&lt;id&gt;,
        /// &lt;code&gt;). When no column is a key, the base class decides the result.
        /// </summary>
        public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> columns)
        {
            StringBuilder sb = new StringBuilder();

            foreach (SqlColumnDefinition column in columns)
            {
                if (column.IsKey)
                {
                    if (sb.Length > 0) sb.Append(", ");

                    sb.Append(rebuildOptions.QuoteIdentifierWithDot(EncodeIdentifier(column.ColumnName, "\"", "\"")));
                }
            }

            if (sb.Length > 0) {
                sb.Insert(0, "PRIMARY KEY(");
                sb.Append(")");

                return sb.ToString();
            }

            return base.BuildTableConstraint(columns);
        }

        public override SqlColumnDefinition ParseColumnDefinition(SqlTokenizer tokenizer)
        {
            return DialectUtilities.ParseColumnDefinition(tokenizer, null, this);
        }

        /// <summary>
        /// Only formula columns named NEGATE get special output, built by a fresh SqlBuilder set to
        /// PostgreSQL options. All other terms go to the base writer.
        /// </summary>
        public override String WriteTerm(SqlExpression term)
        {
            if (term is SqlFormulaColumn)
            {
                SqlFormulaColumn col = (SqlFormulaColumn)term;

                if (StringUtil.Iq(col.GetColumnName(), "NEGATE"))
                {
                    SqlBuilder builder = SqlBuilder.CreateBuilder(this);
                    builder.SetBuildOptions(rebuildOptions);

                    return DialectUtilities.BuildNegateColumn(col, builder);
                }
            }
            return base.WriteTerm(term);
        }
    }

    /// <summary>
    /// Raised by MonitorReplicateLock.WaitForReplicate when the wait itself throws. A timeout does
    /// not raise it.
    /// </summary>
    class ReplicateBusyException : System.Exception
    {
        public ReplicateBusyException(string message) : base(message)
        {

        }
    }
}
