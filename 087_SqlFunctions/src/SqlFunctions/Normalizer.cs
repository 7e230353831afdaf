/*
 * Runs normalization over a statement, collects any problems, and provides static helpers that
 * rewrite column and condition trees against a list of known columns. Normalize hands the
 * statement to a NormalizationPipeline with a shared exception list and turns any collected
 * exceptions into one ProviderException, which GetError returns. NormalizeColumn and
 * NormalizeCondition call each other through formula parameters and criteria operands, and they
 * resolve an unaliased plain column to the first matching entry of the supplied list.
 * AliasAmbiguousFormulas gives an unaliased formula an alias when its name is unique among the
 * list's formulas.
 */
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
    sealed class Normalizer
    {
        public static bool ReportErrors = false;
        /// <summary>
        /// Error from Normalize, set only when exceptions were collected; a later call without
        /// exceptions does not clear it.
        /// </summary>
        private ProviderException error;
        /// <summary>
        /// The pipeline works on the statement passed in, and that same object is returned.
        /// Problems are gathered in the list rather than thrown here, and they are reported through
        /// GetError.
        /// </summary>
        public SqlStatement Normalize(NormalizationOption no, SqlStatement sql, IDataMetadata metadata)
        {
            ItemList<System.Exception> exceptions = new ItemList<System.Exception>();
            NormalizationPipeline jwp = new NormalizationPipeline(no, metadata, exceptions);
            jwp.Normalize(sql);
            SqlStatement result = sql;
            if (exceptions.CM() > 0)
            {
                error = BuildError(exceptions);
            }
            return result;
        }
        public System.Exception GetError()
        {
            return error;
        }
        /// <summary>
        /// The first pass gathers every formula column in the list. The second pass looks at each
        /// unaliased formula and counts the gathered formulas with the same name, including itself.
        /// </summary>
        public static void AliasAmbiguousFormulas(SqlCollection<SqlColumn> list)
        {
            ItemList<SqlFormulaColumn> udfAlias = new ItemList<SqlFormulaColumn>();
            for (int i = 0; i < list.Size(); i++)
            {
                SqlColumn column = list.Get(i);
                if (column is SqlFormulaColumn)
                {
                    udfAlias.Add((SqlFormulaColumn)column);
                }
            }
            for (int j = 0; j < list.Size(); j++)
            {
                SqlColumn current = list.Get(j);
                if (current is SqlFormulaColumn)
                {
                    SqlFormulaColumn formula = (SqlFormulaColumn)current;
                    if (!formula.HasAlias())
                    {
                        int count = 0;
                        for (int k = 0; k < udfAlias.CM(); k++)
                        {
                            if (StringUtil2.ch(udfAlias.hx(k).GetColumnName(), formula.GetColumnName()))
                            {
                                count++;
                            }
                        }
                        // Only a name that occurs once gets an alias, so with SUM(a), SUM(b) and
                        // UPPER(c) only the UPPER formula is rebuilt. When the schema passes the
                        // StringUtil2.ch test against UDF, the existing alias value is reused;
                        // otherwise the function name becomes the alias. The entry is replaced in
                        // place in the list.
                        if (1 == count)
                        {
                            string alias = (formula.GetSchema() != null && StringUtil2.ch("UDF", formula.GetSchema())) ? formula.GetAlias() : formula.GetColumnName();
                            SqlFormulaColumn aliased = new SqlFormulaColumn(formula.GetColumnName(), alias, formula.GetParameters(),
                                formula.GetOverClause());
                            list.Set(j, aliased);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A formula column is rebuilt only when one of its parameters changed. An operation column
        /// is always rebuilt, with its column operands normalized. A wildcard is kept, and column
        /// kinds not handled below are returned unchanged.
        /// </summary>
        public static SqlColumn NormalizeColumn(SqlColumn column, SqlCollection<SqlColumn> columns)
        {
            SqlColumn e = column;
            if (column is SqlFormulaColumn)
            {
                SqlFormulaColumn formula = (SqlFormulaColumn)column;
                SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
                bool changed = false;
                foreach (SqlExpression parameter in formula.GetParameters())
                {
                    if (parameter is SqlColumn)
                    {
                        SqlColumn normalized = NormalizeColumn((SqlColumn)parameter, columns);
                        parameters.Add(normalized);
                        if (normalized != parameter)
                        {
                            changed = true;
                        }
                    }
                    else if (parameter is SqlConditionNode)
                    {
                        SqlConditionNode normalizedCondition = NormalizeCondition((SqlConditionNode)parameter, columns);
                        parameters.Add(normalizedCondition);
                        if (normalizedCondition != parameter)
                        {
                            changed = true;
                        }
                    }
                    else
                    {
                        parameters.Add(parameter);
                    }
                }
                if (changed)
                {
                    e = new SqlFormulaColumn(formula.GetColumnName(), formula.GetAlias(), parameters, formula.GetOverClause());
                }
                else
                {
                    return formula;
                }
            }
            else if (column is SqlOperationColumn)
            {
                SqlOperationColumn operationColumn = (SqlOperationColumn)column;
                SqlOperationExpression operation = (SqlOperationExpression)operationColumn.GetExpr();
                SqlExpression left = operation.GetLeft();
                SqlExpression right = operation.GetRight();
                if (left is SqlColumn)
                {
                    left = NormalizeColumn((SqlColumn)left, columns);
                }
                if (right is SqlColumn)
                {
                    right = NormalizeColumn((SqlColumn)right, columns);
                }
                e = new SqlOperationColumn(operationColumn.GetAlias(),
                    new SqlOperationExpression(operation.GetOperator(), left, right));
            }
            else if (column is SqlWildcardColumn)
            {
                //keep
            }
            else if (column is SqlGeneralColumn)
            {
                SqlGeneralColumn general = (SqlGeneralColumn)column;
                // An aliased plain column is rebuilt from just its table and column name.
                if (general.HasAlias())
                {
                    e = new SqlGeneralColumn(general.GetTable(), general.GetColumnName());
                }
                else
                {
                    SqlColumn regfoundcolumn = null;
                    
                    // An unaliased column is looked up in the supplied list, and the first
                    // candidate that ColumnMatcher accepts wins. If none matches, the column is
                    // returned unchanged.
                    ColumnMatcher matcher = new ColumnMatcher();

                    foreach (SqlColumn candidate in columns)
                    {
                        if (matcher.ColumnsMatch(general, candidate))
                        {
                            regfoundcolumn = candidate;
                            break;
                        }

                    }
                    
                    if (regfoundcolumn is SqlGeneralColumn)
                    {
                        // A table qualifier written on the reference is preferred over the matched
                        // column's table, while the name always comes from the match.
                        if (general.GetTable() != null)
                        {
                            e = new SqlGeneralColumn(general.GetTable(), regfoundcolumn.GetColumnName());

                        }
                        else
                        {
                            e = new SqlGeneralColumn(regfoundcolumn.GetTable(), regfoundcolumn.GetColumnName());
                        }
                    }
                    else if (regfoundcolumn is SqlFormulaColumn && regfoundcolumn.HasAlias())
                    {
                        // A matched aliased formula is copied with its name, alias, parameters and
                        // over clause. False is passed in the position where ExpressionRewriter
                        // passes the formula's HasAlias() result.
                        e = new SqlFormulaColumn(regfoundcolumn.GetColumnName(), regfoundcolumn.GetAlias(),
                            ((SqlFormulaColumn)regfoundcolumn).GetParameters(), false,
                            ((SqlFormulaColumn)regfoundcolumn).GetOverClause());
                    }
                    else if(regfoundcolumn != null)
                    {
                        e = regfoundcolumn;
                    }
                }
            }
            return e;
        }
        /// <summary>
        /// Combined conditions and criteria are always rebuilt. A combined condition has its
        /// condition-node children normalized, and a criteria has its column operands normalized. A
        /// NOT is rebuilt only around a condition-node child, and EXISTS and IN-select conditions
        /// are kept as they are.
        /// </summary>
        private static SqlConditionNode NormalizeCondition(SqlConditionNode sql, SqlCollection<SqlColumn> columns)
        {
            SqlConditionNode e = sql;
            if (sql is SqlCondition)
            {
                SqlCondition condition = (SqlCondition)sql;
                SqlExpression left = condition.GetLeft();
                SqlExpression right = condition.GetRight();
                if (left is SqlConditionNode)
                {
                    left = NormalizeCondition((SqlConditionNode)left, columns);
                }
                if (right is SqlConditionNode)
                {
                    right = NormalizeCondition((SqlConditionNode)right, columns);
                }
                e = new SqlCondition(left, condition.GetLogicOp(), right);
            }
            else if (sql is SqlConditionExists)
            {
                //keep
            }
            else if (sql is SqlConditionNot)
            {
                SqlExpression inner = ((SqlConditionNot)sql).GetCondition();
                if (inner is SqlConditionNode)
                {
                    e = new SqlConditionNot(NormalizeCondition((SqlConditionNode)inner, columns));
                }
            }
            else if (sql is SqlConditionInSelect)
            {
                //keep
            }
            else if (sql is SqlCriteria)
            {
                SqlCriteria criteria = (SqlCriteria)sql;
                SqlExpression left = criteria.GetLeft();
                SqlExpression right = criteria.GetRight();
                if (left is SqlColumn)
                {
                    left = NormalizeColumn((SqlColumn)left, columns);
                }
                if (right is SqlColumn)
                {
                    right = NormalizeColumn((SqlColumn)right, columns);
                }
                e = new SqlCriteria(left, criteria.GetOperator(), criteria.GetCustomOp(), right);
            }
            return e;
        }
        /// <summary>
        /// The messages of all exceptions are joined, with StringUtil2.deb placed between them. The
        /// error is labelled fatal if any exception, or its inner exception, passes
        /// IsAmbiguityError.
        /// </summary>
        private static ProviderException BuildError(IList<System.Exception> exceptions)
        {
            TextBuilder message = new TextBuilder();
            bool fatal = false;
            foreach (System.Exception cause in exceptions)
            {
                if (message.P() > 0)
                {
                    message.oS(StringUtil2.deb);
                }
                message.oS(StringUtil2.QA(cause));
                if (IsAmbiguityError(cause))
                {
                    fatal = true;
                }
                else if (IsAmbiguityError(cause.InnerException))
                {
                    fatal = true;
                }
            }
            if (fatal)
            {
                return ErrorFactory.a("Fatal error on normalization", message.ToString());
            }
            return ErrorFactory.a("Common error on normalization", message.ToString());
        }
        /// <summary>
        /// Returns true for a ProviderException whose G() value passes the StringUtil2.ch test
        /// against either ambiguity text. It also returns true for one that matches neither, unless
        /// it matches the no-support text. Non-provider exceptions and null give false, so a
        /// missing InnerException is handled.
        /// </summary>
        public static bool IsAmbiguityError(System.Exception e)
        {
            if (e is ProviderException && StringUtil2.ch("Column Ambiguous Exception", ((ProviderException)e).G()))
            {
                return true;
            }
            if (e is ProviderException && StringUtil2.ch("Table Ambiguous Exception", ((ProviderException)e).G()))
            {
                return true;
            }
            if (e is ProviderException && (!StringUtil2.ch("Normalization No Support Exception", ((ProviderException)e).G())))
            {
                return true;
            }
            return false;
        }
    }
}
