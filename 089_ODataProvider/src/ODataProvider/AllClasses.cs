/*
 * Reads database metadata and query results for two SQL back ends and reshapes them into the
 * library's column, key, table and procedure records. RowReader sits under both providers: it
 * loads a data reader or a schema DataTable into memory, and the providers walk its rows with Read
 * and the typed getters. SingleStoreProvider builds on DataAccessBase. It marks primary key
 * columns from SHOW KEYS, builds CREATE TABLE statements through RebuildOptionsDialect, and builds
 * upserts with ON DUPLICATE KEY UPDATE. SqlAnywhereProvider builds on SqlDataAccessBase. It drops
 * the catalog argument, reads keys from the sys catalog tables, and returns the shared
 * SqlAnywhereInfo as its settings.
 */
namespace ODataProvider
{
    /// <summary>
    /// Cursor over a DataTable held in memory. Values are looked up by column name, or by a 1-based
    /// column position, in the current row. Every getter falls back to a caller-supplied default
    /// when the column cannot be resolved.
    /// </summary>
    internal class RowReader
    {
        private System.Data.DataTable table;
        /// <summary>
        /// Column names in the order of table.Columns. Name lookup searches this list, and
        /// positional lookup checks its range against it, so it must match the table it was built
        /// from.
        /// </summary>
        private ItemList2<string> columnNames;
        /// <summary>
        /// Starts before the first row, so the first Read moves to row 0. Any getter called while
        /// it is still -1 indexes Rows[-1], and the DataRowCollection indexer throws.
        /// </summary>
        private int rowIndex = -1;

        /// <summary>
        /// Copies the whole result into memory up front. The providers can then read rows after the
        /// source reader and its command are gone.
        /// </summary>
        public RowReader(System.Data.Common.DbDataReader reader)
        {
            table = new System.Data.DataTable();
            try
            {
                // DataTable.Load can raise ConstraintException while it applies keys inferred from
                // the reader's schema. That exception is caught here, so construction goes on with
                // the table as Load left it.
                table.Load((System.Data.IDataReader)reader);
            }
            catch (System.Data.ConstraintException)
            {
            }
            // Runs after Load, because the columns only exist once the load has created them.
            InitColumnNames();
            // The source reader is closed and disposed here, inside the constructor. Callers must
            // not use it afterwards, and the RowReader's own Close has nothing left to release.
            reader.Close();
            reader.Dispose();
        }

        /// <summary>
        /// Uses the given table as it is, with no Load and nothing to close. The providers use this
        /// for the results of SchemaProvider.GetSchema. Changes made to the table after
        /// construction show through, except for new columns, because columnNames is captured once.
        /// </summary>
        public RowReader(System.Data.DataTable source)
        {
            table = source;
            InitColumnNames();
        }

        private void InitColumnNames()
        {
            columnNames = new ItemList2<string>();
            foreach (System.Data.DataColumn column in table.Columns)
            {
                columnNames.Add(column.ColumnName);
            }
        }

        /// <summary>
        /// Moves forward first and then tests. With 2 rows the calls return true (row 0), true (row
        /// 1), then false with rowIndex at 2. Calling Read again only pushes the index further past
        /// the end.
        /// </summary>
        public bool Read()
        {
            rowIndex++;
            return rowIndex < table.Rows.Count;
        }

        /// <summary>
        /// Empty because the constructor already closed the source reader. The providers still call
        /// it in their finally blocks.
        /// </summary>
        public void Close()
        {
        }

        public string GetString(string name)
        {
            return GetStringOrDefault(name, null);
        }

        /// <summary>
        /// Resolves the name first, so a spelling that only matches through StringUtil.Tw still
        /// finds the column. When resolution yields no name, the row is never touched and
        /// defaultValue comes back.
        /// </summary>
        public string GetStringOrDefault(string name, string defaultValue)
        {
            name = ResolveColumnName(name);
            if (StringUtil.Nm(name))
            {
                return defaultValue;
            }
            // Needs a current row: Read must have returned true since construction. Converting the
            // raw cell to a string, and deciding when the default applies to a present but empty
            // cell, is left to ChangeCaptureAccess.vv.
            return ChangeCaptureAccess.vv(table.Rows[rowIndex][name], defaultValue);
        }

        public bool GetBool(string name)
        {
            // The plain getters differ from the OrDefault forms only in the default they pass:
            // null for strings, false for bools, and -1 for ints and shorts.
            return GetBoolOrDefault(name, false);
        }

        public bool GetBoolOrDefault(string name, bool defaultValue)
        {
            name = ResolveColumnName(name);
            if (StringUtil.Nm(name))
            {
                return defaultValue;
            }
            return ChangeCaptureAccess.vm(table.Rows[rowIndex][name], defaultValue);
        }

        public int GetInt(string name)
        {
            return GetIntOrDefault(name, -1);
        }

        public int GetIntOrDefault(string name, int defaultValue)
        {
            name = ResolveColumnName(name);
            if (StringUtil.Nm(name))
            {
                return defaultValue;
            }
            // Same path as the string getter, with the cell handed to ChangeCaptureAccess.W along
            // with the int default.
            return ChangeCaptureAccess.W(table.Rows[rowIndex][name], defaultValue);
        }

        public short GetShort(string name)
        {
            return GetShortOrDefault(name, (short)(-1));
        }

        public short GetShortOrDefault(string name, short defaultValue)
        {
            name = ResolveColumnName(name);
            if (StringUtil.Nm(name))
            {
                return defaultValue;
            }
            // Used for the KeySeq columns of the key queries. Those columns do resolve, so the -1
            // default only appears when a name fails to resolve.
            return ChangeCaptureAccess.K(table.Rows[rowIndex][name], defaultValue);
        }

        public string GetStringAt(int position)
        {
            return GetStringAtOrDefault(position, (string)null);
        }

        /// <summary>
        /// Positions are 1-based here, unlike the DataTable's own indexer. A position outside
        /// 1..columnNames.Ux() returns defaultValue without reading the row.
        /// </summary>
        public string GetStringAtOrDefault(int position, string defaultValue)
        {
            if (this.IsOutOfRange(position))
            {
                return defaultValue;
            }

            // Turns the 1-based position into the DataTable's 0-based column index: position 1
            // reads column 0, and position 3 reads column 2.
            position--;
            return ChangeCaptureAccess.vv(table.Rows[rowIndex][position], defaultValue);
        }

        public bool GetBoolAt(int position)
        {
            return this.GetBoolAtOrDefault(position, false);
        }

        public bool GetBoolAtOrDefault(int position, bool defaultValue)
        {
            if (this.IsOutOfRange(position))
            {
                return defaultValue;
            }

            position--;
            // Same range check and shift as the string form, with ChangeCaptureAccess.vm doing the
            // bool conversion.
            return ChangeCaptureAccess.vm(table.Rows[rowIndex][position], defaultValue);
        }

