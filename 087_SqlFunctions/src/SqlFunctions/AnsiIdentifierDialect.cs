/*
 * Builds and parses column definitions, and escapes identifiers, for a dialect whose quote
 * characters come from one static RebuildOptions shared by every instance. Column text for CREATE
 * and for ALTER COLUMN comes from the same private builder, which adds SET DATA TYPE only when an
 * AlterOptionsHolder carries ALTER_COLUMN. BuildTableConstraint gathers the key columns into a
 * single PRIMARY KEY clause. ParseColumnDefinition reads the name and then the type with its size
 * and scale, followed by optional PRIMARY KEY and NOT NULL clauses in that order.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal class AnsiIdentifierDialect : EvdeFen.Sql.Dialect
    {
        /// <summary>
        /// Static, so every instance shares it. Its open/close quote pair feeds EncodeIdentifier in
        /// column and constraint text, and it is also given to the builder that writes NEGATE
        /// terms.
        /// </summary>
        private static EvdeFen.Sql.RebuildOptions buildOptions = new EvdeFen.Sql.RebuildOptions( "\"{0}\"", "@{0}", true, false, true, true, false );
        public override string EncodeIdentifier(string identifier, string openQuote, string closeQuote)
        {
            // When StringUtil2.ge holds for the name, it is returned exactly as given, with no
            // escaping.
            if( StringUtil2.ge( identifier ) )
            {
                return identifier;
            }
            // An empty open or close quote turns escaping off and returns the name untouched. A
            // null quote instead falls through to the double-quote default below.
            if( ((openQuote != null) && (openQuote.Length == 0) || ((closeQuote != null) && (closeQuote.Length == 0 ))))
            {
                return identifier;
            }

            if ( (openQuote == null) || (closeQuote == null) )
            {
                openQuote = "\"";
                closeQuote = "\"";
            }

            // Use the first character of the supplied quote
            char open = openQuote[0];
            // Only the close character affects escaping; the open character is read but does not
            // change the output.
            char close = closeQuote[0];

            TextBuilder text = new TextBuilder();
            // The result has no enclosing quotes. Callers pass it on to QuoteIdentifierWithDot.
            for ( int i = 0; i < identifier.Length; i++ )
            {
                char ch = identifier[i];

                // double up the close delimiter
                if ( ch == close )
                {
                    text.oS( ch );
                }
                text.oS( ch );
            }

            return text.ToString();
        }

        public override string BuildAlterAction(AlterAction action)
        {
            // The cast requires every action reaching this method to be an AlterTableAction; any
            // other type throws InvalidCastException.
            EvdeFen.Sql.AlterTableAction act = (EvdeFen.Sql.AlterTableAction)action;
            // Only ALTER_COLUMN produces text, and only the first column definition is used. Every
            // other option returns null.
            if (EvdeFen.Sql.SqlAlterOptions.ALTER_COLUMN == act.GetAlterOption())
            {
                TextBuilder buf = new TextBuilder();
                // The holder makes BuildColumnDefinition2 insert SET DATA TYPE after the name,
                // giving text shaped like " ALTER COLUMN <name> SET DATA TYPE <type> ...".
                AlterOptionsHolder opts = new AlterOptionsHolder();
                opts.AlterOption = EvdeFen.Sql.SqlAlterOptions.ALTER_COLUMN;
                buf.oS(" ALTER COLUMN");
                buf.oS(BuildColumnDefinition2(act.GetColumnDefinitions().Get(0), opts));
                return buf.ToString();
            }
            return null;
        }

        public override string BuildColumnDefinition(SqlColumnDefinition column)
        {
            // A null holder leaves out SET DATA TYPE and yields plain CREATE-style column text.
            return BuildColumnDefinition2(column, null);
        }

        /// <summary>
        /// Appends, in order: the quoted name, an optional SET DATA TYPE, the type from
        /// AppendDataType with size and scale, NOT NULL, the AutoIncrement text and a DEFAULT
        /// clause. Each part starts with its own leading space.
        /// </summary>
        private string BuildColumnDefinition2(EvdeFen.Sql.SqlColumnDefinition column, AlterOptionsHolder col)
        {
            String[] quotes = buildOptions.GetOpenCloseQuote();
            TextBuilder col2 = new TextBuilder();
            col2.oS(" ").oS(buildOptions.QuoteIdentifierWithDot(EncodeIdentifier(column.ColumnName, quotes[0], quotes[1])));
            col2.oS(col != null && col.AlterOption == EvdeFen.Sql.SqlAlterOptions.ALTER_COLUMN ? " SET DATA TYPE": "");
            col2.oS(" ").oS(DialectUtilities.AppendDataType(column.DataType, column.ColumnSize, column.Scale));
            // Key columns always get NOT NULL, even when IsNullable is true.
            if (!column.IsNullable || column.IsKey)
            {
                col2.oS(" NOT NULL");
            }
            // AutoIncrement text is written verbatim whenever it is not the empty string.
            if (!column.AutoIncrement.Equals(""))
            {
                col2.oS(" ").oS(column.AutoIncrement);
            }
            if (!StringUtil2.ge(column.DefaultValue))
            {
                col2.oS(" DEFAULT ").oS(column.DefaultValue);
            }
            return col2.ToString();
        }

        public override SqlColumnDefinition ParseColumnDefinition(SqlTokenizer tokenizer)
        {
            SqlToken token = tokenizer.NextToken();
            EvdeFen.Sql.SqlColumnDefinition column = new EvdeFen.Sql.SqlColumnDefinition();
            column.ColumnName = ParseIdentifierName(token);
            // Size and scale are set only when enough factors were parsed. Two factors set
            // ColumnSize to the first and Scale to the second; one factor sets only ColumnSize;
            // none leaves both at their defaults.
            DataTypeDefinition definition = DialectUtilities.ParseDataType(tokenizer, null);
            column.DataType = definition.GetDataType();
            if (definition.GetFactors().Length >= 1)
            {
                column.ColumnSize = definition.GetFactors()[0];
            }
            if (definition.GetFactors().Length >= 2)
            {
                column.Scale = definition.GetFactors()[1];
            }
            // PRIMARY KEY is checked before NOT NULL. If a definition writes NOT NULL first, NOT
            // NULL is read and PRIMARY KEY is left in the token stream.
            token = tokenizer.LookaheadToken2();
            if (token.Equals("PRIMARY"))
            {
                tokenizer.NextToken();
                // PRIMARY must be followed by KEY; EnsureNextToken enforces this.
                tokenizer.EnsureNextToken("KEY");
                column.IsKey = true;
            }
            token = tokenizer.LookaheadToken2();
            if (token.Equals("NOT"))
            {
                tokenizer.NextToken();
                tokenizer.EnsureNextToken("NULL");
                column.IsNullable = false;
            }
            
            return column;
        }

        public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> columns)
        {
            String[] quotes = buildOptions.GetOpenCloseQuote();
            // Collect the primary key information from each column
            TextBuilder constraints = new TextBuilder();
            // Key columns are escaped, quoted and joined with ", " in collection order.
            foreach (EvdeFen.Sql.SqlColumnDefinition column in columns)
            {
                if (column.IsKey)
                {
                    if (constraints.P() > 0)
                    {
                        constraints.oS(", ");
                    }

                    constraints.oS(buildOptions.QuoteIdentifierWithDot(EncodeIdentifier(column.ColumnName, quotes[0], quotes[1])));
                }
            }

            // Build a table constraint for the primary key from any key columns
            if (constraints.P() > 0)
            {
                // The finished text is "PRIMARY KEY(" followed by the joined names and ")". For
                // example, keys id and code give PRIMARY KEY(<id>, <code>), with each name quoted.
                constraints.Ko(0, "PRIMARY KEY(");
                constraints.oS(")");
                return constraints.ToString();
            }
            // With no key columns, the base class decides the constraint text.
            return base.BuildTableConstraint(columns);
        }

        public override string WriteTerm(SqlExpression expression)
        {
            // Only formula columns whose name passes StringUtil2.ch against NEGATE are handled
            // here. They are written by a fresh builder bound to this dialect and the shared
            // options; all other terms go to the base class.
            if (expression is SqlFormulaColumn)
            {
                SqlFormulaColumn fcol = (SqlFormulaColumn)expression;
                if (StringUtil2.ch(fcol.GetColumnName(), "NEGATE"))
                {
                    SqlBuilder builder = SqlBuilder.CreateBuilder(this);
                    builder.SetBuildOptions(buildOptions);
                    return DialectUtilities.BuildNegateColumn(fcol, builder);
                }
            }
            return base.WriteTerm(expression);
        }

        /// <summary>
        /// Carries the alter option into BuildColumnDefinition2; a null holder means a plain column
        /// definition.
        /// </summary>
        internal sealed class AlterOptionsHolder
        {
            public EvdeFen.Sql.SqlAlterOptions AlterOption;
        }
    } // class AnsiIdentifierDialect
} // namespace SqlFunctions
