/*
 * Adapts generic SQL parsing and text generation to PostgreSQL syntax. The dialect recognises COPY
 * ... FROM 'file' statements and PostgreSQL forms of ALTER TABLE actions, turning tokens into
 * statement and action objects, and writes those actions and column definitions back out as SQL
 * fragments. The parsing methods share one SqlTokenizer, peeking with LookaheadToken2 and
 * consuming with NextToken, so each leaves the tokenizer just past what it recognised. Identifiers
 * written by these overrides are quoted through one static RebuildOptions instance, and whatever
 * an override does not handle goes to the base Dialect. Small supporting types hold a foreign-key
 * constraint, a rename-table action and a fixed result data type.
 */
namespace EvdeFen.Sql
{
    using System;
    using SqlFunctions;

    public class PostgreSQLDialect : Dialect
    {
        /// <summary>
        /// Shared by every quoting call in this class and handed to the SqlBuilder in WriteTerm, so
        /// all identifiers this dialect writes follow the same PostgreSQL quoting rules.
        /// </summary>
        private static RebuildOptions REBUILD_OPTIONS = RebuildOptions.PostgreSQL;

        /// <summary>
        /// Parses COPY table [(col, ...)] FROM 'file' [WITH options]. For example, COPY t (a, "B")
        /// FROM 'x.csv' WITH CSV yields columns a and "B", file name x.csv, and the raw text after
        /// WITH as the condition.
        /// </summary>
        public override SqlStatement Parse(SqlTokenizer tokenizer)
        {
            // Only peeks, so when the statement is not a COPY with kind 0 the tokenizer is left
            // untouched and null is returned.
            SqlToken token = tokenizer.LookaheadToken2();
            if ((token.Kind != 0) || !token.Equals("COPY"))
            {
                return null;
            }
            tokenizer.NextToken();
            SqlTable table = AliasHelper.Rm(tokenizer, this);
            if (StringUtil2.ge(table.GetName()))
            {
                throw tokenizer.MalformedSql(hDA.n("Expected table name but statement ended prematurely.", Array.Empty<object>()));
            }
            // Columns are bound to this copy, which carries only the catalog, schema and name of
            // the parsed table.
            SqlTable table2 = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName());
            SqlCollection<SqlColumn> expressions = new SqlCollection<SqlColumn>();
            if (tokenizer.LookaheadToken2().Equals("("))
            {
                tokenizer.NextToken();
                // A do-while, so at least one token is read as a column before the closing
                // parenthesis is checked. A comma before a name is skipped, which lets "a, b" give
                // the two columns a and b.
                do
                {
                    token = tokenizer.NextToken();
                    if (token.Equals(","))
                    {
                        token = tokenizer.NextToken();
                    }
                    // Quoted names keep their quote characters, so "B" is stored with its quotes
                    // and unquoted a is stored as a.
                    string columnName = token.WasQuoted ? (token.OpenQuote + token.Value + token.CloseQuote) : token.Value;
                    expressions.Add(new SqlGeneralColumn(table2, columnName));
                }
                while (!tokenizer.LookaheadToken2().Equals(")"));
                tokenizer.NextToken();
            }
            else
            {
                // With no column list, the statement targets every column through a wildcard.
                expressions.Add(new SqlWildcardColumn(table2));
            }
            tokenizer.EnsureNextToken("FROM");
            // The file name is read straight from the raw input text rather than from tokens. The
            // first loop skips to the opening single quote and the second copies characters up to
            // the closing quote.
            string strInputText = tokenizer.GetInputText();
            int num = tokenizer.CurrentPosition();
            TextBuilder fileName = new TextBuilder();
            for (; num < strInputText.Length && strInputText[num] != '\''; num++)
            {
            }
            for (num++; num < strInputText.Length && strInputText[num] != '\''; num++)
            {
                fileName.Append(strInputText[num]);
            }
            // Reaching the end without a closing quote, or without any quote at all, means the
            // name was never terminated.
            if (num >= strInputText.Length)
            {
                throw tokenizer.MalformedSql(hDA.n("Expected quoted file name but statement ended prematurely.", Array.Empty<object>()));
            }
            // Steps past the closing quote, and Backtrack moves the tokenizer to that spot so
            // token reading resumes after the file name.
            num++;
            tokenizer.Backtrack(num);
            token = tokenizer.LookaheadToken2();
            if (token.Equals("WITH"))
            {
                tokenizer.NextToken();
            }
            num = tokenizer.CurrentPosition();
            // Everything after the optional WITH is kept as raw text, not parsed into tokens.
            string condition = StringHelper.SubstringFrom(strInputText, num);
            // The remaining tokens are consumed so the tokenizer ends at EOF once this text has
            // been captured.
            while (!tokenizer.EOF())
            {
                tokenizer.NextToken();
            }
            return new SqlCopyFromStatement(table2, expressions, fileName.ToString(), condition, this);
        }

