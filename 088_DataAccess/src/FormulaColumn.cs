/*
 * Adds an accumulator to the function column that groups incoming pairs by key. Each per-row value
 * is an ExpressionMap. Accumulate takes element 0 of the incoming cursor as the key and element 1
 * as the value, and appends the value to a FlaggedRowList created on first use of that key.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {
	internal sealed class FormulaColumn : FunctionColumn {
		 public FormulaColumn(SqlFormulaColumn column, ColumnProvider provider) : base(column, provider) {}

		 protected override Accumulator CreateAccumulator(ColumnLink link, IQueryContext context) {
			 return new FormulaCellBuilder(link.GetColumnInfo(-1, 1), context);
		 }

		private sealed class FormulaCellBuilder : Accumulator {
			 public FormulaCellBuilder(ColumnInfo info, IQueryContext context) : base(info, context) {}

			 /// <summary>
			 /// An index at or past the current row count means a new slot, which gets a fresh,
			 /// empty map.
			 /// </summary>
			 public override SequenceCounter GetOrCreateValue(IRowList rows, int index, bool flag) {
				 SequenceCounter counter = base.GetOrCreateValue(rows, index, flag);
				 if (rows.Count <= index) {
					 ExpressionMap map = new ExpressionMap(GetContext());
					 counter.SetValue2(map);
				 }
				 return counter;
			 }

			 public override IRowItem Accumulate(SequenceCounter counter, IRowItem item, ItemList2<IRowItem> items, int index, bool flag, int offset) {
				 RowCursor cursor = (RowCursor) item;
				 IRowItem keyItem = cursor.GetRowAt(0);
				 IRowItem valueItem = cursor.GetRowAt(1);
				 // The key is built by MaterializedResultSet.CreateKey, the same form
				 // MaterializedResultSet.LoadRow uses to look values up.
				 ColumnKey key = MaterializedResultSet.CreateKey(keyItem);
				 ExpressionMap map = (ExpressionMap) counter.GetValue();
				 ColumnItem entry = map.GetValueOrNull(key);
				 if (entry == null) {
					 entry = new FlaggedRowList(0, true, key);
					 map.AddIfAbsent(key, entry);
				 }
				 entry.InsertRow(valueItem);
				 return counter;
			 }
		}
	}
}
