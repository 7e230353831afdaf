/*
 * Expands CROSS APPLY table-valued functions over a text column into extra result rows.
 * CrossApplyHelper rewrites the query: it strips cross-apply columns and conditions from a clone
 * of the select, and appends each apply's first argument as a hidden column aliased "__ca__N". For
 * each source row, an enumerator (JSON path, XML path, property bag or delimited values) splits
 * the hidden column's text into child rows. CrossApplyDataReader runs the source result set and
 * all enumerators as nested loops, resetting every enumerator with SetNullable(true) whenever a
 * new source row is fetched. Its value readers take each output column either from the source row
 * or from the current enumerator value.
 */
#region DataAccess

using System;
using EvdeFen.Sql;

namespace DataAccess
{
    /// <summary>
    /// Static helpers that read a cross apply's arguments and build the rewritten query whose
    /// hidden columns feed the enumerators.
    /// </summary>
    internal sealed class CrossApplyHelper : object
    {
        public CrossApplyHelper()
        {
        }

        /// <summary>
        /// The first argument is the expression whose value the enumerators later split;
        /// AddCrossApplyColumns requires it to be present.
        /// </summary>
        public static SqlExpression GetFirstArgument(SqlCrossApply apply)
        {
            return GetArgument(apply, 0);
        }

