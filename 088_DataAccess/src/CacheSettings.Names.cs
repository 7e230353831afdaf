namespace DataAccess
{
	/// <summary>
	/// The replication options under the other names their callers use. The short names are those of
	/// the replicator (CacheReplicator, its ReplicateSource, ProviderConnection, QueryExecutionBase),
	/// paired with the fields by 087's readable twins that read the same options at the same places
	/// (ReplicateCommand.ApplyOptions and PrepareQuery, zJD's cache refresh, ProviderConnection2's cache
	/// session) and by the keys ProviderConnection writes them under. The long names are those that
	/// StatementFactory reads while it fills a cache run's options: 087's CacheStatementExecutor reads
	/// the same fields in the same order (and 089's ReplicateStatementExecutor the binary ones), so each
	/// name stands for the field in its place. The status table's provider and connection are those of
	/// ReplicateStatusTable, whose defaults are the cache's own.
	/// </summary>
	internal partial class CacheSettings
	{
		public bool A { get { return UpgradeOnly; } set { UpgradeOnly = value; } }
		public bool C { get { return MergeAlways; } set { MergeAlways = value; } }
		public string D { get { return Culture; } set { Culture = value; } }
		public string F { get { return CustomizedDatetimeFormat; } set { CustomizedDatetimeFormat = value; } }
		public bool H { get { return StoresUpperCaseIdentifiers; } set { StoresUpperCaseIdentifiers = value; } }
		public bool K { get { return ContinueOnError; } set { ContinueOnError = value; } }
		public int L { get { return BytesPerCharacter; } set { BytesPerCharacter = value; } }
		public string M { get { return ReplicateStartDate; } set { ReplicateStartDate = value; } }
		public bool N { get { return DisableBackup; } set { DisableBackup = value; } }
		public bool P { get { return DropExisting; } set { DropExisting = value; } }
		public string W { get { return CacheConnection; } set { CacheConnection = value; } }
		public int X { get { return TransactionSize; } set { TransactionSize = value; } }
		public bool bb { get { return UpperCaseIdentifiersSpecified; } set { UpperCaseIdentifiersSpecified = value; } }
		public bool bj { get { return LowerCaseIdentifiersSpecified; } set { LowerCaseIdentifiersSpecified = value; } }
		public int e { get { return ColumnNameMaxSize; } set { ColumnNameMaxSize = value; } }
		public bool jni { get { return AlterSchema; } set { AlterSchema = value; } }
		public bool jnk { get { return AutoTruncateStrings; } set { AutoTruncateStrings = value; } }
		public bool jnl { get { return AutoTruncateBinary; } set { AutoTruncateBinary = value; } }
		public int jnm { get { return BatchSize; } set { BatchSize = value; } }
		public string jnn { get { return CacheProvider; } set { CacheProvider = value; } }
		public int jno { get { return CommandTimeout; } set { CommandTimeout = value; } }
		public bool jnq { get { return ReplicateIgnoreDeletedErrors; } set { ReplicateIgnoreDeletedErrors = value; } }
		public string jnt { get { return ReplicateEndDate; } set { ReplicateEndDate = value; } }
		public bool jnu { get { return StoresLowerCaseIdentifiers; } set { StoresLowerCaseIdentifiers = value; } }
		public bool jnv { get { return SkipDeleted; } set { SkipDeleted = value; } }
		public int jnx { get { return LongTextSize; } set { LongTextSize = value; } }
		public int jny { get { return LongBinarySize; } set { LongBinarySize = value; } }
		public string jnz { get { return TempTableSuffix; } set { TempTableSuffix = value; } }
		public string[] joa { get { return TreatWarningAsError; } set { TreatWarningAsError = value; } }
		public string job { get { return TableNamePrefix; } set { TableNamePrefix = value; } }
		public string joc { get { return DeletionBehavior; } set { DeletionBehavior = value; } }
		public bool jod { get { return UseSourceSchemaInMerge; } set { UseSourceSchemaInMerge = value; } }
		public bool q { get { return TruncateTableData; } set { TruncateTableData = value; } }
		public bool r { get { return ColumnNameIncludeVowels; } set { ColumnNameIncludeVowels = value; } }
		public bool s { get { return IgnoreUsingStatusTable; } set { IgnoreUsingStatusTable = value; } }
		public bool t { get { return IgnorePartialReplicate; } set { IgnorePartialReplicate = value; } }
		public bool u { get { return ReplaceInvalidDatesWithNull; } set { ReplaceInvalidDatesWithNull = value; } }
		public bool y { get { return StoreGmtDateTime; } set { StoreGmtDateTime = value; } }
		public int x() { return GetReplicateIntervalMinutes(); }
		public static CacheSettings x(string connectionString, KeyValueMap<string, string> overrides, CacheSettings baseSettings) { return Parse(connectionString, overrides, baseSettings); }
		public static void Y(string optionList, KeyValueMap<string, string> options) { ParseOptionList(optionList, options); }

		// StatementFactory's names, in the order 087's CacheStatementExecutor reads the same fields.
		public bool Truncate { get { return TruncateTableData; } }
		public bool KeepData { get { return AutoTruncateStrings; } }
		public bool AppendOnly { get { return ReplaceInvalidDatesWithNull; } }
		public bool SkipUpdates { get { return AutoTruncateBinary; } }
		public bool MergeAll { get { return StoresUpperCaseIdentifiers; } }
		public bool MergeIncremental { get { return StoresLowerCaseIdentifiers; } }
		public int Timeout { get { return CommandTimeout; } }
		public bool PreserveNames { get { return ColumnNameIncludeVowels; } }
		public int MaxNameLength { get { return ColumnNameMaxSize; } }
		public bool IgnoreErrors { get { return DisableBackup; } }
		public int DefaultLength { get { return LongTextSize; } }
		public int DefaultScale { get { return LongBinarySize; } }
		public int UseBulkCopy { get { return BytesPerCharacter; } }
		public string TempTablePrefix { get { return TempTableSuffix; } set { TempTableSuffix = value; } }
		public bool AddColumns { get { return MergeAlways; } }
		public string UseIndexes { get { return CustomizedDatetimeFormat; } }
		public string AutoCreate { get { return Culture; } }
		public bool LowerCaseNames { get { return StoreGmtDateTime; } }
		public string ReplicateOption { get { return DeletionBehavior; } }
		public bool IncrementalCheck { get { return UseTempTable; } }
		public string KeepNulls { get { return MergeWithSourceKey; } }
		public string UpdateExisting { get { return CreateWithoutPrimaryKey; } }
		public bool UseUtc { get { return StoreGmtDateTime; } }

		// The status table's place (ReplicateStatusTable): its own provider and connection, else the cache's.
		public string Provider { get { return CacheStatusProvider; } }
		public string ConnectionString { get { return CacheStatusConnection; } }
		public string DefaultProvider { get { return CacheProvider; } }
		public string DefaultConnectionString { get { return CacheConnection; } }
		public string IdColumn { get { return StatusIdentifier; } }
	}
}
