/*
 * Holds the cache and replication options for a data-access connection and builds them from a
 * connection string. Parse splits the connection string into a property map and expands the value
 * under the options key (cacheoptions by default) into a second map. It then fills each field from
 * an ordered list of maps, with a non-empty overrides map ahead of both. Most fields fall back to
 * the matching field of a base instance, or to the constructor defaults. All the private Get
 * helpers share one lookup rule in GetStringAny. ToString writes the settings back as a
 * comma-separated list of names and name=value pairs, and GetReplicateIntervalMinutes turns the
 * interval and its unit into minutes.
 */
using System;

namespace DataAccess
{
	internal partial class CacheSettings
	{
		public bool AutoCommit;

		public bool AutoTruncateStrings;

		public bool AutoTruncateBinary;

		/// <summary>
		/// Parse reads this from the connection-string properties, not from the option list, as it
		/// does for the other Cache strings, OnModified, Mask and Folder.
		/// </summary>
		public string CacheProvider;

		public string CacheConnection;

		public string CacheStatusProvider;

		public string CacheStatusConnection;

		public bool ConvertDateToDateTime;

		public bool DropExisting;

		public bool IgnorePartialReplicate;

		public bool IgnoreUsingStatusTable;

		public bool MergeAlways;

		public bool ReplaceInvalidDatesWithNull;

		public bool ReplicateIgnoreDeletedErrors;

		/// <summary>
		/// Kept as raw text; neither Parse nor ToString interprets it as a date.
		/// </summary>
		public string ReplicateStartDate;

		public string ReplicateEndDate;

		public bool StoresUpperCaseIdentifiers;

		public bool StoresLowerCaseIdentifiers;

		public bool SkipDeleted;

		public bool UpgradeOnly;

		public bool TruncateTableData;

		public bool StoreGmtDateTime;

		public bool DisableBackup;

		/// <summary>
		/// Filled from a comma-separated option value with each element trimmed; it stays null when
		/// the option is absent and the base holds null.
		/// </summary>
		public string[] TreatWarningAsError;

		public bool UseSourceSchemaInMerge;

		public string[] IncrementalCheckColumns;

		public string OnModified;

		public string Mask;

		public string Folder;

		public bool HistoryMode;

		public bool InsertOnly;

		public bool UseLocalDateTime;

		/// <summary>
		/// True when either spelling of the upper-case option has any non-blank value, even false,
		/// so callers can tell an explicit setting from the default in StoresUpperCaseIdentifiers.
		/// LowerCaseIdentifiersSpecified follows the same rule for the lower-case option.
		/// </summary>
		public bool UpperCaseIdentifiersSpecified;

		public bool LowerCaseIdentifiersSpecified;

		public bool AlterSchema;

		public int BatchSize;

		public int BytesPerCharacter;

		public bool ColumnNameIncludeVowels;

		public bool ContinueOnError;

		public int CommandTimeout;

		public int ClockSkewInterval;

		public int ReplicateInterval;

		public string ReplicateIntervalUnit;

		public int TransactionSize;

		public int ColumnNameMaxSize;

		public bool EnforcePrimaryKeys;

		public bool UseTempTable;

		public int LongTextSize;

		public int LongBinarySize;

		public string TempTableSuffix;

		public string TableNamePrefix;

		public string CustomizedDatetimeFormat;

		public string Culture;

		public string StatusIdentifier;

		public string DeletionBehavior;

		public string TransferMode;

		public string EnableDuplicateProtection;

		public string ReplicationType;

		public string LogicalReplicationSlot;

		public bool IncludeCdcMeta;

		public string MergeWithSourceKey;

		public string CreateWithoutPrimaryKey;

		public int ReplicateVersion;

		/// <summary>
		/// Parse reads this from the same TransactionSize option as TransactionSize, but with 50000
		/// as the fallback instead of -1, so it holds a usable size when the option is absent.
		/// </summary>
		public int DefaultedTransactionSize;

		public int DefaultedBatchSize;
		/// <summary>
		/// These are known ReplicationType values. Only ReplicationTypeCommon is used in this
		/// class, as the constructor default.
		/// </summary>
		public static readonly string ReplicationTypeCommon = "Common";

		public static readonly string ReplicationTypeDeltaSnapshot = "DeltaSnapshot";

		public static readonly string ReplicationTypeSqlChangeTracking = "SqlChangeTracking";

		public static readonly string ReplicationTypeOracleFlashback = "OracleFlashback";

