// MergeStrategyBase, the writer of a CACHE/REPLICATE result into a table of the cache database (IResultMapper.MapResult,
// which ChangeCaptureAccess hands it), whose twin is 087's BulkCacheWriter, with the pieces that 089's own classes shape
// like 090's twin TableReplicator (its backups and transaction scopes take the statement's transaction mode, the size
// check a type mapping: GetMergeMode is 090's GetSizeChangeKind, which OracleMergeStrategy overrides as 087's ColumnSorter
// overrides GetSizeChange). The table is made, emptied, backed up (RenameBackupStrategy, CopyBackupStrategy) or altered
// to the result's columns as the statement's flags allow and the cache database can, then the rows are written by the
// strategy of the write mode (the driver's writers of Manager.cs, DirectInsertWriter, TempTableInsertWriter,
// DuplicateUpdateWriter, DeleteWriter, 087's seven strategies in the same order), the rows that met a duplicate key
// written again as updates or inserts. The options read under 087's ParseOptions names: see CacheOptions.Statement.cs
// and CacheOptions.Readable.cs (o/aqq/U quoted, trimValues, separator; T debug (history); aqi trace; R verbose; w the
// backup; aqh the size factor; aqs create without key; j merge by the source key; aqt its key columns; W the key alias;
// m strict names; u outside a named transaction; I merge always); g is 087's level (the write mode asked: 0 lets the
// table's state choose; the one int of the options left to it, which QueryNormalization turns to 1 for GetDeleted).
using System;
using System.Collections.Generic;
using System.Text;
using EvdeFen.Sql;

namespace ODataProvider {
    internal partial class CacheOptions {
        /// <summary>aqg: the cache database takes bulk writes of this kind (087's useCache, set by ChangeCaptureAccess
        /// before the write, read by the writers); x: strict keys (087's strict); aqr: qualified columns (087's
        /// qualifyColumns, CdcTransfer's); the writers read them at the places 087's BulkTransferBase reads those.</summary>
        public bool aqg;
        public bool x;
        public bool aqr;
    }

    internal class MergeStrategyBase : IResultMapper {
        private const int DirectMode = 1, OnDemandMode = 2, InsertOnlyMode = 3, TemporaryMode = 4, UpdateMode = 5, ReadThroughMode = 6;
        private const int CanCreateTable = 1, CanAlterSchema = 2, CanDropTable = 4;
        private const int TruncateExisting = 1, RetainExtraColumnCache = 2, RetainExtraColumnSchema = 4;
        private const int UseExistingColumnNameAgainstCache = 8, UseExistingSizeAgainstCache = 16, UseExistingDataTypeAgainstCache = 32;
        private const int SizeMismatch = 1, TypeMismatch = 2, NameMismatch = 4;
        private const int HistoryModeFlag = 1, OverwriteAction = 0, UpsertAction = 3, NoBackup = 0, PseudoKey = 1;

        protected internal ChangeCaptureAccess access;
        protected internal ILogger logger;
        protected internal int logLevel;
        protected internal TableState state;
        private readonly int defaultMode;
        private int modeOverride;
        private bool batchMode = true;
        private List<int> stringTypes, floatTypes;

        public MergeStrategyBase(ChangeCaptureAccess access, ILogger logger, int logLevel) : this(access, logger, logLevel, 1) {
        }

        public MergeStrategyBase(ChangeCaptureAccess access, ILogger logger, int logLevel, int mode) {
            this.access = access;
            this.logger = logger;
            this.logLevel = logLevel;
            defaultMode = mode;
        }

        /// <summary>The batching handed to every writer (on by default; 087's SetDeleteRows).</summary>
        public void SetBatchMode(bool enabled) { batchMode = enabled; }

        /// <summary>The write mode: the one set, else the default (SetMode(0) clears it).</summary>
        public int GetMode() { return modeOverride == 0 ? defaultMode : modeOverride; }
        public void SetMode(int mode) { modeOverride = mode; }

