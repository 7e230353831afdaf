/*
 * Serves query rows from a row source that a subclass supplies, with a zero-based cursor that
 * starts at -1, before the first row. Initialize resolves each statement column to a ColumnInfo,
 * attaches a derived SqlColumnMeta to it and then builds the per-column converters. ReadValue
 * takes the raw text from ReadColumnValue and converts it with those converters. Columns whose
 * metadata has an extension type are instead read by name from a separate data row. One binary
 * column type goes through a lazily created column mapper, whose results are cached per row.
 * RestoreState and Close reset the cursor and that cache.
 */
namespace DataAccess {
    using System;
    using System.IO;
    using EvdeFen.Sql;

    internal abstract partial class BaseResultSet : PagedResultSetBase {
        protected internal SqlStatement Statement;
        protected internal SqlTable Table;
        protected internal SqlCollection<SqlColumn> Columns;
        protected internal string[] ColumnNames;
        protected internal ColumnResolver ColumnResolver;
        /// <summary>
        /// Zero-based index of the current row in the source; -1 means before the first row, and
        /// ReadValue refuses to read there.
        /// </summary>
        protected internal int CurrentRow;
        /// <summary>
        /// When true, DirectResultSet.ReloadSource leaves the previous line reader alone instead of
        /// calling SkipLine on it.
        /// </summary>
        protected internal bool KeepSource;
        private int rowsAffected;
        private IColumnMapper columnMapper;
        private StreamWrapper binaryStream;
        /// <summary>
        /// Row whose binary values are held in cachedValues; after the cursor moves, the next
        /// binary read replaces the array.
        /// </summary>
        private int cachedRow;
        private int cachedColumn;
        /// <summary>
        /// One slot per column: a byte array once read, DBNull.Value when the mapper gave null, or
        /// null when not yet read on this row.
        /// </summary>
        private object[] cachedValues;
        /// <summary>
        /// Row read by name for the columns that have an entry in ColumnNames.
        /// </summary>
        private ConnectionProperties2 dataRow;

        public abstract override int GetRowTotal();

        internal abstract void ReloadSource(object p0);

        protected internal abstract string ReadColumnValue(int p0);

        /// <summary>
        /// A null statement leaves Table and Columns null, so BuildColumns later creates an empty
        /// column array.
        /// </summary>
        protected internal BaseResultSet(IConnectionHost a, SqlStatement b) : base(a, null) {
            this.Statement = b;
            if (b != null) {
                this.Table = b.GetTable();
                this.Columns = b.GetColumns();
            } else {
                this.Table = null;
                this.Columns = null;
            }

            // -1 marks each counter and cache position as unset; GetRowsAffected reports -1 until
            // SetRowsAffected is called.
            this.rowsAffected = -1;
            this.CurrentRow = -1;
            this.cachedRow = -1;
            this.cachedColumn = -1;
            this.ColumnNames = null;
        }

        /// <summary>
        /// The resolver must exist before BuildColumns, which calls it, and BuildColumnConverters
        /// works on the columns array that BuildColumns fills. A resolver set earlier through
        /// SetColumnResolver is kept; otherwise a StatementColumnResolver is created with the
        /// FlexibleSchema option, false when unset.
        /// </summary>
        public virtual void Initialize(KeyValueMap<string, ColumnInfoCollection> a) {

            if (ColumnResolver == null) {
                this.ColumnResolver = new StatementColumnResolver(this.owner, this.Statement, a, this.owner.GetBoolOption(DbOptions.FlexibleSchema, false));
            }

            this.BuildColumns(this.Columns);
            base.BuildColumnConverters();
        }

        public void SetKeepSource(bool a) {
            this.KeepSource = a;
        }

        public void SetRowsAffected(int a) {
            this.rowsAffected = a;
        }

        public void SetColumnResolver(ColumnResolver a) {
            this.ColumnResolver = a;
        }

        /// <summary>
        /// ColumnNames is built once, on the first call, from the SqlColumnMeta that BuildColumns
        /// attached during Initialize; later data rows reuse it.
        /// </summary>
        public void SetDataRow(ConnectionProperties2 a) {
            this.dataRow = a;
            if (this.ColumnNames == null) {
                this.BuildColumnNames();
            }
        }