		public static readonly string ReplicationTypeChangeDataCapture = "ChangeDataCapture";
		/// <summary>
		/// Sets the defaults that Parse falls back to when no baseSettings is passed.
		/// ColumnNameMaxSize, TransactionSize, LongTextSize and LongBinarySize start at -1, which
		/// ToString treats as unset and omits. Most string options start empty rather than null, so
		/// the IsNullOrEmpty checks in ToString skip them.
		/// </summary>
		public CacheSettings()
		{
			AlterSchema = true;
			BatchSize = 1000;
			BytesPerCharacter = 1;
			ColumnNameIncludeVowels = true;
			ContinueOnError = true;
			CommandTimeout = 300;
			ClockSkewInterval = 1;
			ReplicateInterval = 180;
			ReplicateIntervalUnit = "days";
			ColumnNameMaxSize = -1;
			EnforcePrimaryKeys = true;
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
			ReplicationType = ReplicationTypeCommon;
			LogicalReplicationSlot = "";
			IncludeCdcMeta = true;
			MergeWithSourceKey = "";
			CreateWithoutPrimaryKey = "";
			ReplicateVersion = 1;
			// These two are the fallbacks used when the TransactionSize and BatchSize options are
			// absent or blank; Parse fills them from the same keys as TransactionSize and
			// BatchSize.
			DefaultedTransactionSize = 50000;
			DefaultedBatchSize = 100;
		}

		/// <summary>
		/// Multiplies ReplicateInterval by the minutes in one unit, chosen by the prefix of the
		/// lower-cased unit: min 1, h 60, d 1440, w 10080, mon 43200 (30 days) and y 525600 (365
		/// days). The checks run in sequence, so "months" matches only mon, while a bare "m" or an
		/// unknown unit leaves 0 and the result is 0. With the defaults, 180 days gives 180 × 1440
		/// = 259200. A null unit throws on ToLower. The int product wraps in an unchecked context
		/// above 4085 years.
		/// </summary>
		public int GetReplicateIntervalMinutes()
		{
			string unit = ReplicateIntervalUnit.ToLower();
			int minutes = 0;
			if (unit.StartsWith("min"))
			{
				minutes = 1;
			}
			if (unit.StartsWith("h"))
			{
				minutes = 60;
			}
			if (unit.StartsWith("d"))
			{
				minutes = 1440;
			}
			if (unit.StartsWith("w"))
			{
				minutes = 10080;
			}
			if (unit.StartsWith("mon"))
			{
				minutes = 43200;
			}
			if (unit.StartsWith("y"))
			{
				minutes = 525600;
			}
			return ReplicateInterval * minutes;
		}

		/// <summary>
		/// Reads the option list from the cacheoptions property.
		/// </summary>
		public static CacheSettings Parse(string connectionString, KeyValueMap<string, string> overrides, CacheSettings baseSettings)
		{
			return Parse(connectionString, overrides, baseSettings, "cacheoptions");
		}