        /// <summary>087's Transfer: the table's columns are prepared once per state (again with parse flag 1), the
        /// mapping of the result's columns is made on every call; rows are written when the parse flags are above 1.
        /// Without verbose the state and its backup are dropped after the call.</summary>
        public virtual ValueBuffer MapResult(IResultSet rows, SqlTable table, CacheOptions options) {
            if (state == null) {
                state = new TableState();
            }
            ValueBuffer result = new ValueBuffer();
            if (state.Columns == null || options.N(1)) {
                ColumnInfo[] columns = rows.GetMetadata();
                if (options.o && options.aqq) {
                    // One column, the one whose name is the separator, is left out of the table.
                    ColumnInfo[] kept = new ColumnInfo[columns.Length - 1];
                    int count = 0;
                    foreach (ColumnInfo column in columns) {
                        if (!StringUtil.EqualsIgnoreCase(column.GetColumnName(), options.U)) {
                            kept[count++] = column;
                        }
                    }
                    columns = kept;
                }
                try {
                    SqlTableHelper2.BeginTransactionScope(access, true, options.u, logger);
                    state.Columns = PrepareColumns(state, table, columns, options);
                    SqlTableHelper2.EndTransactionScope(access, true, options.u, logger);
                } catch (Exception e) {
                    SqlTableHelper2.RollbackTransactionScope(access, true, options.u, logger, e);
                    throw;
                } finally {
                    SqlTableHelper2.ReleaseConnection(access, true);
                }
            }
            state.ColumnIndexes = access.GetMergeColumnOrder(rows.GetMetadata(), state.Columns, options);
            if (options.a > 1) {
                result = TransferRows(rows, table, options);
            }
            if (!options.R) {
                if (state.Backup != null) {
                    state.Backup.DropBackup(table);
                    state.Backup = null;
                }
                state = null;
            }
            return result;
        }

        protected internal virtual ValueBuffer TransferRows(IResultSet rows, SqlTable table, CacheOptions options) {
            int mode = GetMode();
            if (mode != TemporaryMode && options.d(HistoryModeFlag) && state.TableExists && !state.TableCreated) {
                // An existing table not made by this run is emptied first in history mode.
                TruncateTable(state, table, options);
            }
            try {
                if (options.N(2) && options.g == OverwriteAction) {
                    mode = ResolveWriteMode(table, state, mode, options);
                }
                RowTransferBase writer = CreateWriter(options, mode);
                writer.ApplySettings(this);
                writer.SetBatching(batchMode);
                ValueBuffer result = writer.Transfer(rows, table, state.Columns, state.ColumnIndexes, options);
                KeyValueMap<string, object> duplicates = writer.GetSeenKeys();
                if (duplicates != null && duplicates.Count > 0) {
                    long start = Clock.t();
                    // The rows that met a duplicate key are written again, over the mapped columns in the result's order.
                    List<ColumnInfo> mapped = new List<ColumnInfo>();
                    foreach (int index in state.ColumnIndexes) {
                        if (index != -1) {
                            mapped.Add(state.Columns[index]);
                        }
                    }
                    InMemoryResultSet again = new InMemoryResultSet(mapped.ToArray());
                    bool any = false;
                    foreach (object row in duplicates.Values) {
                        if (row is object[]) {
                            again.AddRow((object[])row);
                            any = true;
                        }
                    }
                    if (any) {
                        Log(ChangeCaptureAccess.LogLevelInfo, "Begin updating duplicate rows.");
                        string[] statements = access.GetCapabilities().capabilities;
                        bool updates = statements != null && Array.Exists(statements, s => StringUtil.EqualsIgnoreCase(s, "UPDATE"));
                        RowTransferBase replay = CreateWriter(options, options.g == UpsertAction || !updates ? InsertOnlyMode : UpdateMode);
                        replay.ApplySettings(this);
                        replay.SetBatching(batchMode);
                        replay.Transfer(again, table, state.Columns, state.ColumnIndexes, options);
                    }
                    Log(ChangeCaptureAccess.LogLevelInfo, "Completed updating Duplicate Rows. Elapsed time: " + (Clock.t() - start) + "ms");
                }
                if (options.u) {
                    try {
                        access.CommitTransaction();
                    } catch (Exception e) {
                        // A failed commit is logged; the result still goes back.
                        Log(ChangeCaptureAccess.LogLevelInfo, "Commit the cleanup actions is failed. Error:" + StringUtil.CJ(e));
                    }
                }
                return result;
            } catch (Exception) {
                if (state.Backup != null) {
                    state.Backup.Restore(table);
                }
                throw;
            }
        }

