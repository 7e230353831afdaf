using System;
using System.Data;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// A result that stands for another (ResultSetReader2.Read: when its current result Y() tells a count of affected
	/// rows, the reader moves on to the next result first; 087's twin reads MultipleResultSet.GetCurrentResultSet there);
	/// 088's twin MultipleResultSet2 gives its current result.
	/// </summary>
	internal interface IResultSetSource
	{
		IResultSet Y();
	}

	internal partial class MultipleResultSet2 : IResultSetSource
	{
		public IResultSet Y() { return current; }
	}

	/// <summary>
	/// ResultSetReader2's schema table (R), value forms (S a date or timestamp, T a GUID, V a time) and field types (M),
	/// following their readable twins in 090, OdbcProviderServices' BuildColumnsTable, ToDateTime, ToGuid,
	/// ToTimeSpan and MapToClrType, which 087's ResultSetReader calls at the same places (DataTypeSizing j, gM, gK, gx, gh).
	/// </summary>
	internal static partial class ColumnSizing
	{
		private static readonly string[] SchemaColumns = { "Id", "ColumnName", "ColumnOrdinal", "Ordinal", "TableName", "BaseServerName",
			"BaseSchemaName", "BaseCatalogName", "BaseTableName", "BaseColumnName", "IsDBGenerated", "ColumnSize", "IsLong", "IsKey",
			"IsRowVersion", "SystemDataType", "DataType", "IsNullable", "IsExpression", "IsHidden", "IsReadOnly", "Description",
			"IsAutoIncrement", "IsUnique", "NonVersionedProviderType", "AllowDBNull", "ProviderType", "NumericScale",
			"NumericPrecision", "CompactDataType", "ORDINAL_POSITION", "TABLE_NAME", "COLUMN_NAME" };

		/// <summary>The type code of each schema column (16 text, 11 int, 3 bool, 1001 a Type).</summary>
		private static readonly int[] SchemaTypes = { 16, 16, 11, 11, 16, 16, 16, 16, 16, 16, 3, 11, 3, 3, 3, 1001, 1001, 3, 3, 3, 3, 16,
			3, 3, 11, 3, 11, 11, 11, 16, 11, 16, 16 };

		/// <summary>One row a column; without key info (CommandBehavior SchemaOnly or KeyInfo) IsKey is DBNull and IsUnique false.</summary>
		public static DataTable R(ColumnInfo[] columns, string tableName, bool includeKeyInfo)
		{
			DataTable table = new DataTable();
			table.TableName = tableName;
			if (columns == null)
			{
				return table;
			}
			for (int k = 0; k < SchemaColumns.Length; k++)
			{
				table.Columns.Add(SchemaColumns[k], M(SchemaTypes[k], false));
			}
			foreach (ColumnInfo c in columns)
			{
				bool unsigned = StringUtil.Id(c.GetExtraInfo("IsUnsigned"), false);
				Type type = M(c.GetDataType(), unsigned);
				string table2 = string.IsNullOrEmpty(c.GetTableAlias()) ? c.GetTableName() : c.GetTableAlias();
				string name = string.IsNullOrEmpty(c.GetColumnAlias()) ? c.GetColumnName() : c.GetColumnAlias();
				table.Rows.Add("[" + table2 + "][" + name + "]", c.GetColumnAlias(), c.GetOrdinal(), c.GetOrdinal(), c.GetTableAlias(), "",
					c.GetSchemaName(), c.GetCatalogName(), c.GetTableName(), c.GetColumnName(), c.GetIsDbGenerated(), c.GetColumnSize(), false,
					includeKeyInfo ? (object)c.GetIsKey() : DBNull.Value, false, type, type, c.GetIsNullable(), false, c.GetIsHidden(),
					c.GetIsReadonly(), c.GetDescription(), c.GetIsAutoIncrement(), includeKeyInfo && c.GetIsKey(), c.GetDataType(),
					c.GetIsNullable(), StringUtil.Kh(c.GetExtraInfo("ProviderType"), c.GetDataType()), c.GetScale(), c.GetPrecision(),
					c.GetDataType().ToString(), c.GetOrdinal() + 1, c.GetTableAlias(), c.GetColumnAlias());
			}
			return table;
		}

		/// <summary>The .NET type of a type code; the unsigned flag picks byte, ushort, uint, ulong for 2, 10, 11, 12.</summary>
		public static Type M(int dataType, bool isUnsigned)
		{
			switch (dataType)
			{
				case -99: return typeof(object);
				case 1: return typeof(byte[]);
				case 2: return isUnsigned ? typeof(byte) : typeof(sbyte);
				case 3: return typeof(bool);
				case 5:
				case 6: return typeof(DateTime);
				case 7:
				case 21: return typeof(decimal);
				case 8: return typeof(double);
				case 9: return typeof(Guid);
				case 10: return isUnsigned ? typeof(ushort) : typeof(short);
				case 11: return isUnsigned ? typeof(uint) : typeof(int);
				case 12: return isUnsigned ? typeof(ulong) : typeof(long);
				case 15: return typeof(float);
				case 16:
				case 23: return typeof(string);
				case 17: return typeof(TimeSpan);
				case 1001: return typeof(Type);
				default: throw new SystemException(ErrorFactory.a("Invalid data type", new object[0]));
			}
		}

		/// <summary>A date value as a DateTime (the engine's DateTimeValue of unspecified kind as local time); any other value gives tick 0.</summary>
		public static object S(object value)
		{
			if (value is DateTimeValue)
			{
				DateTime date = ((DateTimeValue)value).iN();
				return date.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(date, DateTimeKind.Local) : date;
			}
			return value is DateTime ? value : new DateTime(0L);
		}

		/// <summary>A GUID from a GUID, its 16 bytes (the first three fields big-endian) or its text; anything else is the empty GUID.</summary>
		public static object T(object value)
		{
			byte[] b = value as byte[];
			if (b != null && b.Length == 16)
			{
				byte[] rest = new byte[8];
				Array.Copy(b, 8, rest, 0, 8);
				return new Guid((b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3], (short)((b[4] << 8) | b[5]), (short)((b[6] << 8) | b[7]), rest);
			}
			return value is Guid ? value : value is string ? new Guid((string)value) : Guid.Empty;
		}

		/// <summary>A time value as a TimeSpan: a date's time of day, a DateTimeValue's ticks since 1970, a TimeValue's own; anything else is zero.</summary>
		public static object V(object value)
		{
			if (value is DateTimeValue)
			{
				return new TimeSpan(((DateTimeValue)value).iN().Ticks - 621355968000000000L);
			}
			if (value is TimeValue)
			{
				return ((TimeValue)value).ToTimeSpan();
			}
			return value is TimeSpan ? value : value is DateTime ? ((DateTime)value).TimeOfDay : TimeSpan.Zero;
		}
	}
}
