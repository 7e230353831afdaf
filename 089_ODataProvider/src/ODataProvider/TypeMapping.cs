namespace ODataProvider
{
	/// <summary>
	/// A data type of a cache database (a row of the type maps that the cache data accesses build: Vertica, Redshift,
	/// Oracle, SQL Server, MySQL, Databricks, Snowflake, ...); its twins are 087's ColumnTypeInfo and
	/// 088's DataTypeInfo2: D its native name, V the engine's data type code, U its largest size, W the format of its
	/// column definition ("VARCHAR({0})"), J the parameters that format takes ("length"), H the engine's type name,
	/// the flags A and Q (their meaning differs between back-ends), C and l the precision and scale texts, i the code
	/// of the type it stands for, aqy other names of the type, t a back-end's own kind. The back-ends fill the same
	/// fields under their own names (they set them in the same order); those names map to the fields one line each.
	/// It is not System.Runtime.InteropServices.TypeMapping, which the files importing that namespace found first.
	/// </summary>
	internal class TypeMapping
	{
		public string D;
		public int V;
		public int U;
		public string W;
		public string J;
		public string H;
		public bool A;
		public bool Q;
		public string C;
		public string l;
		public int i;
		public string[] aqy;
		public int t;

		/// <summary>The data type code of a column of this type.</summary>
		public int N() { return V; }

		public string Name { get { return D; } set { D = value; } }
		public string typeName { get { return D; } set { D = value; } }
		public string TYPE_NAME { get { return D; } set { D = value; } }
		public string NativeName { get { return D; } set { D = value; } }
		public int DataType { get { return V; } set { V = value; } }
		public int dataType { get { return V; } set { V = value; } }
		public int DATA_TYPE { get { return V; } set { V = value; } }
		public int MaxLength { get { return U; } set { U = value; } }
		public int precision { get { return U; } set { U = value; } }
		public int PRECISION { get { return U; } set { U = value; } }
		public string CreateFormat { get { return W; } set { W = value; } }
		public string nativeFormatString { get { return W; } set { W = value; } }
		public string CREATE_PARAMS { get { return W; } set { W = value; } }
		public string Definition { get { return W; } set { W = value; } }
		public string CreateParams { get { return J; } set { J = value; } }
		public string formatParameters { get { return J; } set { J = value; } }
		public string PARAM_NAMES { get { return J; } set { J = value; } }
		public string LengthParameter { get { return J; } set { J = value; } }
		public string SqlTypeName { get { return H; } set { H = value; } }
		public string createParams { get { return H; } set { H = value; } }
		public string LITERAL_PREFIX { get { return H; } set { H = value; } }
		public bool IsPreferred { get { return A; } set { A = value; } }
		public bool nullable { get { return A; } set { A = value; } }
		public bool CaseSensitive { get { return A; } set { A = value; } }
		public bool IgnoreLength { get { return A; } set { A = value; } }
		public bool IsSearchable { get { return Q; } set { Q = value; } }
		public bool unsigned { get { return Q; } set { Q = value; } }
		public bool HasEquals { get { return Q; } set { Q = value; } }
		public bool IsNative { get { return Q; } set { Q = value; } }
		public string DefaultPrecision { get { return C; } set { C = value; } }
		public string minScale { get { return C; } set { C = value; } }
		public string MaxScale { get { return C; } set { C = value; } }
		public string LiteralPrefix { get { return C; } set { C = value; } }
		public string DefaultScale { get { return l; } set { l = value; } }
		public string maxScale { get { return l; } set { l = value; } }
		public string MinScale { get { return l; } set { l = value; } }
		public string LiteralSuffix { get { return l; } set { l = value; } }
		public int SourceDataType { get { return i; } set { i = value; } }
		public int RES_DATA_TYPE { get { return i; } set { i = value; } }
		public int AlternateType { get { return i; } set { i = value; } }
		public string[] TypeAliases { get { return aqy; } set { aqy = value; } }
	}
}