        /// <summary>The columns of the cache table, the table made, dropped, backed up or altered as the flags ask.</summary>
        protected internal virtual ColumnInfo[] PrepareColumns(TableState tableState, SqlTable table, ColumnInfo[] columns, CacheOptions options) {
            ColumnInfo[] existing;
            try {
                existing = access.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
            } catch (Exception) {
                existing = null;
            }
            bool exists = existing != null && existing.Length != 0;
            bool dropExisting = !options.aqi && !options.d(HistoryModeFlag);
            if (options.T) {
                // History mode: a history table is kept (unless it is to be dropped), a table of no history refused.
                if (!exists) {
                    CreateTable(table, columns, options);
                    return columns;
                }
                if (IsHistoryTable(existing) && !dropExisting) {
                    return existing;
                }
                if (!dropExisting) {
                    throw new Exception("This table has been previously replicated with History Mode off. Set DropExisting to true to start using history mode.");
                }
                DropTable(table);
                CreateTable(table, columns, options);
                return columns;
            }
            if (exists && IsHistoryTable(existing) && !dropExisting) {
                throw new Exception("This table has been previously replicated with History Mode on. Set DropExisting to true to use Incremental Replication.");
            }
            if (GetMode() == TemporaryMode) {
                // Temporary mode never alters the table: the schemas are merged in memory.
                tableState.TableExists = exists;
                return MergeColumns(columns, existing, options);
            }
            if (exists && options.C(TruncateExisting)) {
                if (options.w == NoBackup) {
                    if (access.HasCapability(CanDropTable)) {
                        DropTable(table);
                        exists = false;
                    } else {
                        Log(ChangeCaptureAccess.LogLevelInfo, "Skipped table dropping operation.");
                    }
                } else {
                    if (tableState.Backup == null) {
                        tableState.Backup = new RenameBackupStrategy(access, options.u, logger);
                    }
                    Log(4, "Backup the table '{0}'", table.GetFullName());
                    tableState.Backup.Backup(table);
                    exists = false;
                }
            }
            bool changed = false;
            if (exists) {
                if (access.HasCapability(CanAlterSchema)) {
                    changed = SyncSchema(table, columns, existing, options);
                } else {
                    Log(ChangeCaptureAccess.LogLevelInfo, "Skipped table schema alteration operation.");
                }
            } else if (access.HasCapability(CanCreateTable)) {
                table = CreateTable(table, columns, options);
                changed = true;
                exists = true;
                tableState.TableCreated = true;
            } else {
                Log(ChangeCaptureAccess.LogLevelInfo, "Skipped table creation operation.");
            }
            tableState.TableExists = exists;
            if (changed) {
                existing = access.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
            }
            if (existing == null || existing.Length == 0) {
                if (!access.HasCapability(CanCreateTable) && columns != null && columns.Length != 0) {
                    return NormalizeColumns(columns);
                }
                throw new Exception(ErrorFactory.Format("Unable to retrieve the column information of '{0}' table from '{1}' cache provider.", table.GetName(), access.GetProviderName()));
            }
            return existing;
        }

        /// <summary>Backs the table up when a backup is asked (a copy), then deletes its rows.</summary>
        protected internal void TruncateTable(TableState tableState, SqlTable table, CacheOptions options) {
            if (options.w != NoBackup) {
                if (tableState.Backup == null) {
                    tableState.Backup = new CopyBackupStrategy(access, options.u, logger);
                }
                Log(4, "Backup the table '{0}'", table.GetFullName());
                tableState.Backup.Backup(table);
                Log(4, "Truncate the table '{0}'.", table.GetFullName());
            }
            try {
                SqlTableHelper2.ClearTable(access, table);
                tableState.Truncated = true;
            } catch (Exception) {
                Log(4, "Unable to truncate the table '{0}'.", table.GetFullName());
                throw;
            }
        }