        /// <summary>
        /// Reads the second argument as a string. The JSON and XML enumerators use it as a path,
        /// and the property-bag and delimited enumerators use it as a delimiter. Returns null when
        /// the function has fewer than two arguments.
        /// </summary>
        public static string GetRootPath(SqlCrossApply apply)
        {
            SqlExpression expression;
            {
                expression = GetArgument(apply, 1);
                if (expression != null)
                {
                    // The argument is evaluated once with no row context, so a column reference or
                    // other non-constant expression is rejected here.
                    if (!expression.IsEvaluatable())
                    {
                        throw SqlErrors.a("SqlException", "Argument '{0}' to table-valued function '{1}' must be a constant expression.", new object[] { "RootPath", GetFunctionName(apply) });
                    }
                    return expression.Evaluate().GetValueAsString("");
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the optional third argument as an int and defaults to 0 when it is absent.
        /// XmlPathEnumerator uses this value to choose its lookup mode.
        /// </summary>
        public static int GetFlags(SqlCrossApply apply)
        {
            SqlExpression expression;
            {
                expression = GetArgument(apply, 2);
                if (expression != null)
                {
                    if (!expression.IsEvaluatable())
                    {
                        throw SqlErrors.a("SqlException", "Argument '{0}' to table-valued function '{1}' must be a constant expression.", new object[] { "Flags", GetFunctionName(apply) });
                    }
                    return expression.Evaluate().GetValueAsInt(0);
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns null instead of throwing when position is past the last parameter, so callers
        /// treat absent trailing arguments as defaults.
        /// </summary>
        public static SqlExpression GetArgument(SqlCrossApply apply, int position)
        {
            SqlFormulaColumn function = apply.GetTableValuedFunction();
            if (function.GetParameters().Size() > position)
            {
                return function.GetParameters().Get(position);
            }
            return null;
        }

        public static string GetFunctionName(SqlCrossApply apply)
        {
            return apply.GetTableValuedFunction().GetFullName();
        }

        /// <summary>
        /// Produces a query that the underlying driver can run without the cross apply.
        /// columnCount[0] receives the number of columns left after removal, so the caller knows
        /// where the appended "__ca__" columns start. Example: SELECT a, j.x with one apply
        /// declaring x leaves [a], so the count is 1 and the final list is [a, __ca__1].
        /// </summary>
        public static SQLQuery RewriteQuery(SQLQuery query, int[] columnCount)
        {
            // The remover works on a clone because AddCrossApplyColumns still reads the apply
            // chain from the original query.
            SqlParser parser = (SqlParser)query.GetQuery().Clone();
            new CrossApplyColumnRemover().Modify(parser);
            // The count must be taken before the apply columns are appended, or it would include
            // them.
            columnCount[0] = parser.GetSelect().GetColumns().Size();
            parser = AddCrossApplyColumns(query.GetQuery(), parser);
            // The rewritten query keeps the command type, batch id and settings of the original.
            SQLQuery newQuery = new SQLQuery(parser, query.GetCommandType(), (string)null, query.GetBatchId());
            newQuery.SetSettings(query.GetSettings());
            return newQuery;
        }

        /// <summary>
        /// Walks the chain of cross applies on the original select's table and appends one column
        /// per apply to the rewritten select, numbering from 1 in chain order.
        /// </summary>
        private static SqlParser AddCrossApplyColumns(SqlParser original, SqlParser rewritten)
        {
            SqlQueryStatement newSelect = rewritten.GetSelect();
            SqlCrossApply crossApply = original.GetSelect().GetTable().GetCrossApply();
            SqlCollection<SqlColumn> columns = newSelect.GetColumns();
            // The loop ends when GetCrossApply returns null; index is raised before use, so the
            // first alias is "__ca__1".
            for (int index = 0; crossApply != null; crossApply = crossApply.GetCrossApply())
            {
                index++;
                SqlExpression expression = GetFirstArgument(crossApply);
                if (expression == null)
                {
                    throw SqlErrors.a("SqlException", "Table-valued function '{0}' requires a column reference as the first argument.", new object[0]);
                }
                // Each apply's first argument becomes a select column so its value comes back with
                // every source row.
                SqlColumn col = ToApplyColumn(expression, "__ca__" + index);
                columns.Add(col);
            }
            newSelect.SetColumns(columns);
            return new SqlParser(newSelect);
        }

        /// <summary>
        /// Rebuilds the argument expression as a column that carries the given alias, choosing the
        /// column class that matches the expression's kind; bare operation, value and subquery
        /// expressions are wrapped in their column forms.
        /// </summary>
        private static SqlColumn ToApplyColumn(SqlExpression expression, string alias)
        {
            if (expression is SqlGeneralColumn)
            {
                SqlGeneralColumn column = (SqlGeneralColumn)expression;
                return new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), alias);
            }
            if (expression is SqlConstantColumn)
            {
                SqlConstantColumn column2 = (SqlConstantColumn)expression;
                return new SqlConstantColumn(alias, (SqlValueExpression)column2.GetExpr());
            }
            if (expression is SqlFormulaColumn)
            {
                SqlFormulaColumn column3 = (SqlFormulaColumn)expression;
                return new SqlFormulaColumn(column3.GetColumnName(), alias, column3.GetParameters(), column3.GetOverClause());
            }
            if (expression is SqlOperationColumn)
            {
                SqlOperationColumn column4 = (SqlOperationColumn)expression;
                return new SqlOperationColumn(alias, (SqlOperationExpression)column4.GetExpr());
            }
            if (expression is SqlOperationExpression)
            {
                SqlOperationExpression expr = (SqlOperationExpression)expression;
                return new SqlOperationColumn(alias, expr);
            }
            if (expression is SqlValueExpression)
            {
                SqlValueExpression expr = (SqlValueExpression)expression;
                return new SqlConstantColumn(alias, expr);
            }
            if (expression is SqlSubQueryExpression)
            {
                SqlSubQueryExpression expr = (SqlSubQueryExpression)expression;
                return new SqlSubQueryColumn(alias, expr);
            }
            // Any other expression kind cannot be placed in a select list, so the rewrite fails.
            throw ErrorFactory.Y("simplifyCrossApplyQuery", "Invalid expression type", new object[0]);
        }

        /// <summary>
        /// Query modifier that detaches the cross apply from the table and drops every column and
        /// condition that refers to a column the apply declares.
        /// </summary>
        private sealed class CrossApplyColumnRemover : SqlModifier
        {
            /// <summary>
            /// Holds the detached apply, so column checks still know its declared columns after the
            /// table has been rebuilt without it.
            /// </summary>
            private SqlCrossApply removedCrossApply;

            protected override SqlTable Visit(SqlTable table)
            {
                if (table.HasCrossApply())
                {
                    removedCrossApply = table.GetCrossApply();
                    // Rebuilds the table with every part except the cross apply (the last two
                    // arguments are null), and so cuts the apply chain off the source query.
                    return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), null, null);
                }
                return table;
            }

            /// <summary>
            /// A criteria node whose operand was removed is removed as a whole by returning null;
            /// an unchanged node falls through to the base visitor.
            /// </summary>
            protected override SqlConditionNode Visit(SqlConditionNode node)
            {
                if (node is SqlCondition)
                {
                    return CombineCondition((SqlCondition)node);
                }
                if (node is SqlConditionInSelect)
                {
                    SqlConditionInSelect select = (SqlConditionInSelect)node;
                    // For IN-select conditions only the left operand is checked; the right
                    // subquery is kept as it is.
                    SqlExpression left = Visit(select.GetLeft());
                    if (left == null)
                    {
                        return null;
                    }
                    if (left != select.GetLeft())
                    {
                        return new SqlConditionInSelect(left, select.GetRightQuery(), select.IsAll(), select.GetOperator());
                    }
                }
                else
                {
                    if (node is SqlCriteria)
                    {
                        SqlCriteria criteria = (SqlCriteria)node;
                        SqlExpression leftExpression = Visit(criteria.GetLeft());
                        // A criteria without a right operand has only its left side checked.
                        if (criteria.GetRight() == null)
                        {
                            if (leftExpression == null)
                            {
                                return null;
                            }
                            if (leftExpression != criteria.GetLeft())
                            {
                                return new SqlCriteria(leftExpression, criteria.GetOperator(), criteria.GetCustomOp(), null, criteria.GetEscape());
                            }
                        }
                        else
                        {
                            SqlExpression right = Visit(criteria.GetRight());
                            SqlExpression escape = Visit(criteria.GetEscape());
                            // Escape is visited too, but a null escape does not drop the criteria;
                            // only a removed left or right operand does.
                            if ((leftExpression == null) || (right == null))
                            {
                                return null;
                            }
                            if (((leftExpression != criteria.GetLeft()) || (right != criteria.GetRight())) || (escape != criteria.GetEscape()))
                            {
                                return new SqlCriteria(leftExpression, criteria.GetOperator(), criteria.GetCustomOp(), right, escape);
                            }
                        }
                    }
                }
                // Nodes that are unchanged, and other node types, go to the base modifier.
                return base.Visit(node);
            }

            /// <summary>
            /// Combines the results of visiting both sides of a logical condition.
            /// </summary>
            private SqlConditionNode CombineCondition(SqlCondition condition)
            {
                SqlExpression left = Visit(condition.GetLeft());
                SqlExpression right = Visit(condition.GetRight());
                // Under OR (or any operator other than AND), losing either side would change the
                // meaning, so the whole condition is dropped; under AND the surviving side stands
                // alone. Example: t.a = 1 AND j.x = 2 becomes t.a = 1, while t.a = 1 OR j.x = 2 is
                // removed.
                if (((left == null) || (right == null)) && (condition.GetLogicOp() != SqlLogicalOperator.And))
                {
                    return null;
                }
                // A surviving side that is not a condition node cannot stand as a condition, so
                // null is returned.
                if (left == null)
                {
                    if (right is SqlConditionNode)
                    {
                        return (SqlConditionNode)right;
                    }
                    return null;
                }
                if (right == null)
                {
                    if (left is SqlConditionNode)
                    {
                        return (SqlConditionNode)left;
                    }
                    return null;
                }
                // A new condition is built only when a side changed; otherwise the original
                // instance is reused.
                if ((left != condition.GetLeft()) || (right != condition.GetRight()))
                {
                    return new SqlCondition(left, condition.GetLogicOp(), right);
                }
                return condition;
            }

            /// <summary>
            /// Returning null removes the column from the select list.
            /// </summary>
            protected override SqlColumn Visit(SqlColumn column)
            {
                if (IsCrossApplyColumn(column))
                {
                    return null;
                }
                return column;
            }

            /// <summary>
            /// Only general column references can belong to the apply; DeclaresColumn decides, with
            /// true passed as its second argument.
            /// </summary>
            private bool IsCrossApplyColumn(SqlColumn column)
            {
                if (column is SqlGeneralColumn)
                {
                    SqlCrossApply apply = this.GetCurrentCrossApply();
                    if (apply != null)
                    {
                        return apply.DeclaresColumn(column, true);
                    }
                }
                return false;
            }

            /// <summary>
            /// Prefers an apply still attached to the current statement's table, and falls back to
            /// the one detached earlier by Visit(SqlTable).
            /// </summary>
            private SqlCrossApply GetCurrentCrossApply()
            {
                SqlCrossApply crossApply = _statement.GetTable().GetCrossApply();
                if (crossApply == null)
                {
                    return removedCrossApply;
                }
                return crossApply;
            }
        }
    }
}

namespace DataAccess
{
    using EvdeFen.Sql;
    using System;

