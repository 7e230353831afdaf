using System;

namespace SqlFunctions
{
	/// <summary>A source of the script types of a library (an assembly of connectors): finds a type by name and kind,
	/// and loads further libraries by name.</summary>
	internal interface ConfigurationSource
	{
		TypeReference FindType(string name, int kind);

		ConfigurationSource LoadAssembly(string name);
	}

	/// <summary>A resolver of the CLR type of an operation by its name (the core operations, the data source's own).</summary>
	internal partial interface DataSource
	{
		Type ResolveType(string name);
	}
}