        /// <summary>Every column nullable, text sizes times the size factor, the source's own type when it gave one, no key
        /// when the table is made without one (aqs 1); the unsigned types are written by ToColumnDefinition.</summary>
        protected internal virtual SqlTable CreateTable(SqlTable table, ColumnInfo[] columns, CacheOptions options) {
            if (table == null || columns == null || columns.Length < 1) {
                throw new Exception("Lack of table name or the column information for creating table.");
            }
            SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
            foreach (ColumnInfo column in columns) {
                SqlColumnDefinition definition = SqlTableHelper.ToColumnDefinition(column);
                definition.IsNullable = true;
                if (IsText(column)) {
                    definition.ColumnSize = "" + column.GetColumnSize() * options.aqh;
                }
                if (column.GetExtraInfo("RealDbDataSourceDataType") != null) {
                    definition.DataType = column.GetExtraInfo("RealDbDataSourceDataType");
                }
                if (options.aqs == 1) {
                    definition.IsKey = false;
                }
                definitions.Add(definition);
            }
            SqlCreateTableStatement statement = new SqlCreateTableStatement(null);
            statement.SetTable(table);
            statement.SetColumnDefinition(definitions);
            Run(SqlBuilder.CreateBuilder("Sqlite").Build(statement), true);
            return table;
        }

        /// <summary>CreateTable and SyncSchema under the names TempTableInsertWriter calls them by (087's TempTableInsertStrategy
        /// calls its writer's CreateTable and SyncSchema at the same places).</summary>
        public SqlTable C(SqlTable table, ColumnInfo[] columns, CacheOptions options) { return CreateTable(table, columns, options); }
        public bool T(SqlTable table, ColumnInfo[] columns, ColumnInfo[] existing, CacheOptions options) { return SyncSchema(table, columns, existing, options); }

        /// <summary>air: the table's state, u whether the table exists; TempTableInsertWriter copies the target's definition
        /// for its temporary table only when air.u (the one fact PrepareColumns records for the temporary mode, 087's TableExists).</summary>
        public TableState air { get { return state; } }

        protected internal virtual void DropTable(SqlTable table) {
            SqlDropStatement statement = new SqlDropStatement(null);
            statement.SetTable(table);
            Run(Build(statement), true);
        }

        /// <summary>Adds the result's new columns (when allowed), renames, retypes and resizes the mismatched ones and
        /// drops the table's extra ones, each only when its flag allows; true when the table's columns are to be read again.</summary>
        protected internal virtual bool SyncSchema(SqlTable table, ColumnInfo[] columns, ColumnInfo[] existing, CacheOptions options) {
            if (existing == null || columns == null) {
                return false;
            }
            ColumnChanges changes = CompareColumns(columns, existing, options);
            bool changed = false;
            foreach (ColumnInfo added in changes.ColumnsToAdd) {
                Log(ChangeCaptureAccess.DebugLevel, "Column [{0}] can't be found in the cache.", added.GetColumnAlias());
                if (!options.C(RetainExtraColumnCache)) {
                    throw ErrorFactory.N("", "Unable to cache data. The table schema has been modified.");
                }
                Alter(() => AddColumn(table, added, options.aqh), "The column [{0}] has been added to the schema.", "Unable to add the column [{0}] to the schema. {1}", added.GetColumnAlias());
                changed = true;
            }
            foreach (ColumnMapping mismatch in changes.ColumnMismatches) {
                ColumnInfo source = mismatch.SourceColumn, target = mismatch.TargetColumn;
                if (mismatch.HasFlag(NameMismatch)) {
                    Log(ChangeCaptureAccess.DebugLevel, "Column name [{0}] does not match the name [{1}] found in the cache.", source.GetColumnAlias(), target.GetColumnName());
                    if (!options.C(UseExistingColumnNameAgainstCache)) {
                        // The type and size checks of the column are skipped too.
                        Log(ChangeCaptureAccess.LogLevelInfo, "Skip the rename operation for column [{0}].", target.GetColumnName());
                        continue;
                    }
                    Alter(() => RenameColumn(table, target, source), "The column [{0}] has been modify from the schema.", "Unable to modify the column [{0}] from the schema. {1}", source.GetColumnAlias());
                    changed = true;
                }
                // A type change rewrites the size too, so a size mismatch alone is handled only when the types match.
                bool type = mismatch.HasFlag(TypeMismatch);
                if (type || mismatch.HasFlag(SizeMismatch)) {
                    if (type) {
                        Log(ChangeCaptureAccess.DebugLevel, "Column [{0}] data type ({1}) mismatches to the data type found in the cache ({2}).", source.GetColumnAlias(), "" + source.GetDataType(), "" + target.GetDataType());
                    } else {
                        Log(ChangeCaptureAccess.LogLevelInfo, "Column [{0}] size ({1}) mismatches the column size found in the cache ({2}).", source.GetColumnAlias(), "" + source.GetColumnSize(), "" + target.GetColumnSize());
                    }
                    if (!options.C(type ? UseExistingDataTypeAgainstCache : UseExistingSizeAgainstCache)) {
                        Log(ChangeCaptureAccess.LogLevelInfo, type ? "Skip the data type alteration for column [{0}]." : "Skip the column size alteration for column [{0}].", target.GetColumnName());
                    } else {
                        Alter(() => ChangeColumnType(table, target, source, options.aqh),
                            type ? "The column [{0}] data type has been modified from the schema." : "The column [{0}] size has been modify from the schema.",
                            type ? "Unable to modify the column [{0}] data type from the schema. {1}" : "Unable to modify the column [{0}] size from the schema. {1}", source.GetColumnAlias());
                        changed = true;
                    }
                }
            }
            foreach (ColumnInfo dropped in changes.ColumnsToDrop) {
                Log(ChangeCaptureAccess.DebugLevel, "Column [{0}] in the cache can't be found from the schema.", dropped.GetColumnName());
                if (!options.C(RetainExtraColumnSchema)) {
                    Log(ChangeCaptureAccess.LogLevelInfo, "Skip the drop column operation for column [{0}].", dropped.GetColumnName());
                    continue;
                }
                // A drop too makes the columns be read again.
                Alter(() => DropColumn(table, dropped), "The column [{0}] has been drop from the schema.", "Unable to drop the column [{0}] from the schema. {1}", dropped.GetColumnAlias());
                changed = true;
            }
            return changed;
        }

