namespace DataAccess {
    /// <summary>Describes a column of the type information result set.</summary>
    internal class TypeInfoColumn {
        /// <summary>
        /// ColumnSize is stored but the result builder shown does not read it.
        /// </summary>
        public string TypeName;
        public int ColumnSize;
        public int ProviderDbType;

        public TypeInfoColumn(string typeName, int columnSize, int providerDbType) {
            TypeName = typeName;
            ColumnSize = columnSize;
            this.ProviderDbType = providerDbType;
        }
    }
}
