using System;

namespace SqlFunctions
{
    /// <summary>
    /// Information for 'where' evaluators
    /// </summary>
    internal class FilterCondition
    {
        /// <summary>
        /// SQL string
        /// </summary>
        private string sql;
        
        /// <summary>
        /// Matching result
        /// </summary>
        private System.Nullable<bool> matchResult;
        
        /// <summary>
        /// All criteria used
        /// </summary>
        private bool allHandled;
        
        /// <summary>
        /// Unhandled
        /// </summary>
        private bool unhandled;
        
        /// <summary>
        /// Optimizing structure
        /// </summary>
        private OrGroup group;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="handled">All criteria used</param>
        /// <param name="text">SQL string</param>
        /// <param name="result">Matching result</param>
        /// <param name="isUnhandled">Unhandled</param>
        /// <param name="str">Optimizing structure</param>
        public FilterCondition(bool handled, string text, System.Nullable<bool> result, bool isUnhandled, OrGroup str)
        {
            allHandled = handled;
            sql = text;
            // A blank SQL string becomes the always-true 1=1, so joined text stays valid.
            if(StringUtil.IsBlank(sql))
            {
                sql = "1=1";
            }
            matchResult = result;
            unhandled = isUnhandled;
            group = str;
        }
        
        /// <summary>
        /// Combine two evaluators with an SQL operator
        /// </summary>
        /// <param name="first">First evaluator</param>
        /// <param name="second">Second evaluator</param>
        /// <param name="op">SQL part</param>
        /// <returns>SQL result</returns>
        private static string JoinSql(FilterCondition first, FilterCondition second, string op)
        {
            // A side that is not fully handled becomes 1=1, which leaves the other side's filter
            // in force, for example "(a=1 AND 1=1)".
            return "(" + (first.IsPure() ? first.GetSql() : "1=1") + op + (second.IsPure() ? second.GetSql() : "1=1") + ")";
        }
        
        /// <summary>
        /// Get matching result
        /// 
        /// True if result matches, undefined for unhandled object.
        /// </summary>
        /// <returns>Matching result</returns>
        public System.Nullable<bool> GetResult()
        {
            return matchResult;
        }
        
        /// <summary>
        /// Gets SQL result
        /// </summary>
        /// <returns>SQL result</returns>
        public string GetSql()
        {
            return sql;
        }
        
        /// <summary>
        /// Check if 'handled' flag is set
        /// </summary>
        /// <returns>True if 'handled' flag is set</returns>
        public bool IsPure()
        {
            return allHandled;
        }
        
        /// <summary>
        /// Check if evaluation result is undefined
        /// </summary>
        /// <returns>True if evaluation result is undefined</returns>
        public bool IsUnknown()
        {
            return !matchResult.HasValue;
        }
        
        /// <summary>
        /// Check if result is false
        /// </summary>
        /// <returns>True if result is false</returns>
        public bool IsFalse()
        {
            return matchResult.HasValue && matchResult.Equals(false);
        }
        
        /// <summary>
        /// Check if result is true
        /// </summary>
        /// <returns>True if result is true</returns>
        public bool IsTrue()
        {
            return matchResult.HasValue && matchResult.Equals(true);
        }
        
