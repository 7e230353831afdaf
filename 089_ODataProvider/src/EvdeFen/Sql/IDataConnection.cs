/*
 * Contract for a data connection. It offers named connection properties that can be listed, read
 * and set, and metadata lookups for catalogs, schemas, tables, views, columns and procedures.
 * Database options are read by DbOptions key. Functions are registered on the connection and a
 * resolver is obtained per SqlStatement, and the connection exposes its ILogger.
 */
using System;
using ODataProvider;

namespace EvdeFen.Sql
{
    public interface IDataConnection
    {
        String GetCatalogName();
        String GetSchemaName();
        ItemList2<string> ListConnectionPropertyNames();
        String GetConnectionProperty(String name);
        void SetConnectionProperty(String name, String value);
        CatalogInfo[] GetCatalogs();
        SchemaInfo[] GetSchemas(String catalog);
        TableInfo[] GetTables(String catalog, String schema, String table);
        TableInfo[] GetViews(String catalog, String schema, String view);
        ColumnInfo[] GetColumns(String catalog, String schema, String table);
        SpInfo[] GetProcedures(String catalog, String schema, String procedure);
        SpParameterInfo[] GetProcedureParameters(String catalog, String schema, String procedure);
        Object GetDbOption(DbOptions option);
        void RegisterFunction(IFunction function);
        IFunctionResolver GetFunctionResolver(SqlStatement statement);
        ILogger GetLogger();
    }
}
