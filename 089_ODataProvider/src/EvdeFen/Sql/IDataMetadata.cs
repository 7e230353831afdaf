namespace EvdeFen.Sql
{
    ///<summary>
    ///Interface to retrieve data source metadata for various database objects such as tables, views, stored procedures
    /// and functions, and their parameters. It also provides methods to get default catalog and schema name.
    ///@since 9.0.0
    ///</summary>
    public interface IDataMetadata
    {
        ///<summary>
        ///Return the column metadata for the specified catalog, schema and table.
        ///@since 9.0.0
        ///@param catalog
        ///           the catalog name of the table or null if not specified.
        ///@param schema
        ///           the schema name of the table or null if not specified.
        ///@param table
        ///           the name of the table.
        ///@throws System.Data.Common.DbException for any error from target data source.
        ///@return the list of ColumnInfo instances for all the columns.
        ///@since 9.0.0
        ColumnInfo[] GetColumnMetadata(string catalog, string schema, string table);
        ///<summary>
        ///Return the table metadata for the specified catalog, schema and table.
        ///@since 9.0.0
        ///@param catalog
        ///           the catalog name of the table or null if not specified.
        ///@param schema
        ///           the schema name of the table or null if not specified.
        ///@param table
        ///           the name of the base table.
        ///@throws System.Data.Common.DbException for any error from target data source.
        ///@return the list of TableInfo instances for all the tables.
        ///@since 9.0.0
        TableInfo[] GetTableMetadata(string catalog, string schema, string table);
        ///<summary>
        ///Return the view metadata for the specified catalog, schema and table.
        ///@since 9.0.0
        ///@param catalog
        ///           the catalog name of the view or null if not specified.
        ///@param schema
        ///           the schema name of the view or null if not specified.
        ///@param table
        ///           the name of the base table.
        ///@throws System.Data.Common.DbException for any error from target data source.
        ///@return the list of TableInfo instances for all the views.
        ///@since 9.0.0
        TableInfo[] GetViewMetadata(string catalog, string schema, string table);
        ///<summary>
        ///Return the procedure parameter metadata for the specified catalog, schema and procedure.
        ///@since 9.0.0
        ///@param catalog    the catalog name of the table or null if not specified.
        ///@param schema     the schema name of the table or null if not specified.
        ///@param procedure  the name of the procedure.
        ///@throws System.Data.Common.DbException for any error from target data source.
        ///@return the list of SPParameterInfo instances for all the procedures.
        ///@since 9.0.0
        SpParameterInfo[] GetProcedureParameterMetadata(string catalog, string schema, string procedure);
        ///<summary>
        ///Returns the default catalog name for this data source.
        ///@return default catalog name.
        ///@since 9.0.0
        string GetDefaultCatalog();
        ///<summary>
        ///Returns the default schema name for this data source.
        /// @return default schema name.
        ///@since 9.0.0
        ///</summary>
        string GetDefaultSchema();
    }
}
