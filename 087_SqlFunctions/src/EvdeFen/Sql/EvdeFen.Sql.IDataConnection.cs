using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SqlFunctions;
namespace EvdeFen.Sql
{
    /// <summary>
    /// The interface for all data connections.  It contains all the methods required to obtainrelational data from a source.
    /// </summary>
    public interface IDataConnection
    {
        /// <summary>
        /// Gets the current catalog (or database).  This corresponds to the CData.Sql.CatalogProperty of the connection, if set.
        /// </summary>
        /// <returns>The name of the current catalog.  Null if no valid catalog.</returns>
        string GetCatalogName();
        
        /// <summary>
        /// Gets the current schema.  This corresponds to CData.Sql.SchemaProperty on the connection, if set.
        /// </summary>
        /// <returns>The name of the current schema.  Null if no valid schema.</returns>
        string GetSchemaName();
        /// <summary>
        /// Returns a list of the names of connection properties.
        /// </summary>
        /// <returns>A List of strings that represent the names of the connection properties that are available as a part of the connection string.</returns>
        ItemList<string> ListConnectionPropertyNames();
        /// <summary>
        /// Retrieves a connection property.
        /// </summary>
        /// <param name="name">The <see cref="CData.Sql.IDataConnection.ListConnectionPropertyNames"/> full name of the property.</param>
        /// <returns>The value of the connection property.</returns>
        string GetConnectionProperty(string name);
        /// <summary>
        /// This method allows for setting a property of the connector dynamically by way of name and value.
        /// </summary>
        /// <param name="name">The <see cref="CData.Sql.IDataConnection.ListConnectionPropertyNames"/> full name of the property.</param>
        /// <param name="value">The value to be set for the property.</param>
        void SetConnectionProperty(string name, string value);
        /// <summary>
        /// Gets a list of catalogs, based on the calling connection.
        /// </summary>
        /// <returns>A list of strings representing the catalogs.</returns>
        CatalogInfo[] GetCatalogs();
        /// <summary>
        /// Gets a list of schema based on the given parameters.
        /// </summary>
        /// <param name="catalog">(Optional)</param>
        /// <returns>A list of SchemaInfo objects depending on the arguments.</returns>
        SchemaInfo[] GetSchemas(string catalog);
        /// <summary>
        /// Gets a list of tables based on the given parameters.
        /// </summary>
        /// <param name="catalog">(Optional)</param>
        /// <param name="schema">(Optional)</param>
        /// <param name="table">(Optional)</param>
        /// <returns>A list of TableInfo objects depending on the arguments.</returns>
        TableInfo[] GetTables(string catalog, string schema, string table);
        /// <summary>
        /// Gets a list of Views based on the given parameters.  Views are special purpose tables optimized for use by tools.
        /// </summary>
        /// <param name="catalog">(Optional)</param>
        /// <param name="schema">(Optional)</param>
        /// <param name="view">(Optional)</param>
        /// <returns>A list of TableInfo objects depending on the arguments.</returns>
        TableInfo[] GetViews(string catalog, string schema, string view);
        /// <summary>
        /// Gets a list of columns based on the given parameters.
        /// </summary>
        /// <param name="catalog">(Optional)</param>
        /// <param name="schema">(Optional)</param>
        /// <param name="table">(Optional)</param>
        /// <returns>A list of ColumnInfo objects depending on the arguments.</returns>
        ColumnInfo[] GetColumns(string catalog, string schema, string table);
        /// <summary>
        /// Gets a list of procedures based on the given parameters.
        /// </summary>
        /// <param name="catalog">(Optional)</param>
        /// <param name="schema">(Optional)</param>
        /// <param name="procedure">(Optional)</param>
        /// <returns>A list of SpInfo objects depending on the arguments.</returns>
        SpInfo[] GetProcedures(string catalog, string schema, string procedure);
        /// <summary>
        /// Gets a list of SpParameterInfo objects based on the call arguments.
        /// </summary>
        /// <param name="catalog">(Optional)</param>
        /// <param name="schema">(Optional)</param>
        /// <param name="procedure">(Optional)</param>
        /// <returns>SpParameterInfo objects for every parameter of the procedure.</returns>
        SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);
        /// <summary>
        /// DataConnections maintain a key/value type propety dictionary.  Clients can retrieve data source specific meta-information about the connection via this method.
        /// In the CData.Sql.DataConnectionExtension class there are a bunch of properties defined that clients may want to look at to determine capabilities of the data source and this driver.
        /// A sample client might call conn.GetDbOption(DbOptions.OptimizationEtc) where this method will utilize part of the property dictionary to cache information about such things as query optimization for known data sources and thus obviate the need to guess about the capabilities of the data source.
        /// </summary>
        /// <param name="option">The option to get the value of.</param>
        /// <returns>The object of the option specified.</returns>
        object GetDbOption(DbOptions option );
        /// <summary>
        /// Registers a function object that is used by the connection for resolution.
        /// </summary>
        /// <param name="function">A Function object to register.</param>
        void RegisterFunction(IFunction function);
        /// <summary>
        /// This is a method to obtain the <see cref="IFunctionResolver"/> during statement preparation.
        /// </summary>
        /// <param name="statement">The statement being prepared with the pseudo functions</param>
        /// <returns>Function resolver</returns>
        IFunctionResolver GetFunctionResolver( SqlStatement statement );
        /// <summary>
        /// This method retrieves a logger if enabled for this connection.
        /// Clients should check the null on the result of this method prior to calling it, to prevent <see cref="NullReferenceException"/>'s.
        /// </summary>
        /// <returns>An <see cref="ILogger"/> against which clients log.</returns>
        ILogger GetLogger();
    }
}
