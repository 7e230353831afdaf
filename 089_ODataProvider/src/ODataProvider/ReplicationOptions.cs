/*
 * Builds a replication settings object from a connection string, an optional map of override pairs
 * and a defaults object, can write most of those settings back out as comma-separated option text,
 * and provides table helpers that probe, drop and rename tables and turn column metadata into
 * column definitions. ResolveOptions parses the connection string into one map and the value
 * stored under the options key into a second map. It then reads every field through ReadString,
 * which searches the override map before either parsed map. Connection-level keys such as
 * cacheprovider, OnModified and Mask are read from overrides plus the connection map; every other
 * option is read from overrides plus the options map. SqlTableHelper sends its SQL through
 * IDataAccess statements and closes each result set before its statement.
 */
using System;
using EvdeFen.Sql;
namespace ODataProvider
{
    partial class ReplicationOptions
    {
        /// <summary>
        /// These five mode strings are assigned in the static constructor, which runs before any
        /// instance constructor, so the instance constructor's ReplicationType = CommonMode gets
        /// "Common" rather than null.
        /// </summary>
        public static readonly string CommonMode;
        public static readonly string DeltaSnapshotMode;
        public static readonly string SqlChangeTrackingMode;
        public static readonly string OracleFlashbackMode;
        public static readonly string ChangeDataCaptureMode;
        /// <summary>
        /// ResolveOptions overwrites these fields one at a time; a field the instance constructor
        /// does not set, such as ProviderName, Mask or HistoryMode, starts at the language default
        /// (null or false).
        /// </summary>
        public bool AutoCommit;
        public bool AutoTruncateStrings;
        public bool AutoTruncateBinary;
        public bool AlterSchema;
        public int BatchSize;
        public string ProviderName;
        public string ConnectionString;
        public string StatusProvider;
        public string StatusConnection;
        public int BytesPerCharacter;
        public bool ColumnNameIncludeVowels;
        public bool ContinueOnError;
        public int CommandTimeout;
        public int ClockSkewInterval;
        public int ColumnNameMaxSize;
        public string Collation;
        public bool EnforcePrimaryKeys;
        public int ReplicateInterval;
        public string ReplicateIntervalUnit;
        public int TransactionSize;
        public bool UseTempTable;
        public int LongTextSize;
        public int LongBinarySize;
        public string TempTableSuffix;
        public string TableNamePrefix;
        public string CustomizedDatetimeFormat;
        public string Culture;
        public string StatusIdentifier;
        public string DeletionBehavior;
        public bool ConvertDateToDateTime;
        public bool HistoryMode;
        public bool InsertOnly;
        public string DestinationTimeZone;
        public string CreateWithoutPrimaryKey;
        public string ReplicateStartDate;
        public string ReplicateEndDate;
        public string TransferMode;
        public string OnModified;
        public string[] TreatWarningAsError;
        public string Mask;
        public string Folder;
        public bool UseSourceSchemaInMerge;
        public bool DisableBackup;
        public bool SkipDeleted;
        public string EnableDuplicateProtection;
        public string[] IncrementalCheckColumns;
        public int SnapshotSize;
        /// <summary>
        /// BulkBatchSize and BulkTransactionSize have no keys of their own: ResolveOptions fills
        /// them from the BatchSize and TransactionSize options, so one setting feeds both pairs and
        /// only the defaults differ (1000 vs 100, -1 vs 50000).
        /// </summary>
        public int BulkBatchSize;
        public int IncrementalCheckColumnPrecision;
        public int BulkTransactionSize;
        public string MergeWithSourceKey;
        public bool UpgradeOnly;
        public int ReplicateVersion;
        public bool IgnorePartialReplicate;
        public bool IgnoreUsingStatusTable;
        public bool DropExisting;
        public bool MergeAlways;
        public bool ReplaceInvalidDatesWithNull;
        public bool ReplicateIgnoreDeletedErrors;
        public bool StoresUpperCaseIdentifiers;
        public bool StoresLowerCaseIdentifiers;
        public bool WithTruncate;
        public bool StoreGMTDateTime;
        public string ReplicationType;
        public string LogicalReplicationSlot;
        public int PostgreSQLRetentionPeriodDays;
        public bool IncludeCDCMeta;
        /// <summary>
        /// Set by ResolveOptions to true only when either spelling of StoresUpperCaseIdentifiers
        /// had a non-blank value, so an explicit False can be told apart from a setting that was
        /// simply absent; LowerCaseIdentifiersDefined works the same way.
        /// </summary>
        public bool UpperCaseIdentifiersDefined;
        public bool LowerCaseIdentifiersDefined;
        public bool UseLocalDateTime;
        /// <summary>
        /// When ResolveOptions gets a null defaults object, the values set here become the fallback
        /// for every option.
        /// </summary>
        public ReplicationOptions() {
            AutoCommit = false;
            AutoTruncateStrings = true;
            AutoTruncateBinary = true;
            AlterSchema = true;
            BatchSize = 1000;
            BytesPerCharacter = 1;
            ColumnNameIncludeVowels = true;
            ContinueOnError = true;
            CommandTimeout = 300;
            ClockSkewInterval = 1;
            // -1 here and in TransactionSize, LongTextSize and LongBinarySize is the value that
            // ToString treats as unset and omits.
            ColumnNameMaxSize = -1;
            EnforcePrimaryKeys = true;
            ReplicateInterval = 180;
            // ReplicateIntervalMinutes matches this unit by prefix, so the default of 180 "days"
            // comes to 180 * 1440 = 259200 minutes.
            ReplicateIntervalUnit = "days";
            TransactionSize = -1;
            UseTempTable = true;
            LongTextSize = -1;
            LongBinarySize = -1;
            TempTableSuffix = "";
            TableNamePrefix = "";
            CustomizedDatetimeFormat = "";
            Culture = "";
            StatusIdentifier = "_id";
            DeletionBehavior = "";
            TransferMode = "";
            EnableDuplicateProtection = "";
            ReplicationType = CommonMode;
            LogicalReplicationSlot = "";
            PostgreSQLRetentionPeriodDays = 5;
            IncludeCDCMeta = true;
            MergeWithSourceKey = "";
            CreateWithoutPrimaryKey = "";
            ReplicateVersion = 1;
            SnapshotSize = 100000;
            IncrementalCheckColumnPrecision = 3;
            BulkTransactionSize = 50000;
            BulkBatchSize = 100;
        }
        /// <summary>
        /// Matches the lower-cased unit against prefixes. No text can start with two of these
        /// prefixes, so at most one multiplier applies. Because "min" and "mon" need three letters,
        /// a bare "m" matches nothing and, like any unrecognised unit, yields 0. Example: 2 "Hours"
        /// gives 120 and 3 "months" gives 129600. A null unit makes ToLower throw.
        /// </summary>
        public int ReplicateIntervalMinutes() {
            string unit = ReplicateIntervalUnit.ToLower();
            int minutesPerUnit = 0;
            if (unit.StartsWith("min")) {
                minutesPerUnit = 1;
            }
            if (unit.StartsWith("h")) {
                minutesPerUnit = 60;
            }
            if (unit.StartsWith("d")) {
                minutesPerUnit = 1440;
            }
            if (unit.StartsWith("w")) {
                minutesPerUnit = 10080;
            }
            if (unit.StartsWith("mon")) {
                minutesPerUnit = 43200;
            }
            if (unit.StartsWith("y")) {
                minutesPerUnit = 525600;
            }
            // A month counts as 30 days and a year as 365. With years, any interval above 4085
            // gives a product beyond the int range (4086 * 525600 = 2,147,601,600).
            return ReplicateInterval * minutesPerUnit;
        }
        /// <summary>
        /// Uses "cacheoptions" as the connection-string key whose value holds the comma-separated
        /// option list.
        /// </summary>
        public static ReplicationOptions FromConnectionString(string connectionString, KeyValueMap<string, string> overrides, ReplicationOptions defaults) {
            return ResolveOptions(connectionString, overrides, defaults, "cacheoptions");
        }
        /// <summary>
        /// Later lookups use ReadString's rules: the first source holding any alias decides, and a
        /// blank value falls back to the default. overrides may be null, and defaults may be null.
        /// </summary>
        public static ReplicationOptions ResolveOptions(string connectionString, KeyValueMap<string, string> overrides, ReplicationOptions defaults, string optionsKey) {
            KeyValueMap<string, string> connectionProps = new KeyValueMap<string, string>();
            ParseConnectionStringInto(connectionString, connectionProps);
            KeyValueMap<string, string> cacheOptions = new KeyValueMap<string, string>();
            // Without the options key, cacheOptions stays empty, so option values can come only
            // from overrides or the defaults.
            if (connectionProps.ContainsKey(optionsKey)) {
                ParseOptionsInto(connectionProps.N(optionsKey), cacheOptions);
            }
            ItemList2<KeyValueMap<string, string>> connectionSources = new ItemList2<KeyValueMap<string, string>>();
            // A non-empty override map is placed first in both source lists, so it beats the
            // connection string and the options text for every key it holds; a null or empty map
            // is left out.
            if (overrides != null && overrides.B() > 0) {
                connectionSources.Add(overrides);
            }
            connectionSources.Add(connectionProps);
            ItemList2<KeyValueMap<string, string>> optionSources = new ItemList2<KeyValueMap<string, string>>();
            if (overrides != null && overrides.B() > 0) {
                optionSources.Add(overrides);
            }
            optionSources.Add(cacheOptions);
            ReplicationOptions result = new ReplicationOptions();
            // With no defaults object, result serves as its own defaults. Each assignment below
            // reads only its own field from defaults before overwriting that field, so the
            // constructor values act as the fallbacks.
            if (defaults == null) {
                defaults = result;
            }
            result.ProviderName = ReadString(connectionSources, "cacheprovider", defaults.ProviderName);
            // When StringUtil.Nm holds for the provider found so far, including a provider from
            // defaults, the value is replaced by cachedriver with a null fallback, so ProviderName
            // can end up null.
            if (StringUtil.Nm(result.ProviderName)) {
                result.ProviderName = ReadString(connectionSources, "cachedriver", null);
            }
            result.ConnectionString = ReadString(connectionSources, "cacheconnection", defaults.ConnectionString);
            result.StatusProvider = ReadString(connectionSources, "cachestatusprovider", defaults.StatusProvider);
            result.StatusConnection = ReadString(connectionSources, "cachestatusconnection", defaults.StatusConnection);
            result.AlterSchema = ReadBool(optionSources, "AlterSchema", defaults.AlterSchema);
            result.AutoTruncateStrings = ReadBool(optionSources, "AutoTruncateStrings", defaults.AutoTruncateStrings);
            result.AutoTruncateBinary = ReadBool(optionSources, "AutoTruncateBinary", defaults.AutoTruncateBinary);
            result.BatchSize = ReadInt(optionSources, "BatchSize", defaults.BatchSize);
            result.BytesPerCharacter = ReadInt(optionSources, "BytesPerCharacter", defaults.BytesPerCharacter);
            result.ColumnNameIncludeVowels = ReadBool(optionSources, "ColumnNameIncludeVowels", defaults.ColumnNameIncludeVowels);
            result.CommandTimeout = ReadInt(optionSources, "CommandTimeout", defaults.CommandTimeout);
            result.ColumnNameMaxSize = ReadInt(optionSources, "ColumnNameMaxSize", defaults.ColumnNameMaxSize);
            result.ContinueOnError = ReadBool(optionSources, "ContinueOnError", defaults.ContinueOnError);
            // Array forms list aliases in priority order within each source: here DropExisting is
            // checked before DropTable in the override map, then in the options map.
            result.DropExisting = ReadBool(optionSources, new string[] { "DropExisting", "DropTable" }, defaults.DropExisting);
            result.IgnorePartialReplicate = ReadBool(optionSources, new string[] { "IgnorePartialReplicate" }, defaults.IgnorePartialReplicate);
            result.IgnoreUsingStatusTable = ReadBool(optionSources, new string[] { "IgnoreUsingStatusTable" }, defaults.IgnoreUsingStatusTable);
            result.MergeAlways = ReadBool(optionSources, new string[] { "MergeAlways" }, defaults.MergeAlways);
            result.ReplaceInvalidDatesWithNull = ReadBool(optionSources, "ReplaceInvalidDatesWithNull", defaults.ReplaceInvalidDatesWithNull);
            result.ReplicateStartDate = ReadString(optionSources, "ReplicateStartDate", defaults.ReplicateStartDate);
            result.ReplicateEndDate = ReadString(optionSources, "ReplicateEndDate", defaults.ReplicateEndDate);
            result.ReplicateIgnoreDeletedErrors = ReadBool(optionSources, new string[] { "ReplicateIgnoreDeletedErrors", "IgnoreDeletedErrors" }, defaults.ReplicateIgnoreDeletedErrors);
            result.ReplicateInterval = ReadInt(optionSources, new string[] { "ReplicateInterval", "StartInterval" }, defaults.ReplicateInterval);
            result.ReplicateIntervalUnit = ReadString(optionSources, new string[] { "ReplicateIntervalUnit", "StartIntervalUnit" }, defaults.ReplicateIntervalUnit);
            result.SkipDeleted = ReadBool(optionSources, new string[] { "SkipDeleted", "ArchiveMode" }, defaults.SkipDeleted);
            result.StoresUpperCaseIdentifiers = ReadBool(optionSources, new string[] { "StoresUpperCaseIdentifiers", "StoreUpperCaseIdentifiers" }, defaults.StoresUpperCaseIdentifiers);
            result.StoresLowerCaseIdentifiers = ReadBool(optionSources, new string[] { "StoresLowerCaseIdentifiers", "StoreLowerCaseIdentifiers" }, defaults.StoresLowerCaseIdentifiers);
            result.TransactionSize = ReadInt(optionSources, "TransactionSize", defaults.TransactionSize);
            result.UpgradeOnly = ReadBool(optionSources, new string[] { "UpgradeOnly" }, defaults.UpgradeOnly);
            result.WithTruncate = ReadBool(optionSources, new string[] { "WithTruncate", "TruncateTableData" }, defaults.WithTruncate);
            result.StoreGMTDateTime = ReadBool(optionSources, new string[] { "StoreGMTDateTime" }, defaults.StoreGMTDateTime);
            result.DisableBackup = ReadBool(optionSources, new string[] { "DisableBackup" }, defaults.DisableBackup);
            result.LongTextSize = ReadInt(optionSources, new string[] { "LongTextSize" }, defaults.LongTextSize);
            result.LongBinarySize = ReadInt(optionSources, new string[] { "LongBinarySize" }, defaults.LongBinarySize);
            result.TempTableSuffix = ReadString(optionSources, "TempTableSuffix", defaults.TempTableSuffix);
            result.TreatWarningAsError = ReadStringArray(optionSources, new string[] { "TreatWarningAsError" }, defaults.TreatWarningAsError);
            result.TableNamePrefix = ReadString(optionSources, "TableNamePrefix", defaults.TableNamePrefix);
            result.CustomizedDatetimeFormat = ReadString(optionSources, "CustomizedDatetimeFormat", defaults.CustomizedDatetimeFormat);
            result.Culture = ReadString(optionSources, "Culture", defaults.Culture);
            result.StatusIdentifier = ReadString(optionSources, "StatusIdentifier", defaults.StatusIdentifier);
            result.DeletionBehavior = ReadString(optionSources, "DeletionBehavior", defaults.DeletionBehavior);
            result.UseSourceSchemaInMerge = ReadBool(optionSources, new string[] { "UseSourceSchemaInMerge" }, defaults.UseSourceSchemaInMerge);
            result.IncrementalCheckColumns = ReadStringArray(optionSources, new string[] { "IncrementalCheckColumns" }, defaults.IncrementalCheckColumns);
            result.ClockSkewInterval = ReadInt(optionSources, "ClockSkewInterval", defaults.ClockSkewInterval);
            result.MergeWithSourceKey = ReadString(optionSources, "MergeWithSourceKey", defaults.MergeWithSourceKey);
            result.CreateWithoutPrimaryKey = ReadString(optionSources, "CreateWithoutPrimaryKey", defaults.CreateWithoutPrimaryKey);
            result.ReplicateVersion = ReadInt(optionSources, "ReplicateVersion", defaults.ReplicateVersion);
            result.Collation = ReadString(optionSources, "collation", defaults.Collation);
            result.SnapshotSize = ReadInt(optionSources, "SnapshotSize", defaults.SnapshotSize);
            result.IncrementalCheckColumnPrecision = ReadInt(optionSources, "IncrementalCheckColumnPrecision", defaults.IncrementalCheckColumnPrecision);
            // Reads the raw text with a null fallback, so these flags ignore defaults and reflect
            // only the sources.
            result.UpperCaseIdentifiersDefined = !StringUtil.Nm(ReadString(optionSources, new string[] { "StoresUpperCaseIdentifiers", "StoreUpperCaseIdentifiers" }, null));
            result.LowerCaseIdentifiersDefined = !StringUtil.Nm(ReadString(optionSources, new string[] { "StoresLowerCaseIdentifiers", "StoreLowerCaseIdentifiers" }, null));
            // The TransactionSize and BatchSize keys are read a second time here, giving the bulk
            // fields the same source value as TransactionSize and BatchSize but their own
            // defaults.
            result.BulkTransactionSize = ReadInt(optionSources, "TransactionSize", defaults.BulkTransactionSize);
            result.BulkBatchSize = ReadInt(optionSources, "BatchSize", defaults.BulkBatchSize);
            result.UseTempTable = ReadBool(optionSources, new string[] { "UseTempTable" }, defaults.UseTempTable);
            result.EnforcePrimaryKeys = ReadBool(optionSources, "EnforcePrimaryKeys", defaults.EnforcePrimaryKeys);
            result.AutoCommit = ReadBool(optionSources, "AutoCommit", defaults.AutoCommit);
            result.ConvertDateToDateTime = ReadBool(optionSources, "ConvertDateToDateTime", defaults.ConvertDateToDateTime);
            // OnModified, Mask and Folder come from the connection sources, so setting them inside
            // the cacheoptions text has no effect.
            result.OnModified = ReadString(connectionSources, "OnModified", defaults.OnModified);
            result.Mask = ReadString(connectionSources, "Mask", defaults.Mask);
            result.Folder = ReadString(connectionSources, "Folder", defaults.Folder);
            result.TransferMode = ReadString(optionSources, "TransferMode", defaults.TransferMode);
            result.EnableDuplicateProtection = ReadString(optionSources, new string[] { "EnableDuplicateProtection" }, defaults.EnableDuplicateProtection);
            result.ReplicationType = ReadString(optionSources, "ReplicationType", defaults.ReplicationType);
            // These two options fall back to fixed literals instead of the defaults object, so a
            // caller's defaults for LogicalReplicationSlot and PostgreSQLRetentionPeriodDays are
            // never used.
            result.LogicalReplicationSlot = ReadString(optionSources, "LogicalReplicationSlot", "");
            result.PostgreSQLRetentionPeriodDays = ReadInt(optionSources, "PostgreSQLRetentionPeriodDays", 5);
            result.DestinationTimeZone = ReadString(optionSources, "DestinationTimeZone", defaults.DestinationTimeZone);
            result.HistoryMode = ReadBool(optionSources, "HistoryMode", defaults.HistoryMode);
            result.IncludeCDCMeta = ReadBool(optionSources, "IncludeCDCMeta", defaults.IncludeCDCMeta);
            result.InsertOnly = ReadBool(optionSources, "InsertOnly", defaults.InsertOnly);
            result.UseLocalDateTime = ReadBool(optionSources, "UseLocalDateTime", defaults.UseLocalDateTime);
            return result;
        }
        /// <summary>
        /// Writes the options as Name or Name=value entries, each followed by a comma.
        /// Connection-level values (ProviderName, ConnectionString, the status pair, OnModified,
        /// Mask, Folder) and AutoCommit and the bulk sizes are not written.
        /// </summary>
        public override string ToString(){
            SqlStringBuilder builder = new SqlStringBuilder();
            // Flags the constructor sets to true are written as a bare name when true and as
            // Name=False otherwise; ParseOptionsInto turns a bare name back into "true".
            builder.OGI("ColumnNameIncludeVowels").OGI(ColumnNameIncludeVowels ? "" : "=False").OGI(",");
            builder.OGI("AlterSchema").OGI(AlterSchema ? "" : "=False").OGI(",");
            builder.OGI("BytesPerCharacter").OGI("=").OGI(BytesPerCharacter).OGI(",");
            // Flags that start as false are written only when set, as a bare name.
            if (SkipDeleted){
                builder.OGI("SkipDeleted").OGI(",");
            }
            builder.OGI("AutoTruncateStrings").OGI(AutoTruncateStrings ? "" : "=False").OGI(",");
            builder.OGI("AutoTruncateBinary").OGI(AutoTruncateBinary ? "" : "=False").OGI(",");
            // WithTruncate is written under its alias TruncateTableData, which ResolveOptions also
            // accepts.
            if (WithTruncate){
                builder.OGI("TruncateTableData").OGI(",");
            }
            builder.OGI("ContinueOnError").OGI(ContinueOnError ? "" : "=False").OGI(",");
            if (ReplaceInvalidDatesWithNull){
                builder.OGI("ReplaceInvalidDatesWithNull").OGI(",");
            }
            if (DropExisting){
                builder.OGI("DropExisting").OGI(",");
            }
            if (StoresUpperCaseIdentifiers){
                builder.OGI("StoresUpperCaseIdentifiers").OGI(",");
            }
            if (StoresLowerCaseIdentifiers){
                builder.OGI("StoresLowerCaseIdentifiers").OGI(",");
            }
            // Numeric settings are skipped at -1: ColumnNameMaxSize 64 gives
            // "ColumnNameMaxSize=64,", while the default writes nothing.
            if (ColumnNameMaxSize != -1){
                builder.OGI("ColumnNameMaxSize").OGI("=").OGI(ColumnNameMaxSize).OGI(",");
            }
            if (ReplicateInterval != -1){
                builder.OGI("ReplicateInterval").OGI("=").OGI(ReplicateInterval).OGI(",");
            }
            if (!StringUtil.Nm(ReplicateIntervalUnit)){
                builder.OGI("ReplicateIntervalUnit").OGI("=").OGI(ReplicateIntervalUnit).OGI(",");
            }
            if (TransactionSize != -1){
                builder.OGI("TransactionSize").OGI("=").OGI(TransactionSize).OGI(",");
            }
            if (BatchSize != -1){
                builder.OGI("BatchSize").OGI("=").OGI(BatchSize).OGI(",");
            }
            if (CommandTimeout != -1){
                builder.OGI("CommandTimeout").OGI("=").OGI(CommandTimeout).OGI(",");
            }
            if (ConvertDateToDateTime){
                builder.OGI("ConvertDateToDateTime").OGI(",");
            }
            if (!StringUtil.Nm(ReplicateStartDate)){
                builder.OGI("ReplicateStartDate").OGI("=").OGI(ReplicateStartDate).OGI(",");
            }
            if (!StringUtil.Nm(ReplicateEndDate)){
                builder.OGI("ReplicateEndDate").OGI("=").OGI(ReplicateEndDate).OGI(",");
            }
            if (StoreGMTDateTime){
                builder.OGI("StoreGMTDateTime").OGI(",");
            }
            if (DisableBackup){
                builder.OGI("DisableBackup").OGI(",");
            }
            if (LongTextSize != -1){
                builder.OGI("LongTextSize").OGI("=").OGI(LongTextSize).OGI(",");
            }
            if (LongBinarySize != -1){
                builder.OGI("LongBinarySize").OGI("=").OGI(LongBinarySize).OGI(",");
            }
            if (IgnorePartialReplicate){
                builder.OGI("IgnorePartialReplicate").OGI(",");
            }
            if (IgnoreUsingStatusTable){
                builder.OGI("IgnoreUsingStatusTable").OGI(",");
            }
            if (UpgradeOnly){
                builder.OGI("UpgradeOnly").OGI(",");
            }
            if (!StringUtil.Nm(TempTableSuffix)){
                builder.OGI("TempTableSuffix").OGI("=").OGI(TempTableSuffix).OGI(",");
            }
            if (!StringUtil.Nm(TableNamePrefix)){
                builder.OGI("TableNamePrefix").OGI("=").OGI(TableNamePrefix).OGI(",");
            }
            // A list is joined with commas inside double quotes, so {"A","B"} becomes
            // TreatWarningAsError="A,B", and an empty array gives TreatWarningAsError="",.
            if (TreatWarningAsError != null){
                builder.OGI("TreatWarningAsError").OGI("=\"");
                for (int index = 0; index < TreatWarningAsError.Length; index++){
                    if (index == TreatWarningAsError.Length - 1){
                        builder.OGI(TreatWarningAsError[index]);
                    } else {
                        builder.OGI(TreatWarningAsError[index]).OGI(",");
                    }
                }
                builder.OGI("\"").OGI(",");
            }
            // Unlike the bare-name flags, MergeAlways, UseSourceSchemaInMerge, HistoryMode,
            // InsertOnly and UseLocalDateTime are written as Name= followed by the boolean passed
            // to the builder.
            if (MergeAlways){
                builder.OGI("MergeAlways").OGI("=").OGI(MergeAlways).OGI(",");
            }
            if (!StringUtil.Nm(CustomizedDatetimeFormat)){
                builder.OGI("CustomizedDatetimeFormat").OGI("=").OGI(CustomizedDatetimeFormat).OGI(",");
            }
            if (!StringUtil.Nm(Culture)){
                builder.OGI("Culture").OGI("=").OGI(Culture).OGI(",");
            }
            if (!StringUtil.Nm(StatusIdentifier)){
                builder.OGI("StatusIdentifier").OGI("=").OGI(StatusIdentifier).OGI(",");
            }
            if (!StringUtil.Nm(DeletionBehavior)){
                builder.OGI("DeletionBehavior").OGI("=").OGI(DeletionBehavior).OGI(",");
            }
            if (UseSourceSchemaInMerge){
                builder.OGI("UseSourceSchemaInMerge").OGI("=").OGI(UseSourceSchemaInMerge).OGI(",");
            }
            if (IncrementalCheckColumns != null){
                builder.OGI("IncrementalCheckColumns").OGI("=\"");
                for (int index = 0; index < IncrementalCheckColumns.Length; index++){
                    if (index == IncrementalCheckColumns.Length - 1){
                        builder.OGI(IncrementalCheckColumns[index]);
                    } else {
                        builder.OGI(IncrementalCheckColumns[index]).OGI(",");
                    }
                }
                builder.OGI("\"").OGI(",");
            }
            if (!StringUtil.Nm(TransferMode)){
                builder.OGI("TransferMode").OGI("=").OGI(TransferMode).OGI(",");
            }
            if (!StringUtil.Nm(EnableDuplicateProtection)){
                builder.OGI("EnableDuplicateProtection").OGI("=").OGI(EnableDuplicateProtection).OGI(",");
            }
            if (!StringUtil.Nm(ReplicationType)){
                builder.OGI("ReplicationType").OGI("=").OGI(ReplicationType).OGI(",");
            }
            if (!StringUtil.Nm(LogicalReplicationSlot)){
                builder.OGI("LogicalReplicationSlot").OGI("=").OGI(LogicalReplicationSlot).OGI(",");
            }
            // PostgreSQLRetentionPeriodDays, IncludeCDCMeta, UseTempTable and ReplicateVersion are
            // written whatever their value.
            builder.OGI("PostgreSQLRetentionPeriodDays").OGI("=").OGI(PostgreSQLRetentionPeriodDays).OGI(",");
            // Only a positive skew is written, so 0 and negative values are dropped.
            if (ClockSkewInterval > 0){
                builder.OGI("ClockSkewInterval").OGI("=").OGI(ClockSkewInterval).OGI(",");
            }
            if (!StringUtil.Nm(MergeWithSourceKey)){
                builder.OGI("MergeWithSourceKey").OGI("=").OGI(MergeWithSourceKey).OGI(",");
            }
            if (!StringUtil.Nm(CreateWithoutPrimaryKey)){
                builder.OGI("CreateWithoutPrimaryKey").OGI("=").OGI(CreateWithoutPrimaryKey).OGI(",");
            }
            // Written only when the check is off, as EnforcePrimaryKeys=False, matching its true
            // starting value.
            if (!EnforcePrimaryKeys){
                builder.OGI("EnforcePrimaryKeys").OGI("=False").OGI(",");
            }
            if (HistoryMode){
                builder.OGI("HistoryMode").OGI("=").OGI(HistoryMode).OGI(",");
            }
            builder.OGI("IncludeCDCMeta").OGI("=").OGI(IncludeCDCMeta).OGI(",");
            if (InsertOnly){
                builder.OGI("InsertOnly").OGI("=").OGI(InsertOnly).OGI(",");
            }
            if (UseLocalDateTime){
                builder.OGI("UseLocalDateTime").OGI("=").OGI(UseLocalDateTime).OGI(",");
            }
            if (!StringUtil.Nm(DestinationTimeZone)){
                builder.OGI("DestinationTimeZone").OGI("=").OGI(DestinationTimeZone).OGI(",");
            }
            builder.OGI("UseTempTable").OGI("=").OGI(UseTempTable).OGI(",");
            builder.OGI("ReplicateVersion").OGI("=").OGI(ReplicateVersion).OGI(",");
            if (!StringUtil.Nm(Collation)){
                builder.OGI("collation").OGI("=").OGI(Collation).OGI(",");
            }
            // Written for -1 and above, so only values below -1 are dropped.
            if (SnapshotSize >= -1){
                builder.OGI("SnapshotSize").OGI("=").OGI(SnapshotSize).OGI(",");
            }
            // Written only when the value differs from the constructor value of 3.
            if (IncrementalCheckColumnPrecision != 3){
                builder.OGI("IncrementalCheckColumnPrecision").OGI("=").OGI(IncrementalCheckColumnPrecision).OGI(",");
            }
            // Each entry ends in a comma, so the text ends with one whenever any entry was
            // written; in that case the last character's position and the length are passed to
            // builder.H before the text is returned.
            if (builder.ToString().EndsWith(",")){
                builder.H(builder.W() - 1, builder.W());
            }
            return builder.ToString();
        }
        static ReplicationOptions()
        {
            CommonMode = "Common";
            DeltaSnapshotMode = "DeltaSnapshot";
            SqlChangeTrackingMode = "SqlChangeTracking";
            OracleFlashbackMode = "OracleFlashback";
            ChangeDataCaptureMode = "ChangeDataCapture";
        }
        /// <summary>
        /// Walks the connection-string pairs in order and copies them into target. The value of a
        /// pair keyed "other" is parsed recursively as a nested connection string, so its pairs
        /// land in the same map.
        /// </summary>
        private
        static void ParseConnectionStringInto(string connectionString, KeyValueMap<string, string> target) {
            ConnectionStringPair pair;
            ConnectionStringParser parser = new ConnectionStringParser(connectionString);
            // The loop ends when the parser returns null; a pair with a null key is skipped.
            while ((pair = parser.H()) != null) {
                string key = pair.S;
                if (key != null) {
                    if (key.Equals("other")) {
                        ParseConnectionStringInto(pair.p, target);
                    } else if (!target.ContainsKey(key)) {
                        target.N(key, pair.p == null ? "" : pair.p);
                    }
                }
            }
        }
        /// <summary>
        /// Parses option text into target after configuring the parser with ',' and true. Like
        /// ParseConnectionStringInto, the first occurrence of a key wins and "other" nests, here
        /// tested with StringUtil.TL.
        /// </summary>
        public static void ParseOptionsInto(string options, KeyValueMap<string, string> target) {
            ConnectionStringParser parser = new ConnectionStringParser(options);
            parser.S(',');
            parser.R(true);
            ConnectionStringPair pair;
            while ((pair = parser.H()) != null) {
                if (pair.S != null) {
                    string key;
                    string value;
                    // A bare key with no value is stored as "true", so "DropExisting," reads back
                    // as true through ReadBool.
                    if (pair.p == null) {
                        key = pair.S;
                        value = "true";
                    } else {
                        key = pair.S;
                        value = pair.p;
                    }
                    if (StringUtil.TL("other", key)) {
                        // Recurses on the raw pair value, not on the "true" substituted for bare
                        // keys.
                        ParseOptionsInto(pair.p, target);
                    } else if (!target.ContainsKey(key)) {
                        // Values pass through StringUtil.NV before they are stored.
                        target.N(key, StringUtil.NV(value));
                    }
                }
            }
        }
        /// <summary>
        /// Reads one name through the array overload.
        /// </summary>
        private
        static bool ReadBool(ItemList2<KeyValueMap<string, string>> sources, string name, bool defaultValue) {
            return ReadBool(sources, new string[] { name }, defaultValue);
        }
        /// <summary>
        /// A non-blank value is handed to StringUtil.Tx together with defaultValue; an absent or
        /// blank value returns defaultValue directly.
        /// </summary>
        private
        static bool ReadBool(ItemList2<KeyValueMap<string, string>> sources, string[] names, bool defaultValue) {
            string value = ReadString(sources, names, null);
            if (value != null) {
                return StringUtil.Tx(value, defaultValue);
            }
            return defaultValue;
        }
        /// <summary>
        /// Reads one name through the array overload.
        /// </summary>
        private
        static int ReadInt(ItemList2<KeyValueMap<string, string>> sources, string name, int defaultValue) {
            return ReadInt(sources, new string[] { name }, defaultValue);
        }
        /// <summary>
        /// Same pattern as ReadBool, with StringUtil.Tk converting the found text.
        /// </summary>
        private
        static int ReadInt(ItemList2<KeyValueMap<string, string>> sources, string[] names, int defaultValue) {
            string value = ReadString(sources, names, null);
            if (value != null) {
                return StringUtil.Tk(value, defaultValue);
            }
            return defaultValue;
        }
        /// <summary>
        /// Reads one name through the array overload.
        /// </summary>
        private
        static string ReadString(ItemList2<KeyValueMap<string, string>> sources, string name, string defaultValue) {
            return ReadString(sources, new string[] { name }, defaultValue);
        }
        /// <summary>
        /// Searches each source in list order and, within a source, each alias in order. It stops
        /// at the first source that holds any alias and returns the trimmed value, or defaultValue
        /// when that value is blank or nothing matched.
        /// </summary>
        private
        static string ReadString(ItemList2<KeyValueMap<string, string>> sources, string[] names, string defaultValue) {
            string value = null;
            bool found = false;
            for (int index = 0, count = sources.Ux(); index < count; index++) {
                KeyValueMap<string, string> map = sources.VI(index);
                foreach (string name in names) {
                    // Names are lower-cased before lookup, so "BatchSize" is looked up as
                    // "batchsize".
                    string key = name.ToLower();
                    if (map.ContainsKey(key)) {
                        value = map.N(key);
                        found = true;
                        break;
                    }
                }
                // The search stops at the first source that holds the key, even if its value is
                // blank. For example, an override of " " for batchsize yields the default, and a
                // BatchSize=500 in the options text is never reached.
                if (found) {
                    break;
                }
            }
            if (value == null) {
                return defaultValue;
            }
            value = value.Trim();
            if (value.Length != 0) {
                return value;
            }
            return defaultValue;
        }
        /// <summary>
        /// Splits a non-blank value on commas with StringUtil.NU and trims each piece, so " a , b "
        /// gives {"a","b"}; an absent or blank value returns defaultValue unchanged.
        /// </summary>
        private
        static string[] ReadStringArray(ItemList2<KeyValueMap<string, string>> sources, string[] names, string[] defaultValue) {
            string value = ReadString(sources, names, null);
            string[] items = null;
            if (value != null) {
                items = StringUtil.NU(value.Trim(), ",");
                for (int index = 0; index < items.Length; index++) {
                    items[index] = items[index].Trim();
                }
            }
            if (items == null) {
                return defaultValue;
            }
            return items;
        }
    }
    /// <summary>
    /// Static table helpers that run their SQL through IDataAccess and close each result set and
    /// statement without letting close errors escape.
    /// </summary>
    class SqlTableHelper
    {
        /// <summary>
        /// Holds the builder that GetBuilder reuses; one assigned from outside is used as is.
        /// </summary>
        public static SqlBuilder SharedBuilder;
        /// <summary>
        /// Treats a table as existing when column lookup returns at least one column. A null
        /// result, an empty array or any exception all give false.
        /// </summary>
        public
        static bool TableExists(IDataAccess dataAccess, SqlTable table){
            try {
                ColumnInfo[] columns = dataAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
                return columns != null && columns.Length != 0;
            } catch (Exception) {
                return false;
            }
        }
        /// <summary>
        /// With ifExists, a table that TableExists reports missing is skipped, including one whose
        /// probe threw. Errors from building or running the DROP itself are not caught and reach
        /// the caller.
        /// </summary>
        public
        static void DropTable(IDataAccess dataAccess, SqlTable table, bool ifExists){
            if (ifExists && !TableExists(dataAccess, table)) {
                return;
            }
            IDataStatement statement = null;
            IResultSet resultSet = null;
            try {
                // The table reference is rendered by the shared builder and the whole statement is
                // re-parsed by SqlParser before execution.
                string sql = "DROP TABLE " + GetBuilder().BuildTable(table);
                statement = dataAccess.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
                resultSet = dataAccess.ExecuteQuery(statement, null, 2);
            } finally {
                if (resultSet != null) {
                    try {
                        resultSet.Close();
                    } catch (Exception) {
                    }
                }
                if (statement != null) {
                    try {
                        statement.Close();
                    } catch (Exception) {
                    }
                }
            }
        }
        /// <summary>
        /// Only newTable's name goes into the rename action, so any catalog or schema on newTable
        /// is not used. This method uses a fresh builder and a null dialect rather than the shared
        /// builder.
        /// </summary>
        public
        static void RenameTable(IDataAccess dataAccess, SqlTable table, SqlTable newTable){
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            SqlAlterTableStatement alter = new SqlAlterTableStatement((Dialect)null);
            alter.SetTable(table);
            alter.SetAlterTableAction(new ReNameTableAction(newTable.GetName()));
            IDataStatement statement = null;
            IResultSet resultSet = null;
            try {
                SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build(alter)), 1);
                statement = dataAccess.CreateStatement(query);
                resultSet = dataAccess.ExecuteQuery(statement, null, 0);
            } finally {
                if (resultSet != null) {
                    try {
                        resultSet.Close();
                    } catch (Exception) {
                    }
                }
                if (statement != null) {
                    try {
                        statement.Close();
                    } catch (Exception) {
                    }
                }
            }
        }
        /// <summary>
        /// Copies a column's name, type, nullability and key flag into a new definition; IsUnique
        /// is always false.
        /// </summary>
        public
        static SqlColumnDefinition ToColumnDefinition(ColumnInfo column){
            SqlColumnDefinition definition = new SqlColumnDefinition();
            int dataType = column.GetDataType();
            // The type code is first adjusted by ChangeCaptureAccess.g using the IsUnsigned extra
            // info, read as false when missing. The adjusted code then drives both the mapped
            // DataType and the size choice below.
            dataType = ChangeCaptureAccess.g(dataType, StringUtil.Tx(column.GetExtraInfo("IsUnsigned"), false));
            // A non-null alias takes priority over the column name.
            definition.ColumnName = column.GetColumnAlias() == null ? column.GetColumnName() : column.GetColumnAlias();
            definition.DataType = ChangeCaptureAccess.KL(dataType);
            definition.IsNullable = column.GetIsNullable();
            definition.IsKey = column.GetIsKey();
            definition.IsUnique = false;
            // ColumnSize comes from precision for one group of type codes, from scale for codes 5,
            // 6 and 17, and from the column size otherwise; string.Concat writes the number as
            // decimal text.
            switch (dataType) {
                case 2:
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 15:
                    definition.ColumnSize = string.Concat(column.GetPrecision());
                    break;
                case 5:
                case 6:
                case 17:
                    definition.ColumnSize = string.Concat(column.GetScale());
                    break;
                default:
                    definition.ColumnSize = string.Concat(column.GetColumnSize());
                    break;
            }
            int scale = column.GetScale();
            // A scale of 255 becomes 4 only when ProviderType parses as 9 or 17. For example,
            // ProviderType "17" gives Scale "4", while a missing or non-numeric ProviderType
            // leaves "255".
            if (scale == 255) {
                string providerTypeText = column.GetExtraInfo("ProviderType");
                int providerType;
                if (!StringUtil.Nm(providerTypeText) && int.TryParse(providerTypeText, out providerType)) {
                    if (providerType == 9 || providerType == 17) {
                        scale = 4;
                    }
                }
            }
            definition.Scale = string.Concat(scale);
            return definition;
        }
        /// <summary>
        /// Creates the shared builder on first use and returns the same instance afterwards.
        /// </summary>
        private
        static SqlBuilder GetBuilder(){
            if (SharedBuilder == null) {
                SharedBuilder = SqlBuilder.CreateBuilder();
            }
            return SharedBuilder;
        }
        static SqlTableHelper(){
        }
    }
}