    /// <summary>
    /// Shared cursor for path-based enumerators. The subclass supplies parsing and lookup through
    /// the abstract hooks, and this class tracks which segment under the root path is current and
    /// how repeated child names are turned into extra rows.
    /// </summary>
    internal abstract class CrossApplyEnumeratorBase : IColumnDefinitionBuilder
    {
        private IResultSet resultSet;

        private SqlCrossApply crossApply;

        /// <summary>
        /// Index of the current segment. It is raised before each match, so it is 1 when the first
        /// segment is matched.
        /// </summary>
        private int segmentIndex;

        private string rootPath;

        private int columnIndex;

        private bool loaded;

        /// <summary>
        /// Set once a non-repeating path has produced its segment; IsPrimary then returns false
        /// until SetNullable clears it.
        /// </summary>
        private bool exhausted;

        /// <summary>
        /// When false, only the first segment is emitted (with its duplicate expansions).
        /// </summary>
        private bool repeatSegments;

        /// <summary>
        /// When set, one row is emitted even though no segment matches, so an empty document still
        /// yields a row with null values.
        /// </summary>
        private bool emptyPending;

        private SqlCollection<SqlColumnDefinition> columnDefinitions;

        /// <summary>
        /// The int[] pairs from duplicateColumns, held as an array so AdvanceCounters can step
        /// through them like the digits of a counter.
        /// </summary>
        private object[] duplicateCounters;

        /// <summary>
        /// Maps each lowercased declared child name to a pair: element 0 is the current occurrence
        /// (starting at 1) and element 1 is how many times the name appears in the current segment.
        /// </summary>
        private KeyValueMap<string, int[]> duplicateColumns;

        /// <summary>
        /// Subclass hooks for path normalisation, parsing, reset, value lookup, positioning and
        /// segment-name listing.
        /// </summary>
        protected internal abstract string NormalizeKey(string path);

        protected internal abstract bool[] ParseKey(string text, string path);

        protected internal abstract void ResetState(bool reset);

        protected internal abstract string ExtractValue(string name);

        protected internal abstract bool MatchesAt(string path, int index);

        protected internal abstract int GetSegmentCount();

        protected internal abstract string GetSegment(int index);

        protected internal CrossApplyEnumeratorBase(IResultSet source, int column, SqlCrossApply apply)
        {
            resultSet = source;
            columnIndex = column;
            // The path normalisation runs in the base constructor, before the subclass constructor
            // body has set any of its own fields.
            rootPath = NormalizeKey(CrossApplyHelper.GetRootPath(apply));
            crossApply = apply;
            loaded = false;
            columnDefinitions = apply.GetColumnDefinitions();
            duplicateColumns = new KeyValueMap<string, int[]>();
        }

        /// <summary>
        /// Advances like an odometer over the duplicate counters and returns true only when it
        /// moves to a new segment. Example: with counters {1,2} and {1,1}, the first call gives
        /// {2,2} and returns false, so the same segment is reused for the second occurrence. The
        /// next call carries past both counters and moves to the next segment.
        /// </summary>
        private bool AdvanceCounters(int position)
        {
            if (duplicateCounters == null)
            {
                segmentIndex++;
                return true;
            }
            // Every counter has wrapped around, so the duplicate state is dropped and either the
            // segment index moves on or the enumerator is exhausted.
            if (position >= duplicateCounters.Length)
            {
                duplicateCounters = null;
                if (!repeatSegments)
                {
                    exhausted = true;
                    return false;
                }
                segmentIndex++;
                return true;
            }
            int[] counter = (int[])duplicateCounters[position];
            int limit = counter[1];
            int current = counter[0];
            current++;
            if (current <= limit)
            {
                counter[0] = current;
                return false;
            }
            // The counter wraps to 1 and the carry moves to the next position.
            counter[0] = 1;
            return AdvanceCounters(++position);
        }

        /// <summary>
        /// Reads the hidden column for the current source row and parses it. A negative columnIndex
        /// means there is nothing to read, so IsPrimary yields no rows.
        /// </summary>
        private bool LoadDocument()
        {
            if (columnIndex < 0)
            {
                return false;
            }
            segmentIndex = 0;
            loaded = true;
            string text = (string)resultSet.GetValue(columnIndex);
            // Null or empty text is not parsed; the subclass state stays cleared, so matching
            // fails and emptyPending produces a single row of nulls.
            if (StringUtil.IsNullOrEmpty(text))
            {
                emptyPending = true;
                return true;
            }
            // The subclass returns two flags: whether segments repeat, and whether an empty row is
            // pending.
            bool[] flags = ParseKey(text, rootPath);
            repeatSegments = flags[0];
            emptyPending = flags[1];
            return true;
        }

        /// <summary>
        /// Rebuilds duplicateColumns for the segment just matched. Only child names that match a
        /// declared column definition are counted. Example: children tag, tag and id, with both
        /// names declared, give tag {1,2} and id {1,1}.
        /// </summary>
        private void CountDuplicateColumns()
        {
            duplicateColumns.Clear();
            int total = CountSegments();
            for (int i = 0; i < total; i++)
            {
                // Names are lowercased, and ResolveColumnName lowercases too, so both use the same
                // keys.
                string name = this.SegmentNameAt(i);
                if (name != null)
                {
                    name = name.ToLower();
                }
                bool declared = false;
                foreach (SqlColumnDefinition def in columnDefinitions)
                {
                    if (StringUtil.Iq(def.ColumnName, name))
                    {
                        declared = true;
                        break;
                    }
                }
                if (declared)
                {
                    int[] counter = duplicateColumns.ContainsKey(name) ? duplicateColumns.J(name) : new int[] { 1, 0 };
                    counter[1]++;
                    duplicateColumns.x(name, counter);
                }
            }
            // The counter array follows the map's key order. The arrays are shared with the map,
            // so AdvanceCounters updates the values ResolveColumnName reads.
            duplicateCounters = new object[duplicateColumns.f()];
            int position = 0;
            foreach (string key in duplicateColumns.b())
            {
                int[] counts = duplicateColumns.J(key);
                duplicateCounters[position] = counts;
                position++;
            }
        }

