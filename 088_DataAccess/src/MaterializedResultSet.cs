/*
 * Exposes a single row read from an ExpressionMap as an IResultSet. The constructor makes one
 * lookup key per column name with CreateKey. LoadRow copies each column's first row out of the
 * map, or a default when the key is absent. Next then yields that row once, and Absolute(-1)
 * rewinds.
 */
using EvdeFen.Sql;

namespace DataAccess {
	internal sealed class MaterializedResultSet : IResultSet {
		 public static ColumnKey CreateKey(IRowItem item) {
			 // Wraps the item in a one-row cursor so it can act as a ColumnKey.
			 RowCursor cursor = ValueList.CreateRowCursor(true, "", null, new int[]{1}, new int[]{1});
			 cursor.InsertRow(item);
			 return cursor;
		 }

		 private ColumnInfo[] columns;
		 private int position = -1;
		 private IRowItem[] values;
		 private ColumnKey[] keys;
		 private bool useZeroDefault;

		 public MaterializedResultSet(ColumnInfo[] columns, ItemList2<string> names, bool useZeroDefault) {
			 this.columns = columns;
			 values = new IRowItem[this.columns.Length];
			 keys = new ColumnKey[this.columns.Length];
			 for (int index = 0; index < this.columns.Length; index++) {
				 // Needs at least one name per column, in column order; each name is wrapped with
				 // type code 16.
				 keys[index] = CreateKey(new TypedValue(names.yG(index), 16, false));
			 }
			 this.useZeroDefault = useZeroDefault;
		 }

		 public void LoadRow(IRowItem row) {
			 ExpressionMap map = (ExpressionMap) row.GetValue();
			 for (int index = 0; index < columns.Length; index++) {
				 if (map.ContainsKey(keys[index])) {
					 values[index] = map.GetValueOrNull(keys[index]).GetRowAt(0);
				 } else {
					 // An absent column gets the zero constant when useZeroDefault is set,
					 // otherwise Null.
					 values[index] = useZeroDefault ? ConstantOperand.ZeroRank11 : ConstantOperand.Null;
				 }
			 }
			 // Rewinds so the next Next call exposes the newly loaded row.
			 position = -1;
		 }

		 public bool Previous() {
			 return false;
		 }

		 /// <summary>
		 /// Starting at -1, the first call moves to 0 and returns true; every later call returns
		 /// false until a rewind.
		 /// </summary>
		 public bool Next() {
			 if (position + 1 > 0) {
				 return false;
			 }
			 position++;
			 return true;
		 }

		 public bool Absolute(int n) {
			 if (n == -1) {
				 position = -1;
				 return true;
			 }
			 return false;
		 }

		 public void Close() {}

		 public ColumnInfo[] GetMetadata() {
			 return columns;
		 }

		 /// <summary>
		 /// Out-of-range indexes give null; before any LoadRow the slots are null too.
		 /// </summary>
		 public object GetValue(int n) {
			 if (n < 0 || n >= columns.Length) {
				 return null;
			 }
			 return values[n];
		 }

		 public object GetValue(int n, int n1) {
			 return GetValue(n);
		 }

		 public int GetColumnCount() {
			 return columns.Length;
		 }

		 public int GetRowsAffected() {
			 return 0;
		 }

		 public void AddNextPageWatcher(INextPageWatcher watcher) {}
	}
}