		/// <summary>
		/// Builds a new instance from connectionString, with baseSettings supplying the fallbacks;
		/// baseSettings may be null. Property-based fields look in overrides and then in
		/// properties. Option fields look in overrides and then in options, so one overrides map
		/// serves both kinds of key.
		/// </summary>
		public static CacheSettings Parse(string connectionString, KeyValueMap<string, string> overrides, CacheSettings baseSettings, string optionsKey)
		{
			KeyValueMap<string, string> properties = new KeyValueMap<string, string>();
			CacheSettings.ParseConnectionString(connectionString, properties);
			KeyValueMap<string, string> options = new KeyValueMap<string, string>();
			if (properties.ContainsKey(optionsKey))
			{
				// Only the value under optionsKey becomes the option list; the other
				// connection-string properties are never consulted for option fields.
				CacheSettings.ParseOptionList(properties.J(optionsKey), options);
			}
			ItemList2<KeyValueMap<string, string>> propertySources = new ItemList2<KeyValueMap<string, string>>();
			// Overrides go first in both lists so their keys win. A null map, or one whose f() is
			// not positive, is left out.
			if (overrides != null && overrides.f() > 0)
			{
				propertySources.Add(overrides);
			}
			propertySources.Add(properties);
			ItemList2<KeyValueMap<string, string>> optionSources = new ItemList2<KeyValueMap<string, string>>();
			if (overrides != null && overrides.f() > 0)
			{
				optionSources.Add(overrides);
			}
			optionSources.Add(options);
			CacheSettings result = new CacheSettings();
			// With no base, the new instance's own constructor defaults act as the fallbacks. This
			// aliasing works because each assignment below reads the same field it writes, before
			// writing it.
			if (baseSettings == null)
			{
				baseSettings = result;
			}
			result.CacheProvider = CacheSettings.GetString(propertySources, "cacheprovider", baseSettings.CacheProvider);
			// If cacheprovider is missing and the base value is blank, the cachedriver property is
			// used instead, or null when that is absent too.
			if (StringUtil.IsNullOrEmpty(result.CacheProvider))
			{
				result.CacheProvider = CacheSettings.GetString(propertySources, "cachedriver", null);
			}
			result.CacheConnection = CacheSettings.GetString(propertySources, "cacheconnection", baseSettings.CacheConnection);
			result.CacheStatusProvider = CacheSettings.GetString(propertySources, "cachestatusprovider", baseSettings.CacheStatusProvider);
			result.CacheStatusConnection = CacheSettings.GetString(propertySources, "cachestatusconnection", baseSettings.CacheStatusConnection);
			result.AlterSchema = CacheSettings.GetBool(optionSources, "AlterSchema", baseSettings.AlterSchema);
			result.AutoTruncateStrings = CacheSettings.GetBool(optionSources, "AutoTruncateStrings", baseSettings.AutoTruncateStrings);
			result.AutoTruncateBinary = CacheSettings.GetBool(optionSources, "AutoTruncateBinary", baseSettings.AutoTruncateBinary);
			result.BatchSize = CacheSettings.GetInt(optionSources, "BatchSize", baseSettings.BatchSize);
			result.BytesPerCharacter = CacheSettings.GetInt(optionSources, "BytesPerCharacter", baseSettings.BytesPerCharacter);
			result.ColumnNameIncludeVowels = CacheSettings.GetBool(optionSources, "ColumnNameIncludeVowels", baseSettings.ColumnNameIncludeVowels);
			result.CommandTimeout = CacheSettings.GetInt(optionSources, "CommandTimeout", baseSettings.CommandTimeout);
			result.ColumnNameMaxSize = CacheSettings.GetInt(optionSources, "ColumnNameMaxSize", baseSettings.ColumnNameMaxSize);
			result.ContinueOnError = CacheSettings.GetBool(optionSources, "ContinueOnError", baseSettings.ContinueOnError);
			// GetBoolAny tries the names in order within each source, so DropTable works as
			// another name for DropExisting. A source earlier in the list wins even when it holds
			// only the second name.
			result.DropExisting = CacheSettings.GetBoolAny(optionSources, new string[]
			{
				"DropExisting",
				"DropTable"
			}, baseSettings.DropExisting);
			result.IgnorePartialReplicate = CacheSettings.GetBoolAny(optionSources, new string[]
			{
				"IgnorePartialReplicate"
			}, baseSettings.IgnorePartialReplicate);
			result.IgnoreUsingStatusTable = CacheSettings.GetBoolAny(optionSources, new string[]
			{
				"IgnoreUsingStatusTable"
			}, baseSettings.IgnoreUsingStatusTable);
			result.MergeAlways = CacheSettings.GetBoolAny(optionSources, new string[]
			{
				"MergeAlways"
			}, baseSettings.MergeAlways);
			result.ReplaceInvalidDatesWithNull = CacheSettings.GetBool(optionSources, "ReplaceInvalidDatesWithNull", baseSettings.ReplaceInvalidDatesWithNull);
			result.ReplicateStartDate = CacheSettings.GetString(optionSources, "ReplicateStartDate", baseSettings.ReplicateStartDate);
			result.ReplicateEndDate = CacheSettings.GetString(optionSources, "ReplicateEndDate", baseSettings.ReplicateEndDate);
			result.ReplicateIgnoreDeletedErrors = CacheSettings.GetBoolAny(optionSources, new string[]
			{
				"ReplicateIgnoreDeletedErrors",
				"IgnoreDeletedErrors"
			}, baseSettings.ReplicateIgnoreDeletedErrors);
			// StartInterval and StartIntervalUnit are read as other names for the interval and its
			// unit.
			result.ReplicateInterval = CacheSettings.GetIntAny(optionSources, new string[]
			{
				"ReplicateInterval",
				"StartInterval"
			}, baseSettings.ReplicateInterval);
			result.ReplicateIntervalUnit = CacheSettings.GetStringAny(optionSources, new string[]
			{
				"ReplicateIntervalUnit",
				"StartIntervalUnit"
			}, baseSettings.ReplicateIntervalUnit);
			result.SkipDeleted = CacheSettings.GetBoolAny(optionSources, new string[]
			{
				"SkipDeleted",
				"ArchiveMode"
			}, baseSettings.SkipDeleted);
			result.StoresUpperCaseIdentifiers = CacheSettings.GetBoolAny(optionSources, new string[]
			{
				"StoresUpperCaseIdentifiers",
				"StoreUpperCaseIdentifiers"
			}, baseSettings.StoresUpperCaseIdentifiers);
			result.StoresLowerCaseIdentifiers = CacheSettings.GetBoolAny(optionSources, new string[]
			{
				"StoresLowerCaseIdentifiers",
				"StoreLowerCaseIdentifiers"
			}, baseSettings.StoresLowerCaseIdentifiers);
			result.TransactionSize = CacheSettings.GetInt(optionSources, "TransactionSize", baseSettings.TransactionSize);
			result.UpgradeOnly = CacheSettings.GetBoolAny(optionSources, new string[]
			{
				"UpgradeOnly"
			}, baseSettings.UpgradeOnly);
			result.TruncateTableData = CacheSettings.GetBoolAny(optionSources, new string[]
			{
				"WithTruncate",
				"TruncateTableData"
			}, baseSettings.TruncateTableData);
			result.StoreGmtDateTime = CacheSettings.GetBoolAny(optionSources, new string[]
			{
				"StoreGMTDateTime"
			}, baseSettings.StoreGmtDateTime);
			result.DisableBackup = CacheSettings.GetBoolAny(optionSources, new string[]
			{
				"DisableBackup"
			}, baseSettings.DisableBackup);
			result.LongTextSize = CacheSettings.GetIntAny(optionSources, new string[]
			{
				"LongTextSize"
			}, baseSettings.LongTextSize);
			result.LongBinarySize = CacheSettings.GetIntAny(optionSources, new string[]
			{
				"LongBinarySize"
			}, baseSettings.LongBinarySize);
			result.TempTableSuffix = CacheSettings.GetString(optionSources, "TempTableSuffix", baseSettings.TempTableSuffix);
			result.TreatWarningAsError = CacheSettings.GetStringArray(optionSources, new string[]
			{
				"TreatWarningAsError"
			}, baseSettings.TreatWarningAsError);
			result.TableNamePrefix = CacheSettings.GetString(optionSources, "TableNamePrefix", baseSettings.TableNamePrefix);
			result.CustomizedDatetimeFormat = CacheSettings.GetString(optionSources, "CustomizedDatetimeFormat", baseSettings.CustomizedDatetimeFormat);
			result.Culture = CacheSettings.GetString(optionSources, "Culture", baseSettings.Culture);
			result.StatusIdentifier = CacheSettings.GetString(optionSources, "StatusIdentifier", baseSettings.StatusIdentifier);
			result.DeletionBehavior = CacheSettings.GetString(optionSources, "DeletionBehavior", baseSettings.DeletionBehavior);
			result.UseSourceSchemaInMerge = CacheSettings.GetBoolAny(optionSources, new string[]
			{
				"UseSourceSchemaInMerge"
			}, baseSettings.UseSourceSchemaInMerge);
			result.IncrementalCheckColumns = CacheSettings.GetStringArray(optionSources, new string[]
			{
				"IncrementalCheckColumns"
			}, baseSettings.IncrementalCheckColumns);
			result.ClockSkewInterval = CacheSettings.GetInt(optionSources, "ClockSkewInterval", baseSettings.ClockSkewInterval);
			result.MergeWithSourceKey = CacheSettings.GetString(optionSources, "MergeWithSourceKey", baseSettings.MergeWithSourceKey);
			result.CreateWithoutPrimaryKey = CacheSettings.GetString(optionSources, "CreateWithoutPrimaryKey", baseSettings.CreateWithoutPrimaryKey);
			result.ReplicateVersion = CacheSettings.GetInt(optionSources, "ReplicateVersion", baseSettings.ReplicateVersion);
			// Tests presence only: any non-blank value under either spelling sets the flag,
			// whatever that value is.
			result.UpperCaseIdentifiersSpecified = !StringUtil.IsNullOrEmpty(CacheSettings.GetStringAny(optionSources, new string[]
			{
				"StoresUpperCaseIdentifiers",
				"StoreUpperCaseIdentifiers"
			}, null));
			result.LowerCaseIdentifiersSpecified = !StringUtil.IsNullOrEmpty(CacheSettings.GetStringAny(optionSources, new string[]
			{
				"StoresLowerCaseIdentifiers",
				"StoreLowerCaseIdentifiers"
			}, null));
			// Reads the same key as TransactionSize, so the two differ only when the key is absent
			// or blank. For example, with no base, TransactionSize stays -1 while this becomes
			// 50000; BatchSize and DefaultedBatchSize likewise give 1000 and 100.
			result.DefaultedTransactionSize = CacheSettings.GetInt(optionSources, "TransactionSize", baseSettings.DefaultedTransactionSize);
			result.DefaultedBatchSize = CacheSettings.GetInt(optionSources, "BatchSize", baseSettings.DefaultedBatchSize);
			result.UseTempTable = CacheSettings.GetBoolAny(optionSources, new string[]
			{
				"UseTempTable"
			}, baseSettings.UseTempTable);
			result.EnforcePrimaryKeys = CacheSettings.GetBool(optionSources, "EnforcePrimaryKeys", baseSettings.EnforcePrimaryKeys);
			result.AutoCommit = GetBool(optionSources, "AutoCommit", baseSettings.AutoCommit);
			result.ConvertDateToDateTime = GetBool(optionSources, "ConvertDateToDateTime", baseSettings.ConvertDateToDateTime);
			// OnModified, Mask and Folder come from the connection-string property sources rather
			// than the option list.
			result.OnModified = GetString(propertySources, "OnModified", baseSettings.OnModified);
			result.Mask = GetString(propertySources, "Mask", baseSettings.Mask);
			result.Folder = GetString(propertySources, "Folder", baseSettings.Folder);
			result.TransferMode = GetString(optionSources, "TransferMode", baseSettings.TransferMode);
			result.EnableDuplicateProtection = GetStringAny(optionSources, new string[]
			{
				"EnableDuplicateProtection"
			}, baseSettings.EnableDuplicateProtection);
			result.ReplicationType = GetString(optionSources, "ReplicationType", baseSettings.ReplicationType);
			// Falls back to an empty string, not to the value in baseSettings.
			result.LogicalReplicationSlot = GetString(optionSources, "LogicalReplicationSlot", string.Empty);
			result.HistoryMode = CacheSettings.GetBool(optionSources, "HistoryMode", baseSettings.HistoryMode);
			result.IncludeCdcMeta = CacheSettings.GetBool(optionSources, "IncludeCDCMeta", baseSettings.IncludeCdcMeta);
			result.InsertOnly = CacheSettings.GetBool(optionSources, "InsertOnly", baseSettings.InsertOnly);
			result.UseLocalDateTime = GetBool(optionSources, "UseLocalDateTime", baseSettings.UseLocalDateTime);
			return result;
		}