        /// <summary>
        /// Produces the "name[index]" form used both to select a segment under the root path and to
        /// select one occurrence of a repeated child.
        /// </summary>
        protected internal string IndexedName(string name, int index, bool indexed)
        {
            if (!indexed)
            {
                return name;
            }
            return (name + "[" + index + "]");
        }

        /// <summary>
        /// Steps to the next output row for the current document. A false result from
        /// AdvanceCounters still means a row exists unless the enumerator is exhausted, because
        /// only the duplicate occurrence changed.
        /// </summary>
        private bool MoveNextSegment()
        {
            if (AdvanceCounters(0))
            {
                try
                {
                    if (!MoveToCurrent())
                    {
                        // The pending empty row is used only once; the next call finds no match
                        // and ends.
                        if (emptyPending)
                        {
                            emptyPending = false;
                            return true;
                        }
                        return false;
                    }
                    // The duplicate counts must be rebuilt for every newly matched segment before
                    // its values are read.
                    CountDuplicateColumns();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            // An exception while positioning or counting ends the sequence instead of propagating.
            return !exhausted;
        }

        private int CountSegments()
        {
            return GetSegmentCount();
        }

        private string SegmentNameAt(int index)
        {
            return GetSegment(index);
        }

        private string ReadValue(string name)
        {
            return ExtractValue(name);
        }

        /// <summary>
        /// Positions the subclass parser on the root path at the current segment index;
        /// ResolveColumnName calls it again after each lookup.
        /// </summary>
        private bool MoveToCurrent()
        {
            return MatchesAt(rootPath, segmentIndex);
        }

        /// <summary>
        /// Returns the text of a child of the current segment. When the name repeats within the
        /// segment, the current occurrence is read as "name[n]". Example: tag with counter {2,2}
        /// reads "tag[2]". Any exception yields null.
        /// </summary>
        protected internal virtual string ResolveColumnName(string name)
        {
            try
            {
                string key = name;
                if (name != null)
                {
                    name = name.ToLower();
                }
                // The lowercased name is used for the map lookup. The original-case name is kept
                // as the key unless indexing applies.
                if (duplicateColumns.ContainsKey(name))
                {
                    int[] counter = duplicateColumns.J(name);
                    if (counter[1] > 1)
                    {
                        int occurrence = counter[0];
                        key = IndexedName(name, occurrence, true);
                    }
                }
                return ReadValue(key);
            }
            catch (Exception)
            {
            }
            finally
            {
                // A lookup can move the parser away from the segment, so it is put back on the
                // segment before the next column is read.
                MoveToCurrent();
            }
            return null;
        }

        /// <summary>
        /// With reset true, a new source row is coming: the document and duplicate state are
        /// dropped and reloaded on the next IsPrimary. With false, the parsed document is kept and
        /// only the iteration is rewound, so it can be walked again for another outer combination.
        /// </summary>
        public void SetNullable(bool reset)
        {
            if (reset)
            {
                loaded = false;
                duplicateColumns.Clear();
                duplicateCounters = null;
            }
            exhausted = false;
            segmentIndex = 0;
            ResetState(reset);
        }

        /// <summary>
        /// Loads the document on first use after a reset, then advances one row.
        /// </summary>
        public bool IsPrimary()
        {
            if (exhausted)
            {
                return false;
            }
            if (!loaded && !LoadDocument())
            {
                return false;
            }
            return MoveNextSegment();
        }

        /// <summary>
        /// The path enumerators cannot step backwards, so this always reports false.
        /// </summary>
        public bool IsUnique()
        {
            return false;
        }

        /// <summary>
        /// Called by ExpandedColumnAccessor with a declared column name to get the current row's
        /// text for that column.
        /// </summary>
        public string SetDefault(string name)
        {
            return ResolveColumnName(name);
        }

        public SqlColumnDefinition BuildDefinition(SqlColumn column)
        {
            return crossApply.GetColumnDef(column);
        }

        /// <summary>
        /// Matches by reference, so only the apply instance this enumerator was built for counts.
        /// </summary>
        public bool ApplyCrossJoin(SqlCrossApply apply)
        {
            return (crossApply == apply);
        }
    }
}

namespace DataAccess
{
    using EvdeFen.Sql;
    using System;

    /// <summary>
    /// Path enumerator for JSON text; the root path selects a node, and when the selected node is a
    /// repeating one each element becomes a segment.
    /// </summary>
    internal sealed class JsonPathEnumerator : CrossApplyEnumeratorBase
    {
        private JsonDocument document;

        private bool isArray;

        public JsonPathEnumerator(IResultSet source, int column, SqlCrossApply apply)
            : base(source, column, apply)
        {
        }

        /// <summary>
        /// Null or empty values come back unchanged; otherwise StringSlicer.T is called with 1 and
        /// Length - 1.
        /// </summary>
        private string StripQuotes(string value)
        {
            if ((value == null) || (value.Length == 0))
            {
                return value;
            }
            return StringSlicer.T(value, 1, value.Length - 1);
        }

        /// <summary>
        /// An empty or null path defaults to "$".
        /// </summary>
        protected internal override string NormalizeKey(string path)
        {
            if (!StringUtil.IsNullOrEmpty(path))
            {
                return path;
            }
            return "$";
        }

        protected internal override void ResetState(bool reset)
        {
            if (reset)
            {
                document = null;
            }
        }

        /// <summary>
        /// The index is reduced by one because the base counts segments from 1. The isArray flag
        /// decides whether an index is added to the path at all.
        /// </summary>
        protected internal override bool MatchesAt(string path, int index)
        {
            return ((document != null) && document.T(IndexedName(path, index - 1, isArray)));
        }

        /// <summary>
        /// Without a parsed document there is nothing to read, so the base lookup, which
        /// repositions the document, is skipped.
        /// </summary>
        protected internal override string ResolveColumnName(string name)
        {
            if (document != null)
            {
                return base.ResolveColumnName(name);
            }
            return null;
        }