        public int GetIntAt(int position)
        {
            return this.GetIntAtOrDefault(position, -1);
        }

        public int GetIntAtOrDefault(int position, int defaultValue)
        {
            if (this.IsOutOfRange(position))
            {
                return defaultValue;
            }

            position--;
            return ChangeCaptureAccess.W(table.Rows[rowIndex][position], defaultValue);
        }

        /// <summary>
        /// Hands out the reader's own list, not a copy. Adding or removing entries changes how
        /// later name and position lookups resolve.
        /// </summary>
        public ItemList2<string> GetColumnNames()
        {
            return columnNames;
        }

        /// <summary>
        /// Returns the column's name as stored, so the DataRow indexer gets a key that exists. Null
        /// means no column matched, and every caller turns that into its default.
        /// </summary>
        private string ResolveColumnName(string name)
        {
            if (columnNames == null || StringUtil.Nm(name))
            {
                return null;
            }
            // An exact match is tried first. This avoids the linear scan when callers pass the
            // name exactly as the table spells it.
            if (columnNames.Contains(name))
            {
                return name;
            }
            // Fallback scan in column order. The first entry accepted by StringUtil.Tw wins, so
            // when two columns both match, the earlier one shadows the later.
            for (int index = 0; index < columnNames.Ux(); index++)
            {
                if (StringUtil.Tw(columnNames.VI(index), name))
                {
                    return columnNames.VI(index);
                }
            }
            return null;
        }

        private bool IsOutOfRange(int position)
        {
            // With three columns this accepts 1, 2 and 3, and rejects 0, negative values and 4.
            return position <= 0 || position > columnNames.Ux();
        }
    }

}
namespace ODataProvider
{
    /// <summary>
    /// SingleStore access layered on DataAccessBase. It adds primary key detection, its own CREATE
    /// TABLE rendering, a fixed type map and an upsert built on ON DUPLICATE KEY UPDATE.
    /// </summary>
    internal class SingleStoreProvider : DataAccessBase
    {
        public SingleStoreProvider(EvdeFen.Sql.IDataConnection connection)
            : base(connection)
        {
        }

        public override ConnectionOptions CreateOptions()
        {
            // Takes the options the base class builds and changes only T.
            ConnectionOptions options = base.CreateOptions();
            options.T = true;
            return options;
        }

        public override void Connect()
        {
            base.Connect();
        }

        /// <summary>
        /// The base column list carries no key flag here. Each PRIMARY column named in SHOW KEYS is rebuilt
        /// with the key argument set to true, and every other field is copied unchanged.
        /// </summary>
        public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
        {
            EvdeFen.Sql.ColumnInfo[] columns = base.GetColumns(catalog, schema, table, column);
            // The table reference is built from catalog, schema and table with SqlTable's builder,
            // then passed through bD before it is placed after SHOW KEYS FROM.
            string sql = "SHOW KEYS FROM " + bD(EvdeFen.Sql.SqlTable.CreateBuilder(catalog, schema, table).Build());
            // The statement carries no parameters, so nothing in it is bound. Values only enter
            // through the built table reference.
            RowReader reader = this.u(sql, (EvdeFen.Sql.QueryParameterCollection)null);
            // SHOW KEYS lists every index, not only the primary key, so only columns of the
            // PRIMARY index get flagged.
            while (reader.Read())
            {
                if (!StringUtil.TL(reader.GetString("KEY_NAME"), "PRIMARY"))
                {
                    continue;
                }
                string keyColumn = reader.GetString("COLUMN_NAME");
                // Compares each PRIMARY row against every column, with no early exit. Any column
                // whose name StringUtil.TL accepts for that key column is replaced.
                for (int index = 0; index < columns.Length; index++)
                {
                    EvdeFen.Sql.ColumnInfo info = columns[index];
                    if (StringUtil.TL(keyColumn, info.GetColumnName()))
                    {
                        // ColumnInfo is rebuilt, not changed in place. The argument list must stay
                        // in step with CreateFrom's signature: only the key flag (the literal
                        // true) differs from the original.
                        columns[index] = EvdeFen.Sql.ColumnInfo.CreateFrom(info, info.GetOrdinal(), info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableAlias(), info.GetColumnName(), info.GetColumnAlias(), info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), true, info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference());
                    }
                }
            }
            // The same array the base returned, with key columns swapped in. If no row names
            // PRIMARY, it comes back exactly as the base built it.
            return columns;
        }

        public override string GetProviderName()
        {
            return "SingleStore";
        }

        public override string GetDataAccessName()
        {
            return "SingleStoreDataAccess";
        }

        protected internal override ProviderResult GetSettings(string database, string schema, KeyValueMap<string, string> settings)
        {
            // The arguments are not consulted, so every database and schema gets the same result.
            // The provider string is the one IsSingleStoreProvider accepts.
            return ProviderResult.o("System.Data.CData.SingleStore");
        }

        /// <summary>
        /// Only CREATE TABLE statements take the SingleStore-specific path. Every other statement
        /// kind goes to the base builder unchanged.
        /// </summary>
        public override string BuildStatement(EvdeFen.Sql.SqlStatement statement)
        {
            if (statement is EvdeFen.Sql.SqlCreateTableStatement)
            {
                EvdeFen.Sql.SqlParser parser = new EvdeFen.Sql.SqlParser(statement);
                // The parser over the statement is handed to b through Modify only when b is set.
                // Otherwise the statement is built as given.
                if (b != null)
                {
                    b.Modify(parser);
                }
                // The same aow options go to both the dialect and the builder. Subqueries built
                // through RebuildOptionsDialect.BuildSubQuery therefore use the options the
                // top-level build uses, or the MySQL defaults when aow is null.
                EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder((EvdeFen.Sql.Dialect)new RebuildOptionsDialect(aow));

                builder.SetBuildOptions(aow);
                return builder.Build(statement);
            }
            return base.BuildStatement(statement);
        }

        protected internal override string ExecuteUnsupported(KeyValueMap<string, string> parameters)
        {
            // Always throws. No parameter combination is carried out on this provider.
            throw new ConnectorException("SingleStore", "The SingleStore could not invoked this method.");
        }