		/// <summary>
		/// Writes a comma-separated summary. The default-true flags ColumnNameIncludeVowels,
		/// AlterSchema and ContinueOnError are always written: as a bare name when true and with
		/// =False otherwise. Most default-false flags appear as a bare name only when true, which
		/// matches ParseOptionList storing true for a name given without a value. Numbers equal to
		/// -1 and blank strings are skipped, and a few flags are written as name=value.
		/// </summary>
		public override string ToString()
		{
			TextBuffer buffer = new TextBuffer();
			buffer.Append("ColumnNameIncludeVowels").Append((!ColumnNameIncludeVowels) ? "=False" : "").Append(",");
			buffer.Append("AlterSchema").Append((!AlterSchema) ? "=False" : "").Append(",");
			buffer.Append("BytesPerCharacter").Append("=").Append(BytesPerCharacter).Append(",");
			if (SkipDeleted)
			{
				buffer.Append("SkipDeleted").Append(",");
			}
			if (AutoTruncateStrings)
			{
				buffer.Append("AutoTruncateStrings").Append(",");
			}
			if (AutoTruncateBinary)
			{
				buffer.Append("AutoTruncateBinary").Append(",");
			}
			if (TruncateTableData)
			{
				buffer.Append("TruncateTableData").Append(",");
			}
			buffer.Append("ContinueOnError").Append((!ContinueOnError) ? "=False" : "").Append(",");
			if (ReplaceInvalidDatesWithNull)
			{
				buffer.Append("ReplaceInvalidDatesWithNull").Append(",");
			}
			if (DropExisting)
			{
				buffer.Append("DropExisting").Append(",");
			}
			if (StoresUpperCaseIdentifiers)
			{
				buffer.Append("StoresUpperCaseIdentifiers").Append(",");
			}
			if (StoresLowerCaseIdentifiers)
			{
				buffer.Append("StoresLowerCaseIdentifiers").Append(",");
			}
			if (ColumnNameMaxSize != -1)
			{
				buffer.Append("ColumnNameMaxSize").Append("=").Append(ColumnNameMaxSize).Append(",");
			}
			if (ReplicateInterval != -1)
			{
				buffer.Append("ReplicateInterval").Append("=").Append(ReplicateInterval).Append(",");
			}
			if (!StringUtil.IsNullOrEmpty(ReplicateIntervalUnit))
			{
				buffer.Append("ReplicateIntervalUnit").Append("=").Append(ReplicateIntervalUnit).Append(",");
			}
			if (TransactionSize != -1)
			{
				buffer.Append("TransactionSize").Append("=").Append(TransactionSize).Append(",");
			}
			if (BatchSize != -1)
			{
				buffer.Append("BatchSize").Append("=").Append(BatchSize).Append(",");
			}
			if (CommandTimeout != -1)
			{
				buffer.Append("CommandTimeout").Append("=").Append(CommandTimeout).Append(",");
			}
			if (ConvertDateToDateTime)
			{
				buffer.Append("ConvertDateToDateTime").Append(",");
			}
			if (!StringUtil.IsNullOrEmpty(ReplicateStartDate))
			{
				buffer.Append("ReplicateStartDate").Append("=").Append(ReplicateStartDate).Append(",");
			}
			if (!StringUtil.IsNullOrEmpty(ReplicateEndDate))
			{
				buffer.Append("ReplicateEndDate").Append("=").Append(ReplicateEndDate).Append(",");
			}
			if (StoreGmtDateTime)
			{
				buffer.Append("StoreGMTDateTime").Append(",");
			}
			if (DisableBackup)
			{
				buffer.Append("DisableBackup").Append(",");
			}
			if (LongTextSize != -1)
			{
				buffer.Append("LongTextSize").Append("=").Append(LongTextSize).Append(",");
			}
			if (LongBinarySize != -1)
			{
				buffer.Append("LongBinarySize").Append("=").Append(LongBinarySize).Append(",");
			}
			if (IgnorePartialReplicate)
			{
				buffer.Append("IgnorePartialReplicate").Append(",");
			}
			if (IgnoreUsingStatusTable)
			{
				buffer.Append("IgnoreUsingStatusTable").Append(",");
			}
			if (UpgradeOnly)
			{
				buffer.Append("UpgradeOnly").Append(",");
			}
			if (!StringUtil.IsNullOrEmpty(TempTableSuffix))
			{
				buffer.Append("TempTableSuffix").Append("=").Append(TempTableSuffix).Append(",");
			}
			if (!StringUtil.IsNullOrEmpty(TableNamePrefix))
			{
				buffer.Append("TableNamePrefix").Append("=").Append(TableNamePrefix).Append(",");
			}
			// A list value is written inside double quotes with its elements joined by commas, for
			// example TreatWarningAsError="a,b".
			if (TreatWarningAsError != null)
			{
				buffer.Append("TreatWarningAsError").Append("=\"");
				for (int index = 0; index < TreatWarningAsError.Length; index++)
				{
					if (index == TreatWarningAsError.Length - 1)
					{
						buffer.Append(TreatWarningAsError[index]);
					}
					else
					{
						buffer.Append(TreatWarningAsError[index]).Append(",");
					}
				}
				buffer.Append("\"").Append(",");
			}
			if (MergeAlways)
			{
				buffer.Append("MergeAlways").Append("=").Append(MergeAlways).Append(",");
			}
			if (!StringUtil.IsNullOrEmpty(CustomizedDatetimeFormat))
			{
				buffer.Append("CustomizedDatetimeFormat").Append("=").Append(CustomizedDatetimeFormat).Append(",");
			}
			if (!StringUtil.IsNullOrEmpty(Culture))
			{
				buffer.Append("Culture").Append("=").Append(Culture).Append(",");
			}
			if (!StringUtil.IsNullOrEmpty(StatusIdentifier))
			{
				buffer.Append("StatusIdentifier").Append("=").Append(StatusIdentifier).Append(",");
			}
			if (!StringUtil.IsNullOrEmpty(DeletionBehavior))
			{
				buffer.Append("DeletionBehavior").Append("=").Append(DeletionBehavior).Append(",");
			}
			if (UseSourceSchemaInMerge)
			{
				buffer.Append("UseSourceSchemaInMerge").Append("=").Append(UseSourceSchemaInMerge).Append(",");
			}
			if (IncrementalCheckColumns != null)
			{
				buffer.Append("IncrementalCheckColumns").Append("=\"");
				for (int index = 0; index < IncrementalCheckColumns.Length; index++)
				{
					if (index == IncrementalCheckColumns.Length - 1)
					{
						buffer.Append(IncrementalCheckColumns[index]);
					}
					else
					{
						buffer.Append(IncrementalCheckColumns[index]).Append(",");
					}
				}
				buffer.Append("\"").Append(",");
			}
			if (!StringUtil.IsNullOrEmpty(TransferMode))
			{
				buffer.Append("TransferMode").Append("=").Append(TransferMode).Append(",");
			}
			if (!StringUtil.IsNullOrEmpty(EnableDuplicateProtection))
			{
				buffer.Append("EnableDuplicateProtection").Append("=").Append(EnableDuplicateProtection).Append(",");
			}
			if (!StringUtil.IsNullOrEmpty(ReplicationType))
			{
				buffer.Append("ReplicationType").Append("=").Append(ReplicationType).Append(",");
			}
			if (!StringUtil.IsNullOrEmpty(LogicalReplicationSlot))
			{
				buffer.Append("LogicalReplicationSlot").Append("=").Append(LogicalReplicationSlot).Append(",");
			}
			// ClockSkewInterval is written only when positive, unlike the -1 checks above, so 0 is
			// omitted as well.
			if (ClockSkewInterval > 0)
			{
				buffer.Append("ClockSkewInterval").Append("=").Append(ClockSkewInterval).Append(",");
			}
			if (!StringUtil.IsNullOrEmpty(MergeWithSourceKey))
			{
				buffer.Append("MergeWithSourceKey").Append("=").Append(MergeWithSourceKey).Append(",");
			}
			if (!StringUtil.IsNullOrEmpty(CreateWithoutPrimaryKey))
			{
				buffer.Append("CreateWithoutPrimaryKey").Append("=").Append(CreateWithoutPrimaryKey).Append(",");
			}
			if (HistoryMode)
			{
				buffer.Append("HistoryMode").Append("=").Append(HistoryMode).Append(",");
			}
			if (IncludeCdcMeta)
			{
				buffer.Append("IncludeCDCMeta").Append("=").Append(IncludeCdcMeta).Append(",");
			}
			if (InsertOnly)
			{
				buffer.Append("InsertOnly").Append("=").Append(InsertOnly).Append(",");
			}
			if (UseLocalDateTime)
			{
				buffer.Append("UseLocalDateTime").Append("=").Append(UseLocalDateTime).Append(",");
			}
			// UseTempTable and ReplicateVersion are always written, so the text always ends with a
			// comma at this point and the check below removes it.
			buffer.Append("UseTempTable").Append("=").Append(UseTempTable).Append(",");
			buffer.Append("ReplicateVersion").Append("=").Append(ReplicateVersion).Append(",");
			if (buffer.ToString().EndsWith(","))
			{
				buffer.Remove(buffer.GetLength() - 1, buffer.GetLength());
			}
			return buffer.ToString();
		}

