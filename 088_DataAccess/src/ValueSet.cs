/*
 * Ordered collections of distinct subquery values that also act as a single row item. ValueSet
 * keys are IRowItems, ordered and matched by ValueComparer, and every map value is one shared
 * marker object. When the set's data type is 16, non-null keys are replaced by their formatted
 * text, so inserts and lookups compare the same form. RowValueSet holds whole rows and matches
 * them unchanged. ScalarSubQuery reads at most the first row of a one-column subquery and keeps
 * column metadata from that read.
 */
using EvdeFen.Sql;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DataAccess
{
    ///
    /// Defines the single column result set values.
    /// 
    internal class ValueSet : OrderedMap<IRowItem, Object>, IRowItem
    {
        ///
        /// Constructor.
        ///
        ///  column type
        /// evaluation query
        public ValueSet(int dataType, IQueryContext context) : base(new ValueComparer(context))
        {
            this.dataType = dataType;
            this.context = context;
        }

        private int dataType;

        private IQueryContext context;

        /// <summary>
        /// Converts the probe the same way AddValue converts keys, so a lookup matches stored
        /// entries.
        /// </summary>
        public virtual bool ContainsValue(IRowItem item)
        {
            return ContainsKey(ToKey(item));
        }

        private IRowItem ToKey(IRowItem item)
        {
            // Only data type 16 with a non-null item is converted to the evaluator's formatted
            // text; other items are used as given.
            if (dataType == 16 && !item.IsNull())
            {
                item = new TypedValue((Object)context.GetEvaluator(false).FormatValue(item.GetValue()));
            }
            return item;
        }

        /// <summary>
        /// A duplicate under the comparer is ignored, so the first stored key wins.
        /// </summary>
        public void AddValue(IRowItem item) { IRowItem key = ToKey(item); if (!ContainsKey(key)) { Put(key, Marker); } }

        public Object GetValue() { return null; }

        public void SetValue2(Object value) { }

        public void SetOriginalValue(Object value) { }

        /// <summary>
        /// As a row item the set counts as null only when empty; GetValue is always null and the
        /// setters do nothing.
        /// </summary>
        public bool IsNull() { return GetCount() == 0; }

        public int CompareTo(IRowItem other, IQueryContext queryContext) { return 0; }

        public int GetHashPart() { return SessionContext.DataTypeCodes.Multiple.GetCode(); }

        public int GetLength() { return -99; }

        /// <summary>
        /// 値の是非チェック用のダミー値.
        /// IDictionary実装なので、null値を格納できないため、ダミー値を定義
        /// </summary>
        private static Object Marker = new Object();

        /// <summary>
        /// 値を比較するIComparer
        /// </summary>
        public sealed class ValueComparer : IComparer<IRowItem>
        {
            private IQueryContext context;

            public ValueComparer(IQueryContext context)
            {
                this.context = context;
            }

            /// <summary>
            /// Nulls sort before non-null items and two nulls compare equal; for example, a
            /// non-null left with a null right gives int.MaxValue.
            /// </summary>
            public int Compare(IRowItem left, IRowItem right)
            {
                if (!left.IsNull())
                {
                    return (!right.IsNull()) ? left.CompareTo(right, context) : int.MaxValue;
                }
                return (!right.IsNull()) ? -int.MaxValue : 0;
            }
        }
    }

    ///
    /// Defines the multiple column result set rows.
    /// 
    internal sealed class RowValueSet : ValueSet
    {
        ///
        /// Constructor.
        ///
        /// evaluation query
        public RowValueSet(IQueryContext context) : base(-99, context) { }

        /// <summary>
        /// Rows are looked up as given, skipping the type-16 text conversion.
        /// </summary>
        public override bool ContainsValue(IRowItem item) { return ContainsKey(item); }
    }

    /// <summary>
    /// 単一値の副問い合わせ
    /// </summary>
    internal class ScalarSubQuery : SubQueryValueExpression
    {
        private ColumnInfo metadata;

        internal ScalarSubQuery(SqlSubQueryExpression subQuery, String alias, ColumnProvider provider, bool cached, EvaluationContext evaluationContext, IQueryContext queryContext)
            : base(subQuery, alias, provider, cached, true, evaluationContext, queryContext)
        { }

        protected override QueryExpressionBase CreateSubQueryCopy(SqlSubQueryExpression subQuery, String alias, ColumnProvider provider, bool cached, EvaluationContext evaluationContext, IQueryContext queryContext) { return new ScalarSubQuery(subQuery, alias, provider, cached, evaluationContext, queryContext); }

        /// <summary>
        /// Accepts only one column and a rows-affected value of at most 1.
        /// </summary>
        protected override bool ValidateResult(IResultSet result) { return result.GetColumnCount() == 1 && (result.GetRowsAffected() <= 1); }

        protected override IRowItem ReadResult(IResultSet result)
        {
            int dataType = result.GetMetadata()[0].GetDataType();
            metadata = CreateMetaColumn(0, dataType);
            // Only the first row is read, converted to the column's own type; no row yields
            // ConstantOperand.Null.
            return result.Next() ? (IRowItem)new TypedValue(result.GetValue(0, dataType), dataType, GetContext().IsCorrelated()) : ConstantOperand.Null;
        }

        /// <summary>
        /// Resolving evaluates the value at once, without refresh.
        /// </summary>
        public override void Resolve(IQueryContext queryContext) { EvaluateValue(false); }

        /// <summary>
        /// Until a read has stored metadata, the base class's column info is used.
        /// </summary>
        public override ColumnInfo GetColumnInfo(int column, int dataType) { return (metadata == null) ? base.GetColumnInfo(column, dataType) : metadata; }
    }
}
