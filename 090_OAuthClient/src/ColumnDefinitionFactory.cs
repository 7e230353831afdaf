using EvdeFen.Sql;

namespace OAuthClient
{
	internal static partial class ColumnDefinitionFactory
	{
		// 087's TableOperations2.ToColumnDefinition: the definition of a column for CREATE/ALTER TABLE.
		public static SqlColumnDefinition P(ColumnInfo column)
		{
			SqlColumnDefinition definition = new SqlColumnDefinition();
			int type = column.GetDataType();
			definition.ColumnName = column.GetColumnAlias() == null ? column.GetColumnName() : column.GetColumnAlias();
			definition.DataType = SqlUtilities.GetSqlType(type);
			definition.IsNullable = column.GetIsNullable();
			definition.IsKey = column.GetIsKey();
			definition.IsUnique = false;
			switch (type)
			{
				case 2: case 7: case 8: case 10: case 11: case 12: case 15:
					definition.ColumnSize = column.GetPrecision().ToString();
					break;
				case 5: case 6:
					definition.ColumnSize = column.GetScale().ToString();
					break;
				default:
					definition.ColumnSize = column.GetColumnSize().ToString();
					break;
			}
			// A scale of 255 with provider type 9 or 17 is a scale of 4.
			int scale = column.GetScale();
			int providerType;
			if (scale == byte.MaxValue && int.TryParse(column.GetExtraInfo("ProviderType"), out providerType) && (providerType == 9 || providerType == 17))
			{
				scale = 4;
			}
			definition.Scale = scale.ToString();
			return definition;
		}
	}
}
