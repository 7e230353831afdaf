/*
 * Holds the settings of a replication job as public fields and builds them from text. BuildOptions
 * parses an option string, then reads the value under a group key ("cacheoptions" via Create) as a
 * comma list. Each field is then resolved from an ordered list of hashtables, falling back to a
 * parent instance or, when there is no parent, to the constructor defaults. All Get helpers share
 * one lookup rule: the first table holding the lower-cased key wins, and among alternative key
 * names the first name found wins. ToString writes the settings back as a comma-separated list and
 * leaves out values that are at their unset markers.
 */
using System;

namespace SqlFunctions
{
	/// <summary>
	/// Specifies the options that govern the replication job.  Valid options are:
	/// ColumnNameIncludeVowels, AlterSchema, BytesPerCharacter, SkipDeleted, AutoTruncateStrings, TruncateTableData, ContinueOnError, ReplaceInvalidDatesWithNull, 
	/// DropExisting, StoresUpperCaseIdentifiers, StoresLowerCaseIdentifiers, ColumnNameMaxSize, ReplicateInterval, ReplicateIntervalUnit, TransactionSize, BatchSize, 
	/// CommandTimeout, ConvertDateToDateTime, ReplicateStartDate, ReplicateEndDate, StoreGMTDateTime, DisableBackup, LongTextSize, IgnorePartialReplicate, IgnoreUsingStatusTable,
	/// UpgradeOnly, TempTableSuffix, TableNamePrefix, TreatWarningAsError, MergeAlways, CustomizedDatetimeFormat, Culture, StatusIdentifier, DeletionBehavior, 
	/// UseSourceSchemaInMerge, IncrementalCheckColumns, TransferMode, EnableDuplicateProtection, ReplicationType, LogicalReplicationSlot, ClockSkewInterval, 
	/// MergeWithSourceKey, CreateWithoutPrimaryKey, HistoryMode, UseTempTable
	/// </summary>
	internal class ReplicationOptions
	{
		/// <summary>
		/// Returns the conversion of the ReplicateInterval to minutes.
		/// </summary>
		public int ComputeIntervalMinutes()
		{
			// Lower-casing makes the unit test case-insensitive. ReplicateIntervalUnit must not be
			// null, or ToLower throws.
			string unit = ReplicateIntervalUnit.ToLower();

			// The prefixes never overlap ("min" and "mon" differ in their second letter), so at
			// most one branch sets the multiplier. A unit matching none of them, such as "m" or
			// "seconds", leaves it at 0, and the result is 0.
			int num = 0;

			if (unit.StartsWith("min")) {
				num = 1;
			}
			if (unit.StartsWith("h")) {
				num = 60;
			}
			if (unit.StartsWith("d")) {
				num = 1440;
			}
			if (unit.StartsWith("w")) {
				num = 10080;
			}
			// A month counts as 30 days (43200 = 30 × 1440) and a year as 365 days (525600 = 365 ×
			// 1440).
			if (unit.StartsWith("mon")) {
				num = 43200;
			}
			if (unit.StartsWith("y")) {
				num = 525600;
			}

			// With the constructor defaults, 180 days gives 180 × 1440 = 259200 minutes.
			return ReplicateInterval * num;
		}

		/// <summary>
		/// Creates the options with their default values.
		/// </summary>
		public ReplicationOptions()
		{
			// ToString treats -1 as unset for ColumnNameMaxSize, TransactionSize, LongTextSize and
			// the other -1-checked numbers. Fields not assigned here keep the C# defaults of
			// false, 0 or null.
			AlterSchema = true;
			BatchSize = 1000;
			BytesPerCharacter = 1;
			ColumnNameIncludeVowels = true;
			ContinueOnError = true;
			CommandTimeout = 300;
			ColumnNameMaxSize = -1;
			EnforcePrimaryKeys = true;
			ReplicateInterval = 180;
			ReplicateIntervalUnit = "days";
			TransactionSize = -1;
			UseTempTable = true;
			LongTextSize = -1;
			TempTableSuffix = "";
			TableNamePrefix = "";
			CustomizedDatetimeFormat = "";
			Culture = "";
			StatusIdentifier = "_id";
			DeletionBehavior = "";
			TransferMode = "";
			EnableDuplicateProtection = true;
			// ReplicationType starts as CommonType, one of the four type-name constants declared
			// below.
			ReplicationType = CommonType;
			LogicalReplicationSlot = "";
			MergeWithSourceKey = "";
			CreateWithoutPrimaryKey = "";
			TransactionSizeLimit = 50000;
			BatchSizeLimit = 100;

		}

