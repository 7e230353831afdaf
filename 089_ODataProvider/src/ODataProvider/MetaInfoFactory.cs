/*
 * Builds an in-memory result set from column definitions and row lists; TypeInfoColumns supplies a
 * ready column layout for type-information results.
 */
namespace ODataProvider
{
    internal class MetaInfoFactory
    {
        public MetaInfoFactory()
        {
        }

        public static EvdeFen.Sql.IResultSet CreateResultSet(ColumnDefinition[] columns, ObjectList rows)
        {
            EvdeFen.Sql.MetaInfo[] array = new EvdeFen.Sql.MetaInfo[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                ItemList2<string> specialAttributes = new ItemList2<string>();
                specialAttributes.Add("SystemDataType");
                // Each column carries a SystemDataType attribute followed by the type name that
                // ChangeCaptureAccess derives from its provider type.
                specialAttributes.Add(ChangeCaptureAccess.GetTypeName(columns[i].ProviderType));
                // Name fills both name slots; the definition's Size is not read, and the other
                // MetaInfo arguments are fixed.
                array[i] = new EvdeFen.Sql.MetaInfo(-1, "", "", "", "", columns[i].Name, columns[i].Name, columns[i].ProviderType, 0, 2000, 0, 0, false,
                    false, false, true, true, false, false, null, null, specialAttributes);
            }
            EvdeFen.Sql.ColumnInfo[] columnInfos = array;
            InMemoryResultSet resultSet = new InMemoryResultSet(columnInfos);
            // Every element of rows must be an ObjectList or the cast throws; rows are added in
            // enumeration order.
            foreach (object obj in rows)
            {
                resultSet.AddRow(((ObjectList)obj).ToArray());
            }

            return resultSet;
        }

        /// <summary>
        /// Ten column definitions, meant to be passed as the columns argument of CreateResultSet.
        /// </summary>
        public static ColumnDefinition[] TypeInfoColumns = new ColumnDefinition[]
        {
            new ColumnDefinition("TypeName", 255, 16),
            new ColumnDefinition("ProviderDbType", 255, 11),
            new ColumnDefinition("ColumnSize", 255, 11),
            new ColumnDefinition("CreateFormat", 255, 16),
            new ColumnDefinition("CreateParameters", 255, 16),
            new ColumnDefinition("DataType", 255, 16),
            new ColumnDefinition("IsFixedLength", 255, 3),
            new ColumnDefinition("IsFixedPrecisionScale", 255, 3),
            new ColumnDefinition("MaximumScale", 255, 11),
            new ColumnDefinition("MinimumScale", 255, 11)
        };
    }
}
