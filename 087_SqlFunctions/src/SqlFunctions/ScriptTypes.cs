namespace SqlFunctions
{
	/// <summary>A compiled body of a script keyword (exec, finally, the enumeration's children, first and last parts).</summary>
	internal delegate void SectionDelegate(RequestContext context);

	/// <summary>A compiled catch of a try keyword: true when it handled the error.</summary>
	internal delegate bool ExceptionDelegate(ProviderException error, RequestContext context);

	/// <summary>Which kind of script serves a table: the answer of SqlMetadataHelpers.ResolveTableAccess. The schema
	/// generators skip a table whose own script exists (SUCCESS, which SchemaConnection reads as 2).</summary>
	internal enum ProbeResult
	{
		DataScript = 0,
		ColumnsScript = 1,
		TableScript = 2,
		SUCCESS = TableScript
	}

	/// <summary>What a parameter rewriter is reading: nothing yet, a column, a condition or a parameter.</summary>
	internal enum RewriteState
	{
		None,
		Column,
		Condition,
		Parameter
	}
}

namespace SqlFunctions
{
	/// <summary>The provider types of the cache dialects' type tables, as the engine's type codes (System.Data.DbType):
	/// DateTimeType is the type of SQL dates, DBTimestampType of timestamps, DBTimeType of times of day.</summary>
	internal enum SP_ColumnType
	{
		ByteArray = System.Data.DbType.Binary,
		BooleanType = System.Data.DbType.Boolean,
		DateTimeType = System.Data.DbType.Date,
		DBTimestampType = System.Data.DbType.DateTime,
		DBTimeType = System.Data.DbType.Time,
		DecimalType = System.Data.DbType.Decimal,
		DoubleType = System.Data.DbType.Double,
		GuidType = System.Data.DbType.Guid,
		Int16 = System.Data.DbType.Int16,
		Int32 = System.Data.DbType.Int32,
		Int64 = System.Data.DbType.Int64,
		SingleType = System.Data.DbType.Single,
		StringType = System.Data.DbType.String
	}
}

namespace SqlFunctions
{
	/// <summary>The names of the GetSchema collections, as AdoConnectionBase.GetSchema dispatches them and lists them in its
	/// MetaDataCollections (the ADO.NET common names and the provider's own: Catalogs, Users, ConnectionProperties).</summary>
	internal static class SchemaCollections
	{
		public static readonly string H = System.Data.Common.DbMetaDataCollectionNames.DataSourceInformation;
		public static readonly string O = System.Data.Common.DbMetaDataCollectionNames.DataTypes;
		public static readonly string N = System.Data.Common.DbMetaDataCollectionNames.MetaDataCollections;
		public static readonly string L = System.Data.Common.DbMetaDataCollectionNames.ReservedWords;
		public static readonly string j = System.Data.Common.DbMetaDataCollectionNames.Restrictions;
		public static readonly string a = "Catalogs";
		public static readonly string d = "Tables";
		public static readonly string I = "Views";
		public static readonly string M = "Columns";
		public static readonly string b = "ViewColumns";
		public static readonly string v = "Procedures";
		public static readonly string E = "ProcedureParameters";
		public static readonly string q = "Indexes";
		public static readonly string W = "IndexColumns";
		public static readonly string k = "ForeignKeys";
		public static readonly string T = "Users";
		public static readonly string y = "ConnectionProperties";
		public static string ProcedureParameters { get { return E; } }
		public static string Tables { get { return d; } }
	}
}

