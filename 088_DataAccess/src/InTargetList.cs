/*
 * A value list holding the targets of an IN, created under a parent provider. It always reports
 * itself as grouped. It takes distinctness from the root of its parent chain, and it is single-row
 * when any child link is. It can map its items to expressions of one table, and its empty copy
 * becomes a row set once it holds more than one item.
 */
using EvdeFen.Sql;
using System;

namespace DataAccess
{
    ///
    /// Defines the IN target list.
    /// 
    internal sealed class InTargetList : ValueList
    {
        ///
        /// Constructor.
        ///
        /// the query container
        public InTargetList(ColumnProvider parent) : base("IN(targets)", parent, true) { }

        /// <summary>
        /// Items are returned in order only if every item is a column source whose table alias
        /// matches the given table's alias. The first mismatch returns null, so a partly filled
        /// array is never returned. An empty list yields an empty array.
        /// </summary>
        public SqlExpression[] GetTargetExpressions(SqlTable table)
        {
            SqlExpression[] expressions = new SqlExpression[GetCount()];
            int index = 0;
            using (ItemEnumerator<IRowItem> items = GetItems())
            {
                while (items.MoveNext())
                {
                    IRowItem item = items.Current;
                    if (item is ColumnSource && SqlNames.NamesEqual(((ColumnSource)item).GetTable2().GetAlias(), table.GetAlias()))
                    {
                        expressions[index++] = ((ColumnSource)item).GetMainExpression();
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            return expressions;
        }

        public override bool IsGrouped() { return true; }

        public override bool IsDistinct()
        {
            ColumnProvider root = this;
            // Walks parent links to the top; a list with no parent is never distinct.
            for (; root.GetParent() != null; root = root.GetParent()) { }
            return root != (Object)this && root.IsDistinct();
        }

        public override bool IsSingleRow()
        {
            using (ItemEnumerator<ColumnLink> links = this.GetChildren().GetItems())
            {
                while (links.MoveNext())
                    if (links.Current.IsSingleRow()) return true;
            }
            return false;
        }

        public override IValueSink CreateEmptyCopy(bool deep)
        {
            // Zero or one target keeps the base copy, while two or more need a multi-column
            // RowSet2.
            if (GetCount() <= 1) { return base.CreateEmptyCopy(deep); }
            IValueSink sink = new RowSet2();
            return sink;
        }
    }
}