		/// <summary>
		/// Calls BuildOptions with "cacheoptions" as the group key, so job settings come from the
		/// comma list stored under that key.
		/// </summary>
		static public ReplicationOptions Create(string optionString, TypedHashtable<string, string> defaults, ReplicationOptions parent)
		{
			return BuildOptions(optionString, defaults, parent, "cacheoptions");
		}

		/// <summary>
		/// The defaults table, when non-null and non-empty, is searched before the parsed tables.
		/// So if defaults and the group list both hold batchsize under the lower-cased key, the
		/// defaults value is the one read. Without a parent, the new instance acts as its own
		/// parent, so each field falls back to its constructor value.
		/// </summary>
		static public ReplicationOptions BuildOptions(string optionString, TypedHashtable<string, string> defaults, ReplicationOptions parent, string groupKey)
		{
			TypedHashtable<string, string> options = new TypedHashtable<string, string>();
			ParseOptions(optionString, options);
			TypedHashtable<string, string> groupOptions = new TypedHashtable<string, string>();
			// Only the value under groupKey is parsed as the group list. When that key is missing,
			// groupOptions stays empty and job settings come from defaults or the parent.
			if (options.ContainsKey((object)groupKey))
			{
				ParseDefaults(options.Get(groupKey), groupOptions);
			}

			// generalSources serves the connection-level keys: the cache provider and connection
			// keys, OnModified and Mask. groupSources serves every job setting, so job settings
			// are never read from the top level of optionString.
			ItemList<TypedHashtable<string, string>> generalSources = new ItemList<TypedHashtable<string, string>>();
			if (defaults != null && defaults.GetCount() > 0)
			{
				generalSources.Add(defaults);
			}
			generalSources.Add(options);

			ItemList<TypedHashtable<string, string>> groupSources = new ItemList<TypedHashtable<string, string>>();
			if (defaults != null && defaults.GetCount() > 0)
			{
				groupSources.Add(defaults);
			}
			groupSources.Add(groupOptions);

			ReplicationOptions result = new ReplicationOptions();
			// Reading fallbacks from result itself works because the constructor has already
			// filled it, and each field is read before it is overwritten.
			if (parent == null)
			{
				parent = result;
			}

			result.CacheProvider = GetString(generalSources, "cacheprovider", parent.CacheProvider);
			// If StringUtil2.ge accepts the resolved CacheProvider, cachedriver is read instead
			// with a null fallback. The field can then become null even when a parent exists.
			if (StringUtil2.ge(result.CacheProvider))
			{
				result.CacheProvider = GetString(generalSources, "cachedriver", null);
			}
			result.CacheConnection = GetString(generalSources, "cacheconnection", parent.CacheConnection);
			result.CacheStatusProvider = GetString(generalSources, "cachestatusprovider", parent.CacheStatusProvider);
			result.CacheStatusConnection = GetString(generalSources, "cachestatusconnection", parent.CacheStatusConnection);
			result.AlterSchema = GetBool(groupSources, "AlterSchema", parent.AlterSchema);
			result.AutoTruncateStrings = GetBool(groupSources, "AutoTruncateStrings", parent.AutoTruncateStrings);
			result.BatchSize = GetInt(groupSources, "BatchSize", parent.BatchSize);
			result.BytesPerCharacter = GetInt(groupSources, "BytesPerCharacter", parent.BytesPerCharacter);
			result.ColumnNameIncludeVowels = GetBool(groupSources, "ColumnNameIncludeVowels", parent.ColumnNameIncludeVowels);
			result.CommandTimeout = GetInt(groupSources, "CommandTimeout", parent.CommandTimeout);
			result.ColumnNameMaxSize = GetInt(groupSources, "ColumnNameMaxSize", parent.ColumnNameMaxSize);
			result.ContinueOnError = GetBool(groupSources, "ContinueOnError", parent.ContinueOnError);
			// GetBoolAny searches every source for one name before trying the next. A DropExisting
			// entry in the group list therefore beats a DropTable entry in the earlier defaults
			// table.
			result.DropExisting = GetBoolAny(groupSources, new string[]
			{
				"DropExisting",
				"DropTable"
			}, parent.DropExisting);
			result.IgnorePartialReplicate = GetBoolAny(groupSources, new string[]
			{
				"IgnorePartialReplicate"
			}, parent.IgnorePartialReplicate);
			result.IgnoreUsingStatusTable = GetBoolAny(groupSources, new string[]
			{
				"IgnoreUsingStatusTable"
			}, parent.IgnoreUsingStatusTable);
			result.MergeAlways = GetBoolAny(groupSources, new string[]
			{
				"MergeAlways"
			}, parent.MergeAlways);
			result.ReplaceInvalidDatesWithNull = GetBool(groupSources, "ReplaceInvalidDatesWithNull", parent.ReplaceInvalidDatesWithNull);
			result.ReplicateStartDate = GetString(groupSources, "ReplicateStartDate", parent.ReplicateStartDate);
			result.ReplicateEndDate = GetString(groupSources, "ReplicateEndDate", parent.ReplicateEndDate);
			result.IgnoreDeletedErrors = GetBoolAny(groupSources, new string[]
			{
				"ReplicateIgnoreDeletedErrors",
				"IgnoreDeletedErrors"
			}, parent.IgnoreDeletedErrors);
			// StartInterval and StartIntervalUnit are alternate names, consulted only when the
			// Replicate name is missing from every source.
			result.ReplicateInterval = GetIntAny(groupSources, new string[]
			{
				"ReplicateInterval",
				"StartInterval"
			}, parent.ReplicateInterval);
			result.ReplicateIntervalUnit = GetStringAny(groupSources, new string[]
			{
				"ReplicateIntervalUnit",
				"StartIntervalUnit"
			}, parent.ReplicateIntervalUnit);
			result.SkipDeleted = GetBoolAny(groupSources, new string[]
			{
				"SkipDeleted",
				"ArchiveMode"
			}, parent.SkipDeleted);
			result.StoresUpperCaseIdentifiers = GetBoolAny(groupSources, new string[]
			{
				"StoresUpperCaseIdentifiers",
				"StoreUpperCaseIdentifiers"
			}, parent.StoresUpperCaseIdentifiers);
			result.StoresLowerCaseIdentifiers = GetBoolAny(groupSources, new string[]
			{
				"StoresLowerCaseIdentifiers",
				"StoreLowerCaseIdentifiers"
			}, parent.StoresLowerCaseIdentifiers);
			result.TransactionSize = GetInt(groupSources, "TransactionSize", parent.TransactionSize);
			result.UpgradeOnly = GetBoolAny(groupSources, new string[]
			{
				"UpgradeOnly"
			}, parent.UpgradeOnly);
			result.WithTruncate = GetBoolAny(groupSources, new string[]
			{
				"WithTruncate",
				"TruncateTableData"
			}, parent.WithTruncate);
			result.StoreGmtDateTime = GetBoolAny(groupSources, new string[]
			{
				"StoreGMTDateTime"
			}, parent.StoreGmtDateTime);
			result.DisableBackup = GetBoolAny(groupSources, new string[]
			{
				"DisableBackup"
			}, parent.DisableBackup);
			result.LongTextSize = GetIntAny(groupSources, new string[]
			{
				"LongTextSize"
			}, parent.LongTextSize);
			result.TempTableSuffix = GetString(groupSources, "TempTableSuffix", parent.TempTableSuffix);
			result.TreatWarningAsError = GetStringArrayAny(groupSources, new string[]
			{
				"TreatWarningAsError"
			}, parent.TreatWarningAsError);
			result.TableNamePrefix = GetString(groupSources, "TableNamePrefix", parent.TableNamePrefix);
			result.CustomizedDatetimeFormat = GetString(groupSources, "CustomizedDatetimeFormat", parent.CustomizedDatetimeFormat);
			result.Culture = GetString(groupSources, "Culture", parent.Culture);
			result.StatusIdentifier = GetString(groupSources, "StatusIdentifier", parent.StatusIdentifier);
			result.DeletionBehavior = GetString(groupSources, "DeletionBehavior", parent.DeletionBehavior);
			result.UseSourceSchemaInMerge = GetBoolAny(groupSources, new string[]
			{
				"UseSourceSchemaInMerge"
			}, parent.UseSourceSchemaInMerge);
			result.IncrementalCheckColumns = GetStringArrayAny(groupSources, new string[]
			{
				"IncrementalCheckColumns"
			}, parent.IncrementalCheckColumns);
			result.ClockSkewInterval = GetInt(groupSources, "ClockSkewInterval", parent.ClockSkewInterval);
			result.MergeWithSourceKey = GetString(groupSources, "MergeWithSourceKey", parent.MergeWithSourceKey);
            result.CreateWithoutPrimaryKey = GetString(groupSources, "CreateWithoutPrimaryKey", parent.CreateWithoutPrimaryKey);
            // Set when either spelling is present and StringUtil2.ge does not accept the
            // GetStringAny result. This does not depend on the boolean resolved above for
            // StoresUpperCaseIdentifiers, and there is no parent fallback.
            result.HasUpperCaseIdentifiers = !StringUtil2.ge(GetStringAny(groupSources, new string[]
			{
				"StoresUpperCaseIdentifiers",
				"StoreUpperCaseIdentifiers"
			}, null));
			result.HasLowerCaseIdentifiers = !StringUtil2.ge(GetStringAny(groupSources, new string[]
			{
				"StoresLowerCaseIdentifiers",
				"StoreLowerCaseIdentifiers"
			}, null));
			// TransactionSizeLimit and BatchSizeLimit read the same keys as TransactionSize and
			// BatchSize. Only the fallback differs: the parent's limit, which is 50000 and 100
			// from the constructor.
			result.TransactionSizeLimit = GetInt(groupSources, "TransactionSize", parent.TransactionSizeLimit);
			result.BatchSizeLimit = GetInt(groupSources, "BatchSize", parent.BatchSizeLimit);
			result.UseTempTable = GetBoolAny(groupSources, new string[]
			{
				"UseTempTable"
			}, parent.UseTempTable);
			result.EnforcePrimaryKeys = GetBool(groupSources, "EnforcePrimaryKeys", parent.EnforcePrimaryKeys);
			result.AutoCommit = GetBool(groupSources, "AutoCommit", parent.AutoCommit);
			result.ConvertDateToDateTime = GetBool(groupSources, "ConvertDateToDateTime", parent.ConvertDateToDateTime);
			result.OnModified = GetString(generalSources, "OnModified", parent.OnModified);
			result.Mask = GetString(generalSources, "Mask", parent.Mask);
			result.TransferMode = GetString(groupSources, "TransferMode", parent.TransferMode);
			result.EnableDuplicateProtection = GetBoolAny(groupSources, new string[]
			{
				"EnableDuplicateProtection"
			}, parent.EnableDuplicateProtection);
			result.ReplicationType = GetString(groupSources, "ReplicationType", parent.ReplicationType);
			// LogicalReplicationSlot falls back to an empty string, not to the parent's value.
			result.LogicalReplicationSlot = GetString(groupSources, "LogicalReplicationSlot", "");
			result.HistoryMode = GetBool(groupSources, "HistoryMode", parent.HistoryMode);
			
			return result;
		}