        /// <summary>
        /// Reads the named child of the current segment and returns its text according to the kind
        /// code from document.U(). Only codes 2, 3 and 4 produce text, and other kinds give null.
        /// </summary>
        protected internal override string ExtractValue(string name)
        {
            if (!document.T(name))
            {
                if (document.Y() > 0)
                {
                    return null;
                }
                // When the name does not match and the segment has no children, only the special
                // name "##value" (as matched by StringUtil.Iq) is allowed through, which reads the
                // segment's own value.
                if (!StringUtil.Iq("##value", name))
                {
                    return null;
                }
            }
            string value = null;
            switch (document.U())
            {
                case 2:
                    value = StripQuotes(document.E());
                    break;

                case 3:
                case 4:
                    value = document.E();
                    break;
            }
            return value;
        }

        protected internal override int GetSegmentCount()
        {
            return document.Y();
        }

        protected internal override string GetSegment(int index)
        {
            return document.x(index);
        }

        /// <summary>
        /// Parses the text, then positions on the root path. The returned flags are: repeat
        /// segments when U() is 1, and emit an empty row when the root has no children.
        /// </summary>
        protected internal override bool[] ParseKey(string text, string path)
        {
            document = new JsonDocument();
            document.b(true);
            document.R(text);
            document.J();
            document.J(path);
            // isArray is stored because MatchesAt needs it to build segment paths.
            isArray = document.U() == 1;
            return new bool[] { isArray, document.Y() == 0 };
        }
    }
}

namespace DataAccess
{
    using EvdeFen.Sql;
    using System;

    /// <summary>
    /// Path enumerator for XML text; the third function argument picks whether columns are found by
    /// child name, by path, or by both.
    /// </summary>
    internal sealed class XmlPathEnumerator : CrossApplyEnumeratorBase
    {
        /// <summary>
        /// 0 means name lookup first, then path lookup; 1 means name only; 2 means path only. Any
        /// other value disables both lookups, so every column reads as null.
        /// </summary>
        private int flags;

        private XmlPathParser parser;

        public XmlPathEnumerator(IResultSet source, int column, SqlCrossApply apply)
            : base(source, column, apply)
        {
            flags = CrossApplyHelper.GetFlags(apply);
        }

        private bool UsesNameLookup()
        {
            return ((flags == 1) || (flags == 0));
        }

        private bool UsesPathLookup()
        {
            return ((flags == 2) || (flags == 0));
        }

        /// <summary>
        /// Scans the parser's entries in order and returns the value of the first one whose name
        /// matches under StringUtil.IL.
        /// </summary>
        private string FindByName(string name)
        {
            for (int i = 0; i < parser.f(); i++)
            {
                if (StringUtil.IL(name, parser.Y(i)))
                {
                    return parser.g(i);
                }
            }
            return null;
        }

        protected internal override string NormalizeKey(string path)
        {
            if (!StringUtil.IsNullOrEmpty(path))
            {
                return path;
            }
            return "/*/*";
        }

        protected internal override void ResetState(bool reset)
        {
            if (reset)
            {
                parser = null;
            }
        }

        /// <summary>
        /// The index is always added and used as given, so segments are addressed from 1.
        /// </summary>
        protected internal override bool MatchesAt(string path, int index)
        {
            return ((parser != null) && parser.M(IndexedName(path, index, true)));
        }

        protected internal override string ExtractValue(string name)
        {
            if (!parser.M(name))
            {
                return null;
            }
            return parser.i();
        }

        protected internal override int GetSegmentCount()
        {
            return parser.n();
        }

        protected internal override string GetSegment(int index)
        {
            return parser.w(index);
        }

        /// <summary>
        /// Parses the whole text; segments repeat unless the path already ends with an index
        /// selector such as "[2]", which targets a single segment. The empty-row flag is always
        /// false here.
        /// </summary>
        protected internal override bool[] ParseKey(string text, string path)
        {
            parser = new XmlPathParser();
            parser.f(true);
            parser.V(text);
            parser.C();
            bool indexedPath = path.Trim().EndsWith("]");
            return new bool[] { !indexedPath, false };
        }

        /// <summary>
        /// Name lookup runs first when enabled, and its empty result falls back to the base path
        /// lookup when that is enabled.
        /// </summary>
        protected internal override string ResolveColumnName(string name)
        {
            if (parser == null)
            {
                return null;
            }
            string value = null;
            if (UsesNameLookup())
            {
                value = FindByName(name);
            }
            if (StringUtil.IsNullOrEmpty(value) && UsesPathLookup())
            {
                value = base.ResolveColumnName(name);
            }
            return value;
        }
    }
}

namespace DataAccess
{
    using EvdeFen.Sql;
    using System;

    /// <summary>
    /// Enumerator that parses the hidden column as delimited text with a header: the header entries
    /// name the columns, and each following group of values becomes one row.
    /// </summary>
    internal sealed class PropertyBagEnumerator : IColumnDefinitionBuilder
    {
        private IResultSet resultSet;

        private int columnIndex;

        private SqlCrossApply crossApply;

        private bool loaded;

        private ParsedEntryCursor cursor;

        public PropertyBagEnumerator(IResultSet source, int column, SqlCrossApply apply)
        {
            resultSet = source;
            columnIndex = column;
            crossApply = apply;
        }

        /// <summary>
        /// With reset true, the text is parsed again on the next IsPrimary; the group position is
        /// always rewound.
        /// </summary>
        public void SetNullable(bool reset)
        {
            if (reset)
            {
                loaded = false;
            }
            if (cursor != null)
            {
                cursor.ResetGroup();
            }
        }

        /// <summary>
        /// Steps back one group; it returns false once the position is before the first group.
        /// </summary>
        public bool IsUnique()
        {
            return ((cursor != null) && cursor.MovePreviousGroup());
        }

        /// <summary>
        /// Parses lazily on first use after a reset, then advances to the next group.
        /// </summary>
        public bool IsPrimary()
        {
            if (!loaded)
            {
                Load();
            }
            return ((cursor != null) && cursor.MoveNextGroup());
        }

        public string SetDefault(string name)
        {
            if (cursor != null)
            {
                return cursor.FindValue(name);
            }
            return null;
        }

        public SqlColumnDefinition BuildDefinition(SqlColumn column)
        {
            return crossApply.GetColumnDef(column);
        }