namespace SqlFunctions
{
	/// <summary>The column names of the DataSourceInformation collection that AdoConnectionBase fills, where the values it puts
	/// in them show the ADO.NET common column (DbMetaDataColumnNames). The provider's own nineteen columns of that table (B, D,
	/// t, m, R, i, K, a, z, XN, XX, Xc, XL, XW, Xh, Xo, Xy, XE, XV) take the names of 090's DataSourceInfoNames,
	/// which lists the same nineteen after the seventeen common ones: the two quote characters (D open, t close), the
	/// parameter prefix "@" (R), the case "M" of stored quoted parts (XL) and the product name and version (XE, XV) by their
	/// values, and the flags by their places between them (B beside the quotes, m before the prefix, i..Xc between the
	/// prefix and the stored case, XW..Xy after it), in DataSourceInfoNames' order.</summary>
	internal static class DataSourceColumns
	{
		public static readonly string N = System.Data.Common.DbMetaDataColumnNames.CompositeIdentifierSeparatorPattern;
		public static readonly string X = System.Data.Common.DbMetaDataColumnNames.DataSourceProductName;
		public static readonly string c = System.Data.Common.DbMetaDataColumnNames.DataSourceProductVersion;
		public static readonly string L = System.Data.Common.DbMetaDataColumnNames.DataSourceProductVersionNormalized;
		public static readonly string W = System.Data.Common.DbMetaDataColumnNames.GroupByBehavior;
		public static readonly string h = System.Data.Common.DbMetaDataColumnNames.IdentifierPattern;
		public static readonly string o = System.Data.Common.DbMetaDataColumnNames.IdentifierCase;
		public static readonly string y = System.Data.Common.DbMetaDataColumnNames.OrderByColumnsInSelect;
		public static readonly string E = System.Data.Common.DbMetaDataColumnNames.ParameterMarkerFormat;
		public static readonly string V = System.Data.Common.DbMetaDataColumnNames.ParameterMarkerPattern;
		public static readonly string J = System.Data.Common.DbMetaDataColumnNames.ParameterNameMaxLength;
		public static readonly string S = System.Data.Common.DbMetaDataColumnNames.ParameterNamePattern;
		public static readonly string Q = System.Data.Common.DbMetaDataColumnNames.QuotedIdentifierPattern;
		public static readonly string P = System.Data.Common.DbMetaDataColumnNames.QuotedIdentifierCase;
		public static readonly string g = System.Data.Common.DbMetaDataColumnNames.StatementSeparatorPattern;
		public static readonly string F = System.Data.Common.DbMetaDataColumnNames.StringLiteralPattern;
		public static readonly string u = System.Data.Common.DbMetaDataColumnNames.SupportedJoinOperators;
		public static readonly string t = "IdentifierCloseQuote";
		public static readonly string D = "IdentifierOpenQuote";
		public static readonly string B = "SupportsQuotedIdentifierParts";
		public static readonly string m = "SupportsAnsi92Sql";
		public static readonly string R = "ParameterPrefix";
		public static readonly string i = "ParameterPrefixInName";
		public static readonly string K = "SupportsVerifySQL";
		public static readonly string a = "TableSupported";
		public static readonly string z = "ViewSupported";
		public static readonly string XN = "UserSupported";
		public static readonly string XX = "SchemaSupported";
		public static readonly string Xc = "CatalogSupported";
		public static readonly string XL = "QuotedIdentifierPartsStorageCase";
		public static readonly string XW = "CatalogSupportedInDml";
		public static readonly string Xh = "IdentifierPartsCaseSensitive";
		public static readonly string Xo = "QuotedIdentifierPartsCaseSensitive";
		public static readonly string Xy = "SchemaSupportedInDml";
		public static readonly string XE = "DataSourceProduct";
		public static readonly string XV = "DataSourceVersion";
	}
}

namespace SqlFunctions
{
	/// <summary>The engine type codes (System.Data.DbType) under the names that the change-data readers use.</summary>
	internal enum DataType
	{
		BINARY = System.Data.DbType.Binary,
		BOOLEAN = System.Data.DbType.Boolean,
		CURRENCY = System.Data.DbType.Currency,
		DATE = System.Data.DbType.Date,
		DATETIME = System.Data.DbType.DateTime,
		NUMERIC = System.Data.DbType.VarNumeric,
		DOUBLE = System.Data.DbType.Double,
		SHORT = System.Data.DbType.Int16,
		INTEGER = System.Data.DbType.Int32,
		LONG = System.Data.DbType.Int64,
		FLOAT = System.Data.DbType.Single,
		STRING = System.Data.DbType.String
	}
}

namespace SqlFunctions
{
	/// <summary>The engine type codes (System.Data.DbType values, as DataType above) under the SQL type names that the
	/// metadata functions switch on (MDTable's _EF_DATA_TYPE_).</summary>
	internal enum SourceDataTypes
	{
		BigInt = System.Data.DbType.Int64,
		Binary = System.Data.DbType.Binary,
		Boolean = System.Data.DbType.Boolean,
		TinyInt = System.Data.DbType.Byte,
		Date = System.Data.DbType.Date,
		Decimal = System.Data.DbType.Decimal,
		Double = System.Data.DbType.Double,
		Int = System.Data.DbType.Int32,
		Float = System.Data.DbType.Single,
		SmallInt = System.Data.DbType.Int16,
		Time = System.Data.DbType.Time,
		DateTime = System.Data.DbType.DateTime,
		VarChar = System.Data.DbType.String,
		Guid = System.Data.DbType.Guid
	}
}

namespace SqlFunctions
{
	/// <summary>The value that stands for SQL NULL in the rows that the batch, cache and statement code fill and read back
	/// (j; Value is the same marker, compared by reference). Its other short names (a, s, elj) are not written; their
	/// callers do not show what they are.</summary>
	internal static partial class NullMarker
	{
		public static readonly object j = new object();

		public static object Value { get { return j; } }
	}
}
