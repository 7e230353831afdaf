/*
 * Evaluates a subquery that returns several columns, reading each result row into a RowSet2 of
 * typed values and collecting the rows in a RowValueSet. It reuses the base class's paging helpers
 * (HasRows, SetIndex, SetPending), so an unfinished result can stay open between reads. The rows
 * can be turned into lists of literal expressions, one list per row. The text IN-list form throws.
 */
using EvdeFen.Sql;
using System;

namespace DataAccess
{
    ///
    /// Processes a sub query results multiple columns.
    /// 
    internal class RowListSubQuery : ValueListSubQuery
    {
        ///
        /// Constructor.
        ///
        /// the sub query
        /// the alias
        /// the query execution container
        /// the query as a cache result
        /// the query plan processor
        /// the query evaluation query
        /// the number of columns
        internal RowListSubQuery(SqlSubQueryExpression subQuery, String alias, ColumnProvider provider, bool cached, EvaluationContext evaluationContext, IQueryContext queryContext, int columnCount) : base(subQuery, alias, provider, cached, evaluationContext, queryContext)
        {
            this.columnCount = columnCount;
        }

        /// <summary>
        /// The column count every result must have; copies carry it over.
        /// </summary>
        private int columnCount;

        protected override QueryExpressionBase CreateSubQueryCopy(SqlSubQueryExpression subQuery, String alias, ColumnProvider provider, bool cached, EvaluationContext evaluationContext, IQueryContext queryContext) { return new RowListSubQuery(subQuery, alias, provider, cached, evaluationContext, queryContext, columnCount); }

        /// <summary>
        /// A result whose width differs from the expected count is rejected.
        /// </summary>
        protected override bool ValidateResult(IResultSet result) { return result.GetColumnCount() == columnCount; }

        protected override IRowItem ReadResult(IResultSet result)
        {
            if (result == null) { return null; }
            RowValueSet rows = new RowValueSet(GetContext());
            ColumnInfo[] columns = result.GetMetadata();
            int count = 0;
            bool hasRow = HasRows(result);
            // With fetch-all off and a limit of 2, SetIndex allows counts 0 and 1, so two rows are
            // read. After that the loop stops with hasRow still true if a third row exists, and
            // the result stays positioned on that unread row.
            for (; hasRow && SetIndex(count); hasRow = result.Next())
            {
                count++;
                ColumnKey row = new RowSet2();
                for (int column = 0; column < columns.Length; column++)
                {
                    Object value = result.GetValue(column);
                    // Every column is stored, nulls included, so each row's width equals the
                    // metadata length and positions stay aligned.
                    row.InsertRow(new TypedValue(value, columns[column].GetDataType(), GetContext().IsCorrelated()));
                }
                // A row equal to one already stored under the set's comparer is not added again.
                rows.AddValue(row);
            }
            // Records whether rows remain so the result can be kept open and resumed on the next
            // read.
            SetPending(hasRow, result);
            return rows;
        }

        /// <summary>
        /// The quoted text form covers only single values, so row lists always throw here.
        /// </summary>
        protected override String BuildInList(bool refresh) { throw new ProviderError("Method not supported"); }

        protected override ItemList2<ItemList2<SqlExpression>> BuildValueRows(bool refresh)
        {
            RowValueSet values = (RowValueSet)EvaluateValue(refresh);
            // A null or empty set yields null rather than an empty list.
            if (values == null || values.GetCount() == 0) return null;
            ItemList2<ItemList2<SqlExpression>> rows = new ItemList2<ItemList2<SqlExpression>>();
            foreach (RowCursor row in values.Keys)
            {
                ItemList2<SqlExpression> expressions = new ItemList2<SqlExpression>();
                using (ItemEnumerator<IRowItem> items = row.GetItems())
                {
                    while (items.MoveNext())
                    {
                        IRowItem item = items.Current;
                        // A null column becomes a NULL literal instead of being dropped, so each
                        // expression list keeps the row's column positions.
                        if (item.IsNull())
                        {
                            expressions.Add(new SqlValueExpression(new SqlValue(SqlValueType.NULL, "NULL")));
                        }
                        else
                        {
                            // Non-null values are formatted by the context's evaluator and
                            // inserted as string literals.
                            String text = GetContext().GetEvaluator(false).FormatValue(item.GetValue());
                            expressions.Add(new SqlValueExpression(new SqlValue(SqlValueType.STRING, text)));
                        }
                    }
                }
                rows.Add(expressions);
            }
            return rows;
        }
    }
}