        /// <summary>
        /// Builds a fresh list on each call, in a fixed order that later lookups see. Several
        /// entries share an H value and differ in U, A or i: VARCHAR appears as VARCHAR({0}) with U
        /// 255 and as LONGTEXT with U int.MaxValue.
        /// </summary>
        protected internal override ObjectList CreateTypeMappings()
        {
            ObjectList mappings = new ObjectList();
            TypeMapping varcharType = new TypeMapping();
            varcharType.D = "VARCHAR";
            varcharType.V = 16;
            varcharType.U = 255;
            varcharType.W = "VARCHAR({0})";
            varcharType.J = "length";
            varcharType.H = "VARCHAR";
            varcharType.A = false;
            varcharType.Q = true;
            varcharType.C = null;
            varcharType.l = null;

            mappings.Add((object)varcharType);
            // The second VARCHAR entry. It renders as a plain LONGTEXT with no placeholder, has U
            // set to int.MaxValue, and sets A to true where the bounded entry above sets false.
            TypeMapping longTextType = new TypeMapping();
            longTextType.D = "LONGTEXT";
            longTextType.V = 16;
            longTextType.U = int.MaxValue;
            longTextType.W = "LONGTEXT";
            longTextType.J = null;
            longTextType.H = "VARCHAR";
            longTextType.A = true;
            longTextType.Q = true;
            longTextType.C = null;
            longTextType.l = null;

            mappings.Add((object)longTextType);
            TypeMapping charType = new TypeMapping();
            charType.D = "CHAR";
            charType.V = 23;
            charType.U = 255;
            charType.W = "CHAR({0})";
            charType.J = "length";
            charType.H = "CHAR";
            charType.A = false;
            charType.Q = true;
            charType.C = null;
            charType.l = null;

            mappings.Add((object)charType);
            // The CHAR counterpart of the LONGTEXT entry. It is the only entry in this list before
            // the unsigned types that also sets i, here to 16, matching the V of the two VARCHAR
            // entries.
            TypeMapping longCharType = new TypeMapping();
            longCharType.D = "LONGTEXT";
            longCharType.i = 16;
            longCharType.V = 23;
            longCharType.U = int.MaxValue;
            longCharType.W = "LONGTEXT";
            longCharType.J = null;
            longCharType.H = "CHAR";
            longCharType.A = true;
            longCharType.Q = true;
            longCharType.C = null;
            longCharType.l = null;

            mappings.Add((object)longCharType);
            TypeMapping bitType = new TypeMapping();
            bitType.D = "BIT";
            bitType.V = 3;
            bitType.U = 5;
            bitType.W = "BIT";
            bitType.J = null;
            bitType.H = "BIT";
            bitType.A = true;
            bitType.Q = true;
            bitType.C = null;
            bitType.l = null;

            mappings.Add((object)bitType);
            // BINARY and VARBINARY both render as LONGBLOB with U at int.MaxValue. The two entries
            // differ only in H.
            TypeMapping binaryType = new TypeMapping();
            binaryType.D = "LONGBLOB";
            binaryType.V = 1;
            binaryType.U = int.MaxValue;
            binaryType.W = "LONGBLOB";
            binaryType.J = null;
            binaryType.H = "BINARY";
            binaryType.A = true;
            binaryType.Q = true;
            binaryType.C = null;
            binaryType.l = null;

            mappings.Add((object)binaryType);
            TypeMapping varBinaryType = new TypeMapping();
            varBinaryType.D = "LONGBLOB";
            varBinaryType.V = 1;
            varBinaryType.U = int.MaxValue;
            varBinaryType.W = "LONGBLOB";
            varBinaryType.J = null;
            varBinaryType.H = "VARBINARY";
            varBinaryType.A = true;
            varBinaryType.Q = true;
            varBinaryType.C = null;
            varBinaryType.l = null;

            mappings.Add((object)varBinaryType);
            TypeMapping bigIntType = new TypeMapping();
            bigIntType.D = "BIGINT";
            bigIntType.V = 12;
            bigIntType.U = 19;
            bigIntType.W = "BIGINT";
            bigIntType.J = null;
            bigIntType.H = "BIGINT";
            bigIntType.A = true;
            bigIntType.Q = true;
            bigIntType.C = null;
            bigIntType.l = null;

            mappings.Add((object)bigIntType);
            TypeMapping intType = new TypeMapping();
            intType.D = "INT";
            intType.V = 11;
            intType.U = 10;
            intType.W = "INT";
            intType.J = null;
            intType.H = "INTEGER";
            intType.A = true;
            intType.Q = true;
            intType.C = null;
            intType.l = null;

            mappings.Add((object)intType);
            TypeMapping smallIntType = new TypeMapping();
            smallIntType.D = "SMALLINT";
            smallIntType.V = 10;
            smallIntType.U = 5;
            smallIntType.W = "SMALLINT";
            smallIntType.J = null;
            smallIntType.H = "SMALLINT";
            smallIntType.A = true;
            smallIntType.Q = true;
            smallIntType.C = null;
            smallIntType.l = null;

            mappings.Add((object)smallIntType);
            TypeMapping floatType = new TypeMapping();
            floatType.D = "FLOAT";
            floatType.V = 15;
            floatType.U = 24;
            floatType.W = "FLOAT";
            floatType.J = null;
            floatType.H = "FLOAT";
            floatType.A = true;
            floatType.Q = true;
            floatType.C = null;
            floatType.l = null;

            mappings.Add((object)floatType);
            TypeMapping doubleType = new TypeMapping();
            doubleType.D = "DOUBLE";
            doubleType.V = 8;
            doubleType.U = 53;
            doubleType.W = "DOUBLE";
            doubleType.J = null;
            doubleType.H = "DOUBLE";
            doubleType.A = true;
            doubleType.Q = true;
            doubleType.C = null;
            doubleType.l = null;

            mappings.Add((object)doubleType);
            // The one entry with two placeholders in W and both C and l set ("30" and "0"). It is
            // also the only one besides the UUID entry with Q false.
            TypeMapping decimalType = new TypeMapping();
            decimalType.D = "DECIMAL";
            decimalType.V = 7;
            decimalType.U = 65;
            decimalType.W = "DECIMAL({0}, {1})";
            decimalType.J = "precision, scale";
            decimalType.H = "DECIMAL";
            decimalType.A = true;
            decimalType.Q = false;
            decimalType.C = "30";
            decimalType.l = "0";

            mappings.Add((object)decimalType);
            TypeMapping dateType = new TypeMapping();
            dateType.D = "DATE";
            dateType.V = 5;
            dateType.U = 3;
            dateType.W = "DATE";
            dateType.J = null;
            dateType.H = "DATE";
            dateType.A = true;
            dateType.Q = true;
            dateType.C = null;
            dateType.l = null;

            mappings.Add((object)dateType);
            TypeMapping timeType = new TypeMapping();
            timeType.D = "TIME";
            timeType.V = 17;
            timeType.U = 5;
            timeType.W = "TIME";
            timeType.J = null;
            timeType.H = "TIME";
            timeType.A = true;
            timeType.Q = true;
            timeType.C = null;
            timeType.l = null;

            mappings.Add((object)timeType);
            TypeMapping dateTimeType = new TypeMapping();
            dateTimeType.D = "DATETIME";
            dateTimeType.V = 6;
            dateTimeType.U = 6;
            dateTimeType.W = "DATETIME({0})";
            dateTimeType.J = "precision";
            dateTimeType.H = "TIMESTAMP";
            dateTimeType.A = true;
            dateTimeType.Q = true;
            dateTimeType.C = null;
            dateTimeType.l = null;
            // DATETIME takes a single {0} placeholder named in J. It is the only mapping in this
            // list that fills aqy.
            dateTimeType.aqy = new string[1]
            {
                "DATETIME"
            };

            mappings.Add((object)dateTimeType);
            // The four unsigned entries use V values above 1000 and set i to 2, 10, 11 and 12 in
            // turn. Those i values equal the V values of entries earlier in the list: BIT's 3 is
            // the exception, and 2 matches no earlier V.
            TypeMapping unsignedTinyIntType = new TypeMapping();
            unsignedTinyIntType.D = "UNSIGNED TINYINT";
            unsignedTinyIntType.V = 1002;
            unsignedTinyIntType.i = 2;
            unsignedTinyIntType.U = 3;
            unsignedTinyIntType.W = "UNSIGNED TINYINT";
            unsignedTinyIntType.J = null;
            unsignedTinyIntType.H = "UNSIGNED TINYINT";
            unsignedTinyIntType.A = true;
            unsignedTinyIntType.Q = true;
            unsignedTinyIntType.C = null;
            unsignedTinyIntType.l = null;

            mappings.Add((object)unsignedTinyIntType);
            TypeMapping unsignedSmallIntType = new TypeMapping();
            unsignedSmallIntType.D = "UNSIGNED SMALLINT";
            unsignedSmallIntType.V = 1010;
            unsignedSmallIntType.i = 10;
            unsignedSmallIntType.U = 5;
            unsignedSmallIntType.W = "UNSIGNED SMALLINT";
            unsignedSmallIntType.J = null;
            unsignedSmallIntType.H = "UNSIGNED SMALLINT";
            unsignedSmallIntType.A = true;
            unsignedSmallIntType.Q = true;
            unsignedSmallIntType.C = null;
            unsignedSmallIntType.l = null;

            mappings.Add((object)unsignedSmallIntType);
            TypeMapping unsignedIntType = new TypeMapping();
            unsignedIntType.D = "UNSIGNED INT";
            unsignedIntType.V = 1011;
            unsignedIntType.i = 11;
            unsignedIntType.U = 10;
            unsignedIntType.W = "UNSIGNED INT";
            unsignedIntType.J = null;
            unsignedIntType.H = "UNSIGNED INTEGER";
            unsignedIntType.A = true;
            unsignedIntType.Q = true;
            unsignedIntType.C = null;
            unsignedIntType.l = null;

            mappings.Add((object)unsignedIntType);
            TypeMapping unsignedBigIntType = new TypeMapping();
            unsignedBigIntType.D = "UNSIGNED BIGINT";
            unsignedBigIntType.V = 1012;
            unsignedBigIntType.i = 12;
            unsignedBigIntType.U = 19;
            unsignedBigIntType.W = "UNSIGNED BIGINT";
            unsignedBigIntType.J = null;
            unsignedBigIntType.H = "UNSIGNED BIGINT";
            unsignedBigIntType.A = true;
            unsignedBigIntType.Q = true;
            unsignedBigIntType.C = null;
            unsignedBigIntType.l = null;

            mappings.Add((object)unsignedBigIntType);
            // UUID values map to a fixed VARCHAR(36), with both A and Q false.
            TypeMapping uuidType = new TypeMapping();
            uuidType.D = "VARCHAR(36)";
            uuidType.V = 9;
            uuidType.U = 36;
            uuidType.W = "VARCHAR(36)";
            uuidType.J = null;
            uuidType.H = "UUID";
            uuidType.A = false;
            uuidType.Q = false;
            uuidType.C = null;
            uuidType.l = null;

            mappings.Add((object)uuidType);

            return mappings;
        }

