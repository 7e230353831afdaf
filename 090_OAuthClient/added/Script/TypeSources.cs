namespace OAuthClient
{
	/// <summary>The source of types by name that TypeResolver asks first (zQ: the type of a name, null when it holds none), and that a bus context keeps as its settings.</summary>
	internal interface ITypeSource
	{
		System.Type zQ(string name);
	}

	/// <summary>The lookup that TypeResolver falls back on: the type of a name and kind.</summary>
	internal interface ITypeLookup
	{
		ResolvedType hA(string name, int kind);
	}
}
