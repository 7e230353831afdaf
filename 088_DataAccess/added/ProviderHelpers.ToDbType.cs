using System;
using System.Data;

namespace DataAccess {
// A copy, as it stands, of ProviderHelpers.ToDbType (src/ProviderHelpers.cs, out with the knot): the DbType of a
// parameter's value that ParameterBase infers, so that the public parameter classes build; it goes when
// src/ProviderHelpers.cs builds (the knot trial leaves this copy out).
internal partial class ProviderHelpers {
	public static DbType ToDbType(Type type) {
		// TimeSpan has TypeCode.Object, so it must be tested before the switch or it would map to
		// DbType.Object.
		if (type == typeof(TimeSpan)) {
			return DbType.Time;
		}
		switch (Type.GetTypeCode(type)) {
		case TypeCode.SByte:
			return DbType.SByte;
		case TypeCode.UInt16:
			return DbType.UInt16;
		case TypeCode.UInt32:
			return DbType.UInt32;
		case TypeCode.UInt64:
			return DbType.UInt64;
		case TypeCode.Object:
			return DbType.Object;
		case TypeCode.DBNull:
			return DbType.Object;
		case TypeCode.Boolean:
			return DbType.Boolean;
		case TypeCode.Byte:
			return DbType.Byte;
		case TypeCode.Int16:
			return DbType.Int16;
		case TypeCode.Int32:
			return DbType.Int32;
		case TypeCode.Int64:
			return DbType.Int64;
		case TypeCode.Single:
			return DbType.Single;
		case TypeCode.Double:
			return DbType.Double;
		case TypeCode.Decimal:
			return DbType.Decimal;
		case TypeCode.DateTime:
			return DbType.DateTime;
		case TypeCode.String:
			return DbType.String;
		// A null type gives TypeCode.Empty and throws, as do codes such as Char.
		case TypeCode.Empty:
		default:
			throw new SystemException(ErrorFactory.a("Invalid data type"));
		}
	}
}
}
