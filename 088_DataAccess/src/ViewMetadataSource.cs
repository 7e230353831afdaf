namespace DataAccess {
    using EvdeFen.Sql;

    /// <summary>
    /// This class defines default behaviors for the user defined view sources.
    /// </summary>
    abstract class ViewMetadataSource {
        /// <summary>
        /// Schema type for tables.
        /// </summary>
        public static readonly string TablesTypeName = "TABLES";

        /// <summary>
        /// Schema type for views.
        /// </summary>
        public static readonly string ViewsTypeName = "VIEWS";

        /// <summary>
        /// It sets the view schema.
        /// </summary>
        public abstract void SetSchemaName(string viewSchema);

        /// <summary>
        /// It returns view names.
        /// Specify additional tables or views if required.
        /// </summary>
        /// <param name="schemaType">Schema type for <see cref="TablesTypeName"/> or <see cref="ViewsTypeName"/>.</param>
        /// <return>View names.</return>
        public abstract string[] GetViewNames(string schemaType);

        /// <summary>
        /// It returns a column array for the specified view's name.
        /// </summary>
        /// <param name="viewCatalog">View catalog.</param>
        /// <param name="viewSchema">View schema.</param>
        /// <param name="viewName">View name.</param>
        /// <return>Columns, return null when the the specified view is no a additional or an user defined view.</return>
        public abstract ColumnInfo[] GetViewColumns(string viewCatalog, string viewSchema, string viewName);

        /// <summary>
        /// It gets the query presentation for the specified table if the specified table
        /// is a defined view.
        /// </summary>
        /// <param name="table">Original table.</param>
        /// <param name="additionalStatement">true to match the view in any schema, false otherwise.</param>
        /// <return>Modified table or original table.</return>
        public abstract SqlTable RewriteTable(SqlTable table, bool additionalStatement);

        /// <summary>
        /// Whether the view is available.
        /// </summary>
        public abstract bool IsAvailable();

        /// <summary>
        /// Create a new view.
        /// </summary>
        /// <param name="viewName">View name.</param>
        /// <param name="viewQuery">View query.</param>
        /// <remarks>The query may be null in case the original query contains invalid query parts.</remarks>
        /// <return>true, if handled, otherwise false.</return>
        public abstract bool CreateView(string viewName, SqlQueryStatement viewQuery);

        /// <summary>
        /// Alter a view.
        /// </summary>
        /// <param name="viewName">View name.</param>
        /// <param name="viewQuery">View query.</param>
        /// <remarks>The query may be null in case the original query contains invalid query parts.</remarks>
        /// <return>true, if handled, otherwise false.</return>
        public abstract bool AlterView(string viewName, SqlQueryStatement viewQuery);

        /// <summary>
        /// Drop view.
        /// </summary>
        /// <param name="viewName">View name.</param>
        /// <return>true, if handled, otherwise false.</return>
        public abstract bool DropView(string viewName);
    }
}
