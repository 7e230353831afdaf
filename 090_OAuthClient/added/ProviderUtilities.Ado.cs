using System;
using System.Data;

namespace OAuthClient
{
	// Copy of src/ProviderUtilities.cs's ToDbType, BehaviorToInt and ToDbTypeFromCode, which RESTCommand calls; the
	// copy goes when ProviderUtilities.cs builds. SchemaBuilder.SchemaTableName: copy of src/OdbcProviderServices.cs's,
	// the reader's alias without statement info; it goes when that file builds.
	internal partial class ProviderUtilities
	{
		public static DbType ToDbType (Type t)
		{
			// TimeSpan is checked first because its TypeCode is Object, which would otherwise map
			// to DbType.Object.
			if (t==typeof(System.TimeSpan))
				return DbType.Time;
			switch (Type.GetTypeCode (t))
			{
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
			default:
				// Char and any other unlisted TypeCode throw.
				throw new SystemException (ErrorFactory.c ("Invalid data type",new object[0]));
			}
		}

		public static int BehaviorToInt (CommandBehavior b)
		{
			return (int)b;
		}

		public static DbType ToDbTypeFromCode(int t) {
			switch (t) {
				case 3: {
					return DbType.Boolean;
				}
				case 7: {
					return DbType.Decimal;
				}
				case 8:
				case 15: {
					return DbType.Double;
				}
				case 2:
				case 10: {
					return DbType.Int16;
				}
				case 11: {
					return DbType.Int32;
				}
				case 12: {
					return DbType.Int64;
				}
				case 5: {
					return DbType.Date;
				}
				case 6: {
					return DbType.DateTime;
				}
				case 17: {
					return DbType.Time;
				}
				case 1: {
					return DbType.Binary;
				}
				case 13: {
					return DbType.Object;
				}
				default: {
					return DbType.String;
				}
			}
		}
	}

	internal class SchemaBuilder
	{
		internal static string SchemaTableName = "SchemaTable";
	}
}
