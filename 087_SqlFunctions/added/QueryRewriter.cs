namespace SqlFunctions
{
	/// <summary>The query helpers of the driver, from their callers.</summary>
	internal static partial class QueryRewriter
	{
		/// <summary>How a mapped column's value is read: as text or as a typed value.</summary>
		public enum ColumnKind
		{
			STRING,
			VALUE
		}

		/// <summary>The execution mode of a command: its CommandBehavior flags.</summary>
		public static int ToExecutionMode(System.Data.CommandBehavior behavior)
		{
			return (int)behavior;
		}

		/// <summary>The DbType of a .NET value type.</summary>
		public static System.Data.DbType r(System.Type type)
		{
			switch (System.Type.GetTypeCode(type))
			{
				case System.TypeCode.Boolean: return System.Data.DbType.Boolean;
				case System.TypeCode.Byte: return System.Data.DbType.Byte;
				case System.TypeCode.SByte: return System.Data.DbType.SByte;
				case System.TypeCode.Int16: return System.Data.DbType.Int16;
				case System.TypeCode.UInt16: return System.Data.DbType.UInt16;
				case System.TypeCode.Int32: return System.Data.DbType.Int32;
				case System.TypeCode.UInt32: return System.Data.DbType.UInt32;
				case System.TypeCode.Int64: return System.Data.DbType.Int64;
				case System.TypeCode.UInt64: return System.Data.DbType.UInt64;
				case System.TypeCode.Single: return System.Data.DbType.Single;
				case System.TypeCode.Double: return System.Data.DbType.Double;
				case System.TypeCode.Decimal: return System.Data.DbType.Decimal;
				case System.TypeCode.DateTime: return System.Data.DbType.DateTime;
				case System.TypeCode.String: return System.Data.DbType.String;
			}
			if (type == typeof(byte[]))
			{
				return System.Data.DbType.Binary;
			}
			if (type == typeof(System.Guid))
			{
				return System.Data.DbType.Guid;
			}
			if (type == typeof(System.DateTimeOffset))
			{
				return System.Data.DbType.DateTimeOffset;
			}
			if (type == typeof(System.TimeSpan))
			{
				return System.Data.DbType.Time;
			}
			return System.Data.DbType.Object;
		}
	}
}
