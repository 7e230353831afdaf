namespace OAuthClient
{
	// TypeResolver (src/TypeResolver.cs) implements bQL under its own names.
	internal sealed partial class TypeResolver { bQA bQL.hv(string name, int kind) { return this.Lookup(name, kind); } void bQL.KQ(string library, string ns, string prefix) { this.OnDefine(library, ns, prefix); } }
}