        private void Alter(Action alter, string done, string failed, string column) {
            try {
                alter();
                Log(ChangeCaptureAccess.DebugLevel, done, column);
            } catch (Exception e) {
                Log(ChangeCaptureAccess.ErrorLevel, failed, column, StringUtil.CJ(e));
                throw;
            }
        }

        protected internal virtual void AddColumn(SqlTable table, ColumnInfo column, int sizeFactor) {
            if (table == null || column == null) {
                throw new Exception("Lack of table name or the column information for adding column.");
            }
            SqlColumnDefinition definition = SqlTableHelper.ToColumnDefinition(column);
            definition.IsNullable = true;
            if (IsText(column)) {
                definition.ColumnSize = column.GetColumnSize() == -1 ? "" + int.MaxValue : "" + column.GetColumnSize() * sizeFactor;
            }
            SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
            definitions.Add(definition);
            SqlAlterTableStatement statement = new SqlAlterTableStatement(false, new AddColumnAction(definitions, false, false));
            statement.SetTable(table);
            Run(SqlBuilder.CreateBuilder("Sqlite").Build(statement), true);
        }

        /// <summary>The cache column (existing) given the result column's type (source): text sized by the factor, a decimal's
        /// precision and scale kept when the cache's are larger.</summary>
        protected internal virtual void ChangeColumnType(SqlTable table, ColumnInfo existing, ColumnInfo source, int sizeFactor) {
            if (table == null || existing == null || source == null) {
                throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
            }
            SqlColumnDefinition definition = SqlTableHelper.ToColumnDefinition(source);
            definition.ColumnName = existing.GetColumnName();
            if (IsText(source)) {
                definition.ColumnSize = "" + source.GetColumnSize() * sizeFactor;
            } else if (source.GetDataType() == 7) {
                if (existing.GetPrecision() > source.GetPrecision()) {
                    definition.ColumnSize = "" + existing.GetPrecision();
                }
                if (existing.GetScale() > source.GetScale()) {
                    definition.Scale = "" + existing.GetScale();
                }
            }
            SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
            definitions.Add(definition);
            SqlAlterTableStatement statement = new SqlAlterTableStatement(null);
            statement.SetTable(table);
            statement.SetAlterTableAction(new AlterColumnAction(definitions));
            Run(Build(statement), true);
        }

        protected internal virtual void RenameColumn(SqlTable table, ColumnInfo existing, ColumnInfo source) {
            if (table == null || existing == null || source == null) {
                throw new Exception("Lack of the table name or the column information for changing column name.");
            }
            SqlAlterTableStatement statement = new SqlAlterTableStatement(null);
            statement.SetTable(table);
            statement.SetAlterTableAction(new ReNameColumnAction(new SqlGeneralColumn(existing.GetColumnName()), new SqlGeneralColumn(source.GetColumnAlias())));
            Run(Build(statement), false);
        }

