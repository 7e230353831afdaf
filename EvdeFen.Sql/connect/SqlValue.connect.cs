using System.Data;

namespace EvdeFen.Sql
{
	public partial class SqlValue
	{
		/// <summary>The value's type as the System.Data.DbType code that 087 sizes columns by (a number by its CLR type).</summary>
		public int GetDataType()
		{
			switch (GetValueType())
			{
				case SqlValueType.BOOLEAN: return (int)DbType.Boolean;
				case SqlValueType.DOUBLE: return (int)DbType.Double;
				case SqlValueType.DATETIME: return (int)DbType.DateTime;
				case SqlValueType.BINARY: return (int)DbType.Binary;
				case SqlValueType.NUMBER:
					object v = GetValue();
					return v is int || v is short || v is byte ? (int)DbType.Int32 : v is long ? (int)DbType.Int64 : v is double || v is float ? (int)DbType.Double : (int)DbType.Decimal;
			}
			return (int)DbType.String;
		}

		/// <summary>A value whose type 087 gives as a System.Data.DbType code (the column and parameter types).</summary>
		public SqlValue(int dataType, object value, SourceDataTimeFormats formats) : this(FromDbType(dataType), value, formats) { }

		/// <summary>The kind of constant that a DbType code holds.</summary>
		public static SqlValueType FromDbType(int dataType)
		{
			switch ((DbType)dataType)
			{
				case DbType.AnsiString:
				case DbType.AnsiStringFixedLength:
				case DbType.String:
				case DbType.StringFixedLength:
				case DbType.Guid:
				case DbType.Xml:
					return SqlValueType.STRING;
				case DbType.Boolean:
					return SqlValueType.BOOLEAN;
				case DbType.Byte:
				case DbType.SByte:
				case DbType.Int16:
				case DbType.Int32:
				case DbType.Int64:
				case DbType.UInt16:
				case DbType.UInt32:
				case DbType.UInt64:
				case DbType.Decimal:
				case DbType.Currency:
				case DbType.VarNumeric:
					return SqlValueType.NUMBER;
				case DbType.Double:
				case DbType.Single:
					return SqlValueType.DOUBLE;
				case DbType.Date:
				case DbType.DateTime:
				case DbType.DateTime2:
				case DbType.DateTimeOffset:
				case DbType.Time:
					return SqlValueType.DATETIME;
				case DbType.Binary:
					return SqlValueType.BINARY;
				default:
					return SqlValueType.UNKNOWN;
			}
		}
	}
}
