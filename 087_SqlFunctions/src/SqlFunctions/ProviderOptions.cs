/*
 * Holds provider switches and filters as public fields. The constructor leaves the provider
 * enabled and every other flag off. It also leaves the filters and column lists null,
 * SupportedTypes an empty array and LoadMode at ModeDefault.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed partial class ProviderOptions
	{
		/// <summary>
		/// Load mode values 0 to 3; the constructor starts LoadMode at ModeDefault.
		/// </summary>
		public static int ModeDefault = 0;

		public static int ModeSimple = 1;

		public static int ModeExtended = 2;

		public static int ModeFull = 3;

		public bool IsEnabled;

		public string[] ExcludedColumns;

		public bool UseQuotedIdentifiers;

		public bool IncludeViews;

		public bool IncludeSystemTables;

		public string[] SupportedTypes;

		public bool UseBatchMode;

		public bool UseNativeParameters;

		public bool AllowNullDates;

		public string[] PrimaryKeyColumns;

		public string SchemaFilter;

		public string CatalogFilter;

		public string TableFilter;

		public string ColumnFilter;

		public string ProcedureFilter;

		public string[] RequiredProperties;

		public bool UseUnicode;

		public string[] ExtraOptions;

		public bool TrimStrings;

		public bool IsReadOnly;

		public bool UseTransactions;

		public bool EnableLogging;

		public int LoadMode;

		public bool IsStrict;

		public ProviderOptions()
		{
			IsEnabled = true;
			ExcludedColumns = null;
			// An empty array rather than null, so SupportedTypes can be enumerated without a null
			// check.
			SupportedTypes = new string[0];
			IncludeViews = false;
			IncludeSystemTables = false;
			UseBatchMode = false;
			UseNativeParameters = false;
			AllowNullDates = false;
			PrimaryKeyColumns = null;
			SchemaFilter = null;
			CatalogFilter = null;
			TableFilter = null;
			ColumnFilter = null;
			ProcedureFilter = null;
			RequiredProperties = null;
			UseUnicode = false;
			ExtraOptions = null;
			TrimStrings = false;
			IsReadOnly = false;
			UseTransactions = false;
			EnableLogging = false;
			LoadMode = ModeDefault;
			IsStrict = false;
		}
	}
}