        protected internal virtual void DropColumn(SqlTable table, ColumnInfo column) {
            string name = column.GetColumnName();
            if (table == null || StringUtil.IsNullOrEmpty(name)) {
                throw new Exception("Lack of the table name or the column name for dropping column.");
            }
            SqlColumnDefinition definition = new SqlColumnDefinition();
            definition.ColumnName = name;
            SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
            definitions.Add(definition);
            SqlAlterTableStatement statement = new SqlAlterTableStatement(false, new DropColumnAction(definitions, false));
            statement.SetTable(table);
            Run(SqlBuilder.CreateBuilder("Sqlite").Build(statement), true);
        }

        /// <summary>TypeMismatch when both types are texts or both floating and the result's ranks wider (CHAR, TEXT,
        /// NCHAR, NTEXT; FLOAT, DOUBLE).</summary>
        protected internal virtual int GetTypeCompatibility(ColumnInfo source, ColumnInfo target) {
            int sourceType = source.GetDataType(), targetType = target.GetDataType();
            if (stringTypes == null) {
                stringTypes = new List<int> { 2, 10, 11, 12 };
                floatTypes = new List<int> { 15, 8 };
            }
            if (sourceType != targetType) {
                foreach (List<int> family in new[] { stringTypes, floatTypes }) {
                    if (family.Contains(sourceType) && family.Contains(targetType) && family.IndexOf(sourceType) > family.IndexOf(targetType)) {
                        return TypeMismatch;
                    }
                }
            }
            return 0;
        }

        /// <summary>SizeMismatch when the result's column is larger than the cache's (a text's size over the factor; a
        /// decimal's precision or scale; a floating type's precision); a cache size of -1 never mismatches. The type
        /// mapping of the cache column is passed for the subclasses (no caller settles which of its flags would relax the check).</summary>
        protected internal virtual int GetMergeMode(ColumnInfo source, ColumnInfo target, int sizeFactor, TypeMapping mapping) {
            if (source.GetDataType() == target.GetDataType()) {
                switch (source.GetDataType()) {
                    case 16:
                        if (source.GetColumnSize() != -1 && source.GetColumnSize() > target.GetColumnSize() / sizeFactor) {
                            return SizeMismatch;
                        }
                        break;
                    case 7:
                        if (source.GetPrecision() > target.GetPrecision() || source.GetScale() > target.GetScale()) {
                            return SizeMismatch;
                        }
                        break;
                    case 8:
                    case 15:
                        if (source.GetPrecision() > target.GetPrecision()) {
                            return SizeMismatch;
                        }
                        break;
                }
            }
            return 0;
        }

        /// <summary>NameMismatch when the result column's alias does not name the cache column but its name does; then
        /// the type and size checks.</summary>
        protected internal virtual ColumnMapping MatchColumn(ColumnInfo source, ColumnInfo target, CacheOptions options) {
            int flags = 0;
            if (!SqlTableHelper2.NameEquals(source.GetColumnAlias(), target.GetColumnName(), options.m) && SqlTableHelper2.NameEquals(source.GetColumnName(), target.GetColumnName(), options.m)) {
                flags |= NameMismatch;
            }
            TypeMapping mapping = null;
            try {
                mapping = access.MapDataType(ChangeCaptureAccess.GetSystemTypeName(target.GetDataType()), target.GetColumnSize(), target.GetPrecision(), target.GetScale(), StringUtil.Tx(target.GetExtraInfo("IsUnsigned"), false));
            } catch (Exception) {
            }
            flags |= GetTypeCompatibility(source, target);
            flags |= GetMergeMode(source, target, options.aqh, mapping);
            return new ColumnMapping(source, target, flags);
        }

