using System;
namespace EvdeFen.Sql
{
	/// <summary>
	/// DataMetadata is an interface provided by a Connection Object so other objects can utilize connection
	/// metadata.
	/// </summary>
	public interface IDataMetadata
	{
		/// <summary>
		/// Retrieves the Metadata for the specified columns.  This is equivilent to calling GetColumns 
		/// but provides a hook into alternative data sources containing metadata specific information
		/// such as the Sys* tables for the CDATAConnection.
		/// </summary>
		/// <returns>Column information for the metadata being requested by the client.</returns>
		/// <param name="catalog">Catalog (or null for no specific value)</param>
		/// <param name="schema">Schema (or null for no specific value)</param>
		/// <param name="table">table (or null for no specific value)</param>
		ColumnInfo[] GetColumnMetadata(string catalog, string schema, string table);
		/// <summary>
		/// Retrieves the Metadata for the specified tables.  This is equivilent to calling GetTables 
		/// but provides a hook into alternative data sources containing metadata specific information
		/// such as the Sys* tables for the CDATAConnection.
		/// </summary>
		/// <returns>Table information for the metadata being requested by the client.</returns>
		/// <param name="catalog">Catalog (or null for no specific value)</param>
		/// <param name="schema">Schema (or null for no specific value)</param>
		/// <param name="table">table (or null for no specific value)</param>
		TableInfo[] GetTableMetadata(string catalog, string schema, string table);
		/// <summary>
		/// Retrieves the Metadata for the specified views.  This is equivilent to calling GetViews 
		/// but provides a hook into alternative data sources containing metadata specific information
		/// such as the Sys* tables for the CDATAConnection.
		/// </summary>
		/// <returns>Table information for the metadata being requested by the client.</returns>
		/// <param name="catalog">Catalog (or null for no specific value)</param>
		/// <param name="schema">Schema (or null for no specific value)</param>
		/// <param name="table">table (or null for no specific value)</param>
		TableInfo[] GetViewMetadata(string catalog, string schema, string table);
	}
}
