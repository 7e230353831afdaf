/*
 * Builds an in-memory result set describing provider data types. CreateResultSet turns each
 * TypeColumnSpec into a column description and copies each row list into a MetadataResultSet2.
 */
using EvdeFen.Sql;
using SqlFunctions;

namespace SqlFunctions
{
internal class MetaInfoBuilder
{
	/// <summary>
	/// Ten type-metadata columns. The third constructor argument, stored as ColumnSize, is what
	/// CreateResultSet passes to GetTypeNameByCode.
	/// </summary>
	public static TypeColumnSpec[] MetaDataColumns = new TypeColumnSpec[10]
	{
		new TypeColumnSpec("TypeName", 255, 16),
		new TypeColumnSpec("ProviderDbType", 255, 11),
		new TypeColumnSpec("ColumnSize", 255, 11),
		new TypeColumnSpec("CreateFormat", 255, 16),
		new TypeColumnSpec("CreateParameters", 255, 16),
		new TypeColumnSpec("DataType", 255, 16),
		new TypeColumnSpec("IsFixedLength", 255, 3),
		new TypeColumnSpec("IsFixedPrecisionScale", 255, 3),
		new TypeColumnSpec("MaximumScale", 255, 11),
		new TypeColumnSpec("MinimumScale", 255, 11)
	};

	public static IResultSet CreateResultSet(TypeColumnSpec[] specs, ObjectList rows)
	{
		MetaInfo[] array = new MetaInfo[specs.Length];
		for (int i = 0; i < specs.Length; i++)
		{
			ItemList<string> extraInfo = new ItemList<string>();
			extraInfo.Add("SystemDataType");
			extraInfo.Add(RealDbDataAccessBase.GetTypeNameByCode(specs[i].ColumnSize));
			array[i] = new MetaInfo(-1, "", "", "", "", specs[i].TypeName, specs[i].TypeName, specs[i].ColumnSize, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, extraInfo);
		}
		ColumnInfo[] schema = array;
		MetadataResultSet2 resultSet = new MetadataResultSet2(schema);
		// Each item must be an ObjectList, whose values become one row in the given order.
		foreach (object item in rows)
		{
			resultSet.AddRow(((ObjectList)item).ToArray());
		}
		return resultSet;
	}
}
}
