/*
 * Abstract IJoinFactory base; subclasses build a join request body from a column and a row.
 */
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract class ColumnReaderBase : IJoinFactory {
        public abstract IRequestBody CreateJoin(ODataConnection2 conn, ColumnInfo columnInfo, DataRow2 row);

        protected ColumnReaderBase() {
        }
    }
}
