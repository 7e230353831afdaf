using System.Collections.Generic;
namespace System.Data.CData.Connect
{
	/// <summary>
	/// Provides schema definitions by name.
	/// </summary>
	public interface ISchemaDefinition
	{
		/// <summary>
		/// Lists the names of the available schemas.
		/// </summary>
		List<string> ListSchemas();
		/// <summary>
		/// Gets the definition of the named schema.
		/// </summary>
		/// <param name="schemaName">Name of the schema</param>
		string GetSchema(string schemaName);
	}
}
