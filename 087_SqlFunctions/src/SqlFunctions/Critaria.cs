/*
 * Builds, evaluates and turns into SQL filters the condition tree of a WHERE clause.
 * LogicalCondition combines AND/OR results and settles early when one side is already the deciding
 * value. ComparisonCondition picks one evaluator per comparison operator, and BuildFilter turns
 * the comparison into filter text: it splits IN lists into batches or per-row equalities and puts
 * in resolved scalar subquery values and mapped columns. ConditionProcessor, ColumnWrapper and
 * ColumnNodeCache let column nodes be swapped in place: wrappers are cached under an alias/name
 * key, then matching leaves are replaced by their wrapper. LiteralValue holds fixed values with
 * display text.
 */
using System;
using System.Collections.Generic;

namespace SqlFunctions
{
    /// <summary>
    /// AND/OR node over two child conditions, carrying the operator, an optional join and an
    /// ordered flag that feed the grouping and ordering checks below.
    /// </summary>
    internal class LogicalCondition : ConditionalJoin, ICondition, IAliasable
    {
        public LogicalCondition(EvdeFen.Sql.SqlCondition condition, ICondition parent, EvdeFen.Sql.SqlJoin join, bool ordered) : base("LOGICAL", parent, condition)
        {
            // The operator is read once here; CombineNodes and Visit use this stored value rather
            // than asking the condition again.
            logicalOperator = condition.GetLogicOp();
            this.join = join;
            this.ordered = ordered;
        }

        public override EvdeFen.Sql.SqlJoin Join()
        {
            return join;
        }

        public EvdeFen.Sql.SqlLogicalOperator GetLogicalOperator()
        {
            return logicalOperator;
        }

        /// <summary>
        /// After the base visit, both sides' result types are known or null. If both are known they
        /// are combined; if only one is known, the result is fixed only when that side alone
        /// decides the outcome. Example: AND with left False and right unknown gives False, while
        /// AND with left True and right unknown leaves the result unset.
        /// </summary>
        public override void Visit(IQueryContext context)
        {
            base.Visit(context);
            IComparableValue left = GetLeft2().GetResultType();
            IComparableValue right = GetRight2().GetResultType();
            // With neither side known there is nothing to fold, and the result type stays as the
            // base visit left it.
            if (left != null || right != null)
            {
                if (left != null && right != null)
                {
                    SetResultType(CombineNodes(left, right));
                    return;
                }
                IComparableValue known = left != null ? left : right;
                if ((GetLogicalOperator() == EvdeFen.Sql.SqlLogicalOperator.And && known.Equals(BooleanConstant.False)) || (GetLogicalOperator() == EvdeFen.Sql.SqlLogicalOperator.Or && known.Equals(BooleanConstant.True)))
                {
                    SetResultType(known);
                    return;
                }
            }
        }

        /// <summary>
        /// Only And and Or are handled; any other operator fails the assertion and yields Unknown.
        /// </summary>
        protected override IComparableValue CombineNodes(IComparableValue left, IComparableValue right)
        {
            if (GetLogicalOperator() == EvdeFen.Sql.SqlLogicalOperator.And)
                return BooleanConstant.And(left, right);
            else if (GetLogicalOperator() == EvdeFen.Sql.SqlLogicalOperator.Or)
                return BooleanConstant.Or(left, right);
            else
            {
                Assertions.Check(false, "Not expected logical operator " + logicalOperator);
                return BooleanConstant.Unknown;
            }
        }

        /// <summary>
        /// Row-level and node-level combining share one rule for logical nodes.
        /// </summary>
        protected override IComparableValue CombineValues(IComparableValue left, IComparableValue right)
        {
            return CombineNodes(left, right);
        }

        /// <summary>
        /// True when the base class reports ordering or the constructor was told the condition is
        /// ordered.
        /// </summary>
        public override bool IsOrderedBy()
        {
            return base.IsOrderedBy() || ordered;
        }

        public override bool IsNested()
        {
            return true;
        }
        /// <summary>
        /// A join makes the condition count as grouped. ComparisonCondition.Visit relies on this
        /// same kind of check to decide whether aggregate comparisons are forced to True.
        /// </summary>
        public override bool IsGrouped()
        {
            return join != null || base.IsGrouped();
        }

        /// <summary>
        /// Gives the joined table's alias, or null when there is no join or the join has no table.
        /// </summary>
        public override string GetColumnAlias()
        {
            if (join != null)
            {
                if (join.GetTable() != null)
                    return join.GetTable().GetAlias();
                else
                    return null;
            }
            return null;
        }

        private EvdeFen.Sql.SqlLogicalOperator logicalOperator;
        private bool ordered;
        private EvdeFen.Sql.SqlJoin join;
    }

    /// <summary>
    /// Fixed value with its own display text; the two-argument constructor passes format -99 and
    /// false to the base.
    /// </summary>
    internal class LiteralValue : DataValue2
    {
        public LiteralValue(object value, string text) : this(value,text,-99,false)
        {
        }

        public LiteralValue(object value, string text, int format, bool flag):base(value,format,flag)
        {
            this.text = text;
        }

        /// <summary>
        /// Builds a new literal with the same value, text and format, but always with the flag set
        /// to false.
        /// </summary>
        public virtual IComparableValue CopyValue()
        {
            return new LiteralValue(GetValue(), text, GetFormat(), false);
        }

        /// <summary>
        /// Normal updates are ignored, so a literal keeps its value; only StoreConverted changes
        /// it, through the base class.
        /// </summary>
        public override void UpdateValue(object value)
        {
            return;
        }

        public override void StoreConverted(object value)
        {
            base.UpdateValue(value);
        }

        /// <summary>
        /// Falls back to the NullValue text "&lt;null&gt;" when no text was given.
        /// </summary>
        public override string ToString()
        {
            if (text != null)
                return text;

            return NullValue.ToString();
        }