        /// <summary>
        /// Builds one INSERT ... SELECT that copies every column of sourceTable into targetTable.
        /// On a duplicate key, each column, key columns included, is overwritten with the incoming
        /// value through VALUES(column).
        /// </summary>
        protected internal override string BuildUpsertStatement(string targetTable, string sourceTable, ItemList2<string> columns, int[] keyIndexes)
        {
            SqlStringBuilder selectList = new SqlStringBuilder();
            SqlStringBuilder updateList = new SqlStringBuilder();
            for (int index = 0; index < columns.Ux(); index++)
            {
                string column = columns.VI(index);
                // The comma goes into both lists together, so selectList and updateList always
                // hold the same number of entries, in column order.
                if (updateList.W() > 0)
                {
                    selectList.OGI(",");
                    updateList.OGI(",");
                }
                selectList.OGI(Ou(column));
                // Each column name passes through Ou on both sides of the assignment. A column
                // Name produces Ou(Name)=VALUES(Ou(Name)).
                updateList.OGI(Ou(column)).OGI("=").OGI("VALUES(").OGI(Ou(column)).OGI(")");
            }
            // targetTable and sourceTable are concatenated as given, so callers must pass names
            // that are already valid SQL. The SELECT takes columns by position, so the column
            // order must match the target table.
            return "INSERT INTO " + targetTable + " SELECT " + selectList.ToString() + " FROM " + sourceTable + " AS B ON DUPLICATE KEY UPDATE " + updateList.ToString();
        }

        public static bool IsSingleStoreProvider(string providerName)
        {
            // Accepts only names for which StringUtil.Tw holds against the string GetSettings
            // reports.
            return !StringUtil.Nm(providerName) && StringUtil.Tw(providerName, "System.Data.CData.SingleStore");
        }
    }
    /// <summary>
    /// Dialect that carries its own RebuildOptions. Nested queries are then built with the same
    /// options as the statement that contains them.
    /// </summary>
    internal sealed class RebuildOptionsDialect : EvdeFen.Sql.Dialect
    {
        private EvdeFen.Sql.RebuildOptions options;

        public RebuildOptionsDialect(EvdeFen.Sql.RebuildOptions source)
        {
            // A null source selects a clone of RebuildOptions.MySQL. The field is therefore never
            // null after construction.
            if (source == null)
            {
                options = EvdeFen.Sql.RebuildOptions.MySQL.Clone();
                return;
            }
            options = source.Clone();
        }

        public override string BuildSubQuery(EvdeFen.Sql.SqlQueryStatement query)
        {
            // Passes this instance as the dialect. Any deeper subquery comes back through this
            // method with the same options.
            EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder((EvdeFen.Sql.Dialect)this);

            builder.SetBuildOptions(options);
            builder.SetStatement(query);
            return builder.Build();
        }
    }
}
namespace ODataProvider
{
    /// <summary>
    /// SQL Anywhere access layered on SqlDataAccessBase. It ignores catalogs, reads columns, tables
    /// and procedures through SchemaProvider.GetSchema, and reads primary and foreign keys with
    /// queries over the sys catalog tables.
    /// </summary>
    internal class SqlAnywhereProvider : SqlDataAccessBase
    {
        public SqlAnywhereProvider(EvdeFen.Sql.IDataConnection connection) : base(connection)
        {
        }
        public override ConnectionOptions CreateOptions()
        {
            ConnectionOptions options = base.CreateOptions();
            // As in the SingleStore provider, the only change to the base options is setting T.
            options.T = true;
            return options;
        }

