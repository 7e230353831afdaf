namespace DataAccess
{
	// ColumnSizing's members under the names CoreTypeConverter, DbMetadataStorage, CastFunction and FunctionColumn call.
	internal static partial class ColumnSizing
	{
		/// <summary>
		/// The .NET type of a type code (a DataColumn's type, a converter's target): the inverse of ProviderHelpers.ToDbType,
		/// with a date as a DateTime as the driver's type-name map has it; a code neither of them names gives object.
		/// </summary>
		public static System.Type b(int dataType)
		{
			switch ((System.Data.DbType)dataType)
			{
				case System.Data.DbType.Time: return typeof(System.TimeSpan);
				case System.Data.DbType.SByte: return typeof(sbyte);
				case System.Data.DbType.UInt16: return typeof(ushort);
				case System.Data.DbType.UInt32: return typeof(uint);
				case System.Data.DbType.UInt64: return typeof(ulong);
				case System.Data.DbType.Boolean: return typeof(bool);
				case System.Data.DbType.Byte: return typeof(byte);
				case System.Data.DbType.Int16: return typeof(short);
				case System.Data.DbType.Int32: return typeof(int);
				case System.Data.DbType.Int64: return typeof(long);
				case System.Data.DbType.Single: return typeof(float);
				case System.Data.DbType.Double: return typeof(double);
				case System.Data.DbType.Decimal: return typeof(decimal);
				case System.Data.DbType.DateTime: return typeof(System.DateTime);
				case System.Data.DbType.Date: return typeof(System.DateTime);
				case System.Data.DbType.String: return typeof(string);
			}
			return typeof(object);
		}

		// CAST's and FunctionColumn's names, by the places their results take in the column's metadata (length, size,
		// scale): l the default length of the type, U its default scale or the size of a length, as q.
		public static int l(int dataType) { return GetDefaultColumnSize(dataType); }
		public static int U(int dataType) { return GetDefaultScale(dataType); }
		public static int U(int dataType, int length) { return q(dataType, length); }
		public static int GetDefaultPrecision(int dataType, int length) { return q(dataType, length); }
	}
}