        public static LiteralValue One = new LiteralValue(1, "1");
        public static LiteralValue NullValue = new LiteralValue(null, "<null>");
        /// <summary>
        /// ZeroIntType and ZeroBigType both hold 0 and differ only in the format code passed to the
        /// base.
        /// </summary>
        public static LiteralValue ZeroIntType = new LiteralValue(0, "0", 11, false);
        public static LiteralValue ZeroBigType = new LiteralValue(0, "0", 12, false);

        private string text;
    }

    /// <summary>
    /// Swaps column leaves inside condition trees for ColumnWrapper instances. ApplyAll (or
    /// SetContextAll) must run before VisitAll, because ReplaceWrapped looks leaves up in the cache
    /// these methods create.
    /// </summary>
    internal class ConditionProcessor
    {
        public void ApplyAll(IQueryContext context)
        {
            if (cache == null)
                cache = new ColumnNodeCache();
            // Each wrapper is registered under its key before being bound, so every wrapper in the
            // list can be found by ReplaceWrapped.
            foreach(ColumnWrapper wrapper in wrappers)
            {
                cache.AddWrapper(wrapper);
                wrapper.BindTo(context);
            }
        }

        /// <summary>
        /// Gives every wrapper the same row, which ColumnWrapper.ResolveValue then resolves
        /// against.
        /// </summary>
        public void SetContextAll(IRow row)
        {
            if (cache == null)
                cache = new ColumnNodeCache();
            foreach (ColumnWrapper wrapper in wrappers)
            {
                wrapper.SetContext(row);
            }
        }

        public ItemList<ColumnWrapper> GetWrappers()
        {
            return wrappers;
        }

        /// <summary>
        /// Walks each top-level condition and replaces the matching leaves inside it.
        /// </summary>
        public void VisitAll(ItemList<ICondition> conditions)
        {
            for(int index=0;index<conditions.CM();index++)
            {
                ICondition condition = conditions.hx(index);
                ReplaceWrapped(condition);
            }
        }

        /// <summary>
        /// Recurses through nodes that have terms. A node without terms is a leaf: it is replaced
        /// in its parent when the cache holds a wrapper with the same key, the node has a parent
        /// and the node is a ChildNode. Each term is cast to ICondition, so every term in the tree
        /// must implement it.
        /// </summary>
        private void ReplaceWrapped(ICondition node)
        {
            if (node.GetTerms() != null)
            {
                foreach (ChildNode term in node.GetTerms())
                {
                    ReplaceWrapped((ICondition)term);
                }
            }
            else
            {
                ChildNode replacement = cache.FindWrapper(node);
                if (replacement != null && node.GetParent() != null && node is ChildNode)
                    node.GetParent().ReplaceTerm((ChildNode)node, replacement);
            }
            return;
        }

        public ConditionProcessor(ItemList<ColumnWrapper> wrappers)
        {
            this.wrappers = wrappers;
        }

        private ItemList<ColumnWrapper> wrappers;
        private ColumnNodeCache cache;
    }

    /// <summary>
    /// Column node that stands in for another column node, taking its place in the parent and
    /// resolving it against a row set from outside.
    /// </summary>
    internal class ColumnWrapper : ColumnNode2
    {
        public ColumnWrapper(ColumnNode column):base(column)
        {
            // The parent is read before SetParent overwrites it. The wrapper then becomes the
            // column's parent and takes the column's slot in the old parent's term list.
            ICondition parent = ((ICondition)column).GetParent();
            column.SetParent(this);
            if (parent != null)
                parent.ReplaceTerm(column, this);

            this.column = column;
        }

        /// <summary>
        /// Binding means visiting the wrapped column with the query context.
        /// </summary>
        public override void BindTo(IQueryContext context)
        {
            column.Visit(context);
        }

        /// <summary>
        /// The row argument is ignored: the value comes from the row stored by SetContext, and the
        /// NullValue literal is returned until a row has been set.
        /// </summary>
        public override IComparableValue ResolveValue(IRow row)
        {
            if (context != null)
                return base.ResolveValue(context);

            IComparableValue value = LiteralValue.NullValue;
            return value;
        }

        /// <summary>
        /// Reports whether the wrapped column is constant.
        /// </summary>
        public override bool HasExpression()
        {
            return ((ICondition)column).IsConstant();
        }

        /// <summary>
        /// The copy wraps the same column again, so the constructor's re-parenting runs once more
        /// on that column.
        /// </summary>
        protected override QueryNode CreateCopy()
        {
            return new ColumnWrapper(column);
        }

        public override ItemList<ChildNode> GetLinks()
        {
            return new ItemList<ChildNode>() { column };
        }

        /// <summary>
        /// Only a swap of the wrapped column for another ColumnNode is accepted; any other
        /// replacement is silently ignored.
        /// </summary>
        public override void Link(ChildNode oldTerm, ChildNode newTerm)
        {
            if (ReferenceEquals(oldTerm, column))
            {
                if (newTerm is ColumnNode)
                {
                    column = (ColumnNode)newTerm;
                }
            }
        }

        public override ICondition GetParent()
        {
            return base.GetParent();
        }

        public void SetContext(IRow row)
        {
            context = row;
        }

        public ColumnNode GetColumn()
        {
            return column;
        }

        private ColumnNode column;
        private IRow context;
    }

    /// <summary>
    /// Case-insensitive lookup of wrappers by column alias and display name.
    /// </summary>
    internal class ColumnNodeCache : TypedHashtable<string, ColumnWrapper>
    {
        private static string BuildKey(ICondition node)
        {
            // Key is alias, "->", then display name, lower-cased; alias "T" and name "Id" give
            // "t->id", and a null alias gives "->id" because concatenation treats null as empty.
            string key = node.GetColumnAlias() + "->" + node.GetDisplayName();
            return key.ToLower();
        }

        /// <summary>
        /// A null node finds nothing. Otherwise the node's key is used, so any node with the same
        /// alias and name matches, whatever its type.
        /// </summary>
        public ColumnWrapper FindWrapper(ICondition node)
        {
            if (node == null)
                return null;

            string key = BuildKey(node);
            return Get(key);
        }