        public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
        {
            // The catalog argument is discarded, so every call lists the same schemas: each user
            // name in sys.sysuser, with a NULL catalog.
            catalog = null;
            MY();
            return this.d(this.u("SELECT user_name as TABLE_SCHEMA, NULL as TABLE_CATALOG FROM sys.sysuser", (EvdeFen.Sql.QueryParameterCollection)null), catalog);
        }

        /// <summary>
        /// Looks up the table's primary keys first, then reads the Columns schema. Both go to p,
        /// which can then flag the key columns.
        /// </summary>
        public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
        {
            // Catalog is forced to null before logging and key lookup. Only schema and table,
            // after passing through Z, reach the queries.
            catalog = null;
            schema = Z(schema);
            table = Z(table);
            MY();
            v(StringUtil.rd("Invoking getColumns({0}, {1}, {2})", new string[3] {catalog, schema, table}), ChangeCaptureAccess.ann);
            EvdeFen.Sql.PrimaryKeyInfo[] primaryKeys = GetPrimaryKeys(catalog, schema, table);
            ItemList2<string> keyColumns = new ItemList2<string>();
            RowReader reader;
            // When GetPrimaryKeys returns null, the key list stays empty and p receives no key
            // columns.
            if (primaryKeys != null)
            {
                foreach (EvdeFen.Sql.PrimaryKeyInfo key in primaryKeys)
                {
                    keyColumns.Add(key.GetColumnName());
                }
            }
            // The restriction array holds schema then table in that order. A null entry leaves
            // that restriction open.
            reader = new RowReader(SchemaProvider.GetSchema("Columns", new string[2] {schema, table}));
            return p(reader, keyColumns, catalog, schema, table);
        }

        public override EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table, string[] types)
        {
            // Drops the catalog and hands everything else to the base listing.
            catalog = null;
            return base.GetTables(catalog, schema, table, types);
        }

