// Stand-ins for the hidden-string and hidden-call helpers that the first commit's files call
// (StringLookup.anc, DynamicInvoker.U().bzw, ByteLiteral<T>). They are not in the snapshot and are
// not rebuilt: each has the called signature only and returns the default value. What they leave
// unreadable is listed in the README (MyDES, MyRijndael, VerrouHelperV5, the ToString texts).

internal static class StringLookup
{
    internal static string anc(int id) => string.Empty;
}

internal sealed class DynamicInvoker
{
    internal static DynamicInvoker U() => new DynamicInvoker();

    internal static object aje() => default;

    internal object bzw(object cible, string nom, object[] arguments) => default;
}

internal sealed class ByteLiteral<T>
{
    internal ByteLiteral(string valeur)
    {
    }
}
