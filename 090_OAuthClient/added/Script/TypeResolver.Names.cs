namespace OAuthClient
{
	// TypeResolver (src/TypeResolver.cs) implements IRunTypeResolver under its own names.
	internal sealed partial class TypeResolver { ResolvedType IRunTypeResolver.hv(string name, int kind) { return this.Lookup(name, kind); } void IRunTypeResolver.KQ(string library, string ns, string prefix) { this.OnDefine(library, ns, prefix); } }
}
