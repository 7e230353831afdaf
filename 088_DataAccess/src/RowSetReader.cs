/*
 * Serves the rows of a ColumnMap through the ResultReader contract: the constructor captures the
 * name index, row list, count, aliases and column names, MoveNext moves a cursor starting at -1,
 * and the accessors read the current row, treating ExplicitNullMarker.O as a null value. A null
 * ColumnMap yields a reader with no rows and null name arrays.
 */
namespace DataAccess {
    using System;
    using System.IO;
    using EvdeFen.Sql;
    internal sealed class RowSetReader : ResultReader {
        private ItemList2<ConnectionProperties2> rows;
        private ColumnIndex nameIndex;
        private int position;
        private ConnectionProperties2 current;
        private int rowCount;
        private string[] columnNames;
        private string[] columnAliases;

        public RowSetReader(ColumnMap a) {
            // Starting at -1 makes the first MoveNext land on row 0.
            this.position = -1;
            this.rowCount = 0;
            if (a != null) {
                this.nameIndex = a.GetNameIndex();
                this.rows = a.GetRows();
                this.rowCount = this.rows.tG();

                ItemList2<string> captions = a.GetAliases();
                // Aliases stay null unless the map supplies at least one.
                if ((captions != null) && (captions.tG() > 0)) {
                    this.columnAliases = captions.T();
                }
                EvdeFen.Sql.ColumnInfo[] cols = a.GetColumns();
                int len = cols.Length;
                this.columnNames = new string[len];
                for (int i = 0; i < len; i++) {
                    this.columnNames[i] = cols[i].GetColumnName();
                }
            }
        }

        /// <summary>
        /// Tries the name as given, then lowercased; -1 when neither is indexed or there is no
        /// index.
        /// </summary>
        public override int GetOrdinal(string a) {
            if (this.nameIndex == null) {
                return -1;
            }
            if (this.nameIndex.ContainsKey(a)) {
                return (int) this.nameIndex.T(a);
            }
            a = a.ToLower();
            if (this.nameIndex.ContainsKey(a)) {
                return (int) this.nameIndex.T(a);
            }
            return -1;
        }

        public override bool MoveNext() {
            // position keeps growing past the end, so every call after the last row returns false.
            this.position++;
            if (this.position < this.rowCount) {
                this.current = rows.yG(this.position);
                return true;
            }
            return false;
        }

        public override string[] GetColumnNames() {
            return columnNames;
        }

        public override string[] GetColumnAliases() {
            return columnAliases;
        }

        public override int GetRowCount() {
            return this.rowCount;
        }

        public override bool IsNull(int a) {
            if (this.current != null) {
                string xorState = current.dL(a);
                // The marker is compared by reference; a null value reports not null.
                if (ExplicitNullMarker.O == (object) xorState) {
                    return true;
                } else if (null==xorState) {
                    return false;
                }
                return true;
            }
            return true;
        }

        public override string GetString(int a) {
            if (this.current != null) {
                object xorState = this.current.dL(a);
                // The marker becomes null; any other value is cast to string, so a non-string
                // value throws InvalidCastException.
                if (ExplicitNullMarker.O == xorState) {
                    return null;
                }
                return (string) xorState;
            }
            return null;
        }

        public override int GetBytes(int a, byte[] b, int d, int e) {
            if (current != null) {
                object obj;
                // With a name index, the value comes from the row under a MirorelItemView, which
                // current must then be.
                if (this.nameIndex != null) {
                    obj = ((MirorelItemView)current).GetRow().R().f(a);
                } else {
                    obj = this.current.dL(a);
                }
                // -1 is returned for the marker, for non-stream values and before the first row.
                if (ExplicitNullMarker.O == obj) {
                    return -1;
                }
                if (obj is StreamWrapper) {
                    try {
                        // Otherwise the result of StreamWrapper.Read for b, d and e is returned;
                        // an IOException is rethrown as ProviderException carrying the original.
                        return ((StreamWrapper) obj).Read(b, d, e);
                    } catch (IOException ex) {
                        throw new ProviderException("", StringUtil.sw(ex), ex);
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Drops the index and rows, after which GetOrdinal returns -1; the column name arrays and
        /// the current row are kept.
        /// </summary>
        public override void Close() {
            this.nameIndex = null;
            this.rows = null;
        }
    }
}