        public override EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            catalog = null;
            MY();
            v(StringUtil.rd("Invoking getProcedures({0}, {1}, {2})", new string[3] {catalog, schema, procedure}), ChangeCaptureAccess.ano);
            // Only the schema goes into the restriction. Filtering by procedure name is left to I,
            // which receives the procedure argument.
            RowReader reader = new RowReader(SchemaProvider.GetSchema("Procedures", new string[1] {schema}));
            return I(reader, catalog, schema, procedure);
        }

        public override EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            catalog = null;
            MY();
            v(StringUtil.rd("Invoking getProcedureParameters({0}, {1}, {2})", new string[3] {catalog, schema, procedure}), ChangeCaptureAccess.ano);
            // Restricts by schema and procedure, in that order, and passes the rows to K for
            // building the parameter records.
            RowReader reader = new RowReader(SchemaProvider.GetSchema("ProcedureParameters", new string[2] {schema, procedure}));
            return this.K(reader, catalog, schema, procedure);
        }

        public override EvdeFen.Sql.SpInfo[] GetFunctions(string catalog, string schema, string function)
        {
            // No functions are reported, and GetFunctionParameters below likewise returns nothing,
            // whatever the arguments.
            return new EvdeFen.Sql.SpInfo[0];
        }

        public override EvdeFen.Sql.SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string function)
        {
            return new EvdeFen.Sql.SpParameterInfo[0];
        }

        public override EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
        {
            // The catalog is not cleared here, but LoadPrimaryKeys never uses it: the query always
            // reports a NULL catalog.
            MY();
            v(StringUtil.rd("Invoking getPrimaryKeys({0}, {1}, {2})", new string[3] {catalog, schema, table}), ChangeCaptureAccess.ano);
            return this.LoadPrimaryKeys(catalog, schema, table);
        }

        public override EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int direction)
        {
            MY();
            // The int direction goes through string.Concat so it can sit in the string array used
            // for the log message.
            v(StringUtil.rd("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[4] {catalog, schema, table, string.Concat((object)direction)}), ChangeCaptureAccess.ano);
            return LoadForeignKeys(catalog, schema, table, direction);
        }

        protected internal override EvdeFen.Sql.TableInfo[] GetTableInfos(string catalog, string schema, bool baseTables)
        {
            // The third restriction selects base tables ("BASE") or views ("VIEW"). The second
            // restriction is left null so it does not filter.
            RowReader reader = new RowReader(SchemaProvider.GetSchema("Tables", new string[3] {schema, null, baseTables ? "BASE" : "VIEW"}));
            return B(reader, catalog, schema, baseTables);
        }

        protected internal override SqlNameNormalizer CreateTableFilter()
        {
            return new SqlNameNormalizer(this, false, true);
        }

        protected internal override ProviderResult GetSettings(string database, string schema, KeyValueMap<string, string> settings)
        {
            // Ignores its arguments and returns the one static SqlAnywhereInfo shared by every
            // instance.
            return DefaultSettings;
        }

        protected internal override int GetTypeCode(string typeName)
        {
            // A "bit" type name gets 3, the same V value the bit mapping in CreateTypeMappings
            // carries. Other names go to the base lookup.
            if (StringUtil.TL(typeName, "bit"))
            {
                return 3;
            }
            return base.GetTypeCode(typeName);
        }

        protected internal override System.Data.DbType MapDbType(System.Data.DbType type)
        {
            // Together with ConvertValue below, this sends booleans to the server as integers.
            // Boolean parameters become Int32 and true/false become 1/0.
            if (type == System.Data.DbType.Boolean)
            {
                return System.Data.DbType.Int32;
            }
            return type;
        }

        public override object ConvertValue(object value, int dataType, int length)
        {
            if (value is bool)
            {
                // The boxed bool becomes the int 1 or 0 before the base conversion sees it, so
                // dataType and length play no part for bools.
                return (bool)value ? 1 : 0;
            }
            return base.ConvertValue(value, dataType, length);
        }

        public override string GetDataAccessName()
        {
            return "SQLAnywhereDataAccess";
        }

        /// <summary>
        /// Builds the SQL Anywhere type list. The date and time entries depend on the server's
        /// major version.
        /// </summary>
        protected internal override ObjectList CreateTypeMappings()
        {
            ObjectList mappings = new ObjectList();
            // Stays 0 when the version lookup throws. The else branch below then applies, as it
            // does for a real major version of 8 or lower.
            int majorVersion = 0;
            TypeMapping nvarcharType, ntextType, ncharType, ncharTextType, bitType, binaryType, varBinaryType, bigIntType, intType, smallIntType, floatType, doubleType, decimalType, dateTimeType;
            try
            {
                majorVersion = o().a;
            }
            catch (System.Exception ex)
            {
                // A failed version lookup is logged and swallowed, so building the type map never
                // fails for this reason.
                this.y(ChangeCaptureAccess.ann, "[Sql Server] Retrieveing server version is failed. Error:{0}", new object[1] {StringUtil.CJ(ex)});
            }
            nvarcharType = new TypeMapping();
            nvarcharType.D = "nvarchar";
            nvarcharType.V = 16;
            nvarcharType.U = 32767;
            nvarcharType.W = "nvarchar({0})";
            nvarcharType.J = "length";
            nvarcharType.H = "VARCHAR";
            nvarcharType.A = false;
            nvarcharType.Q = true;
            nvarcharType.C = null;
            nvarcharType.l = null;

            mappings.Add((object)nvarcharType);
            ntextType = new TypeMapping();
            ntextType.D = "ntext";
            ntextType.V = 16;
            ntextType.U = int.MaxValue;
            ntextType.W = "ntext";
            ntextType.J = null;
            ntextType.H = "VARCHAR";
            ntextType.A = true;
            ntextType.Q = true;
            ntextType.C = null;
            ntextType.l = null;

            mappings.Add((object)ntextType);
            ncharType = new TypeMapping();
            ncharType.D = "nchar";
            ncharType.V = 23;
            ncharType.U = 32767;
            ncharType.W = "nchar({0})";
            ncharType.J = "length";
            ncharType.H = "CHAR";
            ncharType.A = false;
            ncharType.Q = true;
            ncharType.C = null;
            ncharType.l = null;

            mappings.Add((object)ncharType);
            ncharTextType = new TypeMapping();
            ncharTextType.D = "ntext";
            ncharTextType.i = 16;
            ncharTextType.V = 23;
            ncharTextType.U = int.MaxValue;
            ncharTextType.W = "ntext";
            ncharTextType.J = null;
            ncharTextType.H = "CHAR";
            ncharTextType.A = true;
            ncharTextType.Q = true;
            ncharTextType.C = null;
            ncharTextType.l = null;

            mappings.Add((object)ncharTextType);
            bitType = new TypeMapping();
            bitType.D = "bit";
            bitType.V = 3;
            bitType.U = 1;
            bitType.W = "bit";
            bitType.J = null;
            bitType.H = "BIT";
            bitType.A = true;
            bitType.Q = true;
            bitType.C = null;
            bitType.l = null;
            bitType.aqy = new string[1] {"bit"};

            mappings.Add((object)bitType);
            binaryType = new TypeMapping();
            binaryType.D = "binary";
            binaryType.V = 1;
            binaryType.U = 32767;
            binaryType.W = "binary({0})";
            binaryType.J = "length";
            binaryType.H = "BINARY";
            binaryType.A = false;
            binaryType.Q = true;
            binaryType.C = null;
            binaryType.l = null;
            binaryType.aqy = new string[2] {"image", "binary"};

            mappings.Add((object)binaryType);
            varBinaryType = new TypeMapping();
            varBinaryType.D = "varbinary";
            varBinaryType.V = 1;
            varBinaryType.U = 32767;
            varBinaryType.W = "varbinary({0})";
            varBinaryType.J = "length";
            varBinaryType.H = "VARBINARY";
            varBinaryType.A = false;
            varBinaryType.Q = true;
            varBinaryType.C = null;
            varBinaryType.l = null;
            varBinaryType.aqy = new string[2] {"image", "varbinary"};

            mappings.Add((object)varBinaryType);
            bigIntType = new TypeMapping();
            bigIntType.D = "bigint";
            bigIntType.V = 12;
            bigIntType.U = 19;
            bigIntType.W = "bigint";
            bigIntType.J = null;
            bigIntType.H = "BIGINT";
            bigIntType.A = true;
            bigIntType.Q = true;
            bigIntType.C = null;
            bigIntType.l = null;
            bigIntType.aqy = new string[1] {"bigint"};

            mappings.Add((object)bigIntType);
            intType = new TypeMapping();
            intType.D = "int";
            intType.V = 11;
            intType.U = 10;
            intType.W = "int";
            intType.J = null;
            intType.H = "INTEGER";
            intType.A = true;
            intType.Q = true;
            intType.C = null;
            intType.l = null;
            intType.aqy = new string[1] {"int"};

            mappings.Add((object)intType);
            smallIntType = new TypeMapping();
            smallIntType.D = "smallint";
            smallIntType.V = 10;
            smallIntType.U = 5;
            smallIntType.W = "smallint";
            smallIntType.J = null;
            smallIntType.H = "SMALLINT";
            smallIntType.A = true;
            smallIntType.Q = true;
            smallIntType.C = null;
            smallIntType.l = null;
            smallIntType.aqy = new string[1] {"smallint"};

            mappings.Add((object)smallIntType);
            floatType = new TypeMapping();
            floatType.D = "float";
            floatType.V = 15;
            floatType.U = 24;
            floatType.W = "float({0})";
            floatType.J = "precision";
            floatType.H = "FLOAT";
            floatType.A = true;
            floatType.Q = true;
            floatType.C = null;
            floatType.l = null;
            floatType.aqy = new string[1] {"float"};

            mappings.Add((object)floatType);
            doubleType = new TypeMapping();
            // Both float entries render through "float({0})" with precision as the argument. They
            // differ in U (24 against 53), in H, and in the aqy name ("float" against "double").
            doubleType.D = "float";
            doubleType.V = 8;
            doubleType.U = 53;
            doubleType.W = "float({0})";
            doubleType.J = "precision";
            doubleType.H = "DOUBLE";
            doubleType.A = true;
            doubleType.Q = true;
            doubleType.C = null;
            doubleType.l = null;
            doubleType.aqy = new string[1] {"double"};

            mappings.Add((object)doubleType);
            decimalType = new TypeMapping();
            decimalType.D = "decimal";
            decimalType.V = 7;
            decimalType.U = 38;
            decimalType.W = "decimal({0},{1})";
            decimalType.J = "precision, scale";
            decimalType.H = "DECIMAL";
            decimalType.A = true;
            decimalType.Q = false;
            decimalType.C = "38";
            decimalType.l = "0";
            decimalType.aqy = new string[3] {"decimal", "money", "numeric"};

            mappings.Add((object)decimalType);
            // Example: a major version of 9 adds the separate date and time entries. Versions of 8
            // or lower, or a failed lookup, add datetime entries under the DATE and TIME names
            // instead.
            if (majorVersion > 8)
            {
                TypeMapping dateType = new TypeMapping();
                dateType.D = "date";
                dateType.V = 5;
                dateType.U = 3;
                dateType.W = "date";
                dateType.J = null;
                dateType.H = "DATE";
                dateType.A = true;
                dateType.Q = true;
                dateType.C = null;
                dateType.l = null;
                dateType.aqy = new string[1] {"date"};

                mappings.Add((object)dateType);
                TypeMapping timeType = new TypeMapping();
                timeType.D = "time";
                timeType.V = 17;
                timeType.U = 5;
                timeType.W = "time";
                timeType.J = null;
                timeType.H = "TIME";
                timeType.A = true;
                timeType.Q = true;
                timeType.C = null;
                timeType.l = null;
                timeType.aqy = new string[1] {"time"};

                mappings.Add((object)timeType);
            }
            else
            {
                // Keeps H "DATE" and the aqy name "date" while rendering as datetime. Callers
                // asking for a date still find an entry on older servers.
                TypeMapping dateAsDateTimeType = new TypeMapping();
                dateAsDateTimeType.D = "datetime";
                dateAsDateTimeType.V = 5;
                dateAsDateTimeType.U = 3;
                dateAsDateTimeType.W = "datetime";
                dateAsDateTimeType.J = null;
                dateAsDateTimeType.H = "DATE";
                dateAsDateTimeType.A = true;
                dateAsDateTimeType.Q = true;
                dateAsDateTimeType.C = null;
                dateAsDateTimeType.l = null;
                dateAsDateTimeType.aqy = new string[1] {"date"};

                mappings.Add((object)dateAsDateTimeType);
                TypeMapping timeAsDateTimeType = new TypeMapping();
                timeAsDateTimeType.D = "datetime";
                timeAsDateTimeType.V = 17;
                timeAsDateTimeType.U = 5;
                timeAsDateTimeType.W = "datetime";
                timeAsDateTimeType.J = null;
                timeAsDateTimeType.H = "TIME";
                timeAsDateTimeType.A = true;
                timeAsDateTimeType.Q = true;
                timeAsDateTimeType.C = null;
                timeAsDateTimeType.l = null;
                timeAsDateTimeType.aqy = new string[1] {"time"};

                mappings.Add((object)timeAsDateTimeType);
            }
            // Added after either branch, so the list always ends with the datetime entry for
            // TIMESTAMP.
            dateTimeType = new TypeMapping();
            dateTimeType.D = "datetime";
            dateTimeType.V = 6;
            dateTimeType.U = 8;
            dateTimeType.W = "datetime";
            dateTimeType.J = null;
            dateTimeType.H = "TIMESTAMP";
            dateTimeType.A = true;
            dateTimeType.Q = true;
            dateTimeType.C = null;
            dateTimeType.l = null;
            dateTimeType.aqy = new string[1] {"datetime"};

            mappings.Add((object)dateTimeType);
            return mappings;
        }

        /// <summary>
        /// Reads primary key columns from sys.sysidxcol and its joined tables, filtered by schema
        /// and table when those are given. Each row becomes one PrimaryKeyInfo.
        /// </summary>
        protected internal EvdeFen.Sql.PrimaryKeyInfo[] LoadPrimaryKeys(string catalog, string schema, string table)
        {
            ItemList2<EvdeFen.Sql.PrimaryKeyInfo> keys = new ItemList2<EvdeFen.Sql.PrimaryKeyInfo>();
            try
            {
                SqlStringBuilder sql = new SqlStringBuilder();
                EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
                // The filters start with AND because the fixed query put in through nz already
                // ends in a WHERE clause (idx.index_category = 1).
                if (schema != null)
                {
                    sql.OGI(" AND ");
                    sql.OGI(" u.user_name = ?");
                    // The placeholders are positional, so parameters must be added in the same
                    // order as the ? marks: schema first, then table.
                    parameters.Add(new EvdeFen.Sql.QueryParameter("schema", (object)schema));
                }
                if (table != null)
                {
                    sql.OGI(" AND ");
                    sql.OGI(" t.table_name = ?");
                    parameters.Add(new EvdeFen.Sql.QueryParameter("table", (object)table));
                }

                // KeySeq is i.sequence + 1, so a column at sequence 0 reports 1. CatalogName is
                // always NULL, which is why the catalog argument is never used.
                sql.nz(0, "SELECT (i.sequence + 1) as KeySeq, c.column_name as ColumnName, t.table_name as TableName, idx.index_name as KeyName, u.user_name as SchemaName, NULL as CatalogName\nFROM \nsys.sysidxcol as i \nleft join sys.SYSTABCOL c on i.column_id = c.column_id and i.table_id = c.table_id \nleft join sys.SYSTAB t on c.table_id = t.table_id \nleft join sys.sysidx idx on i.table_id = idx.table_id and i.index_id = idx.index_id \nleft join sys.sysuser u on t.creator = u.user_id\nwhere idx.index_category = 1");
                RowReader reader = null;
                try
                {
                    reader = this.u(sql.ToString(), parameters);
                    while (reader.Read())
                    {
                        // Every column name read here is an alias defined in the query above.
                        // Renaming an alias there without changing it here makes the getter fall
                        // back to its default.
                        EvdeFen.Sql.PrimaryKeyInfo key = new EvdeFen.Sql.PrimaryKeyInfo(reader.GetShort("KeySeq"), reader.GetString("KeyName"), reader.GetString("CatalogName"), reader.GetString("SchemaName"), reader.GetString("TableName"), reader.GetString("ColumnName"), null);
                        keys.Add(key);
                    }
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure in building, running or reading the query becomes a
                // ConnectorException whose message comes from ExceptionFormatter.N. The reader has
                // been closed in the finally block by then.
                throw new ConnectorException("RealDbDataAccess", ExceptionFormatter.N(ex));
            }
            v(string.Concat((object)"Success getPrimaryKeyInfos. Count:", (object)keys.Ux()), ChangeCaptureAccess.ano);
            return keys.K(typeof(EvdeFen.Sql.PrimaryKeyInfo));
        }

        /// <summary>
        /// Reads foreign key column pairs from sys.SYSFKEY and the index, table, column and user
        /// tables joined to it. Each row becomes one ForeignKeyInfo.
        /// </summary>
        protected internal EvdeFen.Sql.ForeignKeyInfo[] LoadForeignKeys(string catalog, string schema, string table, int direction)
        {
            ItemList2<EvdeFen.Sql.ForeignKeyInfo> keys = new ItemList2<EvdeFen.Sql.ForeignKeyInfo>();
            try
            {
                SqlStringBuilder sql = new SqlStringBuilder();
                EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
                string schemaColumn = "";
                string tableColumn = "";
                // Direction 1 filters on the referencing side (uf and tf). Any other value filters
                // on the referenced side (up and tp).
                if (direction == 1)
                {
                    schemaColumn = "uf.user_name";
                    tableColumn = "tf.table_name";
                }
                else
                {
                    schemaColumn = "up.user_name";
                    tableColumn = "tp.table_name";
                }
                if (schema != null)
                {
                    // Unlike the primary key query, the fixed text has no WHERE, so the first
                    // filter opens one. Example: with schema and table both given, the filters
                    // read " WHERE  <schema column> = ? AND  <table column> = ?".
                    if (sql.W() == 0)
                    {
                        sql.OGI(" WHERE ");
                    }
                    else
                    {
                        sql.OGI(" AND ");
                    }
                    sql.OGI(" ").OGI(schemaColumn).OGI(" = ?");
                    parameters.Add(new EvdeFen.Sql.QueryParameter("schema", (object)schema));
                }
                if (table != null)
                {
                    if (sql.W() == 0)
                    {
                        sql.OGI(" WHERE ");
                    }
                    else
                    {
                        sql.OGI(" AND ");
                    }
                    sql.OGI(" ").OGI(tableColumn).OGI(" = ?");
                    parameters.Add(new EvdeFen.Sql.QueryParameter("table", (object)table));
                }

                // Each row pairs the referencing column (cf) with the referenced column (cp). The
                // two index joins give the foreign and primary key names.
                sql.nz(0, "SELECT (i.sequence + 1) as KeySeq, idx.index_name as ForeignKeyName, idxp.index_name as PrimaryKeyName, NULL as CatalogName, uf.user_name as SchemaName, tf.table_name as TableName, cf.column_name as ColumnName, \nNULL as ReferencedCatalogName, up.user_name as ReferencedSchemaName, tp.table_name as ReferencedTableName,  cp.column_name as ReferencedColumnName\nFROM \nsys.SYSFKEY as f\nright join sys.sysidxcol as i on f.foreign_index_id = i.index_id and f.foreign_table_id = i.table_id \nleft join sys.SYSTAB tf on f.foreign_table_id = tf.table_id \nleft join sys.SYSTAB tp on f.primary_table_id = tp.table_id \nleft join sys.SYSTABCOL cf on i.column_id = cf.column_id and i.table_id = cf.table_id \nleft join sys.SYSTABCOL cp on i.primary_column_id = cp.column_id and f.primary_table_id = cp.table_id \nleft join sys.sysidx idx on i.table_id = idx.table_id and i.index_id = idx.index_id\nleft join sys.sysidx idxp on f.primary_table_id = idxp.table_id and f.primary_index_id = idxp.index_id\nleft join sys.sysuser uf on tf.creator = uf.user_id\nleft join sys.sysuser up on tp.creator = up.user_id\n");
                RowReader reader = null;
                try
                {
                    reader = this.u(sql.ToString(), parameters);
                    while (reader.Read())
                    {
                        // The argument order must match ForeignKeyInfo's constructor: the
                        // referenced side comes first, then the referencing side, then the primary
                        // key and foreign key names.
                        EvdeFen.Sql.ForeignKeyInfo key = new EvdeFen.Sql.ForeignKeyInfo(reader.GetShort("KeySeq"), reader.GetString("ReferencedCatalogName"), reader.GetString("ReferencedSchemaName"), reader.GetString("ReferencedTableName"), reader.GetString("ReferencedColumnName"), reader.GetString("CatalogName"), reader.GetString("SchemaName"), reader.GetString("TableName"), reader.GetString("ColumnName"), reader.GetString("PrimaryKeyName"), reader.GetString("ForeignKeyName"), 7, null);
                        keys.Add(key);
                    }
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new ConnectorException("RealDbDataAccess", ExceptionFormatter.N(ex));
            }
            v(string.Concat((object)"Success getCDataForeignKeyInfos. Count:", (object)keys.Ux()), ChangeCaptureAccess.ano);
            return keys.K(typeof(EvdeFen.Sql.ForeignKeyInfo));
        }

        public static bool IsSqlAnywhereProvider(string providerName)
        {
            // Matches the provider name that SqlAnywhereInfo.GetProviderName reports.
            return !StringUtil.Nm(providerName) && StringUtil.Tw(providerName, "Sap.Data.SQLAnywhere");
        }

        /// <summary>
        /// A single static instance, shared by all SqlAnywhereProvider objects through GetSettings.
        /// </summary>
        public static ProviderResult DefaultSettings = new SqlAnywhereInfo();
    }
}
namespace ODataProvider
{
    /// <summary>
    /// Fixed settings for SQL Anywhere. Quotes, separators, prefixes and name qualification all
    /// return null. It reports no support for catalogs, schemas or procedures.
    /// </summary>
    internal sealed class SqlAnywhereInfo : ProviderResult
    {
        public override string GetProviderName()
        {
            return "Sap.Data.SQLAnywhere";
        }
        public override EvdeFen.Sql.Dialect GetDialect()
        {
            // Every SqlAnywhereInfo, copies included, returns the same static DefaultDialect
            // instance.
            return sharedDialect;
        }

        public override EvdeFen.Sql.RebuildOptions GetRebuildOptions()
        {
            return DefaultRebuildOptions;
        }

        public override string GetOpenQuote()
        {
            return null;
        }

        public override string GetCloseQuote()
        {
            return null;
        }

        public override string GetCatalogSeparator()
        {
            return null;
        }

        public override string GetSchemaSeparator()
        {
            return null;
        }

        public override string GetIdentifierEscape()
        {
            return null;
        }

        /// <summary>
        /// Returns 0 for the identifier length limit.
        /// </summary>
        protected internal override int GetMaxIdentifierLength()
        {
            return 0;
        }

        public override string GetTableAliasPrefix()
        {
            return null;
        }

        public override string GetProcedurePrefix()
        {
            return null;
        }

        public override string GetCommentPrefix()
        {
            return null;
        }

        public override string FormatTypeName(bool flag, int size)
        {
            return null;
        }

        public override bool SupportsCatalogs()
        {
            // Goes with the provider's habit of setting the catalog argument to null before its
            // metadata calls.
            return false;
        }

        public override bool SupportsSchemas()
        {
            return false;
        }

        public override bool SupportsProcedures()
        {
            return false;
        }

        public override string QualifyName(string schema, string name)
        {
            return null;
        }

        protected internal override ProviderResult CreateCopy()
        {
            // The copy is a new object, but it shares the static dialect and rebuild options with
            // the original.
            return new SqlAnywhereInfo();
        }
        private static EvdeFen.Sql.Dialect sharedDialect = new DefaultDialect();
        /// <summary>
        /// Exposes DefaultDialect.r through a public static field. GetRebuildOptions returns this
        /// same object to every caller.
        /// </summary>
        public static EvdeFen.Sql.RebuildOptions DefaultRebuildOptions = DefaultDialect.r;
    }
}
