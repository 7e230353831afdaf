/*
 * Defines the metadata tables that answer queries about key columns, primary keys, foreign keys,
 * procedure parameters, indexes, connection properties and table types. Each table derives from
 * MetadataTable and has two parts. Initialize fills the columns array at fixed ordinals and then
 * calls base.Initialize. FetchRows reads filter values from the query, asks the
 * ProviderConnection2 behind the MetadataDataAccess for raw metadata, and turns each entry into an
 * ObjectList row whose slots follow those ordinals; each row is wrapped in MirorelItemAdapter over
 * the shared columnIndex. Connection failures in the key, index and parameter queries go through
 * HandleException, which decides whether to rethrow them or return an empty or partial list.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Exposes sys_keycolumns, with one row per key column. Primary-key columns and foreign-key
    /// columns of the filtered table are merged into one result, and the IsKey and IsForeignKey
    /// text on each row tells which query produced it.
    /// </summary>
    internal sealed class KeyColumnsTable : MetadataTable
    {
        /// <summary>
        /// Each ordinal is both the slot in columns and the position in every row's ObjectList.
        /// Initialize and FetchRows must use the same values, so renumbering one side without the
        /// other misplaces every value in the row.
        /// </summary>
        public static readonly int CatalogNameOrdinal = 0;
        public static readonly int SchemaNameOrdinal = 1;
        public static readonly int TableNameOrdinal = 2;
        public static readonly int ColumnNameOrdinal = 3;
        public static readonly int IsKeyOrdinal = 4;
        public static readonly int IsForeignKeyOrdinal = 5;
        public static readonly int PrimaryKeyNameOrdinal = 6;
        public static readonly int ForeignKeyNameOrdinal = 7;
        public static readonly int ReferencedCatalogNameOrdinal = 8;
        public static readonly int ReferencedSchemaNameOrdinal = 9;
        public static readonly int ReferencedTableNameOrdinal = 10;
        public static readonly int ReferencedColumnNameOrdinal = 11;

        public KeyColumnsTable() : base("sys_keycolumns") { }
        public override void Initialize()
        {
            // columnOffset counts the fixed columns: 12 here, ordinals 0 through 11. With no
            // custom descriptors the array holds exactly 12 entries.
            columnOffset = 12;
            this.customColumns = new ColumnDescriptor[0];

            // The array is sized for the fixed columns plus any custom ones, and each fixed slot
            // is assigned below by its ordinal.
            this.columns = new ColumnInfo[columnOffset + customColumns.Length];

            columns[  CatalogNameOrdinal] = NumericColumn(  CatalogNameOrdinal, "CatalogName", 255);
            columns[  SchemaNameOrdinal] = NumericColumn(  SchemaNameOrdinal, "SchemaName", 255);
            columns[  TableNameOrdinal] = NumericColumn(  TableNameOrdinal, "TableName", 512);
            columns[  ColumnNameOrdinal] = NumericColumn(  ColumnNameOrdinal, "ColumnName", 512);
            columns[  IsKeyOrdinal] = BoolColumn(  IsKeyOrdinal, "IsKey");
            columns[  IsForeignKeyOrdinal] = BoolColumn(  IsForeignKeyOrdinal, "IsForeignKey");
            columns[  PrimaryKeyNameOrdinal] = NumericColumn(  PrimaryKeyNameOrdinal, "PrimaryKeyName", 255);
            columns[  ForeignKeyNameOrdinal] = NumericColumn(  ForeignKeyNameOrdinal, "ForeignKeyName", 255);
            columns[  ReferencedCatalogNameOrdinal] = NumericColumn(  ReferencedCatalogNameOrdinal, "ReferencedCatalogName", 512);
            columns[  ReferencedSchemaNameOrdinal] = NumericColumn(  ReferencedSchemaNameOrdinal, "ReferencedSchemaName", 512);
            columns[  ReferencedTableNameOrdinal] = NumericColumn(  ReferencedTableNameOrdinal, "ReferencedTableName", 512);
            columns[  ReferencedColumnNameOrdinal] = NumericColumn(  ReferencedColumnNameOrdinal, "ReferencedColumnName", 512);

            // base.Initialize is called last, once every fixed slot holds a column.
            base.Initialize();
        }

        /// <summary>
        /// Catalog, schema and table are read as plain filter values and passed to the connection
        /// unchanged, while ColumnName goes through BuildFilter so it can be matched locally.
        /// Primary-key rows are added first and foreign-key rows after them, so a column that is
        /// both appears twice.
        /// </summary>
        public override ItemList<DataRow2> FetchRows(IDataAccess da, SqlQueryStatement q, QueryParameterCollection parms)
        {
            // These casts throw InvalidCastException if da is not a MetadataDataAccess or its
            // connection is not a ProviderConnection2.
            ProviderConnection2 conn = (ProviderConnection2)((MetadataDataAccess)da).GetConnection();

            string catalogName = GetFilterValue(q, "CatalogName", parms);
            string schemaName = GetFilterValue(q, "SchemaName", parms);
            string tableName = GetFilterValue(q, "TableName", parms);
            ItemList<DataRow2> qvd = new ItemList<DataRow2>();

            // When a table name is given (ge returns false) and IsTempTable reports it as
            // temporary, the empty list is returned before the connection is asked for anything.
            if (!StringUtil2.ge(tableName) && SqlUtilities.IsTempTable(tableName))
            {
                return qvd;
            }

            MetadataTable.FilterResult pair = BuildFilter(q, "ColumnName", parms);
            string fk = GetFilterValue(q, "IsForeignKey", parms);
            string pk = GetFilterValue(q, "IsKey", parms);

            // Which halves run depends on which flag filters are present. With both present, each
            // takes the value cS returns with false as its second argument. With only
            // IsForeignKey, that one is passed through cS and keys are skipped. With only IsKey,
            // it goes through cS with true and foreign keys are skipped. With neither, both halves
            // run; for example, a query filtering only IsKey gets no foreign-key rows.
            bool bGetFk, bGetPk;

            if (fk != null && pk != null)
            {
                bGetFk = StringUtil2.cS(fk, false);
                bGetPk = StringUtil2.cS(pk, false);
            }
            else if (fk != null && pk == null)
            {
                bGetFk = StringUtil2.cS(fk, false);
                bGetPk = false;
            }
            else if (fk == null && pk != null)
            {
                bGetFk = false;
                bGetPk = StringUtil2.cS(pk, true);
            }
            else
            {
                bGetFk = true;
                bGetPk = true;
            }

            if (bGetPk)
            {
                // The options object passed to QueryColumns has the same four fixed settings on
                // every call.
                TransactionFlags pkOpts = new TransactionFlags();
                pkOpts.IsValid = true;
                pkOpts.IsReady = false;
                pkOpts.IsActive = true;
                pkOpts.IsPending = true;

                ColumnInfo[] columnInfos;
                try
                {
                    columnInfos = conn.QueryColumns(catalogName, schemaName, tableName, pkOpts);
                    // The null check sits in the loop condition, so a null result adds no key rows
                    // and the method moves on. Only columns whose GetIsKey is true become rows.
                    for (int i = 0; (columnInfos != null && (i < columnInfos.Length)); i++)
                    {
                        ColumnInfo col = columnInfos[i];
                        if (col.GetIsKey())
                        {
                            // A ColumnName pattern takes precedence: when pair.pattern is set, the
                            // name must satisfy Qu and pair.J is ignored. Only without a pattern
                            // is a non-null pair.J compared with ch. With neither set, every key
                            // column passes.
                            if (pair.pattern != null)
                            {
                                if (!StringUtil2.Qu(pair.pattern, col.GetColumnName())) continue;
                            }
                            else if (pair.J != null && !StringUtil2.ch(pair.J, col.GetColumnName())) continue;
                            // Each row is created at the full column count, then filled slot by
                            // slot through ReplaceAt at the declared ordinals.
                            ObjectList metadataRow = new ObjectList(this.columns.Length);
                            metadataRow.Resize(this.columns.Length);

                            metadataRow.ReplaceAt(CatalogNameOrdinal, col.GetCatalogName());
                            metadataRow.ReplaceAt(SchemaNameOrdinal, col.GetSchemaName());
                            metadataRow.ReplaceAt(TableNameOrdinal, col.GetTableName());
                            metadataRow.ReplaceAt(ColumnNameOrdinal, col.GetColumnName());
                            metadataRow.ReplaceAt(IsKeyOrdinal, "true");
                            metadataRow.ReplaceAt(IsForeignKeyOrdinal, "false");
                            // PrimaryKeyName comes from the column's extra info and is written
                            // only when ge returns false for it; otherwise that slot is not
                            // written.
                            string pkname = col.GetExtraInfo("PrimaryKeyName");
                            if (!StringUtil2.ge(pkname)) metadataRow.ReplaceAt(PrimaryKeyNameOrdinal, pkname);
                            // The foreign-key and referenced-name slots are explicitly set to null
                            // on a primary-key row.
                            metadataRow.ReplaceAt(ForeignKeyNameOrdinal, null);
                            metadataRow.ReplaceAt(ReferencedCatalogNameOrdinal, null);
                            metadataRow.ReplaceAt(ReferencedSchemaNameOrdinal, null);
                            metadataRow.ReplaceAt(ReferencedTableNameOrdinal, null);
                            metadataRow.ReplaceAt(ReferencedColumnNameOrdinal, null);

                            // FillExtraInfo receives the row and its source column after every
                            // fixed slot is set.
                            FillExtraInfo(metadataRow, col);

                            // The row is wrapped with the table's shared columnIndex, so its slots
                            // are read at the same ordinals declared above.
                            DataRow2 dataRow = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2(false, this.columnIndex, metadataRow, null)), true);
                            qvd.Add(dataRow);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // When HandleException returns true, the exception is rethrown with its stack
                    // intact. Otherwise it is swallowed and the foreign-key half still runs, so a
                    // failed key query can still produce foreign-key rows.
                    if (HandleException(da, ex)) throw;
                }
            }

            if (bGetFk)
            {
                ForeignKeyInfo[] fkeys;
                try
                {
                    // The last argument is fixed at 1 here; ForeignKeysTable passes 1 or 2
                    // depending on the requested ForeignKeyType.
                    fkeys = conn.GetForeignKeyInfos(catalogName, schemaName, tableName, 1);
                    // As with the key query, a null result simply adds no rows.
                    for (int i = 0; (fkeys != null && (i < fkeys.Length)); i++)
                    {
                        ForeignKeyInfo fkInfo = fkeys[i];
                        // Foreign-key rows are filtered on the referencing column's name, using
                        // the same pattern-then-exact rule as the key rows.
                        if (pair.pattern != null)
                        {
                            if (!StringUtil2.Qu(pair.pattern, fkInfo.GetFkColumnName())) continue;
                        }
                        else if (pair.J != null && !StringUtil2.ch(pair.J, fkInfo.GetFkColumnName())) continue;

                        ObjectList metadataRow = new ObjectList(this.columns.Length);
                        metadataRow.Resize(this.columns.Length);

                        // Catalog, schema, table and column describe the referencing side; the
                        // Referenced slots describe the side being referenced.
                        metadataRow.ReplaceAt(CatalogNameOrdinal, fkInfo.GetFkCatalogName());
                        metadataRow.ReplaceAt(SchemaNameOrdinal, fkInfo.GetFkSchemaName());
                        metadataRow.ReplaceAt(TableNameOrdinal, fkInfo.GetFkTableName());
                        metadataRow.ReplaceAt(ColumnNameOrdinal, fkInfo.GetFkColumnName());
                        metadataRow.ReplaceAt(IsKeyOrdinal, "false");
                        metadataRow.ReplaceAt(IsForeignKeyOrdinal, "true");
                        metadataRow.ReplaceAt(PrimaryKeyNameOrdinal, fkInfo.GetPkName());
                        metadataRow.ReplaceAt(ForeignKeyNameOrdinal, fkInfo.GetFkName());
                        string pkc = fkInfo.GetPkCatalogName();
                        // A null referenced catalog or schema is replaced by the connection's own
                        // catalog or schema name, so these slots are null only when that name is
                        // null too.
                        metadataRow.ReplaceAt(ReferencedCatalogNameOrdinal, pkc ?? conn.GetCatalogName());
                        string pks = fkInfo.GetPkSchemaName();
                        metadataRow.ReplaceAt(ReferencedSchemaNameOrdinal, pks ?? conn.GetSchemaName());
                        metadataRow.ReplaceAt(ReferencedTableNameOrdinal, fkInfo.GetPkTableName());
                        metadataRow.ReplaceAt(ReferencedColumnNameOrdinal, fkInfo.GetPkColumnName());

                        FillExtraInfo(metadataRow, fkInfo);

                        DataRow2 dataRow = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2(false, this.columnIndex, metadataRow, null)), true);
                        qvd.Add(dataRow);
                    }
                }
                catch (Exception ex)
                {
                    // The same rethrow-or-swallow rule applies; a swallowed error here keeps any
                    // primary-key rows already collected.
                    if (HandleException(da, ex)) throw;
                }
            }

            return qvd;
        }
    }

    /// <summary>
    /// Exposes sys_primarykeys, with one row per primary-key column returned by QueryPrimaryKeys,
    /// including that column's KeySeq and KeyName.
    /// </summary>
    internal sealed class PrimaryKeysTable : MetadataTable
    {
        public static readonly int CatalogNameOrdinal = 0;
        public static readonly int SchemaNameOrdinal = 1;
        public static readonly int TableNameOrdinal = 2;
        public static readonly int ColumnNameOrdinal = 3;
        public static readonly int KeySeqOrdinal = 4;
        public static readonly int KeyNameOrdinal = 5;

        public PrimaryKeysTable() : base("sys_primarykeys") { }
        public override void Initialize()
        {
            // Six fixed columns, ordinals 0 through 5, and no custom ones.
            this.columnOffset = 6;
            this.customColumns = new ColumnDescriptor[0];

            this.columns = new ColumnInfo[this.columnOffset + this.customColumns.Length];

            this.columns[  CatalogNameOrdinal] = NumericColumn(  CatalogNameOrdinal, "CatalogName", 255);
            this.columns[  SchemaNameOrdinal] = NumericColumn(  SchemaNameOrdinal, "SchemaName", 255);
            this.columns[  TableNameOrdinal] = NumericColumn(  TableNameOrdinal, "TableName", 512);
            this.columns[  ColumnNameOrdinal] = NumericColumn(  ColumnNameOrdinal, "ColumnName", 512);
            this.columns[  KeySeqOrdinal] = SmallIntColumn(  KeySeqOrdinal, "KeySeq");
            this.columns[  KeyNameOrdinal] = NumericColumn(  KeyNameOrdinal, "KeyName", 255);

            base.Initialize();
        }

        /// <summary>
        /// There is no temp-table check here. Catalog, schema and table go straight to
        /// QueryPrimaryKeys, and ColumnName is filtered locally.
        /// </summary>
        public override ItemList<DataRow2> FetchRows(IDataAccess da, SqlQueryStatement q, QueryParameterCollection parms)
        {
            ProviderConnection2 conn = (ProviderConnection2)((MetadataDataAccess)da).GetConnection();

            string catalogName = GetFilterValue(q, "CatalogName", parms);
            string schemaName = GetFilterValue(q, "SchemaName", parms);
            string tableName = GetFilterValue(q, "TableName", parms);
            MetadataTable.FilterResult pair = BuildFilter(q, "ColumnName", parms);

            PrimaryKeyInfo[] keyInfos = null;
            try
            {
                // Only IsPersisted is set on the options object before the query.
                ValidationFlags opts = new ValidationFlags();
                opts.IsPersisted = true;
                keyInfos = conn.QueryPrimaryKeys(catalogName, schemaName, tableName, opts);
            }
            catch (Exception ex)
            {
                // The exception is rethrown if HandleException returns true; otherwise keyInfos
                // stays null.
                if (HandleException(da, ex)) throw;
            }
            // A null result, including one left null by a swallowed exception, yields an empty
            // list rather than an error.
            if (keyInfos == null) return new ItemList<DataRow2>();

            ItemList<DataRow2> qvd = new ItemList<DataRow2>();
            for (int i = 0; (i < keyInfos.Length); i++)
            {
                PrimaryKeyInfo col = keyInfos[i];
                // The same pattern-then-exact rule is applied to the key column's name.
                if (pair.pattern != null)
                {
                    if (!StringUtil2.Qu(pair.pattern, col.GetColumnName())) continue;
                }
                else if (pair.J != null && !StringUtil2.ch(pair.J, col.GetColumnName())) continue;

                ObjectList metadataRow = new ObjectList(this.columns.Length);
                metadataRow.Resize(this.columns.Length);

                metadataRow.ReplaceAt(CatalogNameOrdinal, col.GetCatalogName());
                metadataRow.ReplaceAt(SchemaNameOrdinal, col.GetSchemaName());
                metadataRow.ReplaceAt(TableNameOrdinal, col.GetTableName());
                metadataRow.ReplaceAt(ColumnNameOrdinal, col.GetColumnName());
                // KeySeq is written as text by string concatenation; for example, a sequence of 2
                // becomes "2".
                metadataRow.ReplaceAt(KeySeqOrdinal, "" + col.GetKeySeq());
                metadataRow.ReplaceAt(KeyNameOrdinal, col.GetKeyName());

                FillExtraInfo(metadataRow, col);

                DataRow2 dataRow = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2(false, this.columnIndex, metadataRow, null)), true);
                qvd.Add(dataRow);
            }

            return qvd;
        }
    }

    /// <summary>
    /// Exposes sys_foreignkeys. Depending on the ForeignKeyType filter, it filters either on the
    /// referencing side (rKey 1, labelled import) or on the referenced side (rKey 2, labelled
    /// export).
    /// </summary>
    internal sealed class ForeignKeysTable : MetadataTable
    {
        public static readonly int CatalogNameOrdinal = 0;
        public static readonly int SchemaNameOrdinal = 1;
        public static readonly int TableNameOrdinal = 2;
        public static readonly int ColumnNameOrdinal = 3;
        public static readonly int PrimaryKeyNameOrdinal = 4;
        public static readonly int ForeignKeyNameOrdinal = 5;
        public static readonly int ReferencedCatalogNameOrdinal = 6;
        public static readonly int ReferencedSchemaNameOrdinal = 7;
        public static readonly int ReferencedTableNameOrdinal = 8;
        public static readonly int ReferencedColumnNameOrdinal = 9;
        public static readonly int ForeignKeyTypeOrdinal = 10;
        public static readonly int KeySeqOrdinal = 11;
        public static readonly int UpdateRuleOrdinal = 12;
        public static readonly int DeleteRuleOrdinal = 13;

        public ForeignKeysTable() : base("sys_foreignkeys") { }
        public override void Initialize()
        {
            // Fourteen fixed columns, ordinals 0 through 13.
            columnOffset = 14;
            base.customColumns = new ColumnDescriptor[0];

            base.columns = new ColumnInfo[columnOffset + base.customColumns.Length];

            columns[  CatalogNameOrdinal] = NumericColumn(  CatalogNameOrdinal, "CatalogName", 255);
            columns[  SchemaNameOrdinal] = NumericColumn(  SchemaNameOrdinal, "SchemaName", 255);
            columns[  TableNameOrdinal] = NumericColumn(  TableNameOrdinal, "TableName", 512);
            columns[  ColumnNameOrdinal] = NumericColumn(  ColumnNameOrdinal, "ColumnName", 512);
            columns[  PrimaryKeyNameOrdinal] = NumericColumn(  PrimaryKeyNameOrdinal, "PrimaryKeyName", 255);
            columns[  ForeignKeyNameOrdinal] = NumericColumn(  ForeignKeyNameOrdinal, "ForeignKeyName", 255);
            columns[  ReferencedCatalogNameOrdinal] = NumericColumn(  ReferencedCatalogNameOrdinal, "ReferencedCatalogName", 512);
            columns[  ReferencedSchemaNameOrdinal] = NumericColumn(  ReferencedSchemaNameOrdinal, "ReferencedSchemaName", 512);
            columns[  ReferencedTableNameOrdinal] = NumericColumn(  ReferencedTableNameOrdinal, "ReferencedTableName", 512);
            columns[  ReferencedColumnNameOrdinal] = NumericColumn(  ReferencedColumnNameOrdinal, "ReferencedColumnName", 512);
            columns[  ForeignKeyTypeOrdinal] = NumericColumn(  ForeignKeyTypeOrdinal, "ForeignKeyType", 20);
            columns[  KeySeqOrdinal] = SmallIntColumn(  KeySeqOrdinal, "KeySeq");
            columns[  UpdateRuleOrdinal] = SmallIntColumn(  UpdateRuleOrdinal, "UpdateRule");
            columns[  DeleteRuleOrdinal] = SmallIntColumn(  DeleteRuleOrdinal, "DeleteRule");

            base.Initialize();
        }

        /// <summary>
        /// Only ForeignKeyType is read as a plain value; catalog, schema and table come from
        /// BuildFilter on one of two column sets.
        /// </summary>
        public override ItemList<DataRow2> FetchRows(IDataAccess da, SqlQueryStatement q, QueryParameterCollection parms)
        {
            ProviderConnection2 conn = (ProviderConnection2)((MetadataDataAccess)da).GetConnection();

            // The ForeignKeyType value is passed through StringUtil2.Qk into a TextBuilder and
            // replaced by the built text, so the comparison below sees Qk's output rather than the
            // raw filter.
            string type = GetFilterValue(q, "ForeignKeyType", parms);
            TextBuilder typeBuilder = new TextBuilder();
            StringUtil2.Qk(type, typeBuilder);
            type = typeBuilder.ToString();

            int rKey;
            MetadataTable.FilterResult catalogPair, schemaPair, tablePair;

            // Only a type that ch matches to FOREIGNKEY_TYPE_EXPORT selects rKey 2 and filters on
            // the Referenced columns. Any other value, including no filter at all, selects rKey 1
            // and filters on the row's own catalog, schema and table.
            if (StringUtil2.ch("FOREIGNKEY_TYPE_EXPORT", type))
            {
                rKey = 2;
                catalogPair = BuildFilter(q, "ReferencedCatalogName", parms);
                schemaPair = BuildFilter(q, "ReferencedSchemaName", parms);
                tablePair = BuildFilter(q, "ReferencedTableName", parms);
            }
            else
            {
                rKey = 1;
                catalogPair = BuildFilter(q, "CatalogName", parms);
                schemaPair = BuildFilter(q, "SchemaName", parms);
                tablePair = BuildFilter(q, "TableName", parms);
            }

            ForeignKeyInfo[] fkeys = null;
            try
            {
                // Only the J parts of the three filters are sent to the connection; the patterns
                // are applied locally below.
                fkeys = conn.GetForeignKeyInfos(catalogPair.J, schemaPair.J, tablePair.J, rKey);
            }
            catch (Exception ex)
            {
                // The exception is rethrown if HandleException returns true; otherwise fkeys stays
                // null.
                if (HandleException(da, ex)) throw;
            }
            // A null result, whether returned or left by a swallowed exception, gives an empty
            // list.
            if (fkeys == null) return new ItemList<DataRow2>();

            ItemList<DataRow2> qvd = new ItemList<DataRow2>();
            for (int i = 0; (i < fkeys.Length); i++)
            {
                ForeignKeyInfo fkInfo = fkeys[i];

                // A row whose catalog, schema or table name is null is kept even when a pattern is
                // set, because only non-null names are matched.
                if (catalogPair.pattern != null)
                {
                    // With rKey 2 the referenced-side names are checked, matching the Referenced
                    // filters built above; with rKey 1 the referencing side is checked.
                    string key = (rKey == 2) ? fkInfo.GetPkCatalogName() : fkInfo.GetFkCatalogName();
                    if (key != null && !StringUtil2.Qu(catalogPair.pattern, key)) continue;
                }
                if (schemaPair.pattern != null)
                {
                    string key = (rKey == 2) ? fkInfo.GetPkSchemaName() : fkInfo.GetFkSchemaName();
                    if (key != null && !StringUtil2.Qu(schemaPair.pattern, key)) continue;
                }
                if (tablePair.pattern != null)
                {
                    string key = (rKey == 2) ? fkInfo.GetPkTableName() : fkInfo.GetFkTableName();
                    if (key != null && !StringUtil2.Qu(tablePair.pattern, key)) continue;
                }

                ObjectList metadataRow = new ObjectList(columns.Length);
                metadataRow.Resize(columns.Length);

                metadataRow.ReplaceAt(  CatalogNameOrdinal, fkInfo.GetFkCatalogName());
                metadataRow.ReplaceAt(  SchemaNameOrdinal, fkInfo.GetFkSchemaName());
                metadataRow.ReplaceAt(  TableNameOrdinal, fkInfo.GetFkTableName());
                metadataRow.ReplaceAt(  ColumnNameOrdinal, fkInfo.GetFkColumnName());
                metadataRow.ReplaceAt(  PrimaryKeyNameOrdinal, fkInfo.GetPkName());
                metadataRow.ReplaceAt(  ForeignKeyNameOrdinal, fkInfo.GetFkName());
                string fkpkc = fkInfo.GetPkCatalogName();
                // The referenced catalog and schema fall back to the connection's own names when
                // null, as in the key-columns table.
                metadataRow.ReplaceAt(  ReferencedCatalogNameOrdinal, fkpkc ?? conn.GetCatalogName());
                string fkpks = fkInfo.GetPkSchemaName();
                metadataRow.ReplaceAt(  ReferencedSchemaNameOrdinal, fkpks ?? conn.GetSchemaName());
                metadataRow.ReplaceAt(  ReferencedTableNameOrdinal, fkInfo.GetPkTableName());
                metadataRow.ReplaceAt(  ReferencedColumnNameOrdinal, fkInfo.GetPkColumnName());
                // The type slot reports the branch taken, not the raw filter text: rKey 2 gives
                // FOREIGNKEY_TYPE_EXPORT, and anything else gives FOREIGNKEY_TYPE_IMPORT.
                metadataRow.ReplaceAt(  ForeignKeyTypeOrdinal, (rKey == 2)? "FOREIGNKEY_TYPE_EXPORT" : "FOREIGNKEY_TYPE_IMPORT");
                metadataRow.ReplaceAt(  KeySeqOrdinal, "" + fkInfo.GetKeySeq());
                string fkupd = fkInfo.GetExtraInfo("UpdateRule");
                // The ?? operator binds looser than +, so this reads fkupd ?? ("" + 3). When the
                // UpdateRule extra info is null, the slot holds the text "3".
                metadataRow.ReplaceAt(  UpdateRuleOrdinal, fkupd ?? "" + (short)3);
                string fkdel = fkInfo.GetExtraInfo("DeleteRule");
                // DeleteRule falls back the same way: a null extra value becomes "3".
                metadataRow.ReplaceAt(  DeleteRuleOrdinal, fkdel ?? "" + (short)3);

                FillExtraInfo(metadataRow, fkInfo);

                DataRow2 dataRow = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2(false, this.columnIndex, metadataRow, null)), true);
                qvd.Add(dataRow);
            }

            return qvd;
        }
    }


    /// <summary>
    /// Exposes sys_procedureparameters, with one row per parameter of the procedures selected by
    /// catalog, schema and procedure name. It is the only table here whose column set is extended
    /// by configuration.
    /// </summary>
    internal sealed class ProcedureParametersTable : MetadataTable
    {
        public static readonly int CatalogNameOrdinal = 0;
        public static readonly int SchemaNameOrdinal = 1;
        public static readonly int ProcedureNameOrdinal = 2;
        public static readonly int ColumnNameOrdinal = 3;
        public static readonly int DirectionOrdinal = 4;
        public static readonly int DataTypeOrdinal = 5;
        public static readonly int DataTypeNameOrdinal = 6;
        public static readonly int NumericPrecisionOrdinal = 7;
        public static readonly int LengthOrdinal = 8;
        public static readonly int NumericScaleOrdinal = 9;
        public static readonly int IsNullableOrdinal = 10;
        public static readonly int IsRequiredOrdinal = 11;
        public static readonly int IsArrayOrdinal = 12;
        public static readonly int DescriptionOrdinal = 13;
        public static readonly int OrdinalPositionOrdinal = 14;
        public static readonly int ValuesOrdinal = 15;
        public static readonly int IsOdbcTypeCodeOrdinal = 16;
        public static readonly int SupportsStreamsOrdinal = 17;
        public static readonly int IsPathOrdinal = 18;
        public static readonly int DefaultOrdinal = 19;

        public ProcedureParametersTable() : base("sys_procedureparameters") { }
        public override void Initialize()
        {
            columnOffset = 20;
            // Custom columns come from LoadCustomColumns over
            // DbOptions.CustomizedProcedureParameters, and their count is added to the 20 fixed
            // columns when the array is sized.
            base.customColumns = LoadCustomColumns(DbOptions.CustomizedProcedureParameters);

            base.columns = new ColumnInfo[columnOffset + base.customColumns.Length];

            base.columns[  CatalogNameOrdinal] = NumericColumn(  CatalogNameOrdinal, "CatalogName", 255);
            base.columns[  SchemaNameOrdinal] = NumericColumn(  SchemaNameOrdinal, "SchemaName", 255);
            base.columns[  ProcedureNameOrdinal] = NumericColumn(  ProcedureNameOrdinal, "ProcedureName", 512);
            base.columns[  ColumnNameOrdinal] = NumericColumn(  ColumnNameOrdinal, "ColumnName", 512);
            base.columns[  DirectionOrdinal] = IntegerColumn(  DirectionOrdinal, "Direction");
            base.columns[  DataTypeOrdinal] = IntegerColumn(  DataTypeOrdinal, "DataType");
            base.columns[  DataTypeNameOrdinal] = NumericColumn(  DataTypeNameOrdinal, "DataTypeName", 32);
            base.columns[  NumericPrecisionOrdinal] = IntegerColumn(  NumericPrecisionOrdinal, "NumericPrecision");
            base.columns[  LengthOrdinal] = IntegerColumn(  LengthOrdinal, "Length");
            base.columns[  NumericScaleOrdinal] = IntegerColumn(  NumericScaleOrdinal, "NumericScale");
            base.columns[  IsNullableOrdinal] = BoolColumn(  IsNullableOrdinal, "IsNullable");
            base.columns[  IsRequiredOrdinal] = BoolColumn(  IsRequiredOrdinal, "IsRequired");
            base.columns[  IsArrayOrdinal] = BoolColumn(  IsArrayOrdinal, "IsArray");
            base.columns[  DescriptionOrdinal] = NumericColumn(  DescriptionOrdinal, "Description", 512);
            base.columns[  OrdinalPositionOrdinal] = IntegerColumn(  OrdinalPositionOrdinal, "Ordinal");
            base.columns[  ValuesOrdinal] = NumericColumn(  ValuesOrdinal, "Values", 2000);
            base.columns[  IsOdbcTypeCodeOrdinal] = BitColumn(  IsOdbcTypeCodeOrdinal, "IsOdbcTypeCode", true);
            base.columns[  SupportsStreamsOrdinal] = BoolColumn(  SupportsStreamsOrdinal, "SupportsStreams");
            base.columns[  IsPathOrdinal] = BoolColumn(  IsPathOrdinal, "IsPath");
            base.columns[  DefaultOrdinal] = NumericColumn(  DefaultOrdinal, "Default", 2000);

            base.Initialize();
        }

        /// <summary>
        /// Catalog, schema and procedure name go to the connection as plain values; ColumnName is
        /// matched locally against each parameter's name.
        /// </summary>
        public override ItemList<DataRow2> FetchRows(IDataAccess da, SqlQueryStatement q, QueryParameterCollection parms)
        {
            ProviderConnection2 conn = (ProviderConnection2)((MetadataDataAccess)da).GetConnection();

            string catalogName = GetFilterValue(q, "CatalogName", parms);
            string schemaName = GetFilterValue(q, "SchemaName", parms);
            string procedureName = GetFilterValue(q, "ProcedureName", parms);
            MetadataTable.FilterResult pair = BuildFilter(q, "ColumnName", parms);
            // The IsOdbcTypeCode filter goes through cS with false as its second argument. When
            // the result is true, the DataType slot holds ToOdbcType of the parameter's type
            // instead of the raw type.
            bool isOdbcTypeCode = StringUtil2.cS(GetFilterValue(q, "IsOdbcTypeCode", parms), false);

            // The options object passed to QueryProcedureParameters has five fixed settings.
            StorageFlags opts = new StorageFlags();
            opts.IsTracked = true;
            opts.IsValidated = false;
            opts.IsCompressed = false;
            opts.IsEncrypted = true;
            opts.IsSigned = true;

            SpParameterInfo[] infos = null;
            try
            {
                infos = conn.QueryProcedureParameters(catalogName, schemaName, procedureName, opts);
            }
            catch (Exception ex)
            {
                // The exception is rethrown if HandleException returns true; otherwise infos stays
                // null.
                if (HandleException(da, ex)) throw;
            }
            // A null result gives an empty list.
            if (infos == null) return new ItemList<DataRow2>();

            ItemList<DataRow2> qvd = new ItemList<DataRow2>();
            for (int i = 0; (i < infos.Length); i++)
            {
                SpParameterInfo info = infos[i];

                // The row is allocated before the name filter runs, so a parameter that is
                // filtered out simply drops its row.
                ObjectList metadataRow = new ObjectList(base.columns.Length);
                metadataRow.Resize(base.columns.Length);

                // The ColumnName filter uses the same pattern-then-exact rule, applied to the
                // parameter name, which is also what the ColumnName slot receives.
                if (pair.pattern != null)
                {
                    if (!StringUtil2.Qu(pair.pattern, info.GetParameterName())) continue;
                }
                else if (pair.J != null && !StringUtil2.ch(pair.J, info.GetParameterName())) continue;

                metadataRow.ReplaceAt(CatalogNameOrdinal, info.GetCatalogName());
                metadataRow.ReplaceAt(SchemaNameOrdinal, info.GetSchemaName());
                metadataRow.ReplaceAt(ProcedureNameOrdinal, info.GetProcedureName());
                metadataRow.ReplaceAt(ColumnNameOrdinal, info.GetParameterName());
                // Numeric getters are written as text through "" + value; for example, a parameter
                // at ordinal 3 gets "3" in the Ordinal slot.
                metadataRow.ReplaceAt(DirectionOrdinal, "" + info.GetParamType());
                metadataRow.ReplaceAt(DataTypeOrdinal, "" + ((isOdbcTypeCode)? ToOdbcType(info.GetDataType()) : info.GetDataType()));
                metadataRow.ReplaceAt(DataTypeNameOrdinal, info.GetDataTypeName());
                metadataRow.ReplaceAt(NumericPrecisionOrdinal, "" + info.GetPrecision());
                metadataRow.ReplaceAt(LengthOrdinal, "" + info.GetColumnSize());
                metadataRow.ReplaceAt(NumericScaleOrdinal, "" + info.GetScale());
                metadataRow.ReplaceAt(IsNullableOrdinal, "" + info.GetIsNullable());
                metadataRow.ReplaceAt(IsRequiredOrdinal, "" + info.GetIsRequired());
                // IsArray, SupportsStreams and IsPath are read from extra info through cS with
                // false as its second argument, and written as the literals "true" or "false".
                bool isArray = StringUtil2.cS(info.GetExtraInfo("IsArray"), false);
                metadataRow.ReplaceAt(IsArrayOrdinal, (isArray)? "true" : "false");
                metadataRow.ReplaceAt(DescriptionOrdinal, info.GetDescription());
                metadataRow.ReplaceAt(OrdinalPositionOrdinal, "" + info.GetOrdinal());
                // Values and Default are copied as-is from the extra-info keys "values" and
                // "default", with no fallback text.
                metadataRow.ReplaceAt(ValuesOrdinal, info.GetExtraInfo("values"));
                // SupportsStreams is true when cS returns true for either the StreamInput or the
                // StreamOutput extra info.
                bool supportsStreams = StringUtil2.cS(info.GetExtraInfo("StreamInput"), false) || StringUtil2.cS(info.GetExtraInfo("StreamOutput"), false);
                metadataRow.ReplaceAt(SupportsStreamsOrdinal, (supportsStreams)? "true" : "false");
                bool isPath = StringUtil2.cS(info.GetExtraInfo("IsPath"), false);
                metadataRow.ReplaceAt(IsPathOrdinal, (isPath)? "true" : "false");
                metadataRow.ReplaceAt(DefaultOrdinal, info.GetExtraInfo("default"));

                // FillExtraInfo runs after every fixed slot is written.
                FillExtraInfo(metadataRow, info);

                DataRow2 dataRow = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2(false, this.columnIndex, metadataRow, null)), true);
                qvd.Add(dataRow);
            }

            return qvd;
        }
    }

    /// <summary>
    /// Exposes sys_indexes, with one row per entry that QueryIndexes returns for the filtered
    /// catalog, schema and table.
    /// </summary>
    internal sealed class IndexesTable : MetadataTable
    {
        public static readonly int CatalogNameOrdinal = 0;
        public static readonly int SchemaNameOrdinal = 1;
        public static readonly int TableNameOrdinal = 2;
        public static readonly int IndexNameOrdinal = 3;
        public static readonly int ColumnNameOrdinal = 4;
        public static readonly int IsUniqueOrdinal = 5;
        public static readonly int IsPrimaryOrdinal = 6;
        public static readonly int IndexTypeOrdinal = 7;
        public static readonly int SortOrderOrdinal = 8;
        public static readonly int OrdinalPositionOrdinal = 9;

        public IndexesTable() : base("sys_indexes") { }
        public override void Initialize()
        {
            // Ten fixed columns, ordinals 0 through 9.
            columnOffset = 10;
            base.customColumns = new ColumnDescriptor[0];

            base.columns = new ColumnInfo[columnOffset + base.customColumns.Length];

            columns[  CatalogNameOrdinal] = NumericColumn(  CatalogNameOrdinal, "CatalogName", 255);
            columns[  SchemaNameOrdinal] = NumericColumn(  SchemaNameOrdinal, "SchemaName", 255);
            columns[  TableNameOrdinal] = NumericColumn(  TableNameOrdinal, "TableName", 512);
            columns[  IndexNameOrdinal] = NumericColumn(  IndexNameOrdinal, "IndexName", 255);
            columns[  ColumnNameOrdinal] = NumericColumn(  ColumnNameOrdinal, "ColumnName", 255);
            columns[  IsUniqueOrdinal] = BoolColumn(  IsUniqueOrdinal, "IsUnique");
            columns[  IsPrimaryOrdinal] = BoolColumn(  IsPrimaryOrdinal, "IsPrimary");
            // The IndexTypeOrdinal column is named Type and the OrdinalPositionOrdinal column is
            // named Ordinal_Position; queries refer to them by these names.
            columns[  IndexTypeOrdinal] = SmallIntColumn(  IndexTypeOrdinal, "Type");
            columns[  SortOrderOrdinal] = NumericColumn(  SortOrderOrdinal, "SortOrder", 255);
            columns[  OrdinalPositionOrdinal] = SmallIntColumn(  OrdinalPositionOrdinal, "Ordinal_Position");

            base.Initialize();
        }

        /// <summary>
        /// All three filters go to the connection as plain values, and nothing is filtered locally.
        /// </summary>
        public override ItemList<DataRow2> FetchRows(IDataAccess da, SqlQueryStatement q, QueryParameterCollection parms)
        {
            ProviderConnection2 conn = (ProviderConnection2)((MetadataDataAccess)da).GetConnection();

            string catalogName = GetFilterValue(q, "CatalogName", parms);
            string schemaName = GetFilterValue(q, "SchemaName", parms);
            string tableName = GetFilterValue(q, "TableName", parms);

            // The options object passed to QueryIndexes has four fixed settings.
            SchemaFlags opts = new SchemaFlags();
            opts.IsNullable = false;
            opts.IsUnique = false;
            opts.IsSealed = true;
            opts.IsRequired = true;

            IndexInfo[] indexes = null;
            try
            {
                indexes = conn.QueryIndexes(catalogName, schemaName, tableName, opts);
            }
            catch (Exception ex)
            {
                if (HandleException(da, ex)) throw;
            }
            // A null result, including one left by a swallowed exception, gives an empty list.
            if (indexes == null) return new ItemList<DataRow2>();

            ItemList<DataRow2> qvd = new ItemList<DataRow2>();
            // There is no ColumnName filter here, so every returned entry becomes a row.
            for (int i = 0; (i < indexes.Length); i++)
            {
                IndexInfo index = indexes[i];

                ObjectList metadataRow = new ObjectList(columns.Length);
                metadataRow.Resize(columns.Length);

                metadataRow.ReplaceAt(CatalogNameOrdinal, index.GetCatalogName());
                metadataRow.ReplaceAt(SchemaNameOrdinal, index.GetSchemaName());
                metadataRow.ReplaceAt(TableNameOrdinal, index.GetTableName());
                metadataRow.ReplaceAt(IndexNameOrdinal, index.GetIndexName());
                metadataRow.ReplaceAt(ColumnNameOrdinal, index.GetColumnName());
                // IsUnique, IsPrimary, Type and Ordinal are written as text by concatenation.
                metadataRow.ReplaceAt(IsUniqueOrdinal, "" + index.GetIsUnique());
                metadataRow.ReplaceAt(IsPrimaryOrdinal, "" + index.GetIsprimary());
                metadataRow.ReplaceAt(IndexTypeOrdinal, "" + index.GetType());
                metadataRow.ReplaceAt(SortOrderOrdinal, index.GetSortOrder());
                metadataRow.ReplaceAt(OrdinalPositionOrdinal, "" + index.GetOrdinal());

                DataRow2 dataRow = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2(false, this.columnIndex, metadataRow, null)), true);
                qvd.Add(dataRow);
            }

            return qvd;
        }
    }

    /// <summary>
    /// Exposes sys_connection_props, listing the properties that the reader from
    /// ConnectionDefaults.f describes for a platform. It returns either only session properties
    /// with their current values, or the full list with sensitive values masked.
    /// </summary>
    internal sealed class ConnectionPropertiesTable : MetadataTable
    {
        public static readonly int NameOrdinal = 0;
        public static readonly int ShortDescriptionOrdinal = 1;
        public static readonly int TypeOrdinal = 2;
        public static readonly int ValuesOrdinal = 3;
        public static readonly int DefaultOrdinal = 4;
        public static readonly int CategoryOrdinal = 5;
        public static readonly int RequiredOrdinal = 6;
        public static readonly int ValueOrdinal = 7;
        public static readonly int IsSessionPropertyOrdinal = 8;
        public static readonly int SensitivityOrdinal = 9;
        public static readonly int PropertyNameOrdinal = 10;
        public static readonly int OrdinalPositionOrdinal = 11;
        public static readonly int CatalogOrdinalPositionOrdinal = 12;
        public static readonly int HierarchyOrdinal = 13;
        public static readonly int VisibleOrdinal = 14;
        public static readonly int EtcOrdinal = 15;
        public static readonly int PlatformOrdinal = 16;
        public static readonly int AliasOrdinal = 17;
        public static readonly int UserCredentialOrdinal = 18;

        public ConnectionPropertiesTable() : base("sys_connection_props") { }

        public override void Initialize()
        {
            // Nineteen fixed columns, ordinals 0 through 18.
            columnOffset = 19;
            base.customColumns = new ColumnDescriptor[0];

            base.columns = new ColumnInfo[columnOffset + base.customColumns.Length];

            base.columns[  NameOrdinal] = NumericColumn(  NameOrdinal, "Name", 255);
            base.columns[  ShortDescriptionOrdinal] = NumericColumn(  ShortDescriptionOrdinal, "ShortDescription", 2000);
            base.columns[  TypeOrdinal] = NumericColumn(  TypeOrdinal, "Type", 255);
            base.columns[  ValuesOrdinal] = NumericColumn(  ValuesOrdinal, "Values", 2000);
            base.columns[  DefaultOrdinal] = NumericColumn(  DefaultOrdinal, "Default", 2000);
            base.columns[  CategoryOrdinal] = NumericColumn(  CategoryOrdinal, "Category", 255);
            base.columns[  RequiredOrdinal] = BoolColumn(  RequiredOrdinal, "Required");
            base.columns[  ValueOrdinal] = NumericColumn(  ValueOrdinal, "Value", 2000);
            base.columns[  IsSessionPropertyOrdinal] = NumericColumn(  IsSessionPropertyOrdinal, "IsSessionProperty", 255);
            base.columns[  SensitivityOrdinal] = NumericColumn(  SensitivityOrdinal, "Sensitivity", 255);
            base.columns[  PropertyNameOrdinal] = NumericColumn(  PropertyNameOrdinal, "PropertyName", 255);
            base.columns[  OrdinalPositionOrdinal] = IntegerColumn(  OrdinalPositionOrdinal, "Ordinal");
            base.columns[  CatalogOrdinalPositionOrdinal] = IntegerColumn(  CatalogOrdinalPositionOrdinal, "CatOrdinal");
            base.columns[  HierarchyOrdinal] = NumericColumn(  HierarchyOrdinal, "Hierarchy", 255);
            base.columns[  VisibleOrdinal] = BoolColumn(  VisibleOrdinal, "Visible");
            base.columns[  EtcOrdinal] = NumericColumn(  EtcOrdinal, "ETC", 2000);
            // Platform is the only PseudoColumn here, and neither branch of FetchRows writes its
            // slot.
            base.columns[  PlatformOrdinal] = PseudoColumn(  PlatformOrdinal, "platform", 20);
            base.columns[  AliasOrdinal] = NumericColumn(  AliasOrdinal, "alias", 2000);
            base.columns[  UserCredentialOrdinal] = BoolColumn(  UserCredentialOrdinal, "usercredential");

            base.Initialize();
        }

        /// <summary>
        /// The two branches read the same reader but fill rows differently. Nothing here is wrapped
        /// in a try, so errors from the reader or the connection pass straight to the caller.
        /// </summary>
        public override ItemList<DataRow2> FetchRows(IDataAccess da, SqlQueryStatement request, QueryParameterCollection parms)
        {
            ProviderConnection2 conn = (ProviderConnection2)((MetadataDataAccess)da).GetConnection();
            ItemList<DataRow2> qvd = new ItemList<DataRow2>();

            DataRow2 dataRow;
            // The platform filter value and "ado" go through StringUtil2.cB to give lp. lp selects
            // the property list and, when it matches apiserver, a name exemption below.
            string lp = StringUtil2.cB(GetFilterValue(request, "platform", parms), "ado");

            // The IsSessionProperty filter, passed through cS with false as its second argument,
            // chooses between the two branches.
            bool sessionProps = StringUtil2.cS(GetFilterValue(request, "IsSessionProperty", parms), false);
            if (sessionProps)
            {
                RowSegmentReader iter = ConnectionDefaults.f(lp);
                // A null reader yields an empty list.
                if (iter == null) return new ItemList<DataRow2>();

                while (iter.Advance())
                {
                    // Field 13 of each record is what the other branch writes to
                    // IsSessionProperty; only records where cS returns true for it become rows
                    // here.
                    if (StringUtil2.cS(iter.GetValueAt(13), false))
                    {
                        string name = iter.GetValueAt(0);
                        // The value is the connection's current value for the name in field 0, and
                        // session values are never masked.
                        string val = conn.GetConnectionProperty(name);

                        ObjectList metadataRow = new ObjectList(base.columns.Length);
                        metadataRow.Resize(base.columns.Length);

                        metadataRow.ReplaceAt(NameOrdinal, name);
                        // Descriptive slots get fixed text, empty strings or null, because this
                        // branch reads no reader fields beyond 0 and 13. Name and PropertyName
                        // both take field 0.
                        metadataRow.ReplaceAt(ShortDescriptionOrdinal, "This is a session property, used to save information about this connection.");
                        metadataRow.ReplaceAt(TypeOrdinal, "String");
                        metadataRow.ReplaceAt(ValuesOrdinal, "");
                        metadataRow.ReplaceAt(DefaultOrdinal, "");
                        metadataRow.ReplaceAt(CategoryOrdinal, "");
                        metadataRow.ReplaceAt(RequiredOrdinal, "false");
                        metadataRow.ReplaceAt(ValueOrdinal, val);
                        metadataRow.ReplaceAt(IsSessionPropertyOrdinal, "true");
                        metadataRow.ReplaceAt(SensitivityOrdinal, null);
                        metadataRow.ReplaceAt(PropertyNameOrdinal, name);
                        metadataRow.ReplaceAt(OrdinalPositionOrdinal, null);
                        metadataRow.ReplaceAt(CatalogOrdinalPositionOrdinal, null);
                        metadataRow.ReplaceAt(HierarchyOrdinal, null);
                        metadataRow.ReplaceAt(VisibleOrdinal, "false");
                        metadataRow.ReplaceAt(EtcOrdinal, null);
                        metadataRow.ReplaceAt(AliasOrdinal, "");
                        metadataRow.ReplaceAt(UserCredentialOrdinal, "false");

                        dataRow = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2(false, this.columnIndex, metadataRow, null)), true);
                        qvd.Add(dataRow);
                    }
                }
            }
            else
            {
                // GetInValues on Visible gives the allowed visibility values, or null when no such
                // filter exists, in which case every visibility passes.
                string[] visibilities = GetInValues(request, "Visible", parms);

                RowSegmentReader iter = ConnectionDefaults.f(lp);
                if (iter == null) return new ItemList<DataRow2>();
                
                // iswlist holds names exempt from both the license check and the Visible filter.
                // It is non-null only when lp matches apiserver, and then it contains RTK.
                string[] iswlist = null;
                if (StringUtil2.ch("apiserver", lp))
                {
                    iswlist = new string[] { "RTK" };
                }
                while (iter.Advance())
                {
                    string name = iter.GetValueAt(0);
                    bool isSP = StringUtil2.cS(iter.GetValueAt(13), false);
                    // A license property is skipped unless its name is in iswlist; every other
                    // property continues.
                    if (!conn.IsLicenseProperty(name) || (iswlist != null && StringUtil2.ck(iswlist, name) != -1))
                    {
                        string val;
                        // The real value is read when the record is a session property, or when
                        // the property is neither sensitive nor masked (&& binds tighter than ||).
                        // Otherwise the fixed mask "*****" is written. For example, a sensitive
                        // non-session property shows "*****", while a sensitive session property
                        // shows its value.
                        if (isSP || !conn.IsSensitiveProperty(name) && !conn.IsMaskedValueProperty(name))     //  a session property or a non-sensitive one
                        {
                            val = conn.GetConnectionProperty(name);
                        }
                        else
                        {
                            val = "*****";
                        }

                        // The row is kept if there is no Visible filter, if ReadFlag's result
                        // written as "true" or "false" is among the listed values, or if the name
                        // is exempt through iswlist.
                        if (visibilities == null || StringUtil2.ck(visibilities, iter.ReadFlag() ? "true" : "false") != -1 || (iswlist != null && StringUtil2.ck(iswlist, name) != -1))
                        {
                            ObjectList metadataRow = new ObjectList(base.columns.Length);
                            metadataRow.Resize(base.columns.Length);

                            // Here Name comes from field 1 and PropertyName from field 0, unlike
                            // the session branch, where both take field 0.
                            metadataRow.ReplaceAt(NameOrdinal, iter.GetValueAt(1));
                            metadataRow.ReplaceAt(ShortDescriptionOrdinal, iter.GetValueAt(5));
                            metadataRow.ReplaceAt(TypeOrdinal, iter.GetValueAt(2));
                            metadataRow.ReplaceAt(ValuesOrdinal, iter.GetValueAt(4));
                            metadataRow.ReplaceAt(DefaultOrdinal, iter.GetValueAt(3));
                            metadataRow.ReplaceAt(CategoryOrdinal, iter.GetValueAt(7));
                            metadataRow.ReplaceAt(RequiredOrdinal, iter.GetValueAt(6));
                            metadataRow.ReplaceAt(ValueOrdinal, val);
                            metadataRow.ReplaceAt(IsSessionPropertyOrdinal, iter.GetValueAt(13));
                            metadataRow.ReplaceAt(SensitivityOrdinal, iter.GetValueAt(9));
                            metadataRow.ReplaceAt(PropertyNameOrdinal, name);
                            string ratk = iter.GetValueAt(10);
                            // Ordinal and CatOrdinal become null when ge returns true for the raw
                            // field; otherwise they keep the field text.
                            metadataRow.ReplaceAt(OrdinalPositionOrdinal, StringUtil2.ge(ratk)? null : ratk);
                            string batk = iter.GetValueAt(11);
                            metadataRow.ReplaceAt(CatalogOrdinalPositionOrdinal, StringUtil2.ge(batk)? null : batk);
                            metadataRow.ReplaceAt(HierarchyOrdinal, iter.GetValueAt(12));
                            metadataRow.ReplaceAt(VisibleOrdinal, iter.GetValueAt(8));
                            metadataRow.ReplaceAt(EtcOrdinal, iter.GetValueAt(14));
                            metadataRow.ReplaceAt(AliasOrdinal, iter.GetValueAt(15));
                            metadataRow.ReplaceAt(UserCredentialOrdinal, iter.GetValueAt(18));

                            dataRow = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2(false, this.columnIndex, metadataRow, null)), true);
                            qvd.Add(dataRow);
                        }
                    }
                }
            }

            return qvd;
        }
    }

    /// <summary>
    /// Exposes sys_tableTypes, a two-column list that pairs each type name with TABLE or VIEW.
    /// </summary>
    internal sealed class TableTypesTable : MetadataTable
    {
        public static readonly int NameOrdinal = 0;
        public static readonly int TypeOrdinal = 1;

        public TableTypesTable() : base("sys_tableTypes") { }
        public override void Initialize()
        {
            columnOffset = 2;
            base.customColumns = new ColumnDescriptor[0];

            columns = new ColumnInfo[columnOffset + customColumns.Length];
            // Both columns are built directly as MetaInfo. When this.options.c is true, every name
            // string first passes through StringUtil2.gs; otherwise the literals and TableName are
            // used as they stand. The numeric arguments are identical for the two columns.
            columns[  NameOrdinal] = new MetaInfo(  NameOrdinal, this.options.c ? StringUtil2.gs("EvdeFen") : "EvdeFen", this.options.c ? StringUtil2.gs("Connect") : "Connect", this.options.c ? StringUtil2.gs(TableName) : TableName, this.options.c ? StringUtil2.gs(TableName) : TableName, this.options.c ? StringUtil2.gs("Name") : "Name", this.options.c ? StringUtil2.gs("Name") : "Name", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);
            columns[  TypeOrdinal] = new MetaInfo(  TypeOrdinal, this.options.c ? StringUtil2.gs("EvdeFen") : "EvdeFen", this.options.c ? StringUtil2.gs("Connect") : "Connect", this.options.c ? StringUtil2.gs(TableName) : TableName, this.options.c ? StringUtil2.gs(TableName) : TableName, this.options.c ? StringUtil2.gs("Type") : "Type", this.options.c ? StringUtil2.gs("Type") : "Type", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);

            base.Initialize();
        }

        /// <summary>
        /// No filter is read, so the result depends only on the connection's table-type extension.
        /// </summary>
        public override ItemList<DataRow2> FetchRows(IDataAccess da, SqlQueryStatement q, QueryParameterCollection parms)
        {
            ProviderConnection2 conn = (ProviderConnection2)((MetadataDataAccess)da).GetConnection();

            string[] fks, vkeys;
            // Type names come from the connection's ITableTypeExtension when it returns one;
            // otherwise the defaults are a single table type, TABLE, and a single view type, VIEW.
            ITableTypeExtension exo = conn.GetTableTypeExtension();
            if (exo != null)
            {
                fks = exo.GetTableTypes();
                vkeys = exo.GetViewTypes();
            }
            else
            {
                fks = new string[] { "TABLE" };
                vkeys = new string[] { "VIEW" };
            }

            ItemList<DataRow2> qvd = new ItemList<DataRow2>();
            // Table types are added first and view types after, each with its category in the Type
            // column. For example, with no extension the result is (TABLE, TABLE) followed by
            // (VIEW, VIEW).
            for (int i = 0; (i < fks.Length); i++)
            {
                ObjectList metadataRow = new ObjectList(columns.Length);
                // Values are appended with Add rather than placed by ReplaceAt, so the order of
                // these two calls must match NameOrdinal 0 and then TypeOrdinal 1.
                metadataRow.Add(fks[i]);
                metadataRow.Add("TABLE");

                DataRow2 dataRow = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2(false, this.columnIndex, metadataRow, null)), true);
                qvd.Add(dataRow);
            }
            for (int i = 0; (i < vkeys.Length); i++)
            {
                ObjectList metadataRow = new ObjectList(columns.Length);
                metadataRow.Add(vkeys[i]);
                metadataRow.Add("VIEW");

                DataRow2 dataRow = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2(false, this.columnIndex, metadataRow, null)), true);
                qvd.Add(dataRow);
            }

            return qvd;
        }
    }
}
