/*
 * Passes each non-null value through once per correlating parent row and turns repeats and nulls
 * into the shared null literal. Values already seen are kept in one table per parent-row instance
 * id, or under the shared empty row's id when the parent is absent or not correlated. Visit
 * empties every such table after the base visit, so each pass starts with nothing seen.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Lets through only the first occurrence of each value per source row.
    /// </summary>
    internal class DistinctOperator : SourceWrapper
    {
        /// <summary>
        /// Maps a row instance id to the values already let through for that row; the stored map
        /// values are only the null literal, used as a marker.
        /// </summary>
        private TypedHashtable<int, TypedHashtable<object, object>> seenByRow = new TypedHashtable<int, TypedHashtable<object, object>>();

        private static IComparableValue nullValue = LiteralValue.NullValue;
        private static IRow emptyRow = new TypeList(0);

        public DistinctOperator(EvdeFen.Sql.SqlFormulaColumn column, ICondition condition)
            : base("DISTINCT", condition)
        {
            AddAttached(column);
        }

        public override void ReplaceTerm(ChildNode oldTerm, ChildNode newTerm)
        {
            // A '*' column cannot replace a term; the error names the source.
            if (newTerm != null && newTerm is ColumnNode && StringUtil.NamesEqual(((ColumnNode)newTerm).GetColumnName(), "*"))
            {
                throw new Exception("Incorrect syntax near '*': " + GetSourceName());
            }
            base.ReplaceTerm(oldTerm, newTerm);
        }

        public override void Visit(IQueryContext context)
        {
            base.Visit(context);
            foreach (object seen in seenByRow.Values)
            {
                ((TypedHashtable<object, object>)seen).Clear();
            }
        }

        public override void SetLength(int length)
        {
            if (GetParent() != null)
            {
                GetParent().SetLength(length);
            }
        }

        protected override IComparableValue WrapRow(IComparableValue value)
        {
            if (value == null || value.IsNull())
            {
                return nullValue;
            }

            IRow row = GetParent() != null && GetParent().IsCorrelated() ? ((IResultHandler)GetParent()).Peek() : emptyRow;
            if (!seenByRow.ContainsKey(row.GetInstanceId()))
            {
                seenByRow.Put(row.GetInstanceId(), new TypedHashtable<object, object>());
            }

            TypedHashtable<object, object> seen = seenByRow.Get(row.GetInstanceId());
            // E.g. values 5, 5, 7 under one parent row return 5, null, 7; under another parent row
            // 5 passes again.
            if (seen.ContainsKey(value.GetValue()))
            {
                return nullValue;
            }
            seen.Put(value.GetValue(), nullValue);
            return value;
        }

        protected override IComparableValue WrapRowSource(IComparableValue value)
        {
            return value;
        }
    }
}
