/*
 * Gives tables whose name ends in '#DUMMY' a built-in result of one row and one column, 'id'
 * holding the string "1", so ExecutePushed can answer them without a provider. Next succeeds once
 * after construction and once after each Absolute(-1), which is the only position Absolute
 * accepts.
 */
using System;

namespace SqlFunctions
{
    internal class DummyResultSet : EvdeFen.Sql.IResultSet
    {
        private int position = -1;
        private object[] rows;
        private EvdeFen.Sql.ColumnInfo[] columns;

        private DummyResultSet()
        {        
            rows = new object[ 1 ];
            rows[ 0 ] = new object[]{"1"};
            columns = new EvdeFen.Sql.ColumnInfo[ 1 ];
            columns[ 0 ] = EvdeFen.Sql.MetaInfo.CreateFrom(0, 
                "#DUMMY",
                "#DUMMY",
                "id",
                "id", 
        new EvdeFen.Sql.ColumnInfo("id", 16, 0));
        }

        public static DummyResultSet Create()
        {
            return new DummyResultSet();
        }

        public static bool IsDummyTable(EvdeFen.Sql.SqlTable qtable)
        {
            return IsDummyName(qtable.GetName());
        }

        public static bool IsDummyName(string name)
        {
            return name != null && name.EndsWith("#DUMMY");
        }

        public static EvdeFen.Sql.IResultSet CreateDummy()
        {
            return Create();
        }

        public bool Previous() {
            return false;
        }
    
        public bool Next() {
            // position goes from -1 to 0 on the first call and returns true; the next call moves
            // to 1, and every later call returns false.
            return 0 == ++position;
        }
    
        public bool Absolute(int position) {
            if (position == -1) {
                this.position = -1;
                return true;
            } else {
                return false;
            }
        }
    
        public void Close() {
        }
    
        public EvdeFen.Sql.ColumnInfo[] GetMetadata() {
            return columns;
        }
    
        public object GetValue(int column) {
            // Out-of-range columns give null; any in-range read returns the single row, even
            // before Next or after it has run out.
            if (column < 0 || column >= GetColumnCount()) return null;
            return ((object[])rows[ 0 ])[ column ];
        }
    
        /// <summary>
        /// The parent index is ignored.
        /// </summary>
        public object GetValue(int column, int parent) {
            if (column < 0 || column >= GetColumnCount()) return null;
            return ((object[])rows[ 0 ])[ column ];
        }
    
        public int GetColumnCount() {
            return columns.Length;
        }
    
        public int GetRowsAffected() {
            return -1;
        }

        public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher np)
        {
		}
    }
}