        /// <summary>
        /// Null wrappers are skipped. A wrapper is keyed through its own alias and display name.
        /// </summary>
        public void AddWrapper(ColumnWrapper wrapper)
        {
            if (wrapper == null)
            {
                return;
            }

            string key = BuildKey(wrapper);
            Put(key, wrapper);
        }
    }

    /// <summary>
    /// Single comparison such as a = b, LIKE, IN or IN (SELECT ...). The constructor picks one
    /// evaluator for it, and BuildFilter turns it into a filter.
    /// </summary>
    internal class ComparisonCondition : ConditionalJoin, ICondition, IAliasable
    {
        public ComparisonCondition(EvdeFen.Sql.SqlCriteria criteria, ICondition parent, EvdeFen.Sql.SqlJoin join,bool ordered) : base(criteria.GetOperatorAsString(), parent, criteria)
        {
            comparison = criteria.GetOperator();
            this.join = join;
            this.ordered = ordered;
            // The IN-subquery check comes first, so such a condition gets InSelectEvaluator even
            // though its operator may also be IN.
            if (IsInSelect())
            {
                evaluator = new InSelectEvaluator();
            }
            else if(comparison.Equals(EvdeFen.Sql.ComparisonType.EQUAL) || comparison.Equals(EvdeFen.Sql.ComparisonType.CONTAINS))
            {
                evaluator = new EqualEvaluator();
                filterable = true;
            }
            else if (comparison.Equals(EvdeFen.Sql.ComparisonType.BIGGER))
            {
                evaluator = new GreaterThanEvaluator();
                filterable = true;
            }
            else if (comparison.Equals(EvdeFen.Sql.ComparisonType.BIGGER_EQUAL))
            {
                evaluator = new GreaterOrEqualEvaluator();
                filterable = true;
            }
            else if (comparison.Equals(EvdeFen.Sql.ComparisonType.SMALLER))
            {
                evaluator = new LessThanEvaluator();
                filterable = true;
            }
            else if (comparison.Equals(EvdeFen.Sql.ComparisonType.SMALLER_EQUAL))
            {
                evaluator = new LessOrEqualEvaluator();
                filterable = true;
            }
            else if (comparison.Equals(EvdeFen.Sql.ComparisonType.NOT_EQUAL))
            {
                evaluator = new NotEqualEvaluator();
                filterable = true;
            }
            else if (comparison.Equals(EvdeFen.Sql.ComparisonType.IS))
            {
                evaluator = new IsNullEvaluator();
            }
            else if (comparison.Equals(EvdeFen.Sql.ComparisonType.IS_NOT))
            {
                evaluator = new IsNotNullEvaluator();
            }
            else if (comparison.Equals(EvdeFen.Sql.ComparisonType.LIKE))
            {
                // The LIKE escape character is a single backslash (the C# literal "\\").
                evaluator = new LikeEvaluator("\\");
                filterable = true;
            }
            else if (comparison.Equals(EvdeFen.Sql.ComparisonType.IN))
            {
                evaluator = new InEvaluator();
                filterable = true;
            }
            else if (comparison.Equals(EvdeFen.Sql.ComparisonType.NOT_IN))
            {
                evaluator = new NotInEvaluator();
                filterable = true;
            }
            else if (comparison.Equals(EvdeFen.Sql.ComparisonType.FALSE))
            {
                evaluator = new FalseEvaluator();
                filterable = true;
            }
            else
            {
                evaluator = new UnknownEvaluator();
            }
        }

        public bool RequiresFilter()
        {
            return filterable;
        }

        public override EvdeFen.Sql.SqlJoin Join()
        {
            return join;
        }

        public EvdeFen.Sql.ComparisonType GetComparison()
        {
            return comparison;
        }

        public bool IsInSelect()
        {
            return Condition() is EvdeFen.Sql.SqlConditionInSelect;
        }

        public bool IsIn()
        {
            return (comparison == EvdeFen.Sql.ComparisonType.IN);
        }

        public bool IsNullCheck()
        {
            return (comparison == EvdeFen.Sql.ComparisonType.IS || comparison == EvdeFen.Sql.ComparisonType.IS_NOT);
        }

        /// <summary>
        /// The evaluator is initialised only after the base visit, so the operand nodes it receives
        /// are the visited ones; LIKE uses this moment to precompile a constant pattern.
        /// </summary>
        public override void Visit(IQueryContext context)
        {
            base.Visit(context);
            this.evaluator.Initialize(context.GetOptions(), GetLeft2(), GetRight2());
            // A comparison with an aggregate operand cannot be checked row by row unless the
            // condition is grouped or ordered, so its result is fixed to True and it does not
            // filter at this stage.
            if ((GetLeft2().IsAggregate() || GetRight2().IsAggregate()) && !IsGrouped() && !IsOrderedBy())
            {
                SetResultType(BooleanConstant.True);
            }
        }

        public override bool IsNested()
        {
            return true;
        }

        public override bool IsOrderedBy()
        {
            return base.IsOrderedBy() || ordered;
        }

        public override bool IsGrouped()
        {
            return join != null || base.IsGrouped();
        }

