/*
 * Evaluates a SQL CASE expression in two forms: a simple CASE compares a leading expression for
 * equality with each WHEN value, and a searched CASE lets each WhenClause test its own condition.
 * Clauses are tried in list order and the first match wins; after them comes ELSE, then null. When
 * the function is marked server-side, nothing is recomputed and the value is read from the result
 * set column that the metadata maps to the parent column. The result type is the widest THEN or
 * ELSE type, computed once and cached in dataType.
 */
namespace DataAccess {
    using System;
    using EvdeFen.Sql;
    
    /// <summary>
    /// Defines an implementation of SQL CASE operator.
    /// </summary>
    internal sealed class CaseFormula : FormulaBase2 {
        /// <summary>
        /// Leading expression of a simple CASE. It is null for the searched form, which makes
        /// EvaluateInternal use the sentinel test instead.
        /// </summary>
        private readonly IFormula expression;
        private readonly IFormula elseClause;
        private readonly ItemList2<WhenClause> whenThenClauses;
        private ResultDataType dataType;
        
        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public CaseFormula(SqlFormulaColumn column, IFormula expression, ItemList2<WhenClause> whenThenClauses, IFormula elseClause)
            : base(column, "CASE", null) {
            this.expression = expression;
            this.whenThenClauses = whenThenClauses;
            this.elseClause = elseClause;
        }

        /// <summary>
        /// Evaluates this instance of a CASE statement.
        /// </summary>
        public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet) {
            // Server-side path: the value is read by ordinal from the result set. Missing metadata
            // for the parent column throws instead of falling back to local evaluation.
            if (GetFunction(context).IsServerSideFunction()) {
                ColumnInfo info = context.GetMetadata(Parent);
                if (info == null) {
                    throw ErrorFactory.Create("Formula", "Unable to find the '{0}' column in the ResultSet.", Parent.GetAlias());
                }
                return resultSet.GetValue(info.GetOrdinal());
            }
            
            object rv = EvaluateInternal(context, resultSet);
            if (rv == null) {
                return null;
            }
                
            ResultDataType rs = GetResultDataType(context);

                // Non-null results are converted to the type from GetResultDataType, so branches
                // with different types still yield values of one type.
                return context.GetConverter().GetValueAsObject(rv, rs.DataType, rs.Scale, null);
        }
            
        /// <summary>
        /// Retrieves the data type representing this formula.
        /// </summary>
        public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
            if (dataType == null) {
                // Keeps the THEN type that TypePrecedence ranks first. The first clause seeds
                // dataType, since there is nothing to compare it with yet.
                for (int i = 0; i < whenThenClauses.Count(); i++) {
                    ResultDataType thisRdt = whenThenClauses.Get(i).GetResultDataType(context);

                    if (dataType == null || TypePrecedence.IsWiderType(dataType.DataType, thisRdt.DataType)) {
                        dataType = thisRdt;
                    }
                }

                // An empty clause list leaves dataType null, which is reported as an error.
                if (dataType == null) {
                    throw ErrorFactory.Create("Formula", "Unable to read the WHEN expression.");
                }

                if (elseClause != null) {
                    ResultDataType elseDt = elseClause.GetResultDataType(context);
                    
                    if (TypePrecedence.IsWiderType(dataType.DataType, elseDt.DataType)) {
                        dataType = elseDt;
                    }
                }
            }
            return dataType;
        }

        /// <summary>
        /// Indicates whether or not calls to <see cref="Evaluate"/> always return the same data.
        /// </summary>
        /// <remarks>Constant results are cached internally for performance purposes.</remarks>
        public override bool ResultIsConstant() {
            if (expression != null && !expression.ResultIsConstant()) {
                return false;
            }
            for (int i = 0; i < whenThenClauses.Count(); i++) {
                if (!whenThenClauses.Get(i).ResultIsConstant()) {
                    return false;
                }
            }
            // Without an ELSE the CASE is never reported constant, even when every other part is.
            if (elseClause == null || !elseClause.ResultIsConstant()) {
                return false;
            }
            return true;
        }

        private object EvaluateInternal(FormulaEvaluationContext context, IResultSet resultSet) {
            bool useValue;
            object value;
            if (expression != null) {
                value = expression.Evaluate(context, resultSet);
                useValue = true;
            }
            else {
                value = null;
                useValue = false;
            }

            if (whenThenClauses != null) {
                object when;
                for (int i = 0; i < whenThenClauses.Count(); i++) {
                    WhenClause whenThen = whenThenClauses.Get(i);
                    if (useValue) {
                        when = whenThen.GetCondition().Evaluate(context, resultSet);
                        // Simple form: the leading value, evaluated once, is compared with each
                        // WHEN value through the context's comparer using EQUAL, and the first
                        // match returns its THEN value.
                        if (context.GetComparer().Compare(value, when, EvdeFen.Sql.ComparisonType.EQUAL)) {
                            return whenThen.GetResult().Evaluate(context, resultSet);
                        }
                    }
                    else {
                        when = whenThen.Evaluate(context, resultSet);
                        // Searched form: WhenClause returns NoMatchSentinel when its condition
                        // fails, so a THEN that evaluates to null still counts as a match. The
                        // test compares references.
                        if (WhenClause.NoMatchSentinel != when) {
                            return when;
                        }
                    }
                }
            }

            if (elseClause != null) {
                return elseClause.Evaluate(context, resultSet);
            }
            
            return null;
        }
    }
}