		/// <summary>
		/// Gets the string representation of the replication options.
		/// </summary>
		public override string ToString()
		{
			// ColumnNameIncludeVowels, AlterSchema and ContinueOnError default to true, so they
			// are written as the bare name when on and as Name=False when off. Flags that default
			// to false appear only when set. Numbers are skipped at -1, and strings are skipped
			// when StringUtil2.ge accepts them. BytesPerCharacter and UseTempTable are always
			// written.
			TextBuilder text = new TextBuilder();
				text.oS("ColumnNameIncludeVowels").oS(this.ColumnNameIncludeVowels ? "" : "=False").oS(",");
				text.oS("AlterSchema").oS(AlterSchema ? "" : "=False").oS(",");
				text.oS("BytesPerCharacter").oS("=").oS((object) BytesPerCharacter).oS(",");
				if(SkipDeleted)
					text.oS("SkipDeleted").oS(",");
				if(AutoTruncateStrings)
					text.oS("AutoTruncateStrings").oS(",");
				// WithTruncate is written under the name TruncateTableData, one of the two keys
				// BuildOptions accepts for it.
				if(WithTruncate)
					text.oS("TruncateTableData").oS(",");
				text.oS("ContinueOnError").oS(ContinueOnError ? "" : "=False").oS(",");
				if(ReplaceInvalidDatesWithNull)
					text.oS("ReplaceInvalidDatesWithNull").oS(",");
				if(DropExisting)
					text.oS("DropExisting").oS(",");
				if(StoresUpperCaseIdentifiers)
					text.oS("StoresUpperCaseIdentifiers").oS(",");
				if(StoresLowerCaseIdentifiers)
					text.oS("StoresLowerCaseIdentifiers").oS(",");
				if(ColumnNameMaxSize != -1) 
					text.oS("ColumnNameMaxSize").oS("=").oS((object) ColumnNameMaxSize).oS(",");
				if(ReplicateInterval != -1) 
					text.oS("ReplicateInterval").oS("=").oS((object) ReplicateInterval).oS(",");
				if(!StringUtil2.ge(ReplicateIntervalUnit)) 
					text.oS("ReplicateIntervalUnit").oS("=").oS(ReplicateIntervalUnit).oS(",");
				if(TransactionSize != -1) 
					text.oS("TransactionSize").oS("=").oS((object) TransactionSize).oS(",");
				if(BatchSize != -1) 
					text.oS("BatchSize").oS("=").oS((object) BatchSize).oS(",");
				if(CommandTimeout != -1) 
					text.oS("CommandTimeout").oS("=").oS((object) CommandTimeout).oS(",");
				if(ConvertDateToDateTime)
					text.oS("ConvertDateToDateTime").oS(",");
				if(!StringUtil2.ge(ReplicateStartDate)) 
					text.oS("ReplicateStartDate").oS("=").oS(ReplicateStartDate).oS(",");
				if(!StringUtil2.ge(ReplicateEndDate)) 
					text.oS("ReplicateEndDate").oS("=").oS(ReplicateEndDate).oS(",");
				if(StoreGmtDateTime)
					text.oS("StoreGMTDateTime").oS(",");
				if(DisableBackup)
					text.oS("DisableBackup").oS(",");
				if(LongTextSize != -1) 
					text.oS("LongTextSize").oS("=").oS((object) LongTextSize).oS(",");
				if(IgnorePartialReplicate)
					text.oS("IgnorePartialReplicate").oS(",");
				if(IgnoreUsingStatusTable)
					text.oS("IgnoreUsingStatusTable").oS(",");
				if(UpgradeOnly)
					text.oS("UpgradeOnly").oS(",");
				if(!StringUtil2.ge(TempTableSuffix)) 
					text.oS("TempTableSuffix").oS("=").oS(TempTableSuffix).oS(",");
				if(!StringUtil2.ge(TableNamePrefix)) 
					text.oS("TableNamePrefix").oS("=").oS(TableNamePrefix).oS(",");
				// Array settings are written inside double quotes with their elements separated by
				// commas, so {"a","b"} gives TreatWarningAsError="a,b".
				if(TreatWarningAsError != null) {
					text.oS("TreatWarningAsError").oS("=\"");
					for(int i = 0; i < TreatWarningAsError.Length; ++i) {
						if(i == TreatWarningAsError.Length - 1) {
							text.oS(TreatWarningAsError[i]);
						} else {
							text.oS(TreatWarningAsError[i]).oS(",");
						}
					}
					text.oS("\"").oS(",");
				}
				if(MergeAlways)
					text.oS("MergeAlways").oS("=").oS((object) MergeAlways).oS(",");
				if(!StringUtil2.ge(CustomizedDatetimeFormat)) 
					text.oS("CustomizedDatetimeFormat").oS("=").oS(CustomizedDatetimeFormat).oS(",");
				if(!StringUtil2.ge(Culture)) 
					text.oS("Culture").oS("=").oS(Culture).oS(",");
				if(!StringUtil2.ge(StatusIdentifier)) 
					text.oS("StatusIdentifier").oS("=").oS(StatusIdentifier).oS(",");
				if(!StringUtil2.ge(DeletionBehavior)) 
					text.oS("DeletionBehavior").oS("=").oS(DeletionBehavior).oS(",");
				if(UseSourceSchemaInMerge)
					text.oS("UseSourceSchemaInMerge").oS("=").oS((object) UseSourceSchemaInMerge).oS(",");
				if(IncrementalCheckColumns != null) {
					text.oS("IncrementalCheckColumns").oS("=\"");
					for(int i = 0; i < IncrementalCheckColumns.Length; ++i) {
						if(i == IncrementalCheckColumns.Length - 1) {
							text.oS(IncrementalCheckColumns[i]);
						} else {
							text.oS(IncrementalCheckColumns[i]).oS(",");
						}
					}
					text.oS("\"").oS(",");
				}
				if(!StringUtil2.ge(TransferMode)){ 
					text.oS("TransferMode").oS("=").oS(TransferMode).oS(",");
				}
				// EnableDuplicateProtection is written only when false, and ClockSkewInterval only
				// when positive.
				if(EnableDuplicateProtection!= true) {
					text.oS("EnableDuplicateProtection").oS("=").oS((object) EnableDuplicateProtection).oS(",");
				}
				if(!StringUtil2.ge(ReplicationType)){ 
					text.oS("ReplicationType").oS("=").oS(ReplicationType).oS(",");
				}
				if(!StringUtil2.ge(LogicalReplicationSlot)){ 
					text.oS("LogicalReplicationSlot").oS("=").oS(LogicalReplicationSlot).oS(",");
				}
				if(ClockSkewInterval > 0) 
					text.oS("ClockSkewInterval").oS("=").oS((object) ClockSkewInterval).oS(",");
				if(!StringUtil2.ge(MergeWithSourceKey)) 
					text.oS("MergeWithSourceKey").oS("=").oS(MergeWithSourceKey).oS(",");
				if(!StringUtil2.ge(CreateWithoutPrimaryKey))
					text.oS("CreateWithoutPrimaryKey").oS("=").oS(CreateWithoutPrimaryKey).oS(",");
				if(HistoryMode)
					text.oS("HistoryMode").oS("=").oS((object) HistoryMode).oS(",");
				text.oS("UseTempTable").oS("=").oS((object) UseTempTable).oS(",");
				if(text.ToString().EndsWith(",")) {
					text.b(text.P() - 1, text.P());
				}
				return text.ToString();
		}