        public bool ApplyCrossJoin(SqlCrossApply apply)
        {
            return (crossApply == apply);
        }

        /// <summary>
        /// The second function argument is reused as the delimiter, and "," is used when it is
        /// absent or empty.
        /// </summary>
        private string GetDelimiter()
        {
            string delimiter = CrossApplyHelper.GetRootPath(crossApply);
            if (StringUtil.IsNullOrEmpty(delimiter))
            {
                return ",";
            }
            return delimiter;
        }

        /// <summary>
        /// A cursor is created even for null or empty text, so the enumerator then yields no rows
        /// (it has no groups) instead of a single null row.
        /// </summary>
        private void Load()
        {
            loaded = true;
            string text = (string)resultSet.GetValue(columnIndex);
            cursor = new ParsedEntryCursor();
            if (!StringUtil.IsNullOrEmpty(text))
            {
                ValueParser valueParser = new ValueParser(cursor, GetDelimiter(), true);
                valueParser.i(text);
                valueParser.du();
            }
        }

        /// <summary>
        /// Callback target for ValueParser. It collects header names until the first ResumeIdle,
        /// and collects value groups after that. Example: OnIdle("id"), OnIdle("name"),
        /// ResumeIdle(), OnIdle("1"), OnIdle("a"), ResumeIdle() gives one group ["1","a"], and
        /// FindValue("name") reads it at name's stored ordinal.
        /// </summary>
        private sealed class ParsedEntryCursor : IIdleHandler
        {
            private bool headerRead;

            private ColumnIndex columnPositions;

            /// <summary>
            /// Completed value groups; empty groups are never added.
            /// </summary>
            private ItemList<ItemList<string>> groups;

            private ItemList<string> currentGroup;

            /// <summary>
            /// Current group index; -1 means the cursor is before the first group.
            /// </summary>
            private int position;

            public ParsedEntryCursor()
            {
                headerRead = false;
                columnPositions = new ColumnIndex();
                groups = new ItemList<ItemList<string>>();
                position = -1;
            }

            public int GroupCount()
            {
                return groups.Y();
            }

            public bool MoveNextGroup()
            {
                position++;
                return (position < GroupCount());
            }

            public bool MovePreviousGroup()
            {
                position--;
                return (position >= 0);
            }

            public void ResetGroup()
            {
                position = -1;
            }

            /// <summary>
            /// The name is normalised with StringUtil.aw, the same way header names were, so the
            /// lookup keys match. Unknown names, out-of-range ordinals and groups shorter than the
            /// header all yield null.
            /// </summary>
            public string FindValue(string name)
            {
                if ((position >= 0) && (position < GroupCount()))
                {
                    ItemList<string> group = groups.S(position);
                    name = StringUtil.aw(name);
                    if (columnPositions.ContainsKey(name))
                    {
                        int ordinal = (int)columnPositions.T(name);
                        if ((ordinal >= 0) && (ordinal < group.Y()))
                        {
                            return group.S(ordinal);
                        }
                    }
                }
                return null;
            }

            public void OnIdle(string value)
            {
                if (headerRead)
                {
                    if (currentGroup == null)
                    {
                        currentGroup = new ItemList<string>();
                    }
                    currentGroup.Add(value);
                }
                else
                {
                    // Each header name is mapped to columnPositions.b() at the time of the call,
                    // so headers take ordinals in arrival order.
                    columnPositions.Y(StringUtil.aw(value), columnPositions.b());
                }
            }

            /// <summary>
            /// The first call ends the header. Any later call closes the current group, keeping it
            /// only if it has values.
            /// </summary>
            public void ResumeIdle()
            {
                headerRead = true;
                if ((currentGroup != null) && (currentGroup.Y() > 0))
                {
                    groups.Add(currentGroup);
                }
                currentGroup = null;
            }
        }
    }
}

namespace DataAccess
{
    using EvdeFen.Sql;
    using System;

    /// <summary>
    /// Reads an output column straight from the source row at the stored column's ordinal.
    /// </summary>
    internal sealed class OrdinalColumnAccessor : IValueReader
    {
        private ColumnInfo column;

        private int ordinal;

        public OrdinalColumnAccessor(ColumnInfo column, int ordinal)
        {
            this.column = column;
            this.ordinal = ordinal;
        }

        /// <summary>
        /// True sends CrossApplyDataReader down the direct ReadValueAt path instead of the
        /// text-conversion path.
        /// </summary>
        public bool IsDbNull()
        {
            return true;
        }

        /// <summary>
        /// The column's own ordinal is used for the source row, not the output ordinal given to the
        /// constructor.
        /// </summary>
        public object ReadValueAt(IResultSet source, int dataType)
        {
            return source.GetValue(column.GetOrdinal(), dataType);
        }

        public string ReadString(IResultSet source)
        {
            return null;
        }

        /// <summary>
        /// The output ordinal is paired with the source column's information for the reader's
        /// metadata.
        /// </summary>
        public ColumnInfo GetColumnInfo()
        {
            return new ColumnInfo(ordinal, column);
        }
    }
}

namespace DataAccess
{
    using EvdeFen.Sql;
    using System;

    /// <summary>
    /// Placeholder output column that always reads as null but still supplies metadata built from
    /// the column's name and alias.
    /// </summary>
    internal sealed class ComputedColumnAccessor : IValueReader
    {
        private SqlColumn column;

        public ComputedColumnAccessor(SqlColumn column)
        {
            this.column = column;
        }

        /// <summary>
        /// Taking the direct path skips text conversion, so ReadValueAt's null is returned as it
        /// is.
        /// </summary>
        public bool IsDbNull()
        {
            return true;
        }

        public object ReadValueAt(IResultSet source, int dataType)
        {
            return null;
        }

        public string ReadString(IResultSet source)
        {
            return null;
        }

        public ColumnInfo GetColumnInfo()
        {
            // Ordinal -1 marks a column with no source position.
            return new MetaInfo(-1, "", "", "", "", column.GetColumnName(), column.GetAlias(), 0x10, 0, 0x7d0, 0, 0, false, false, false, true, true, false, false, null, null, null);
        }
    }
}

namespace DataAccess
{
    using EvdeFen.Sql;
    using System;