        public override string GetColumnAlias()
        {
            if (join != null)
            {
                if (join.GetTable() != null)
                    return join.GetTable().GetAlias();
                else
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Matches the regex metacharacters { } ( ) [ ] . + * ? ^ $ | so LIKE patterns can escape
        /// them; backslash is not in the set.
        /// </summary>
        private static System.Text.RegularExpressions.Regex RegexSpecialChars = new System.Text.RegularExpressions.Regex("[\\{\\}\\(\\)\\[\\]\\.\\+\\*\\?\\^\\$\\|]");

        /// <summary>
        /// Base of the per-operator evaluators: Evaluate returns Unknown when HasNullOperand says
        /// so, otherwise calls CompareOperands with the settings stored by Initialize.
        /// </summary>
        private abstract class ComparisonEvaluator
        {
            protected abstract BooleanConstant CompareOperands(IComparableValue left, IComparableValue right, IQuerySettings settings);

            /// <summary>
            /// By default a null on either side makes the result Unknown, as in SQL three-valued
            /// logic.
            /// </summary>
            protected virtual bool HasNullOperand(IComparableValue left, IComparableValue right)
            {
                return left.IsNull() || right.IsNull();
            }

            public LiteralValue Evaluate(IComparableValue left, IComparableValue right)
            {
                if (HasNullOperand(left, right))
                    return BooleanConstant.Unknown;

                return CompareOperands(left, right, settings);
            }

            public void Initialize(IQuerySettings settings, ChildNode left, ChildNode right)
            {
                this.settings = settings;
                this.SetColumns(left, right);
            }

            /// <summary>
            /// Hook called from Initialize with the operand nodes; only LikeEvaluator uses it.
            /// </summary>
            public virtual void SetColumns(ChildNode left,ChildNode right)
            {
            }
            private IQuerySettings settings;
        };

        /// <summary>
        /// The ordering evaluators all rely on the sign of Compare: negative for less, zero for
        /// equal, positive for greater.
        /// </summary>
        private sealed class GreaterThanEvaluator : ComparisonEvaluator
        {
            protected override BooleanConstant CompareOperands(IComparableValue left, IComparableValue right, IQuerySettings settings)
            {
                if (left.Compare(right,settings) <= 0)
                    return BooleanConstant.False;

                return BooleanConstant.True;
            }
        }

        private sealed class GreaterOrEqualEvaluator : ComparisonEvaluator
        {
            protected override BooleanConstant CompareOperands(IComparableValue left, IComparableValue right, IQuerySettings settings)
            {
                if (left.Compare(right,settings) < 0)
                    return BooleanConstant.False;

                return BooleanConstant.True;
            }
        }

        private class EqualEvaluator : ComparisonEvaluator
        {
            protected override BooleanConstant CompareOperands(IComparableValue left, IComparableValue right, IQuerySettings settings)
            {
                if (left.Compare(right,settings) != 0)
                    return BooleanConstant.False;

                return BooleanConstant.True;
            }
        }

        private class NotEqualEvaluator : ComparisonEvaluator
        {
            protected override BooleanConstant CompareOperands(IComparableValue left, IComparableValue right, IQuerySettings settings)
            {
                if (left.Compare(right,settings) != 0)
                    return BooleanConstant.True;

                return BooleanConstant.False;
            }
        }

        private sealed class LessThanEvaluator : ComparisonEvaluator
        {
            protected override BooleanConstant CompareOperands(IComparableValue left, IComparableValue right, IQuerySettings settings)
            {
                if (left.Compare(right,settings) >= 0)
                    return BooleanConstant.False;

                return BooleanConstant.True;

            }
        }

        private sealed class LessOrEqualEvaluator : ComparisonEvaluator
        {
            protected override BooleanConstant CompareOperands(IComparableValue left, IComparableValue right, IQuerySettings settings)
            {
                if (left.Compare(right,settings) > 0)
                    return BooleanConstant.False;

                return BooleanConstant.True;
            }
        }

        /// <summary>
        /// IS NULL reuses equality but lets nulls through, so a null operand reaches Compare
        /// instead of giving Unknown.
        /// </summary>
        private sealed class IsNullEvaluator : EqualEvaluator
        {
            protected override bool HasNullOperand(IComparableValue left, IComparableValue right)
            {
                return false;
            }
        }

        /// <summary>
        /// IS NOT NULL reuses inequality the same way, with nulls let through to Compare.
        /// </summary>
        private sealed class IsNotNullEvaluator : NotEqualEvaluator
        {
            protected override bool HasNullOperand(IComparableValue left, IComparableValue right)
            {
                return false;
            }
        }

        /// <summary>
        /// Evaluates LIKE by translating the pattern to an anchored, case-insensitive regular
        /// expression.
        /// </summary>
        private sealed class LikeEvaluator : ComparisonEvaluator
        {
            public LikeEvaluator(string escape)
            {
                this.escape = escape;
            }

            private string EscapeRegex(string text)
            {
                return RegexSpecialChars.Replace(text, "\\$0");
            }

            /// <summary>
            /// Walks backward from the first occurrence of escape followed by wildcard, counting
            /// the positions that match the escape text until one does not. An odd count means the
            /// wildcard there is escaped: it is kept literal (its escape dropped), wildcards before
            /// it are replaced, and the rest is processed recursively. With no occurrence the loop
            /// does not run and every wildcard is replaced.
            /// </summary>
            private string ReplaceUnescaped(string text, string wildcard, string replacement)
            {
                int escapeCount = 0;
                int index = text.IndexOf(escape + wildcard);
                for (int position = index; position >= 0; position--)
                {
                    if (!StringHelper.e(text, position, position + 1).Equals(escape))
                        break;

                    escapeCount++;
                }
                if ((escapeCount % 2) > 0)
                {
                    string head = StringHelper.e(text, 0, index);
                    string tail = ReplaceUnescaped(StringHelper.Y(text, index + 2), wildcard, replacement);
                    return head.Replace(wildcard, replacement) + wildcard + tail;
                }
                return text.Replace(wildcard, replacement);
            }

            /// <summary>
            /// Regex metacharacters are escaped first, then % becomes .* and _ becomes ., and
            /// finally the escapes added before [, ] and ^ are removed again so bracket classes
            /// keep working. Example: "a%b_c" becomes "^a.*b.c$", and "[ab]%" becomes "^[ab].*$".
            /// </summary>
            private string ToRegexPattern(string pattern)
            {
                pattern = EscapeRegex(pattern);
                pattern = ReplaceUnescaped(pattern, "%", ".*");
                pattern = ReplaceUnescaped(pattern, "_", ".");
                pattern = pattern.Replace(escape + "[", "[");
                pattern = pattern.Replace(escape + "]", "]");
                pattern = pattern.Replace(escape + "^", "^");
                return ("^" + pattern + "$");
            }

            /// <summary>
            /// A constant right operand is compiled once here; otherwise CompareOperands compiles
            /// the right value on every call.
            /// </summary>
            public override void SetColumns(ChildNode left, ChildNode right)
            {
                if (((ICondition)right).IsConstant())
                {
                    Compile(right);
                    isPrecompiled = true;
                }
            }

            private void Compile(IComparableValue value)
            {
                // A missing or null pattern leaves no regex, which CompareOperands reports as
                // Unknown.
                if (value == null || value.IsNull())
                {
                    this.regex = null;
                    return;
                }
                string likePattern = value.GetValue().ToString();
                string regexPattern = ToRegexPattern(likePattern);
                // Singleline lets . match newlines, so % also spans line breaks in the value.
                this.regex = new System.Text.RegularExpressions.Regex(regexPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
            }
            /// <summary>
            /// Only a null left value gives Unknown here; a null pattern is handled through the
            /// null regex instead.
            /// </summary>
            protected override bool HasNullOperand(IComparableValue left, IComparableValue right)
            {
                return left.IsNull();
            }

            protected override BooleanConstant CompareOperands(IComparableValue left, IComparableValue right, IQuerySettings settings)
            {
                if (!isPrecompiled)
                {
                    Compile(right);
                }

                if (regex == null)
                {
                    return BooleanConstant.Unknown;
                }

                if (!regex.IsMatch(left.GetValue().ToString()))
                {
                    return BooleanConstant.False;
                }

                return BooleanConstant.True;
            }
            private System.Text.RegularExpressions.Regex regex;
            private string escape;
            private bool isPrecompiled;
        }

        /// <summary>
        /// Always False, even for null operands, because the null check is turned off.
        /// </summary>
        private sealed class FalseEvaluator : ComparisonEvaluator
        {
            protected override bool HasNullOperand(IComparableValue left, IComparableValue right)
            {
                return false;
            }

            protected override BooleanConstant CompareOperands(IComparableValue left, IComparableValue right, IQuerySettings settings)
            {
                return BooleanConstant.False;
            }
        }

        /// <summary>
        /// IN never returns Unknown: the null check is off, and a null left value simply gives
        /// False.
        /// </summary>
        private class InEvaluator : ComparisonEvaluator
        {
            protected override bool HasNullOperand(IComparableValue left, IComparableValue right)
            {
                return false;
            }

            /// <summary>
            /// Membership holds only when the list is an ExpressionGroup with an item for which
            /// Compare returns 0; any other list type never contains the value.
            /// </summary>
            protected virtual bool ContainsValue(IComparableValue value, IComparableValue list, IQuerySettings settings)
            {
                if (!(list is ExpressionGroup))
                {
                    return false;
                }
                using (ItemEnumerator2<IComparableValue> items = ((ExpressionGroup)list).i())
                {
                    while (items.MoveNext())
                    {
                        IComparableValue item = items.Current;
                        if (item.Compare(value, settings) == 0)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            protected override BooleanConstant CompareOperands(IComparableValue left, IComparableValue right, IQuerySettings settings)
            {
                if (!left.IsNull())
                {
                    if (this.ContainsValue(left, right, settings))
                    {
                        return BooleanConstant.True;
                    }
                }
                return BooleanConstant.False;
            }
        }

        /// <summary>
        /// For IN (SELECT ...), only a null subquery result gives Unknown, and membership is asked
        /// of the RowSet the right operand must be.
        /// </summary>
        private sealed class InSelectEvaluator : InEvaluator
        {
            protected override bool HasNullOperand(IComparableValue left, IComparableValue right)
            {
                return right.IsNull();
            }

            protected override bool ContainsValue(IComparableValue value, IComparableValue list, IQuerySettings settings)
            {
                return ((RowSet)list).ContainsRow(value);
            }
        }

        /// <summary>
        /// NOT IN keeps IN's null handling: a null left value gives False rather than True.
        /// </summary>
        private sealed class NotInEvaluator : InEvaluator
        {
            protected override BooleanConstant CompareOperands(IComparableValue left, IComparableValue right, IQuerySettings settings)
            {
                if (!left.IsNull())
                {
                    if (!this.ContainsValue(left, right, settings))
                    {
                        return BooleanConstant.True;
                    }
                }
                return BooleanConstant.False;
            }
        }

        private sealed class UnknownEvaluator : ComparisonEvaluator
        {
            protected override BooleanConstant CompareOperands(IComparableValue left, IComparableValue right, IQuerySettings settings)
            {
                return BooleanConstant.Unknown;
            }
        }

        /// <summary>
        /// Builds the filter for this comparison. A null check is only pushed when the table is in
        /// settings.SK(). An IN over a subquery or value rows is pushed as an IN list or expanded
        /// per the plan's tip. A plain IN over a literal list may be expanded in the same way. Any
        /// other filterable comparison that is not pushed has scalar subquery values and mapped
        /// columns put in first. result stays null while the outcome is open, true when the filter
        /// is known to pass and false when it can match nothing.
        /// </summary>
        internal FilterGroup BuildFilter(QueryPlan plan, bool pushed, EvdeFen.Sql.SqlTable table, ColumnMap columnMap, NodeSet subQueries, IQuerySettings settings)
        {
            if ((pushed) && (IsNullCheck()) && (!(settings.SK().Contains(table))))
            {
                pushed = false;
            }
            // Pushed filters start with an open result (null); filters kept locally start as true.
            bool? result = ((!(pushed)) ? (bool?)true : null);if (IsInSelect())
            {
                ChildNode left = GetLeft2();
                ChildNode right = GetRight2();
                if (right is InListSubquery && left is ColumnNode)
                {
                    // The pushdown applies only when the IN column belongs to the table being
                    // filtered, compared by alias.
                    if (StringUtil.NamesEqual(((ColumnNode)left).GetTable2().GetAlias(), table.GetAlias()))
                    {
                        // When a pushed plan has unsupported parts, the IN is neutralised by
                        // fixing its result to True instead of being pushed.
                        if ((pushed) && (plan.HasUnsupported()))
                        {
                            SetResultType(BooleanConstant.True);
                        }
                        else
                        {
                            // The IN is pushed only if nothing unsupported at the WHERE level is
                            // attached to it; otherwise the code falls through to the general path
                            // below.
                            if (!(ContainsAnyAttached(plan.GetUnsupportedAt(EvdeFen.Sql.OperationRank.Where))))
                            {
                                pushed = true;
                                result = null;
                                EvdeFen.Sql.SqlExpression target = ((EvdeFen.Sql.SqlCriteria)(Condition())).GetLeft();
                                EvdeFen.Sql.SqlExpression[] targets = new EvdeFen.Sql.SqlExpression[] { target };
                                object tip = plan.GetTip(Condition());
                                // A set expansion plan splits the subquery's value rows into
                                // separate filters; if expansion yields nothing, the single IN
                                // text below is used.
                                if (tip is ExpansionPlan && ((ExpansionPlan)tip).IsSet())
                                {
                                    ItemList<ItemList<EvdeFen.Sql.SqlExpression>> rows = ((InListSubquery)right).GetValueRows();FilterGroup expanded = BuildExpandedFilter((ExpansionPlan)tip, targets, rows, pushed, result);if (expanded != null)
                                    {
                                        return expanded;
                                    }
                                }
                                string inList = ((InListSubquery)right).GetInListSql();
                                // A null IN list means the subquery gave no usable values, so the
                                // filter becomes "IN (NULL)" with result false, since nothing can
                                // match it.
                                if ((inList == null))
                                {
                                    result = false;
                                    inList = "IN (NULL)";
                                }TextBuilder text = new TextBuilder();EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();text.oS(builder.BuildExpr(target));text.oS(" ").oS(inList);return new FilterGroup(pushed, text.ToString(), result, (OrGroup)null);
                            }
                        }
                    }
                }
                else if (right is RowValueInList && left is InTargetsExpression)
                {
                    // Row-value IN (a, b) IN (...) follows the same unsupported-parts rule as the
                    // single-column case above.
                    if ((pushed) && (plan.HasUnsupported()))
                    {
                        SetResultType(BooleanConstant.True);
                    }
                    else
                    {
                        if (!(ContainsAnyAttached(plan.GetUnsupportedAt(EvdeFen.Sql.OperationRank.Where))))
                        {
                            pushed = true;
                            result = null;
                            // Targets are built for this table. Each value row is matched in Multi
                            // mode with count -1, and if no expanded filter comes out the result
                            // is set to false.
                            EvdeFen.Sql.SqlExpression[] targets = ((InTargetsExpression)left).BuildTargetExpressions(table);if (targets != null)
                            {
                                ItemList<ItemList<EvdeFen.Sql.SqlExpression>> rows = ((InListSubquery)right).GetValueRows();FilterGroup expanded = BuildExpandedFilter(new ExpansionPlan(ExpansionPlan.ExpansionMode.Multi, -1), targets, rows, pushed, result);if (expanded != null)
                                {
                                    return expanded;
                                }
                            }
                            result = false;
                        }
                    }
                }
            }
            else if (IsIn())
            {
                object tip = plan.GetTip(Condition());
                if (tip is ExpansionPlan && ((ExpansionPlan)tip).IsSet())
                {
                    // Only an IN over a literal expression list is expanded; each value becomes a
                    // one-element row so the single- and multi-column IN forms share
                    // BuildExpandedFilter.
                    EvdeFen.Sql.SqlExpression right = ((EvdeFen.Sql.SqlCriteria)(Condition())).GetRight();
                    if (right is EvdeFen.Sql.SqlExpressionList)
                    {
                        EvdeFen.Sql.SqlExpression target = ((EvdeFen.Sql.SqlCriteria)(Condition())).GetLeft();
                        EvdeFen.Sql.SqlExpression[] targets = new EvdeFen.Sql.SqlExpression[] { target };
                        EvdeFen.Sql.SqlExpression[] values = ((EvdeFen.Sql.SqlExpressionList)right).GetExprList();
                        ItemList<ItemList<EvdeFen.Sql.SqlExpression>> rows = new ItemList<ItemList<EvdeFen.Sql.SqlExpression>>();
                        foreach (EvdeFen.Sql.SqlExpression value in values)
                        {
                            ItemList<EvdeFen.Sql.SqlExpression> row = new ItemList<EvdeFen.Sql.SqlExpression>();
                            row.Add(value);
                            rows.Add(row);
                        }
                        FilterGroup expanded = BuildExpandedFilter((ExpansionPlan)tip, targets, rows, pushed, result);
                        if (expanded != null)
                        {
                            return expanded;
                        }
                    }
                }
            }
            EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)Condition();
            // Only local filters with a filterable operator are rewritten. A changed criteria
            // object (compared by reference) means a subquery value or mapped column was put in,
            // so the filter becomes pushable; a null criteria means a scalar subquery was null, so
            // the result is false.
            if ((!(pushed)) && (RequiresFilter()))
            {
                criteria = ReplaceSubQueryValues(criteria, subQueries);
                criteria = MapColumns(criteria, columnMap);
                if ((object)criteria != (object)Condition())
                {
                    pushed = true;
                    result = ((criteria != null) ? null : (bool?)false);
                }
            }
            // If the result is still open, it is settled by evaluating constant operands.
            result = ResolveResult(result);
            return new FilterGroup(pushed, EvdeFen.Sql.SqlBuilder.CreateBuilder().BuildCriteria(criteria), result, BuildColumnGroup(columnMap, settings));
        }

        /// <summary>
        /// An open result is settled only when both operands are constant and neither is a
        /// subquery: it becomes true exactly when evaluation returns the True singleton. Any
        /// exception during evaluation is swallowed and leaves the result open.
        /// </summary>
        private System.Nullable<bool> ResolveResult(System.Nullable<bool> result)
        {
            if (result.HasValue)
                return result;
            ChildNode left = GetLeft2();
            ChildNode right = GetRight2();
            if (((ICondition)right).IsConstant() && ((ICondition)left).IsConstant() && !(right is SubQueryNode) && !(left is SubQueryNode))
            {
                try
                {
                    IComparableValue value = ResolveResultType(null);
                    result = ReferenceEquals(value, BooleanConstant.True);
                }
                catch (Exception)
                { }
            }

            return result;
        }

        /// <summary>
        /// Puts the resolved value of each scalar subquery operand found in subQueries into the
        /// criteria as a literal. A null subquery value makes the comparison unable to hold, so
        /// null is returned. Setting criteria to null marks that a new criteria must be built from
        /// the updated sides; otherwise the original object is returned unchanged.
        /// </summary>
        private EvdeFen.Sql.SqlCriteria ReplaceSubQueryValues(EvdeFen.Sql.SqlCriteria criteria, NodeSet subQueries)
        {
            EvdeFen.Sql.SqlExpression leftExpr = criteria.GetLeft();
            EvdeFen.Sql.SqlExpression rightExpr = criteria.GetRight();
            EvdeFen.Sql.ComparisonType op = criteria.GetOperator();
            ChildNode left = GetLeft2();
            if (subQueries.Contains((ICondition)left) && left is ScalarSubQuery)
            {
                IComparableValue leftValue = ((ICondition)left).ResolveResultType(null);
                if (leftValue.IsNull())
                {
                    return null;
                }
                leftExpr = new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue(leftValue.GetFormat(), leftValue.GetValue()));
                criteria = null;
            }
            ChildNode right = GetRight2();
            if (subQueries.Contains((ICondition)right) && right is ScalarSubQuery)
            {
                IComparableValue rightValue = ((ICondition)right).ResolveResultType(null);
                if (rightValue.IsNull())
                {
                    return null;
                }
                rightExpr = new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue(rightValue.GetFormat(), rightValue.GetValue()));
                criteria = null;
            }

            if (criteria == null)
            {
                return new EvdeFen.Sql.SqlCriteria(leftExpr, op, rightExpr);
            }
            return criteria;
        }
        /// <summary>
        /// Rewrites both sides through the column map. If either side cannot be mapped, the
        /// criteria object passed in is returned unchanged. An empty or missing map also leaves it
        /// unchanged, and null stays null.
        /// </summary>
        private EvdeFen.Sql.SqlCriteria MapColumns(EvdeFen.Sql.SqlCriteria criteria,ColumnMap columnMap)
        {
            if (criteria == null)
                return null;
            if (columnMap == null || columnMap.G() == 0)
            {
                return criteria;
            }
            EvdeFen.Sql.SqlExpression leftExpr = MapColumn(GetLeft2(), criteria.GetLeft(), columnMap);
            if (leftExpr == null)
            {
                return criteria;
            }
            EvdeFen.Sql.SqlExpression rightExpr = MapColumn(GetRight2(), criteria.GetRight(), columnMap);
            if (rightExpr == null)
            {
                return criteria;
            }
            return new EvdeFen.Sql.SqlCriteria(leftExpr, criteria.GetOperator(), rightExpr);
        }
        /// <summary>
        /// Constant column nodes keep their own expression. A column with a map entry becomes a
        /// column on the mapped node's table and name. Any other node, or an unmapped column, gives
        /// null, which stops the whole mapping.
        /// </summary>
        private EvdeFen.Sql.SqlExpression MapColumn(ChildNode node, EvdeFen.Sql.SqlExpression exp,ColumnMap columnMap)
        {
            if (node is ColumnNode)
            {
                if (((ICondition)node).IsConstant())
                {
                    return exp;
                }
                ColumnNode column = (ColumnNode)node;
                if (!(columnMap.ContainsKey(column)))
                {
                    return null;
                }
                ColumnNode mapped = columnMap.hM(column);
                return new EvdeFen.Sql.SqlGeneralColumn(mapped.GetTable2(), mapped.GetColumnName());
            }
            return null;
        }

        /// <summary>
        /// Builds one "(targets) IN ((row1), (row2), ...)" filter condition from the given rows,
        /// each row wrapped as its own expression list.
        /// </summary>
        private void AddInListFilter(ItemList<FilterCondition> filters, ItemList<ItemList<EvdeFen.Sql.SqlExpression>> rows, EvdeFen.Sql.SqlExpression[] targets, bool pushed, System.Nullable<bool> result)
        {
            EvdeFen.Sql.SqlExpressionList[] lists = new EvdeFen.Sql.SqlExpressionList[rows.CM()];
            for(int index=0;index<rows.CM();index++)
            {
                EvdeFen.Sql.SqlExpression[] values = rows.hx(index).f(typeof(EvdeFen.Sql.SqlExpression));
                lists[index] = new EvdeFen.Sql.SqlExpressionList(values);
            }
            EvdeFen.Sql.SqlExpression[] expressions = lists;
            EvdeFen.Sql.SqlExpressionList valueList = new EvdeFen.Sql.SqlExpressionList(expressions);
            EvdeFen.Sql.SqlCriteria criteria = new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlExpressionList(targets), EvdeFen.Sql.ComparisonType.IN, valueList);
            filters.Add(new FilterCondition(pushed, EvdeFen.Sql.SqlBuilder.CreateBuilder().BuildCriteria(criteria), result, true, null));
        }

        /// <summary>
        /// Returns null for no rows so the caller falls back to a single filter. In single mode
        /// rows are grouped into IN lists of plan.GetCount() rows each: 5 rows with count 2 give
        /// batches of 2, 2 and 1, so three filters. Otherwise each row becomes one conjunction
        /// target0 = value0 AND target1 = value1 and so on.
        /// </summary>
        private FilterGroup BuildExpandedFilter(ExpansionPlan plan, EvdeFen.Sql.SqlExpression[] targets, ItemList<ItemList<EvdeFen.Sql.SqlExpression>> rows, bool pushed, System.Nullable<bool> result)
        {
            if (rows == null || rows.CM() == 0)
            {
                return null;
            }
            ItemList<FilterCondition> filters = new ItemList<FilterCondition>();
            if (plan.IsSingle())
            {
                ItemList<ItemList<EvdeFen.Sql.SqlExpression>> batch = new ItemList<ItemList<EvdeFen.Sql.SqlExpression>>();
                using (ItemEnumerator2<ItemList<EvdeFen.Sql.SqlExpression>> items = rows.i())
                {
                    while (items.MoveNext())
                    {
                        ItemList<EvdeFen.Sql.SqlExpression> row = items.Current;
                        batch.Add(row);
                        if (batch.CM() == plan.GetCount())
                        {
                            AddInListFilter(filters, batch, targets, pushed, result);
                            // The batch is reused after each flush, so AddInListFilter must build
                            // its expression arrays before this clear.
                            batch.Clear();
                        }
                    }
                }
                if (batch.CM() > 0)
                {
                    AddInListFilter(filters, batch, targets, pushed, result);
                }
            }
            else
            {
                using (ItemEnumerator2<ItemList<EvdeFen.Sql.SqlExpression>> items = rows.i())
                {
                    while (items.MoveNext())
                    {
                        ItemList<EvdeFen.Sql.SqlExpression> row = items.Current;
                        // Rows and targets are paired by position, so each row needs at least as
                        // many targets as it has values.
                        EvdeFen.Sql.SqlExpression value = row.hx(0);
                        EvdeFen.Sql.SqlConditionNode condition = new EvdeFen.Sql.SqlCriteria(targets[0], EvdeFen.Sql.ComparisonType.EQUAL, value);
                        for (int index = 1; index < row.CM(); index++)
                        {
                            value = row.hx(index);
                            EvdeFen.Sql.SqlCriteria equality = new EvdeFen.Sql.SqlCriteria(targets[index], EvdeFen.Sql.ComparisonType.EQUAL, value);
                            condition = new EvdeFen.Sql.SqlCondition(condition, EvdeFen.Sql.SqlLogicalOperator.And, equality);
                        }
                        filters.Add(new FilterCondition(pushed, EvdeFen.Sql.SqlBuilder.CreateBuilder().BuildCriteria(condition), result, true, null));
                    }
                }
            }
            return new FilterGroup(filters);
        }


        /// <summary>
        /// Builds a column-versus-value group for comparisons between a column and a constant that
        /// is not a subquery, only when settings.Sx().m() holds. The right side is tried as the
        /// value first, so when both are constant the left is taken as the column. The column side
        /// is swapped for its mapped column when the map has one.
        /// </summary>
        private OrGroup BuildColumnGroup(ColumnMap columnMap,IQuerySettings settings)
        {
            if (!settings.Sx().m())
            {
                return null;
            }
            ColumnNode valueNode = null;
            ColumnNode columnNode = null;
            if (GetLeft2() is ColumnNode && GetRight2() is ColumnNode)
            {
                ColumnNode left = (ColumnNode)GetLeft2();
                ColumnNode right = (ColumnNode)GetRight2();
                if (((ICondition)right).IsConstant() && !(right is SubQueryNode))
                {
                    columnNode = left;
                    valueNode = right;
                }
                else if (((ICondition)left).IsConstant() && !(left is SubQueryNode))
                {
                    columnNode = right;
                    valueNode = left;
                }
            }
            if (valueNode != null)
            {
                CriteriaTerm term = new CriteriaTerm(new ColumnReference(valueNode, settings.GetExecutor()), comparison, ColumnKind.VALUE);
                AndGroup terms = new AndGroup();
                terms.Add(term);
                if (columnMap != null && columnMap.ContainsKey(columnNode))
                {
                    columnNode = columnMap.hM(columnNode);
                }
                return new OrGroup(new ColumnReference(columnNode, settings.GetExecutor()), terms);
            }
            return null;
        }
        /// <summary>
        /// Both node and row evaluation go through the evaluator chosen in the constructor.
        /// </summary>
        protected override IComparableValue CombineNodes(IComparableValue left, IComparableValue right)
        {
            return evaluator.Evaluate(left, right);
        }

        protected override IComparableValue CombineValues(IComparableValue left, IComparableValue right)
        {
            return CombineNodes(left, right);
        }

        private EvdeFen.Sql.ComparisonType comparison;
        private ComparisonEvaluator evaluator;
        private EvdeFen.Sql.SqlJoin join;
        private bool ordered;
        private bool filterable;
    }

    internal partial class ColumnMap : FunctionTable<ColumnNode, ColumnNode>
    {
        public ColumnMap() : base(comparer)
        {
        }

        /// <summary>
        /// Orders columns by column name, then by table alias. A constant on either side always
        /// compares as less (-1), so constants never compare as equal here.
        /// </summary>
        public sealed class ColumnComparer : IComparer<ColumnNode>
        {
            public int Compare(ColumnNode left, ColumnNode right)
            {
                if (((ICondition)left).IsConstant() || ((ICondition)right).IsConstant())
                {
                    return -1;
                }
                int result = StringUtil.CompareNames(left.GetColumnName(), right.GetColumnName());
                if (result != 0)
                {
                    return result;
                }
                return StringUtil.CompareNames(left.GetTable2().GetAlias(), right.GetTable2().GetAlias());
            }
        }
        private static ColumnComparer comparer = new ColumnComparer();
    }
    /// <summary>
    /// Set of condition nodes; ReplaceSubQueryValues only puts in the values of scalar subqueries
    /// that are members of it.
    /// </summary>
    internal class NodeSet : HashSet<ICondition>
    {
    }
}