		/// <summary>
		/// This method parses the given option string and stores the resulting key-value pairs in the given properties.
		/// Format of string:
		/// "Option1=Value1;Option2=Value2;.....;OptionN=ValueN"
		/// </summary>
		private static void ParseOptions(string optionString, TypedHashtable<string, string> properties)
		{
			// A pair keyed exactly "other" has its value parsed again as an option string into the
			// same table, which flattens nested options. The first occurrence of a key wins,
			// whether it came from the nested string or the top level. A key with no value is
			// stored as an empty string, and pairs whose SchemaName is null are skipped.
			IdentifierParts pair;
			ConnectionStringParser parser = new ConnectionStringParser(optionString);
			while ((pair = parser.ParseNextPair()) != null)
			{
				string key = pair.SchemaName;
				if (key != null)
				{
					if (key.Equals("other"))
					{
						ParseOptions(pair.TableName, properties);
					}
					else if (!properties.ContainsKey(key))
					{
						properties.Put(key, (pair.TableName == null ? "" : pair.TableName));
					}
				}
			}
		}

		/// <summary>
		/// Process comma delimited properties.
		/// </summary>
		public static void ParseDefaults(string optionString, TypedHashtable<string, string> properties)
		{
			// Comma is the separator and bare keys are allowed. In SkipDeleted,BatchSize=500 the
			// bare SkipDeleted gets "true" and BatchSize gets "500", each passed through
			// StringUtil2.og before being stored. As in ParseOptions, the first occurrence of a
			// key wins.
			ConnectionStringParser parser = new ConnectionStringParser(optionString);
			parser.SetSeparator(',');
			parser.SetAllowNoValueKeys(true);
			IdentifierParts pair;
			while ((pair = parser.ParseNextPair()) != null)
			{
				if (pair.SchemaName != null)
				{
					string key;
					string value;
					if (pair.TableName == null)
					{
						key = pair.SchemaName;
						value = "true";
					}
					else
					{
						key = pair.SchemaName;
						value = pair.TableName;
					}

					if (!properties.ContainsKey(key))
					{
						properties.Put(key, StringUtil2.og(value));
					}
				}
			}
		}