		/// <summary>
		/// Reads key/value pairs, taking each pair's Version as the key and its Location as the
		/// value. A key of "other" holds a nested connection string, which is parsed into the same
		/// map by recursion. Only the first occurrence of a key is kept, so a key inside an earlier
		/// "other" value beats a later top-level one. A null value is stored as an empty string,
		/// and a pair with a null key is skipped.
		/// </summary>
		private static void ParseConnectionString(string connectionString, KeyValueMap<string, string> properties)
		{
			ConnectionStringParser parser = new ConnectionStringParser(connectionString);
			ProviderInfo2 pair;
			while ((pair = parser.ReadPair()) != null)
			{
				string key = pair.Version;
				if (key != null)
				{
					if (key.Equals("other"))
					{
						CacheSettings.ParseConnectionString(pair.Location, properties);
					}
					else if (!properties.ContainsKey(key))
					{
						properties.x(key, pair.Location == null ? "" : pair.Location);
					}
				}
			}
		}

		/// <summary>
		/// Parses a comma-separated option list and allows quoted keys. A name with no value is
		/// stored as "true", so a bare AlterSchema is the same as AlterSchema=true. The first
		/// occurrence of a key wins and later duplicates are ignored. Each value passes through
		/// StringUtil.aB before it is stored.
		/// </summary>
		public static void ParseOptionList(string optionList, KeyValueMap<string, string> options)
		{
			ConnectionStringParser parser = new ConnectionStringParser(optionList);
			parser.SetSeparator(',');
			parser.SetAllowQuotedKeys(true);
			ProviderInfo2 pair;
			while ((pair = parser.ReadPair()) != null)
			{
				if (pair.Version != null)
				{
					string key;
					string value;
					if (pair.Location == null)
					{
						key = pair.Version;
						value = "true";
					}
					else
					{
						key = pair.Version;
						value = pair.Location;
					}
					if (!options.ContainsKey(key))
					{
						options.x(key, StringUtil.aB(value));
					}
				}
			}
		}