        public override string ParseIdentifierName(SqlToken token)
        {
            // A quoted identifier is returned exactly as written. An unquoted one goes through
            // StringUtil2.gx.
            if (token.WasQuoted)
            {
                return token.Value;
            }
            return StringUtil2.gx(token.Value);
        }

        /// <summary>
        /// Returns a fragment that starts with a space so it can follow ALTER TABLE name, e.g. "
        /// DROP COLUMN IF EXISTS c". The ADD, ALTER and DROP branches need exactly one column
        /// definition and throw otherwise.
        /// </summary>
        public override string BuildAlterAction(AlterAction tableAction)
        {
            if (tableAction is AlterTableAction)
            {
                AlterTableAction action = (AlterTableAction) tableAction;
                SqlCollection<SqlColumnDefinition> alterColumnDefinitions = action.GetColumnDefinitions();
                SqlAlterOptions alterOption = action.GetAlterOption();
                if (alterOption == SqlAlterOptions.ADD_COLUMN)
                {
                    if (alterColumnDefinitions.Size() != 1)
                    {
                        throw new ProviderException("PostgreSqlDialect", "Add column action must have one column definition.");
                    }
                    TextBuilder snippet = new TextBuilder();
                    snippet.Append(" ADD COLUMN");
                    // Reuses BuildColumnDefinition, so the added column is written with the same
                    // name quoting and type rules as elsewhere in this class.
                    snippet.Append(" ").Append(this.BuildColumnDefinition(alterColumnDefinitions.Get(0)));
                    return snippet.ToString();
                }
                if (alterOption == SqlAlterOptions.ALTER_COLUMN)
                {
                    if (alterColumnDefinitions.Size() != 1)
                    {
                        throw new ProviderException("PostgreSqlDialect", "Drop column action must have one column definition.");
                    }
                    TextBuilder snippet = new TextBuilder();
                    snippet.Append(" ALTER COLUMN");
                    SqlColumnDefinition localColumnDefinition = alterColumnDefinitions.Get(0);
                    snippet.Append(" ").Append(REBUILD_OPTIONS.QuoteIdentifierWithDot(QuoteHelper.j(localColumnDefinition.ColumnName, REBUILD_OPTIONS)));
                    // Writes the type from DataType, ColumnSize and Scale, matching what
                    // ParseAlterAction stores for ALTER ... TYPE.
                    snippet.Append(" SET DATA TYPE ").Append(DialectUtilities.AppendDataType(localColumnDefinition.DataType, localColumnDefinition.ColumnSize, localColumnDefinition.Scale));
                    return snippet.ToString();
                }
                if (alterOption == SqlAlterOptions.DROP_COLUMN)
                {
                    if (alterColumnDefinitions.Size() != 1)
                    {
                        throw new ProviderException("PostgreSqlDialect", "Drop column action must have one column definition.");
                    }
                    TextBuilder snippet = new TextBuilder();
                    snippet.Append(" DROP COLUMN");
                    if (action.HasIfExistsForColumn())
                    {
                        snippet.Append(" IF EXISTS");
                    }
                    SqlColumnDefinition localColumnDefinition = alterColumnDefinitions.Get(0);
                    snippet.Append(" ").Append(REBUILD_OPTIONS.QuoteIdentifierWithDot(QuoteHelper.j(localColumnDefinition.ColumnName, REBUILD_OPTIONS)));
                    return snippet.ToString();
                }
                if (alterOption == SqlAlterOptions.RENAME_TABLE)
                {
                    // The cast throws unless an action carrying RENAME_TABLE is really a
                    // ReNameTableAction. Only the target's name is written, not its schema or
                    // catalog.
                    ReNameTableAction reNameTableAction = (ReNameTableAction) action;
                    TextBuilder snippet = new TextBuilder();
                    snippet.Append(" RENAME TO");
                    snippet.Append(" ").Append(REBUILD_OPTIONS.QuoteIdentifierWithDot(QuoteHelper.j(reNameTableAction.GetNameToTable().GetName(), REBUILD_OPTIONS)));
                    return snippet.ToString();
                }
                if (alterOption == SqlAlterOptions.RENAME_COLUMN)
                {
                    // As above, RENAME_COLUMN must come from a ReNameColumnAction, or the cast
                    // throws.
                    ReNameColumnAction reNameColumnAction = (ReNameColumnAction) action;
                    TextBuilder snippet = new TextBuilder();
                    snippet.Append(" RENAME COLUMN");
                    snippet.Append(" ").Append(REBUILD_OPTIONS.QuoteIdentifierWithDot(QuoteHelper.j(reNameColumnAction.GetSrcColumn().GetColumnName(), REBUILD_OPTIONS)));
                    snippet.Append(" TO ").Append(REBUILD_OPTIONS.QuoteIdentifierWithDot(QuoteHelper.j(reNameColumnAction.GetNameToColumn().GetColumnName(), REBUILD_OPTIONS)));
                    return snippet.ToString();
                }
            }
            // Other action types, and AlterTableAction options not matched above, are written by
            // the base dialect.
            return base.BuildAlterAction(tableAction);
        }