        /// <summary>
        /// Combine this with another evaluator by AND
        /// </summary>
        /// <param name="other">Second evaluator</param>
        /// <param name="settings">Query settings</param>
        /// <returns>New evaluator</returns>
        public FilterCondition AndWith(FilterCondition other, IQuerySettings settings)
        {
            // No need to test SQL, handled, unhandled
            System.Nullable<bool> combined = default;
            
            // Combine result
            if (IsTrue())
            {
                // true AND x is x; an unknown side is returned as is, keeping its SQL and flags.
                if (other.IsUnknown())
                {
                    return other;
                }
                combined = other.matchResult;
            }
            else if (other.IsTrue())
            {
                if (IsUnknown())
                {
                    return this;
                }
                combined = matchResult;
            }
            else if (IsFalse() || other.IsFalse())
            {
                // If neither side is known true or false and none is false, the result stays
                // unknown (null).
                combined = false;
            }

            // Combine 'all used'
            bool handled = IsPure() && other.IsPure();
            bool anyUnhandled = unhandled || other.unhandled;

            // Optimization
            OrGroup optimized = null;
            // Column-level merging is tried only while the result is undecided, both sides are
            // fully handled, and they share a column.
            if (combined == null && handled && group != null && other.group != null && group.HasSameColumn(other.group))
            {
                optimized = group.Conjoin(other.group, ColumnKind.And, settings.GetConfig(), settings);
            }
            
            // Combine SQL
            string text = null;
            if (optimized != null)
            {
                if (optimized.IsEmpty())
                {
                    // An empty merged range means no row can match, so the result is forced to
                    // false.
                    combined = false;
                    if (ExecModel.tracing)
                    {
                        ExecModel.TraceLine("!!! WHERE optimization got empty filter !!!");
                    }
                }
                else
                {
                    text = "(" + optimized.ToWhereText() + ")";
                    if (ExecModel.tracing && text != null)
                    {
                        // Find possible missing case
                        string left = GetSql();
                        string right = other.GetSql();
                        // This check only traces; the merged text is used whether or not it
                        // matches a plain AND of the two sides.
                        if (!StringUtil.NamesEqual(text, "((" + left + ") AND (" + right + "))") && !StringUtil.NamesEqual(text, "((" + right + ") AND (" + left + "))"))
                        {
                            ExecModel.TraceLine("!!! WHERE optimization created new filter '" + text + "' !!!");
                        }
                    }
                }
            }
            if (text == null)
            {
                text = JoinSql(this, other, " AND ");
            }
            return new FilterCondition(handled, text, combined, anyUnhandled, optimized);
        }
        
        /// <summary>
        /// Combine with evaluator by OR
        /// </summary>
        /// <param name="other">Second evaluator</param>
        /// <param name="full">Full combination</param>
        /// <returns>New evaluator, null if it cannot be combined</returns>
        public FilterCondition OrWith(FilterCondition other, bool full)
        {
            // In a partial OR, any unhandled side blocks merging; a null return tells
            // FilterGroup.Or to keep both conditions.
            if (!full)
            {
                // No need to test SQL, handled, or demultiplied
                if (unhandled || other.unhandled)
                {
                    return null;
                }
            }
            
            // Combine result
            System.Nullable<bool> combined = default;
            if (IsFalse())
            {
                // false OR x is x; an unknown side is returned as is.
                if (other.IsUnknown())
                {
                    return other;
                }
                combined = other.GetResult();
            }
            else if (other.IsFalse())
            {
                if (IsUnknown())
                {
                    return this;
                }
                combined = GetResult();
            }
            else if (IsTrue() || other.IsTrue())
            {
                combined = true;
            }
            
            // Combine 'all used'
            bool handled = IsPure() && other.IsPure();
            
            // Combine SQL
            string text = JoinSql(this, other, " OR ");
            // The OR result drops the grouping structure and the unhandled flag.
            return new FilterCondition(handled, text, combined, false, null);
        }
        
        /// <summary>
        /// Invert
        /// </summary>
        /// <returns>This evaluator</returns>
        public FilterCondition Negate()
        {
            // No need to test unhandled
            
            // Combine SQL
            sql = null != sql ? "NOT (" + sql + ")" : null;
            group = null;
            // The SQL is negated before this check. An unhandled condition becomes true so that no
            // row is wrongly filtered out locally.
            if (!IsPure())
            {
                // If not all handled, we return just "true".
                matchResult = true;
                return this;
            }
            
            // Combine result
            if (IsTrue())
            {
                // An unknown result stays unknown when negated.
                matchResult = false;
            }
            else if (IsFalse())
            {
                matchResult = true;
            }
            return this;
        }
    }

}
