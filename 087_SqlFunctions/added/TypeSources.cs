using System;

namespace SqlFunctions
{
	/// <summary>A source of the script types of a library (an assembly of connectors): finds a type by name and kind,
	/// and loads further libraries by name. Callers of the import resolvers name FindType KI.</summary>
	internal interface ConfigurationSource
	{
		TypeReference FindType(string name, int kind);

		ConfigurationSource LoadAssembly(string name);

		TypeReference KI(string name, int kind) { return this.FindType(name, kind); }
	}

	/// <summary>A resolver of the CLR type of an operation by its name (the core operations, the data source's own).
	/// Callers of the import resolvers name ResolveType BJ.</summary>
	internal partial interface DataSource
	{
		Type ResolveType(string name);

		Type BJ(string name) { return this.ResolveType(name); }
	}
}