		private static bool GetBool(ItemList2<KeyValueMap<string, string>> sources, string key, bool defaultValue)
		{
			return CacheSettings.GetBoolAny(sources, new string[]
			{
				key
			}, defaultValue);
		}

		/// <summary>
		/// Looks up the text with a null default. StringUtil.Id is called, with defaultValue, only
		/// when a non-blank value was found; when every key is missing or blank, defaultValue is
		/// returned unchanged.
		/// </summary>
		private static bool GetBoolAny(ItemList2<KeyValueMap<string, string>> sources, string[] keys, bool defaultValue)
		{
			string text = CacheSettings.GetStringAny(sources, keys, null);
			if (text != null)
			{
				return StringUtil.Id(text, defaultValue);
			}
			return defaultValue;
		}

		private static int GetInt(ItemList2<KeyValueMap<string, string>> sources, string key, int defaultValue)
		{
			return CacheSettings.GetIntAny(sources, new string[]
			{
				key
			}, defaultValue);
		}

		/// <summary>
		/// Same pattern as GetBoolAny, handing a non-blank value and the default to StringUtil.Kh.
		/// </summary>
		private static int GetIntAny(ItemList2<KeyValueMap<string, string>> sources, string[] keys, int defaultValue)
		{
			string text = CacheSettings.GetStringAny(sources, keys, null);
			if (text != null)
			{
				return StringUtil.Kh(text, defaultValue);
			}
			return defaultValue;
		}