    /// <summary>
    /// Output column whose value comes from a cross-apply enumerator by declared column name and is
    /// then converted to the declared data type.
    /// </summary>
    internal sealed class ExpandedColumnAccessor : IValueReader
    {
        private IColumnDefinitionBuilder enumerator;

        private SqlColumnDefinition definition;

        private string alias;

        private int ordinal;

        public ExpandedColumnAccessor(int ordinal, IColumnDefinitionBuilder enumerator, SqlColumnDefinition definition, string alias)
        {
            this.ordinal = ordinal;
            this.enumerator = enumerator;
            this.definition = definition;
            this.alias = alias;
        }

        /// <summary>
        /// False makes CrossApplyDataReader read text through ReadString and convert it.
        /// </summary>
        public bool IsDbNull()
        {
            return false;
        }

        public object ReadValueAt(IResultSet source, int dataType)
        {
            return null;
        }

        /// <summary>
        /// The value belongs to whatever row the enumerator is currently on, so it is only
        /// meaningful after Next has returned true.
        /// </summary>
        public string ReadString(IResultSet source)
        {
            return enumerator.SetDefault(definition.ColumnName);
        }

        /// <summary>
        /// Type and sizes come from the column definition; the alias falls back to the definition's
        /// column name when none was given.
        /// </summary>
        public ColumnInfo GetColumnInfo()
        {
            int[] sizes = ColumnSizing.a(TypeNames.a(definition.GetDataTypeAsMIRORELType()), definition.ColumnSize, null);
            return new MetaInfo(ordinal, "", "", "", "", definition.ColumnName, alias ?? definition.ColumnName, TypeNames.a(definition.GetDataTypeAsMIRORELType()), 0, sizes[0], sizes[1], sizes[2], false, false, false, true, true, false, false, null, null, null);
        }
    }
}

namespace DataAccess
{
    using EvdeFen.Sql;
    using System;

    /// <summary>
    /// Forward-only reader that turns each source row into zero or more output rows, one for each
    /// combination of the enumerators' current positions.
    /// </summary>
    internal sealed class CrossApplyDataReader : PagedResultSetBase
    {
        private IResultSet resultSet;

        private IValueReader[] valueReaders;

        private IColumnDefinitionBuilder[] enumerators;

        /// <summary>
        /// True when the current source row has no further combinations and the next source row
        /// must be fetched.
        /// </summary>
        private bool needsRow;

        /// <summary>
        /// pending holds enumerators that still need to be advanced for the current combination,
        /// and active holds those already positioned on a row.
        /// </summary>
        private ElementStack<IColumnDefinitionBuilder> pending;

        private ElementStack<IColumnDefinitionBuilder> active;

        private int rowIndex;

        private bool convertDateTimeToGmt;

        /// <summary>
        /// Column metadata is built from the value readers here, so readers must be final before
        /// the reader is constructed.
        /// </summary>
        public CrossApplyDataReader(IResultSet source, IConnectionHost host, IValueReader[] readers, IColumnDefinitionBuilder[] applyEnumerators)
            : base(host, null)
        {
            resultSet = source;
            valueReaders = readers;
            enumerators = applyEnumerators;
            needsRow = true;
            pending = new ElementStack<IColumnDefinitionBuilder>();
            active = new ElementStack<IColumnDefinitionBuilder>();
            rowIndex = -1;
            columns = BuildColumnInfo();
            BuildColumnConverters();
            convertDateTimeToGmt = host.GetBoolSetting("convertdatetimetogmt", false);
        }

        /// <summary>
        /// Moving backwards and jumping to a row are not supported; both always return false.
        /// </summary>
        public override bool Previous()
        {
            return false;
        }

        /// <summary>
        /// Fetches source rows until one produces an enumerator combination. FetchNextRow clears
        /// needsRow, so when the source runs out the loop ends with found false. Example: a row
        /// whose JSON array has three elements gives three true results, and the fourth call moves
        /// on to the next source row.
        /// </summary>
        public override bool Next()
        {
            if (needsRow && !FetchNextRow())
            {
                return false;
            }
            bool found = AdvanceEnumerators();
            needsRow = !found;
            while (needsRow)
            {
                found = FetchNextRow();
                if (found)
                {
                    found = AdvanceEnumerators();
                    needsRow = !found;
                }
            }
            if (found)
            {
                rowIndex++;
            }
            return found;
        }

        public override bool Absolute(int row)
        {
            return false;
        }

        /// <summary>
        /// The source result set is closed before the base, and repeated calls do nothing once
        /// disposed is set.
        /// </summary>
        public override void Close()
        {
            if (!disposed)
            {
                resultSet.Close();
                base.Close();
            }
        }

        public override int GetRow()
        {
            return rowIndex;
        }

        public override int GetRowsAffected()
        {
            return resultSet.GetRowsAffected();
        }

        public override void AddNextPageWatcher(INextPageWatcher watcher)
        {
            resultSet.AddNextPageWatcher(watcher);
        }

        /// <summary>
        /// -99 asks for the column's own data type.
        /// </summary>
        public override object GetValue(int index)
        {
            return GetValue(index, -99);
        }

        public override object GetValue(int index, int dataType)
        {
            return ReadColumnValue(index, dataType);
        }

        /// <summary>
        /// Returns null for an index outside the reader array. The type starts as 0x10 and is
        /// replaced by the column's data type when no type is requested and metadata exists.
        /// </summary>
        private object ReadColumnValue(int index, int dataType)
        {
            if ((index < 0) || (index >= valueReaders.Length))
            {
                return null;
            }
            int type = -99;
            if (dataType == -99)
            {
                type = 0x10;
            }
            else
            {
                type = dataType;
            }
            int scale = 0;
            if ((index > -1) && (columns != null))
            {
                ColumnInfo info = columns[index];
                if (dataType == -99)
                {
                    type = info.GetDataType();
                }
                // Scale is read only for types 7, 8 and 15 and stays 0 for all others.
                if ((type == 7) || (type == 8) || (type == 15))
                {
                    scale = info.GetScale();
                }
            }
            IValueReader reader = valueReaders[index];
            // Direct readers return their value without any text conversion.
            if (reader.IsDbNull())
            {
                return reader.ReadValueAt(resultSet, type);
            }
            // Other readers supply text, which is passed with the type, scale and GMT setting to
            // the converter held for this column.
            string text = reader.ReadString(resultSet);
            if (type == -99)
            {
                type = columns[index].GetDataType();
            }
            try
            {
                return converters[index].o.i(text, type, scale, convertDateTimeToGmt);
            }
            catch (Exception exception)
            {
                // When IsColumnIgnored accepts the type, a conversion failure is logged through
                // the owner's logger if there is one, and the value becomes null; otherwise the
                // exception propagates.
                if (IsColumnIgnored(type))
                {
                    ILogger logger;
                    if (owner != null)
                    {
                        logger = owner.GetLogger();
                        if (logger != null)
                        {
                            logger.Log(0, LogEntry2.Blank, ExceptionMessages.J(exception), new object[0]);
                        }
                    }
                    return null;
                }
                throw;
            }
        }