        /// <summary>
        /// Recognises PostgreSQL ALTER TABLE actions by their first keyword and consumes tokens
        /// only once a branch is chosen. An unmatched first keyword is passed to the base dialect
        /// with the tokenizer untouched.
        /// </summary>
        public override AlterAction ParseAlterAction(SqlTokenizer tokenizer)
        {
            SqlToken token = tokenizer.LookaheadToken2();
            if (token.Equals("ADD"))
            {
                SqlCollection<SqlColumnDefinition> expressions = new SqlCollection<SqlColumnDefinition>();
                tokenizer.NextToken();
                token = tokenizer.LookaheadToken2();
                // ADD CONSTRAINT name gives a named constraint. A bare PRIMARY, UNIQUE or CHECK
                // gives an unnamed one, and anything else is read as a column definition after an
                // optional COLUMN keyword.
                if (token.Equals("CONSTRAINT"))
                {
                    tokenizer.NextToken();
                    SqlTable table = AliasHelper.RR(tokenizer, this);
                    TableConstraint constraint2 = AliasHelper.RJ(tokenizer, new SqlAlterTableStatement(this));
                    return new AddConstraintAction(table, constraint2);
                }
                if (token.Equals("PRIMARY") || token.Equals("UNIQUE") || token.Equals("CHECK"))
                {
                    return new AddConstraintAction(AliasHelper.RJ(tokenizer, new SqlAlterTableStatement(this)));
                }
                if (token.Equals("COLUMN"))
                {
                    tokenizer.NextToken();
                }
                expressions.Add(this.ParseColumnDefinition(tokenizer));
                return new AddColumnAction(expressions, false, false);
            }
            if (token.Equals("ALTER"))
            {
                tokenizer.NextToken();
                // Accepts ALTER [COLUMN] name [SET DATA] TYPE t. SET followed by anything but
                // DATA, or a form with no TYPE, returns null.
                token = tokenizer.NextToken();
                if (token.Equals("COLUMN"))
                {
                    token = tokenizer.NextToken();
                }
                SqlCollection<SqlColumnDefinition> columnDefinitions = new SqlCollection<SqlColumnDefinition>();
                SqlColumnDefinition definition = new SqlColumnDefinition();
                definition.ColumnName = DialectUtilities.ParseIdentifierName(token, this);
                token = tokenizer.LookaheadToken2();
                if (token.Equals("SET"))
                {
                    tokenizer.NextToken();
                    token = tokenizer.LookaheadToken2();
                    if (!token.Equals("DATA"))
                    {
                        return null;
                    }
                    tokenizer.NextToken();
                    token = tokenizer.LookaheadToken2();
                }
                // After SET DATA is consumed, the lookahead has moved on, so both ALTER c TYPE t
                // and ALTER c SET DATA TYPE t arrive here.
                if (token.Equals("TYPE"))
                {
                    tokenizer.NextToken();
                    DataTypeDefinition definition2 = DialectUtilities.ParseDataType(tokenizer, null);
                    definition.DataType = definition2.GetDataType();
                    // The first factor becomes ColumnSize and the second Scale, so numeric(10,2)
                    // gives size 10 and scale 2.
                    if (definition2.GetFactors().Length >= 1)
                    {
                        definition.ColumnSize = definition2.GetFactors()[0];
                    }
                    if (definition2.GetFactors().Length >= 2)
                    {
                        definition.Scale = definition2.GetFactors()[1];
                    }
                    columnDefinitions.Add(definition);
                    return new AlterColumnAction(columnDefinitions);
                }
                return null;
            }
            if (token.Equals("DROP"))
            {
                tokenizer.NextToken();
                // Accepts DROP [COLUMN] [IF EXISTS] name. IF must be followed by EXISTS or
                // EnsureNextToken rejects it, and the flag is later written back as IF EXISTS.
                token = tokenizer.NextToken();
                if (token.Equals("COLUMN"))
                {
                    token = tokenizer.NextToken();
                }
                bool flag = false;
                if (token.Equals("IF"))
                {
                    tokenizer.EnsureNextToken("EXISTS");
                    token = tokenizer.NextToken();
                    flag = true;
                }
                SqlCollection<SqlColumnDefinition> definitions2 = new SqlCollection<SqlColumnDefinition>();
                SqlColumnDefinition definition4 = new SqlColumnDefinition();
                definition4.ColumnName = DialectUtilities.ParseIdentifierName(token, this);
                definitions2.Add(definition4);
                return new DropColumnAction(definitions2, flag);
            }
            if (token.Equals("RENAME"))
            {
                tokenizer.NextToken();
                token = tokenizer.LookaheadToken2();
                // RENAME TO x renames the table. Any other form is read as RENAME [COLUMN] old TO
                // new.
                if (token.Equals("TO"))
                {
                    tokenizer.NextToken();
                    token = tokenizer.NextToken();
                    return new ReNameTableAction(new SqlTable(DialectUtilities.ParseIdentifierName(token, this)));
                }
                token = tokenizer.LookaheadToken2();
                if (token.Equals("COLUMN"))
                {
                    tokenizer.NextToken();
                }
                SqlGeneralColumn column = AliasHelper.Rt(tokenizer, this);
                tokenizer.EnsureNextToken("TO");
                token = tokenizer.NextToken();
                string columnName = DialectUtilities.ParseIdentifierName(token, this);
                // The new column is created from its name alone, with no table attached.
                return new ReNameColumnAction(column, new SqlGeneralColumn(columnName));
            }
            return base.ParseAlterAction(tokenizer);
        }

