// The connection's type sizes (ODataConnection2.GetStateManager, QA; RdsConnection's GetPrecisionCalculator), made for
// the connection as DataTypeSizeTable: g, the precision of a value of an engine type (its size when none is declared,
// as InsertCommand sizes the columns of a VALUES list), and GetDisplaySize, the display size of a column of a type and
// size (sys_tablecolumns; 087's DataTypeSizing.GetDisplaySize at the same places: the precision of the type and size),
// a text key column held to the connection's MaxKeyColumnSize as EdmTypeMapper.W holds it.
using EvdeFen.Sql;

namespace ODataProvider {
    internal class PrecisionCalculator {
        protected readonly IDataConnection connection;

        public PrecisionCalculator(IDataConnection connection) {
            this.connection = connection;
        }

        public virtual int g(int dataType) {
            return TypeNameResolver.A(dataType, null, null)[1];
        }

        public virtual int GetDisplaySize(int dataType, int size, bool isKey) {
            int displaySize = TypeNameResolver.K(dataType, size);
            if (isKey && dataType == ColumnInfo.DATA_TYPE_VARCHAR) {
                int max = StringUtil.Tk(connection == null ? null : connection.GetConnectionProperty("MaxKeyColumnSize"), 255);
                displaySize = System.Math.Min(max, displaySize);
            }
            return displaySize;
        }
    }

    internal sealed class DataTypeSizeTable : PrecisionCalculator {
        public DataTypeSizeTable(ODataConnection2 connection) : base(connection) {
        }
    }
}