        private ColumnInfo[] BuildColumnInfo()
        {
            ColumnInfo[] infoArray = new ColumnInfo[valueReaders.Length];
            for (int i = 0; i < infoArray.Length; i++)
            {
                infoArray[i] = valueReaders[i].GetColumnInfo();
            }
            return infoArray;
        }

        /// <summary>
        /// Tries the enumerators held in active for a further row. One that advances goes back to
        /// active; one that has run out is rewound with SetNullable(false), keeping its parsed
        /// data, and is given to pending so it restarts under the advanced outer enumerator.
        /// </summary>
        private bool ResumeActive()
        {
            while (!active.n())
            {
                IColumnDefinitionBuilder enumerator = active.J();
                if (enumerator.IsPrimary())
                {
                    active.o(enumerator);
                    return true;
                }
                enumerator.SetNullable(false);
                pending.o(enumerator);
            }
            return false;
        }

        /// <summary>
        /// Returns true when every enumerator is positioned on a row. Pending enumerators are
        /// advanced and moved to active in turn. If one has no rows, it is rewound and returned to
        /// pending, and ResumeActive tries to advance an enumerator from active instead.
        /// </summary>
        private bool AdvanceEnumerators()
        {
            if (!pending.n() || ResumeActive())
            {
                while (pending.w() > 0)
                {
                    IColumnDefinitionBuilder enumerator = pending.J();
                    if (!enumerator.IsPrimary())
                    {
                        enumerator.SetNullable(false);
                        pending.o(enumerator);
                        return ResumeActive();
                    }
                    active.o(enumerator);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the source forward and then resets every enumerator with SetNullable(true) and
        /// gives it to pending. This also runs when the source has no more rows.
        /// </summary>
        private bool FetchNextRow()
        {
            needsRow = false;
            bool hasRow = resultSet.Next();
            pending.f();
            active.f();
            // Enumerators are handed to pending from the last one to the first.
            for (int i = enumerators.Length - 1; i >= 0; i--)
            {
                enumerators[i].SetNullable(true);
                pending.o(enumerators[i]);
            }
            return hasRow;
        }
    }
}

namespace DataAccess
{
    using EvdeFen.Sql;
    using System;

    /// <summary>
    /// Enumerator that splits the hidden column's text with a delimiter and yields one row per
    /// piece; every declared column reads that same piece.
    /// </summary>
    internal sealed class DelimitedValueEnumerator : IColumnDefinitionBuilder
    {
        private IResultSet resultSet;

        private int columnIndex;

        private SqlCrossApply crossApply;

        private bool loaded;

        private DelimitedValueSequence sequence;

        public DelimitedValueEnumerator(IResultSet source, int column, SqlCrossApply apply)
        {
            resultSet = source;
            columnIndex = column;
            crossApply = apply;
        }

        /// <summary>
        /// With reset true, the text is split again on the next IsPrimary; the position is always
        /// rewound.
        /// </summary>
        public void SetNullable(bool reset)
        {
            if (reset)
            {
                loaded = false;
            }
            if (sequence != null)
            {
                sequence.ResetIndex();
            }
        }

        /// <summary>
        /// Steps back one value; it returns false once the position is before the first value.
        /// </summary>
        public bool IsUnique()
        {
            return ((sequence != null) && sequence.MovePreviousValue());
        }

        public bool IsPrimary()
        {
            if (!loaded)
            {
                Load();
            }
            return ((sequence != null) && sequence.MoveNextValue());
        }

        public string SetDefault(string name)
        {
            if (sequence != null)
            {
                return sequence.GetCurrent(name);
            }
            return null;
        }

        public SqlColumnDefinition BuildDefinition(SqlColumn column)
        {
            return crossApply.GetColumnDef(column);
        }

        public bool ApplyCrossJoin(SqlCrossApply apply)
        {
            return (crossApply == apply);
        }

        /// <summary>
        /// The second function argument is reused as the delimiter, and "," is used when it is
        /// absent or empty.
        /// </summary>
        private string GetDelimiter()
        {
            string delimiter = CrossApplyHelper.GetRootPath(crossApply);
            if (!StringUtil.IsNullOrEmpty(delimiter))
            {
                return delimiter;
            }
            return ",";
        }

        /// <summary>
        /// The text is split every time loading runs; the result of StringUtil.Yd goes straight
        /// into the sequence.
        /// </summary>
        private void Load()
        {
            loaded = true;
            string[] values = StringUtil.Yd((string)resultSet.GetValue(columnIndex), GetDelimiter());
            sequence = new DelimitedValueSequence(values);
        }

        /// <summary>
        /// Position-based cursor over the split values, starting before the first value.
        /// </summary>
        private sealed class DelimitedValueSequence
        {
            private string[] values;

            private int position;

            public DelimitedValueSequence(string[] items)
            {
                // A null array becomes a single null entry, so exactly one row with a null value
                // is produced.
                if (items == null)
                {
                    items = new string[1];
                }
                values = items;
                position = -1;
            }

            public int Count()
            {
                return values.Length;
            }

            public bool MoveNextValue()
            {
                position++;
                return (position < Count());
            }

            public bool MovePreviousValue()
            {
                position--;
                return (position >= 0);
            }

            public void ResetIndex()
            {
                position = -1;
            }

            /// <summary>
            /// The column name is ignored; every column reads the current piece, and null is
            /// returned when the cursor is outside the array.
            /// </summary>
            public string GetCurrent(string name)
            {
                if ((position < 0) || (position >= Count()))
                {
                    return null;
                }
                return values[position];
            }
        }
    }
}

#endregion
