namespace EvdeFen.Sql
{
	public partial class SqlColumnDefinition
	{
		/// <summary>The collation written after the type (SQLite keys take NOCASE); none when empty.</summary>
		public string COLLATE;

		/// <summary>The type as the source names it, beside DataType, the engine's name of it.</summary>
		public string ProviderDataType;

		/// <summary>The type under the script engine's names that SqlMetadataHelpers.TypeNameToCode reads: the character and
		/// text types are "string", BIT is "bool", a type that has no such name keeps its own.</summary>
		public string GetDataTypeAsMIRORELType()
		{
			string t = DataType == null ? null : DataType.Trim().ToLowerInvariant();
			switch (t)
			{
				case "char":
				case "nchar":
				case "varchar":
				case "nvarchar":
				case "varchar2":
				case "nvarchar2":
				case "text":
				case "ntext":
				case "clob":
				case "longvarchar":
					return "string";
				case "bit":
					return "bool";
				default:
					return DataType;
			}
		}
	}
}
