using System;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions
{
	// ResultSetReader's schema table (j) and value forms (gM a date or timestamp, gx a time, gK a GUID), following their
	// readable twins in 090, OdbcProviderServices' BuildColumnsTable, ToDateTime, ToTimeSpan and ToGuid, which
	// 088's ResultSetReader2 reads at the same places (088's src/ColumnSizing.Reader.cs ports them too).
	internal static partial class DataTypeSizing
	{
		private static readonly string[] SchemaColumns = { "Id", "ColumnName", "ColumnOrdinal", "Ordinal", "TableName", "BaseServerName",
			"BaseSchemaName", "BaseCatalogName", "BaseTableName", "BaseColumnName", "IsDBGenerated", "ColumnSize", "IsLong", "IsKey",
			"IsRowVersion", "SystemDataType", "DataType", "IsNullable", "IsExpression", "IsHidden", "IsReadOnly", "Description",
			"IsAutoIncrement", "IsUnique", "NonVersionedProviderType", "AllowDBNull", "ProviderType", "NumericScale",
			"NumericPrecision", "CompactDataType", "ORDINAL_POSITION", "TABLE_NAME", "COLUMN_NAME" };

		/// <summary>The type code of each schema column (16 text, 11 int, 3 bool; SystemDataType and DataType hold a Type).</summary>
		private static readonly int[] SchemaTypes = { 16, 16, 11, 11, 16, 16, 16, 16, 16, 16, 3, 11, 3, 3, 3, 16, 16, 3, 3, 3, 3, 16,
			3, 3, 11, 3, 11, 11, 11, 16, 11, 16, 16 };

		/// <summary>One row a column; without key info (CommandBehavior SchemaOnly or KeyInfo) IsKey is DBNull and IsUnique false.</summary>
		public static DataTable j(ColumnInfo[] columns, string tableName, bool includeKeyInfo)
		{
			DataTable table = new DataTable();
			table.TableName = tableName;
			if (columns == null)
			{
				return table;
			}
			for (int i = 0; i < SchemaColumns.Length; i++)
			{
				bool isType = SchemaColumns[i] == "SystemDataType" || SchemaColumns[i] == "DataType";
				table.Columns.Add(SchemaColumns[i], isType ? typeof(Type) : gh(SchemaTypes[i]));
			}
			foreach (ColumnInfo column in columns)
			{
				DataRow row = table.NewRow();
				bool isUnsigned = StringUtil2.cS(column.GetExtraInfo("IsUnsigned"), false);
				row["Id"] = SqlMetadataHelpers.ColumnQualifiedName(column);
				row["ColumnName"] = column.GetColumnAlias();
				row["ColumnOrdinal"] = column.GetOrdinal();
				row["Ordinal"] = column.GetOrdinal();
				row["TableName"] = column.GetTableAlias();
				row["BaseServerName"] = "";
				row["BaseSchemaName"] = column.GetSchemaName();
				row["BaseCatalogName"] = column.GetCatalogName();
				row["BaseTableName"] = column.GetTableName();
				row["BaseColumnName"] = column.GetColumnName();
				row["IsDBGenerated"] = column.GetIsDbGenerated();
				row["ColumnSize"] = column.GetColumnSize();
				row["IsLong"] = "FALSE";
				row["IsKey"] = includeKeyInfo ? (object)column.GetIsKey() : DBNull.Value;
				row["IsRowVersion"] = "FALSE";
				row["SystemDataType"] = ClrType(column.GetDataType(), isUnsigned);
				row["DataType"] = ClrType(column.GetDataType(), isUnsigned);
				row["IsNullable"] = column.GetIsNullable();
				row["IsExpression"] = "FALSE";
				row["IsHidden"] = column.GetIsHidden();
				row["IsReadOnly"] = column.GetIsReadonly();
				row["Description"] = column.GetDescription();
				row["IsAutoIncrement"] = column.GetIsAutoIncrement();
				row["IsUnique"] = includeKeyInfo && column.GetIsKey();
				row["NonVersionedProviderType"] = column.GetDataType();
				row["AllowDBNull"] = column.GetIsNullable();
				// The ProviderType extra info when it is a number, else the column's own type code.
				int providerType;
				row["ProviderType"] = int.TryParse(column.GetExtraInfo("ProviderType"), out providerType) ? providerType : column.GetDataType();
				row["NumericScale"] = column.GetScale();
				row["NumericPrecision"] = column.GetPrecision();
				row["CompactDataType"] = column.GetDataType();
				row["ORDINAL_POSITION"] = column.GetOrdinal() + 1;
				row["TABLE_NAME"] = column.GetTableAlias();
				row["COLUMN_NAME"] = column.GetColumnAlias();
				table.Rows.Add(row);
			}
			return table;
		}

		/// <summary>The .NET type of a code (gh), unsigned for the integer codes of an unsigned column, signed for code 2 otherwise.</summary>
		private static Type ClrType(int dataType, bool isUnsigned)
		{
			switch (dataType)
			{
				case 2: return isUnsigned ? typeof(byte) : typeof(sbyte);
				case 10: return isUnsigned ? typeof(ushort) : typeof(short);
				case 11: return isUnsigned ? typeof(uint) : typeof(int);
				case 12: return isUnsigned ? typeof(ulong) : typeof(long);
				default: return gh(dataType);
			}
		}

		/// <summary>A date or timestamp as a DateTime (an unspecified kind taken as local); anything else is tick 0.</summary>
		public static object gM(object value)
		{
			if (value is DateValue)
			{
				DateTime date = ((DateValue)value).GetDateTime();
				return date.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(date, DateTimeKind.Local) : date;
			}
			return value is DateTime ? value : new DateTime(0L);
		}

		/// <summary>A time as a TimeSpan: a DateValue's ticks since 1970, a date's time of day; anything else is zero.</summary>
		public static object gx(object value)
		{
			if (value is DateValue)
			{
				return new TimeSpan(((DateValue)value).GetDateTime().Ticks - 621355968000000000L);
			}
			return value is TimeSpan ? value : value is DateTime ? ((DateTime)value).TimeOfDay : TimeSpan.Zero;
		}

		/// <summary>A GUID from a GUID, its 16 bytes (the first three fields big-endian) or its text; anything else is the empty GUID.</summary>
		public static object gK(object value)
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
	}
}
