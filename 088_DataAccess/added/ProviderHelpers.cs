using System;
using System.Data;

namespace DataAccess
{
	/// <summary>
	/// Helpers that the ADO.NET classes share (only the ones their callers use).
	/// </summary>
	internal static partial class ProviderHelpers
	{
		/// <summary>The DbType of a .NET value type; anything else is Object.</summary>
		public static DbType ToDbType(Type type)
		{
			if (type == null) return DbType.Object;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>)) type = Nullable.GetUnderlyingType(type);
			if (type == typeof(byte[])) return DbType.Binary;
			if (type == typeof(Guid)) return DbType.Guid;
			if (type == typeof(TimeSpan)) return DbType.Time;
			if (type == typeof(DateTimeOffset)) return DbType.DateTimeOffset;
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: return DbType.Boolean;
				case TypeCode.Byte: return DbType.Byte;
				case TypeCode.SByte: return DbType.SByte;
				case TypeCode.Int16: return DbType.Int16;
				case TypeCode.UInt16: return DbType.UInt16;
				case TypeCode.Int32: return DbType.Int32;
				case TypeCode.UInt32: return DbType.UInt32;
				case TypeCode.Int64: return DbType.Int64;
				case TypeCode.UInt64: return DbType.UInt64;
				case TypeCode.Single: return DbType.Single;
				case TypeCode.Double: return DbType.Double;
				case TypeCode.Decimal: return DbType.Decimal;
				case TypeCode.DateTime: return DbType.DateTime;
				case TypeCode.Char:
				case TypeCode.String: return DbType.String;
				default: return DbType.Object;
			}
		}
	}
}
