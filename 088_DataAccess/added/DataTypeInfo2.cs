namespace DataAccess
{
	/// <summary>
	/// A data type of a database that the cache and replication back-ends write to (the rows of their type maps,
	/// which FindDataType searches): G its native name, X the engine's data type code, N its largest size, y the
	/// format of its column definition ("VARCHAR({0})"), i the parameters that format takes ("length"), C the generic
	/// type name, the flags Y and p (their meaning differs between back-ends), m and T the precision and scale
	/// defaults (text), K other names of the type, O the data type code of the type it stands for, asl a back-end's
	/// own kind. The back-ends fill the same fields under their own names (they set them in the same order); those
	/// names map to the fields one line each.
	/// </summary>
	internal partial class DataTypeInfo2
	{
		public string G;
		public int X;
		public int N;
		public string y;
		public string i;
		public string C;
		public bool Y;
		public bool p;
		public string m;
		public string T;
		public string[] K;
		public int O;
		public int asl;

		/// <summary>The data type code of a column of this type.</summary>
		public int f() { return X; }

		public string TypeName { get { return G; } set { G = value; } }
		public string NativeName { get { return G; } set { G = value; } }
		public string typeName { get { return G; } set { G = value; } }
		public int DataType { get { return X; } set { X = value; } }
		public int TypeCode { get { return X; } set { X = value; } }
		public int DataTypeCode { get { return X; } set { X = value; } }
		public int dataType { get { return X; } set { X = value; } }
		public int ProviderType { get { return X; } set { X = value; } }
		public int MaxSize { get { return N; } set { N = value; } }
		public int ColumnSize { get { return N; } set { N = value; } }
		public int MaxLength { get { return N; } set { N = value; } }
		public int precision { get { return N; } set { N = value; } }
		public string CreateFormat { get { return y; } set { y = value; } }
		public string format { get { return y; } set { y = value; } }
		public string CreateParameters { get { return i; } set { i = value; } }
		public string CreateParams { get { return i; } set { i = value; } }
		public string createParams { get { return i; } set { i = value; } }
		public string GenericTypeName { get { return C; } set { C = value; } }
		public string GenericName { get { return C; } set { C = value; } }
		public string LocalTypeName { get { return C; } set { C = value; } }
		public string SourceType { get { return C; } set { C = value; } }
		public string SqlTypeName { get { return C; } set { C = value; } }
		public string BaseTypeName { get { return C; } set { C = value; } }
		public string createFormat { get { return C; } set { C = value; } }
		public bool IsPreferred { get { return Y; } set { Y = value; } }
		public bool IsFixedSize { get { return Y; } set { Y = value; } }
		public bool IgnoresLength { get { return Y; } set { Y = value; } }
		public bool hasLiteralPrefix { get { return Y; } set { Y = value; } }
		public bool IsFixedLength { get { return Y; } set { Y = value; } }
		public bool IsSearchable { get { return p; } set { p = value; } }
		public bool IsExact { get { return p; } set { p = value; } }
		public bool IsBestMatch { get { return p; } set { p = value; } }
		public bool IsFixedScale { get { return p; } set { p = value; } }
		public bool needsEscaping { get { return p; } set { p = value; } }
		public bool IsFixedPrecisionScale { get { return p; } set { p = value; } }
		public string DefaultPrecision { get { return m; } set { m = value; } }
		public string LiteralPrefix { get { return m; } set { m = value; } }
		public string maximumScale { get { return m; } set { m = value; } }
		public string DefaultScale { get { return T; } set { T = value; } }
		public string LiteralSuffix { get { return T; } set { T = value; } }
		public string minimumScale { get { return T; } set { T = value; } }
		public string[] Aliases { get { return K; } set { K = value; } }
		public int SourceDataType { get { return O; } set { O = value; } }
		public int SourceTypeCode { get { return O; } set { O = value; } }
		public int SubType { get { return O; } set { O = value; } }
		public int Flags { get { return O; } set { O = value; } }
	}
}