		private static string GetString(ItemList2<KeyValueMap<string, string>> sources, string key, string defaultValue)
		{
			return CacheSettings.GetStringAny(sources, new string[]
			{
				key
			}, defaultValue);
		}

		/// <summary>
		/// Scans the sources in list order and, within a source, the keys in array order,
		/// lower-casing each key before the lookup; the first match ends the search. The match is
		/// trimmed, and a blank result returns defaultValue without trying later sources. For
		/// example, overrides holding batchsize as spaces hides options holding batchsize=500, and
		/// the caller gets the default.
		/// </summary>
		private static string GetStringAny(ItemList2<KeyValueMap<string, string>> sources, string[] keys, string defaultValue)
		{
			string text = null;
			bool flag = false;
			for (int index = 0, count = sources.tG(); index < count; index++)
			{
				KeyValueMap<string, string> source = sources.yG(index);
				foreach (string key in keys)
				{
					string lowerKey = key.ToLower();
					if (source.ContainsKey(lowerKey))
					{
						text = source.J(lowerKey);
						flag = true;
						break;
					}
				}
				if (flag)
				{
					break;
				}
			}
			if (text == null)
			{
				return defaultValue;
			}
			text = text.Trim();
			if (text.Length != 0)
			{
				return text;
			}
			return defaultValue;
		}

		private static string[] GetStringArray(ItemList2<KeyValueMap<string, string>> sources, string[] keys, string[] defaultValue)
		{
			// The found text is trimmed and passed with "," to StringUtil.Yd, and each element of
			// the result is then trimmed. The default is returned when no non-blank value exists.
			string value = CacheSettings.GetStringAny(sources, keys, null);
			string[] array = null;
			if (value != null)
			{
				array = StringUtil.Yd(value.Trim(), ",");
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = array[i].Trim();
				}
			}
			if (array == null)
			{
				return defaultValue;
			}
			return array;
		}
	}
}
