using System.Data.SqlTypes;
using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// Table and key column information.
	/// </summary>
	internal class TableKeyInfo 
	{
		/// <summary>
		/// This is a holder with no validation. Every field starts as false or null until it is
		/// set.
		/// </summary>
		private bool isEnabled;
		private string name;
		private string catalogName;
		private string schemaName;
		private string[] columnNames;
		private string[] keyColumnNames;

		/// <summary>
		/// Return whether enabled.
		/// </summary>
		/// <returns>Whether enabled</returns>
		public bool GetIsEnabled()
		{
			return this.isEnabled;
		}

		/// <summary>
		/// Return the name.
		/// </summary>
		/// <returns>Name</returns>
		public string GetName()
		{
			return this.name;
		}

		/// <summary>
		/// Return the catalog name.
		/// </summary>
		/// <returns>Catalog name</returns>
		public string GetCatalogName()
		{
			return this.catalogName;
		}

		/// <summary>
		/// Return the schema name.
		/// </summary>
		/// <returns>Schema name</returns>
		public string GetSchemaName()
		{
			return this.schemaName;
		}

		/// <summary>
		/// Return the column names.
		/// </summary>
		/// <returns>Column names</returns>
		public string[] GetColumnNames()
		{
			// Returns the stored array itself, so later changes by the caller are visible through
			// this object.
			return this.columnNames;
		}

		/// <summary>
		/// Return the key column names.
		/// </summary>
		/// <returns>Key column names</returns>
		public string[] GetKeyColumnNames()
		{
			return this.keyColumnNames;
		}

		/// <summary>
		/// Set whether enabled.
		/// </summary>
		/// <param name="p"></param>
		public void SetIsEnabled(bool p)
		{
			this.isEnabled = p;
		}

		/// <summary>
		/// Set the name.
		/// </summary>
		/// <param name="p"></param>
		public void SetName(string p)
		{
			this.name = p;
		}

		/// <summary>
		/// Set the catalog name.
		/// </summary>
		/// <param name="value"></param>
		public void SetCatalogName(string value)
		{
			this.catalogName = value;
		}

		/// <summary>
		/// Set the schema name.
		/// </summary>
		/// <param name="value"></param>
		public void SetSchemaName(string value)
		{
			this.schemaName = value;
		}

		/// <summary>
		/// Set the column names.
		/// </summary>
		/// <param name="p"></param>
		public void SetColumnNames(string[] p)
		{
			// Stores the array by reference without copying it. There is no null or length check,
			// and key names are not checked against column names.
			this.columnNames = p;
		}

		/// <summary>
		/// Set the key column names.
		/// </summary>
		/// <param name="p"></param>
		public void SetKeyColumnNames(string[] p)
		{
			// The key names are kept independent of SetColumnNames, so the two arrays can
			// disagree.
			this.keyColumnNames = p;
		}
	}
}