        /// <summary>
        /// Returns null; ListResultSet overrides it to capture its rows and mappings.
        /// </summary>
        public virtual object SaveState() {
            return null;
        }

        /// <summary>
        /// Ignores its argument, puts the cursor back before the first row and drops the cached
        /// binary values; subclasses call it after swapping in a new source.
        /// </summary>
        public virtual void RestoreState(object a) {
            this.CurrentRow = -1;
            this.binaryStream = null;
            this.cachedRow = -1;
            this.cachedColumn = -1;
            this.cachedValues = null;
        }

        /// <summary>
        /// Stops at row 0: Previous never moves the cursor back to -1.
        /// </summary>
        public override bool Previous() {
            if (this.CurrentRow > 0) {
                this.CurrentRow--;
                return true;
            }
            return false;
        }

        /// <summary>
        /// With 3 rows the cursor goes from -1 to 0, 1 and 2 over three true results; the fourth
        /// call returns false and leaves it at 2.
        /// </summary>
        public override bool Next() {
            int rowTotal = GetRowTotal();
            if (logger != null)
                logger.Log(6, LogEntry2.SqlResultSet, "QueryRS.Cursor: {0} of {1}", this.CurrentRow + 1, rowTotal);

            if (this.CurrentRow < rowTotal - 1) {
                this.CurrentRow++;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts -1, the position before the first row, up to the last row index; any other value
        /// throws ProviderException rather than returning false.
        /// </summary>
        public override bool Absolute(int a) {
            var vC = GetRowTotal();
            if (a >= -1 && a < vC) {
                this.CurrentRow = a;
                return true;
            } else {
                throw new ProviderException("QueryResultSet", ErrorFactory.a("Index out of range: The index must be between 1 and {0}.", new Object[] {
                    0,
                    vC
                }));
            }
        }

        /// <summary>
        /// Drops the statement, columns, data row and resolver, and releases the binary stream and
        /// cache before the base class closes.
        /// </summary>
        public override void Close() {
            this.Statement = null;
            this.Table = null;
            this.Columns = null;
            this.rowsAffected = -1;
            this.CurrentRow = -1;
            this.dataRow = null;
            this.ColumnResolver = null;
            this.ReleaseStream();
            base.Close();
        }

        /// <summary>
        /// -99 tells ReadValue to use the column's own data type; -1 leaves the scale unset so it
        /// is taken from the column where needed.
        /// </summary>
        public override object GetValue(int a) {
            return this.ReadValue(a, -99, -1);
        }

        public override object GetValue(int a, int b) {
            return this.ReadValue(a, b, -1);
        }

        public override int GetRowsAffected() {
            return this.rowsAffected;
        }

        public override int GetRow() {
            return this.CurrentRow;
        }

        /// <summary>
        /// Only columns whose metadata has a non-empty ExtensionType get a name; the rest stay null
        /// and are read through ReadColumnValue.
        /// </summary>
        private void BuildColumnNames() {
            int a = this.Columns.Size();
            this.ColumnNames = new String[a];
            for (int b = 0; b < this.Columns.Size(); b++) {
                SqlColumnMeta d = this.Columns.Get(b).GetMetadata();
                if (!StringUtil.IsNullOrEmpty(d.ExtensionType)) {
                    this.ColumnNames[b] = d.GetInfo().GetColumnName();
                }
            }
        }

        /// <summary>
        /// Every column must resolve, otherwise an error naming its alias, or its column name when
        /// it has no alias, is thrown. An empty table name gives null for both table name and table
        /// alias. Otherwise the alias comes from the column's own table, then from the statement's
        /// table, and falls back to the table name when neither table exists.
        /// </summary>
        private void BuildColumns(SqlCollection<SqlColumn> a) {
            int b = (a == null) ? 0 : a.Size();
            this.columns = new ColumnInfo[b];
            for (int d = 0; d < b; d++) {
                SqlColumn e = a.Get(d);
                ColumnInfo g = this.ColumnResolver.Resolve(this.Table, e);
                if (g == null) {
                    throw ErrorFactory.Y("", "The column '{0}' was not found.", e.HasAlias() ? e.GetAlias() : e.GetColumnName());
                }
                String h = g.GetTableName();
                String j;
                if (StringUtil.IsNullOrEmpty(h)) {
                    h = null;
                    j = null;
                } else {
                    SqlTable k = e.GetTable();
                    if (k == null) {
                        k = this.Statement.GetTable();
                    }
                    j = ((k == null) ? h : k.GetAlias());
                }
                // The ColumnInfo is stored by position, and the derived SqlColumnMeta is attached
                // to the statement column, where BuildColumnNames and ListResultSet.BuildMappings
                // read it.
                this.columns[d] = MetaInfo.CreateFrom(d, h, j, g.GetColumnName(), e.GetAlias(), g);
                e.SetMetadata(this.CreateColumnMeta(e, this.columns[d]));
            }

        }

        /// <summary>
        /// OriginalName is set by rules applied in order, each later one overriding the earlier. It
        /// starts as the resolved column name, then becomes the internal column name when
        /// UseInternalName is on. A column that is not a SqlGeneralColumn then takes its lowercased
        /// alias, or an empty string without one. With SourceResolvesAliases on, any column with an
        /// alias takes it lowercased. A non-general column aliased Total thus ends up as total.
        /// </summary>
        private SqlColumnMeta CreateColumnMeta(SqlColumn a, ColumnInfo b) {
            SqlColumnMeta d = new SqlColumnMeta(b);
            d.OriginalName = d.GetInfo().GetColumnName();
            String e = a.GetAlias();
            if (StringUtil.IsNullOrEmpty(d.OriginalName))
                d.OriginalName = "";
            if (StringUtil.IsNullOrEmpty(e))
                e = "";
            e = e.ToLower();
            String g = d.GetInfo().GetExtraInfo("extension");
            if (!StringUtil.IsNullOrEmpty(g))
                d.ExtensionType = g;
            String h = d.GetInfo().GetTableName();
            // Without a resolved table name, the statement's table name is used for the
            // internal-name check.
            if (StringUtil.IsNullOrEmpty(h) && this.Table != null)
                h = this.Table.GetName();
            if (this.owner != null && !StringUtil.IsNullOrEmpty(h)
                && this.owner.GetBoolOption(DbOptions.UseInternalName, false) && !TypeNames.i(h)) {
                String j = b.GetExtraInfo("internalcolumnname");
                if (!StringUtil.IsNullOrEmpty(j))
                    d.OriginalName = j;
            }
            if (!(a is SqlGeneralColumn)) {
                d.OriginalName = e;
            }
            if (this.owner.GetBoolOption(DbOptions.SourceResolvesAliases, false) && this.Table != null
                && !TypeNames.i(this.Table.GetName()) && a.HasAlias()) {
                d.OriginalName = e;
            }
            return d;
        }

        /// <summary>
        /// b is the requested data type, -99 for the column's own; d is the scale, -1 when unset.
        /// </summary>
        private Object ReadValue(int a, int b, int d) {
            if (this.CurrentRow == -1)
                throw new ProviderException("CBaseResultSet", ErrorFactory.a("You must iterate through the result set and check for the next row before reading from it.", Array.Empty<object>()));
            ColumnInfo e = null;
            if (b == -99) {
                e = this.columns[a];
                b = e.GetDataType();
            }
            // For these three data types a missing scale is taken from the column metadata.
            if (b == 7 || b == 8 || b == 15) {
                if (d == -1) {
                    if (e == null) {
                        e = this.columns[a];
                    }
                    d = e.GetScale();
                }
            }
            // A named column skips conversion and returns whatever the data row holds under that
            // name.
            if (this.ColumnNames != null) {
                String h;
                if (!StringUtil.IsNullOrEmpty(h = this.ColumnNames[a])) {
                    return this.dataRow.GetValue(h);
                }
            }
            String g = this.ReadColumnValue(a);
            if (e == null) {
                e = this.columns[a];
            }
            // The value goes through ReadBinaryValue only when the requested and the column data
            // type are both 1, the binary type is 3 and a mapper is configured.
            if (b == 1 && e.GetDataType() == 1 && e.GetBinaryDataType() == 3 && this.GetColumnMapper() != null) {
                return this.ReadBinaryValue(this.GetColumnMapper(), e, a, g);
            }
            try {
                return this.converters[a].rN(g, b, d);
            }
            catch (Exception m) {
                TextBuffer n = new TextBuffer();
                if (this.hideCustomerData) {
                    n.Append("Error obtaining value for column '" + e.GetColumnName() + "'. ");
                } else {
                    n.Append("Error obtaining value '" + g + "' for column '" + e.GetColumnName() + "'. ");
                }
                n.Append("Failed to convert  to datatype: '" + TypeNames.f(b) + "'. The original datatype of the column is: '" + TypeNames.f(e.GetDataType()) + "'.");
                if (!this.hideCustomerData) {
                    n.Append(" Original Exception: " + StringUtil.sw(m));
                }
                if (this.IsColumnIgnored(b)) {
                    if (logger != null) {
                        logger.Log(0, LogEntry2.SqlTransaction, n.ToString());
                    }
                    return null;
                } else if (this.hideCustomerData) {
                    throw new ProviderException("", n.ToString());
                } else {
                    throw new ProviderException("", n.ToString(), m);
                }
            }
        }

        /// <summary>
        /// Mapped values are cached for the current row, so reading the same binary column twice
        /// maps it only once.
        /// </summary>
        private Object ReadBinaryValue(IColumnMapper a, ColumnInfo b, int d, String e) {
            Object g = null;
            // A new row, or no cache yet, starts a fresh array sized to the column count.
            if (this.cachedValues == null || this.cachedRow != this.GetRow()) {
                this.cachedValues = new Object[this.GetColumnCount()];
            } else {
                g = this.cachedValues[d];
                if (g is byte[]) {
                    return g;
                }
                // DBNull.Value records that the mapper returned null, so null is returned without
                // mapping again.
                if (g == DBNull.Value) {
                    return null;
                }
            }
            ConnectionProperties2 h = ReaderFactory.CreateReader();
            h.SetAttribute("Value", e);
            // The mapper runs only when the owner is a ProviderConnection; otherwise g stays null
            // and DBNull.Value is cached.
            if (this.owner is ProviderConnection) {
                g = a.MapColumn((ProviderConnection) this.owner, b, h);
            }
            this.cachedRow = this.GetRow();
            this.cachedColumn = d;
            // The stream is copied into memory in 1024-byte chunks and then closed; a 2500-byte
            // stream is read as 1024, 1024 and 452 bytes before Read returns 0.
            if (g != null) {
                MemoryStream j = new MemoryStream();
                StreamWrapper k = (StreamWrapper) g;
                Byte[] m = new Byte[1024];
                int n;
                while ((n = k.Read(m, 0, 1024)) > 0) {
                    j.Write(m, 0, n);
                }
                k.CloseStream();
                g = j.ToArray();
            }
            this.cachedValues[d] = (g == null) ? DBNull.Value : g;
            return g;
        }

        /// <summary>
        /// A failure while closing the stream is swallowed and the field is cleared regardless; the
        /// binary cache is reset as well.
        /// </summary>
        private void ReleaseStream() {
            if (this.binaryStream != null) {
                try {
                    this.binaryStream.CloseStream();
                } catch (Exception) {
                } finally {
                    this.binaryStream = null;
                }
            }

            this.cachedRow = -1;
            this.cachedColumn = -1;
            this.cachedValues = null;
        }

        /// <summary>
        /// The mapper type comes from the BinaryDataOperation option and is created with its
        /// parameterless constructor on first use; while that option is null nothing is stored, so
        /// each call checks it again.
        /// </summary>
        private IColumnMapper GetColumnMapper() {
            if (this.columnMapper == null) {
                Type a;
                if ((a = (Type) this.owner.GetDbOption(DbOptions.BinaryDataOperation)) != null) {
                    this.columnMapper = (IColumnMapper) Activator.CreateInstance(a);
                }
            }
            return this.columnMapper;
        }
    }
}