        /// <summary>087's ResolveWriteMode: history writes directly; a new or emptied table takes inserts only (unless
        /// merge always); a table of no key too, unless the database merges without one or the source's key is given;
        /// quoted results read through.</summary>
        private int ResolveWriteMode(SqlTable table, TableState tableState, int mode, CacheOptions options) {
            if (options.T) {
                return DirectMode;
            }
            if (mode == DirectMode || mode == OnDemandMode) {
                if ((tableState.TableCreated || tableState.Truncated) && !options.I) {
                    return InsertOnlyMode;
                }
                bool hasKey = Array.Exists(tableState.Columns, c => c.GetIsKey());
                if (!hasKey && !access.GetCapabilities().RelaxInsertCast && !(options.j == PseudoKey && options.aqt != null && options.aqt.Length > 0)) {
                    Log(ChangeCaptureAccess.DebugLevel, "Optimize the action to Insert Only since there's no primary key found in the table '{0}'", table.GetFullName('[', ']'));
                    return InsertOnlyMode;
                }
                if (options.o) {
                    mode = ReadThroughMode;
                }
            }
            return mode;
        }

        private ColumnChanges CompareColumns(ColumnInfo[] columns, ColumnInfo[] existing, CacheOptions options) {
            List<ColumnInfo> added = new List<ColumnInfo>();
            List<ColumnMapping> mismatches = new List<ColumnMapping>();
            List<ColumnInfo> remaining = new List<ColumnInfo>(existing);
            foreach (ColumnInfo column in columns) {
                int index = SqlTableHelper2.FindColumnIndex(existing, column.GetColumnAlias(), options.m);
                if (index == -1) {
                    index = SqlTableHelper2.FindColumnIndex(existing, column.GetColumnName(), options.m);
                }
                if (index > -1) {
                    ColumnMapping mapping = MatchColumn(column, existing[index], options);
                    remaining.Remove(existing[index]);
                    if (mapping.Flags > 0) {
                        mismatches.Add(mapping);
                    }
                } else {
                    added.Add(column);
                }
            }
            return new ColumnChanges { ColumnsToAdd = added.ToArray(), ColumnsToDrop = remaining.ToArray(), ColumnMismatches = mismatches.ToArray() };
        }

        private RowTransferBase CreateWriter(CacheOptions options, int mode) {
            if (options.N(2)) {
                switch (mode) {
                    case DirectMode: return new TempTableTransfer(access, logger, logLevel);
                    case ReadThroughMode: return new CdcTransfer(access, logger, logLevel);
                    case OnDemandMode: return new UpsertTransfer(access, logger, logLevel);
                    case InsertOnlyMode: return new DirectInsertWriter(access, logger, logLevel);
                    case TemporaryMode: return new TempTableInsertWriter(access, logger, logLevel);
                    case UpdateMode: return new DuplicateUpdateWriter(access, logger, logLevel);
                    default: throw new Exception("Unable the transfer rows because the 'Bulk Write Mode' is not supported.");
                }
            }
            if (options.N(4)) {
                return options.T ? (RowTransferBase)new TempTableTransfer(access, logger, logLevel) : new DeleteWriter(access, logger, logLevel);
            }
            throw new Exception("Unable the transfer rows because the 'Bulk Transfer Action' is not supported.");
        }

        /// <summary>Temporary mode's columns: the cache table's, with the result's added, renamed, retyped or resized and
        /// the extra ones removed as the flags allow, in memory only.</summary>
        private ColumnInfo[] MergeColumns(ColumnInfo[] columns, ColumnInfo[] existing, CacheOptions options) {
            if (existing == null || existing.Length == 0 || (options.N(1) && options.C(TruncateExisting))) {
                return NormalizeColumns(columns);
            }
            ColumnChanges changes = CompareColumns(columns, existing, options);
            List<ColumnInfo> merged = new List<ColumnInfo>(existing);
            foreach (ColumnInfo added in changes.ColumnsToAdd) {
                if (!options.C(RetainExtraColumnCache)) {
                    throw ErrorFactory.N("", "Unable to cache data. The table schema has been modified.");
                }
                merged.Add(added);
            }
            foreach (ColumnMapping mismatch in changes.ColumnMismatches) {
                ColumnInfo source = mismatch.SourceColumn, target = mismatch.TargetColumn;
                if (mismatch.HasFlag(NameMismatch)) {
                    if (!options.C(UseExistingColumnNameAgainstCache)) {
                        continue;
                    }
                    Replace(merged, target, target.GetDataType(), target.GetBinaryDataType(), target.GetColumnSize(), target.GetPrecision(), target.GetScale());
                }
                int size = source.GetDataType() == 16 ? source.GetColumnSize() * options.aqh : source.GetColumnSize();
                if (mismatch.HasFlag(TypeMismatch)) {
                    if (options.C(UseExistingDataTypeAgainstCache)) {
                        Replace(merged, target, source.GetDataType(), source.GetBinaryDataType(), size, source.GetPrecision(), source.GetScale());
                    }
                } else if (mismatch.HasFlag(SizeMismatch) && options.C(UseExistingSizeAgainstCache)) {
                    Replace(merged, target, target.GetDataType(), target.GetBinaryDataType(), size, target.GetPrecision(), target.GetScale());
                }
            }
            foreach (ColumnInfo dropped in changes.ColumnsToDrop) {
                if (options.C(RetainExtraColumnSchema)) {
                    merged.Remove(dropped);
                }
            }
            return merged.ToArray();
        }