		/// <summary>
		/// defaultValue is returned when no source holds the key. When one does, StringUtil2.cS
		/// receives both the text and the default.
		/// </summary>
		private static bool GetBool(ItemList<TypedHashtable<string, string>> sources, string key, bool defaultValue)
		{
			string value = GetString(sources, key, null);
			if (value != null)
			{
				return StringUtil2.cS(value, defaultValue);
			}
			return defaultValue;
		}

		/// <summary>
		/// Names are tried in order, and the first name found in any source decides. Later names
		/// are never read.
		/// </summary>
		private static bool GetBoolAny(ItemList<TypedHashtable<string, string>> sources, string[] keys, bool defaultValue)
		{
			foreach (string key in keys)
			{
				string value = GetString(sources, key, null);
				if (value != null)
				{
					return StringUtil2.cS(value, defaultValue);
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Same pattern as GetBool, converting through StringUtil2.z with the default.
		/// </summary>
		private static int GetInt(ItemList<TypedHashtable<string, string>> sources, string key, int defaultValue)
		{
			string value = GetString(sources, key, null);
			if (value != null)
			{
				return StringUtil2.z(value, defaultValue);
			}
			return defaultValue;
		}

		private static int GetIntAny(ItemList<TypedHashtable<string, string>> sources, string[] keys, int defaultValue)
		{
			foreach (string key in keys)
			{
				string value = GetString(sources, key, null);
				if (value != null)
				{
					return StringUtil2.z(value, defaultValue);
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// The key is lower-cased, so a match depends on the tables holding lower-case keys or
		/// comparing keys without regard to case. The first table in list order that holds the key
		/// supplies the value, even an empty one; later tables are not consulted.
		/// </summary>
		private static string GetString(ItemList<TypedHashtable<string, string>> sources, string key, string defaultValue)
		{
			string lowerKey = key.ToLower();
			string found = null;
			for (int index = 0, count = sources.CM(); index < count; index++)
			{
				TypedHashtable<string, string> table = sources.hx(index);
				if (table.ContainsKey(lowerKey))
				{
					found = table.Get(lowerKey);
					break;
				}
			}

			if (found == null)
			{
				return defaultValue;
			}
			return found;
		}

		/// <summary>
		/// Same first-name-wins order as GetBoolAny. The found text goes through StringUtil2.cB
		/// with defaultValue.
		/// </summary>
		private static string GetStringAny(ItemList<TypedHashtable<string, string>> sources, string[] keys, string defaultValue)
		{
			foreach (string key in keys)
			{
				string value = GetString(sources, key, null);
				if (value != null)
				{
					return StringUtil2.cB(value, defaultValue);
				}
			}

			return defaultValue;
		}

		/// <summary>
		/// Uses the same first-table-wins lookup as GetString. The found value is trimmed and split
		/// by StringUtil2.SG on ",", and each element is trimmed; with no match, defaultValue is
		/// returned.
		/// </summary>
		private static string[] GetStringArray(ItemList<TypedHashtable<string, string>> sources, string key, string[] defaultValue)
		{
			string lowerKey = key.ToLower();
			string found = null;
			for (int index = 0, count = sources.CM(); index < count; index++)
			{
				TypedHashtable<string, string> table = sources.hx(index);
				if (table.ContainsKey(lowerKey))
				{
					found = table.Get(lowerKey);
					break;
				}
			}

			string[] ret = null;
			if (found != null)
			{
				ret = StringUtil2.SG(found.Trim(), ",");
				for (int n = 0; n < ret.Length; n++)
				{
					ret[n] = ret[n].Trim();
				}
			}
			if (ret == null)
			{
				return defaultValue;
			}
			return ret;
		}

		/// <summary>
		/// Returns the array for the first name any source holds, without the StringUtil2.cB step
		/// that GetStringAny applies.
		/// </summary>
		private static string[] GetStringArrayAny(ItemList<TypedHashtable<string, string>> sources, string[] keys, string[] defaultValue)
		{
			foreach (string key in keys)
			{
				string[] values = GetStringArray(sources, key, null);
				if (values != null)
				{
					return values;
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// The four replication type names. CommonType is the constructor default for
		/// ReplicationType.
		/// </summary>
		public static readonly string CommonType = "Common";

		public static readonly string SqlChangeTrackingType = "SqlChangeTracking";

		public static readonly string OracleFlashbackType = "OracleFlashback";
		
		public static readonly string ChangeDataCaptureType = "ChangeDataCapture";

		public bool AutoCommit;

		public bool AutoTruncateStrings;

		public string CacheProvider;

		public string CacheConnection;

		public string CacheStatusProvider;

		public string CacheStatusConnection;

		public bool ConvertDateToDateTime;

		public int ClockSkewInterval;

		public bool DropExisting;

		public bool AlterSchema;

		public int BatchSize;

		public int BytesPerCharacter;

		public bool ColumnNameIncludeVowels;

		public bool ContinueOnError;

		public int CommandTimeout;

		/// <summary>
		/// -1 means no limit is set; ToString omits the value then.
		/// </summary>
		public int ColumnNameMaxSize;

		public bool EnforcePrimaryKeys;
		public bool IgnorePartialReplicate;

		public bool IgnoreUsingStatusTable;

		public bool MergeAlways;

		public bool ReplaceInvalidDatesWithNull;

		public bool IgnoreDeletedErrors;

		public string ReplicateStartDate;

		public string ReplicateEndDate;

		public int ReplicateInterval;

		public string ReplicateIntervalUnit;

		public bool StoresUpperCaseIdentifiers;

		public bool StoresLowerCaseIdentifiers;

		public bool SkipDeleted;

		public int TransactionSize;

		public bool UpgradeOnly;

		public bool WithTruncate;

		public bool StoreGmtDateTime;

		public bool DisableBackup;

		public int LongTextSize;

		public string TempTableSuffix;

		/// <summary>
		/// null means unset, and ToString writes this field only when it is non-null.
		/// </summary>
		public string[] TreatWarningAsError;

		public string TableNamePrefix;

		public string CustomizedDatetimeFormat;

		public string Culture;

		public string StatusIdentifier;

		public string DeletionBehavior;

		public string CreateWithoutPrimaryKey;

		public bool UseSourceSchemaInMerge;

		public string[] IncrementalCheckColumns;

		public string OnModified;

		public string Mask;

		public bool UseTempTable;

		public bool HistoryMode;

		public bool HasUpperCaseIdentifiers;

		public bool HasLowerCaseIdentifiers;

		public string TransferMode;

		/// <summary>
		/// Read from the TransactionSize key, like TransactionSize, but falling back to its own
		/// parent value.
		/// </summary>
		public int TransactionSizeLimit;

		public int BatchSizeLimit;

		public bool EnableDuplicateProtection;

		public string ReplicationType;

		public string LogicalReplicationSlot;
		public string MergeWithSourceKey;
	}
}
