/*
 * Adapts SQL generation and ALTER TABLE parsing to SQLite, where the only column change accepted
 * is ADD. ALTER and DROP column actions throw ProviderException both when parsed and when built. A
 * parsed ADD holds exactly one column definition, which is the one-column rule BuildAlterAction
 * enforces. NEGATE formula columns and subqueries are written by a fresh builder bound to this
 * dialect with the SQLite rebuild options.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions
{
  internal class NativeSqliteDialect : EvdeFen.Sql.Dialect
   {
    /// <summary>
    /// Static options shared by every instance, used for ADD column text, NEGATE terms and
    /// subqueries.
    /// </summary>
    private static EvdeFen.Sql.RebuildOptions buildOptions = EvdeFen.Sql.RebuildOptions.SQLite;

    public override string BuildAlterAction(EvdeFen.Sql.AlterAction action)
    {
        // Other action types skip every check here and go straight to the base class.
        if (action is EvdeFen.Sql.AlterTableAction)
        {
            EvdeFen.Sql.AlterTableAction act = (EvdeFen.Sql.AlterTableAction)action;
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columns = act.GetColumnDefinitions();
            if (EvdeFen.Sql.SqlAlterOptions.ADD_COLUMN == act.GetAlterOption())
            {
                TextBuilder opt = new TextBuilder();
                opt.oS(" ADD");
                // The count is checked before anything is returned, so zero or several definitions
                // throw instead of producing partial SQL.
                if (columns.Size() != 1)
                {
                    throw new ProviderException("NativeSqliteDialect", "Add column action must have one column definition.");
                }
                opt.oS(DialectUtilities.BuildColumnDefinition(columns.Get(0), buildOptions));
                return opt.ToString();
            }
            if (EvdeFen.Sql.SqlAlterOptions.ALTER_COLUMN == act.GetAlterOption())
            {
                throw new ProviderException("NativeSqliteDialect", "The Sqlite does not support alter column action.");
            }
            if (EvdeFen.Sql.SqlAlterOptions.DROP_COLUMN == act.GetAlterOption())
            {
                throw new ProviderException("NativeSqliteDialect", "The Sqlite does not support drop column action.");
            }
        }
        return base.BuildAlterAction(action);
    }

    public override AlterAction ParseAlterAction(SqlTokenizer tokenizer)
    {
        // The token is only peeked, so an unmatched keyword stays in the stream for the base
        // parser.
        SqlToken token = tokenizer.LookaheadToken2();
        if (token.Equals("ADD"))
        {
            tokenizer.NextToken();
            // ADD is consumed and exactly one column definition is parsed, so each ADD action
            // carries a single column.
            return new EvdeFen.Sql.AddColumnAction(new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>() { ParseColumnDefinition(tokenizer) }, false, false);
        }
        if (token.Equals("ALTER"))
        {
            throw new ProviderException("NativeSqliteDialect", "The Sqlite does not support alter column action.");
        }
        if (token.Equals("DROP"))
        {
            throw new ProviderException("NativeSqliteDialect", "The Sqlite does not support drop column action.");
        }
        return base.ParseAlterAction(tokenizer);
    }

    /// <summary>
    /// Empty quotes turn escaping off, null quotes default to a double quote, and each close
    /// character in the name is doubled, as the comment below says.
    /// </summary>
    public override string EncodeIdentifier(string identifier, string openQuote, string closeQuote)
    {
        if (StringUtil2.ge(identifier))
        {
            return identifier;
        }

        if (((openQuote != null) && (openQuote.Length == 0) || ((closeQuote != null) && (closeQuote.Length == 0))))
        {
            return identifier;
        }

        if ((openQuote == null) || (closeQuote == null))
        {
            openQuote = "\"";
            closeQuote = "\"";
        }

        // Use the first character of the supplied quote
        char open = openQuote[0];
        char close = closeQuote[0];

        TextBuilder text = new TextBuilder();
        for (int i = 0; i < identifier.Length; i++)
        {
            char ch = identifier[i];

            // double up the close delimiter
            if (ch == close)
            {
                text.oS(ch);
            }
            text.oS(ch);
        }

        return text.ToString();
    }

    public override string WriteTerm(SqlExpression expression)
    {
        // Only formula columns whose name passes StringUtil2.ch against NEGATE get a dedicated
        // builder; all other terms go to the base class.
        if (expression is SqlFormulaColumn) {
            SqlFormulaColumn fcol = (SqlFormulaColumn)expression;
            if (StringUtil2.ch(fcol.GetColumnName(), "NEGATE")) {
                SqlBuilder builder = SqlBuilder.CreateBuilder(this);
                builder.SetBuildOptions(buildOptions);
                return DialectUtilities.BuildNegateColumn(fcol, builder);
            }
        }
        return base.WriteTerm(expression);
    }

    /// <summary>
    /// The subquery is built as a standalone statement with this dialect, so the SQLite rules also
    /// apply inside nested queries.
    /// </summary>
    public override string BuildSubQuery(SqlQueryStatement queryStatement) {
       SqlBuilder builder = SqlBuilder.CreateBuilder(this);
       builder.SetBuildOptions(buildOptions);
       builder.SetStatement(queryStatement);
       return builder.Build();
    }
   } // class NativeSqliteDialect
} // namespace SqlFunctions
