namespace DataAccess {
    /// <summary>Provides methods for creating virtual result sets for such things as show dbschemas.</summary>
    internal class TypeInfoResultBuilder {
        public static TypeInfoColumn[] TypeInfoColumns;

        static TypeInfoResultBuilder() {
            // Each entry is a column name, a size of 255 and a type code; the codes are passed
            // through as given.
            TypeInfoColumns = new TypeInfoColumn[]{new TypeInfoColumn("TypeName", 255, 16), new TypeInfoColumn("ProviderDbType", 255, 11), new TypeInfoColumn("ColumnSize", 255, 11), new TypeInfoColumn("CreateFormat", 255, 16), new TypeInfoColumn("CreateParameters", 255, 16), new TypeInfoColumn("DataType", 255, 16), new TypeInfoColumn("IsFixedLength", 255, 3), new TypeInfoColumn("IsFixedPrecisionScale", 255, 3), new TypeInfoColumn("MaximumScale", 255, 11), new TypeInfoColumn("MinimumScale", 255, 11)};
        }

        /// <summary>Converts the given columns and data to an IResultSet</summary>
        /// <param name="columns">Column metadata</param>
        /// <param name="data">Column data</param>
        /// <returns>An IResultSet derived from the columns and data</returns>
        public static EvdeFen.Sql.IResultSet BuildTypeInfoResultSet(TypeInfoColumn[] columns, ObjectList data) {
            // One metadata entry per column, with a size of 2000 passed regardless of the column's
            // own size.
            EvdeFen.Sql.MetaInfo[] metadata = new EvdeFen.Sql.MetaInfo[columns.Length];
            for (int i = 0; i < columns.Length; i++) {
                ItemList2<string> extraInfo = new ItemList2<string>();
                extraInfo.Add("SystemDataType");
                extraInfo.Add(RealDbDataAccess.GetTypeNameForCode(columns[i].ProviderDbType));
                metadata[i] = new EvdeFen.Sql.MetaInfo(-1, "", "", "", "", columns[i].TypeName, columns[i].TypeName, columns[i].ProviderDbType, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, extraInfo);
            }
            EvdeFen.Sql.ColumnInfo[] columnInfos = metadata;
            InMemoryResultSet2 result = new InMemoryResultSet2(columnInfos);
            // Every element of data must be an ObjectList, one per row, or the cast throws.
            foreach (object row in data) {
                result.AddRow(((ObjectList)row).ToArray());
            }
            return result;
        }

        /// <summary>Initializes a new instance of the class.</summary>
        public TypeInfoResultBuilder() {
        }
    }
}
