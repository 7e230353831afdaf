namespace DataAccess
{
	/// <summary>
	/// What a data access back-end can do, as the back-ends fill it (GetCache) and the data access reads it: S the
	/// statements it supports ("CREATE", "INSERT", "MERGE", "BULKINSERT", ...), R set by the driver's own back-end, and
	/// the flags, names and property lists that each back-end sets under its own names. Which short and long names
	/// stand for the same capability is not shown, so each is a field of its own; the names whose type no caller
	/// settles (AllowedOperations, the output modes, CaseMode, ServerType, ...) are not declared.
	/// </summary>
	internal partial class ProviderCapabilities
	{
		public bool a;
		public bool asm;
		public bool asq;
		public bool asr;
		public bool ass;
		public string[] CatalogProperties;
		public bool CloseReaderAtEnd;
		public string[] ConnectionPropertyNames;
		public string D;
		public string[] ddlDrivings;
		public bool E;
		public bool excludeAtPrefix;
		public bool excludeStringParameterTypeFromDdl;
		public string[] f;
		public bool F;
		public string[] FilePathProperties;
		public string[] g;
		public bool I;
		public bool isColumnDataTypeFlexilability;
		public bool IsSupported;
		public bool isUseLowerParamName;
		public string K;
		public bool l;
		public bool n;
		public bool o;
		public bool P;
		public bool R;
		public string[] RequiredProperties;
		public bool RequiresQuoting;
		public string[] S;
		public bool SupportsAlter;
		public bool SupportsBatch;
		public bool SupportsBulk;
		public bool SupportsBulkCopy;
		public bool SupportsCatalog;
		public bool SupportsCatalogs;
		public bool SupportsLocking;
		public bool SupportsMerge;
		public bool SupportsProcedures;
		public bool SupportsReplace;
		public bool SupportsSchemas;
		public bool SupportsTemporaryTables;
		public bool SupportsTempTables;
		public bool SupportsTransactions;
		public bool SupportsUpsert;
		public string u;
		public bool UseSeparateConnection;
		public bool v;
		public string[] w;
		public string x;
		public string[] X;
		public string y;
	}
}