        /// <summary>
        /// Writes name and type, then DEFAULT if one is set. When the AutoIncrement value passes
        /// StringUtil2.ge, the declared type is written. Otherwise integer becomes serial, bigint
        /// becomes bigserial, and any other type throws.
        /// </summary>
        public override string BuildColumnDefinition(SqlColumnDefinition definition)
        {
            TextBuilder snippet = new TextBuilder();
            snippet.Append(REBUILD_OPTIONS.QuoteIdentifierWithDot(QuoteHelper.j(definition.ColumnName, REBUILD_OPTIONS)));
            if (StringUtil2.ge(definition.AutoIncrement))
            {
                snippet.Append(" ").Append(DialectUtilities.AppendDataType(definition.DataType, definition.ColumnSize, definition.Scale));
            }
            else if (StringUtil2.ch(definition.DataType, "integer"))
            {
                snippet.Append(" serial");
            }
            else if (StringUtil2.ch(definition.DataType, "bigint"))
            {
                snippet.Append(" bigserial");
            }
            else
            {
                throw new ProviderException("PostgreSQLDialect", "The datatype \"" + definition.DataType + "\" does not support auto increment.");
            }
            // The default value is appended as given, with no quoting.
            if (!StringUtil2.ge(definition.DefaultValue))
            {
                snippet.Append(" DEFAULT ").Append(definition.DefaultValue);
            }
            return snippet.ToString();
        }