        private static void Replace(List<ColumnInfo> columns, ColumnInfo column, int dataType, int binaryType, int size, int precision, int scale) {
            int position = columns.IndexOf(column);
            if (position > -1) {
                columns[position] = ColumnInfo.CreateFrom(column, column.GetOrdinal(), column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetTableAlias(), column.GetColumnName(), column.GetColumnAlias(),
                    dataType, binaryType, size, precision, scale, column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference());
            }
        }

        /// <summary>The result's columns under their aliases (the table alias as their table).</summary>
        private static ColumnInfo[] NormalizeColumns(ColumnInfo[] columns) {
            ColumnInfo[] normalized = new ColumnInfo[columns.Length];
            for (int i = 0; i < columns.Length; i++) {
                ColumnInfo column = columns[i];
                string name = column.GetColumnAlias() ?? column.GetColumnName();
                string tableName = column.GetTableAlias() ?? column.GetTableName();
                normalized[i] = ColumnInfo.CreateFrom(column, column.GetOrdinal(), column.GetCatalogName(), column.GetSchemaName(), tableName, tableName, name, name, column.GetDataType(), column.GetBinaryDataType(),
                    column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference());
            }
            return normalized;
        }

        private static bool IsHistoryTable(ColumnInfo[] columns) {
            return Array.Exists(columns, c => StringUtil.EqualsIgnoreCase(c.GetColumnName(), "_cdatasync_start") || StringUtil.EqualsIgnoreCase(c.GetColumnName(), "_cdatasync_end") || StringUtil.EqualsIgnoreCase(c.GetColumnName(), "_cdatasync_active"));
        }

        private static bool IsText(ColumnInfo column) { return column.GetDataType() == 16; }

        private static string Build(SqlStatement statement) {
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(statement);
            return builder.Build();
        }

        /// <summary>Runs a DDL statement on the cache database (logged at level 4 when asked), its result and statement closed.</summary>
        private void Run(string sql, bool log) {
            SQLQuery query = new SQLQuery(SqlParser.Parse(sql), 1);
            if (log && logger != null) {
                logger.Log(4, Code(), "Executing cache query: [" + query.GetQuery().GetOriginal() + "]", (string[])null);
            }
            IDataStatement statement = null;
            IResultSet result = null;
            try {
                statement = access.CreateStatement(query);
                result = access.ExecuteQuery(statement, new QueryParameterCollection(), 0);
            } finally {
                try { if (result != null) result.Close(); } catch (Exception) { }
                try { if (statement != null) statement.Close(); } catch (Exception) { }
            }
        }

        private string Code() { return "[" + access.MI() + "|Q-Id]\t[Bulk  |Cache ] "; }

        protected internal void Log(int level, string format, params string[] args) {
            if (logger != null) {
                logger.Log(level, Code(), format, args);
            }
        }

        internal sealed class ColumnChanges {
            public ColumnInfo[] ColumnsToAdd;
            public ColumnInfo[] ColumnsToDrop;
            public ColumnMapping[] ColumnMismatches;
        }

        /// <summary>The table's state across the calls of one transfer: its backup, columns and column mapping, whether
        /// it existed, was made or was emptied by this run.</summary>
        internal sealed class TableState {
            public BackupStrategy Backup;
            public ColumnInfo[] Columns;
            public int[] ColumnIndexes;
            public bool TableExists;
            public bool TableCreated;
            public bool Truncated;
            public bool u { get { return TableExists; } }
        }
    }
}