        /// <summary>
        /// Joins the names of all IsKey columns in order, then wraps them, so keys id and ver give
        /// PRIMARY KEY(id, ver) after quoting. With no key columns, the base dialect builds the
        /// constraint.
        /// </summary>
        public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> definitions)
        {
            TextBuilder snippet = new TextBuilder();
            foreach (SqlColumnDefinition definition in definitions)
            {
                if (definition.IsKey)
                {
                    // The snippet is empty until the first key is added, so its length decides
                    // whether a separator is needed.
                    if (snippet.GetLength() > 0)
                    {
                        snippet.Append(", ");
                    }
                    snippet.Append(REBUILD_OPTIONS.QuoteIdentifierWithDot(QuoteHelper.j(definition.ColumnName, REBUILD_OPTIONS)));
                }
            }
            if (snippet.GetLength() > 0)
            {
                snippet.Insert(0, "PRIMARY KEY(");
                snippet.Append(")");
                return snippet.ToString();
            }
            return base.BuildTableConstraint(definitions);
        }

        public override SqlColumnDefinition ParseColumnDefinition(SqlTokenizer tokenizer)
        {
            // Passes null for the second argument, exactly as ParseAlterAction does when it parses
            // a data type.
            return DialectUtilities.ParseColumnDefinition(tokenizer, null, this);
        }

        public override string WriteTerm(SqlExpression column)
        {
            // Only formula columns whose name matches NEGATE through StringUtil2.ch get special
            // handling. They are built with a fresh builder so the PostgreSQL rebuild options
            // apply.
            if (column is SqlFormulaColumn)
            {
                SqlFormulaColumn column2 = (SqlFormulaColumn) column;
                if (StringUtil2.ch(column2.GetColumnName(), "NEGATE"))
                {
                    SqlBuilder builder = SqlBuilder.CreateBuilder(this);
                    builder.SetBuildOptions(REBUILD_OPTIONS);
                    return DialectUtilities.BuildNegateColumn(column2, builder);
                }
            }
            return base.WriteTerm(column);
        }
    }
    /// <summary>
    /// A FOREIGN KEY constraint over the given columns that points at another table. The referenced
    /// table is fixed at construction, and the referenced columns are attached later.
    /// </summary>
    public class ReferentialConstraint : TableConstraint
    {
        private readonly SqlTable _referenced_table;
        /// <summary>
        /// Stays null until SetReferencedColumns is called, so GetReferencedColumns can return
        /// null.
        /// </summary>
        private SqlCollection<SqlColumn> _referenced_columns;

        public ReferentialConstraint(SqlCollection<SqlColumn> column_list, SqlTable referenced_table) : base(TableConstraintType.FOREIGN_KEY, column_list)
        {
            this._referenced_table = referenced_table;
        }

        public void SetReferencedColumns(SqlCollection<SqlColumn> referenced_columns)
        {
            this._referenced_columns = referenced_columns;
        }

        public SqlCollection<SqlColumn> GetReferencedColumns()
        {
            return this._referenced_columns;
        }

        public SqlTable GetReferencedTable()
        {
            return this._referenced_table;
        }
    }

    /// <summary>
    /// Carries the new table for RENAME TO. Its column definition list is always empty, because the
    /// target table is the whole payload.
    /// </summary>
    public sealed class ReNameTableAction : AlterTableAction
    {
        private SqlTable _tableTo;

        public ReNameTableAction(SqlTable tableTo) : base(SqlAlterOptions.RENAME_TABLE, new SqlCollection<SqlColumnDefinition>(), false, false, false)
        {
            this._tableTo = tableTo;
        }

        public ReNameTableAction(string tableName) : base(SqlAlterOptions.RENAME_TABLE, new SqlCollection<SqlColumnDefinition>(), false, false, false)
        {
            this._tableTo = new SqlTable(tableName);
        }

        public SqlTable GetNameToTable()
        {
            return this._tableTo;
        }

        /// <summary>
        /// Despite its name, this replaces the target table that GetNameToTable returns.
        /// </summary>
        public void GetTableTo(SqlTable tableTo)
        {
            this._tableTo = tableTo;
        }
    }

    /// <summary>
    /// An immutable set of type attributes with arguments in the order data type, column size,
    /// precision, scale.
    /// </summary>
    public class ResultDataType
    {
        public readonly int ColumnSize;
        public readonly int DataType;
        public readonly int Precision;
        public readonly int Scale;
        /// <summary>
        /// One shared instance with column size 1, precision 1 and scale 0.
        /// </summary>
        public static readonly ResultDataType BOOLEAN = new ResultDataType(3, 1, 1, 0);

        public ResultDataType(int dataType, int columnSize, int precision, int scale)
        {
            this.DataType = dataType;
            this.ColumnSize = columnSize;
            this.Precision = precision;
            this.Scale = scale;
        }
    }
}
