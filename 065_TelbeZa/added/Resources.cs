// Stand-in of the client's message resources: Resources.GetRandomId() names a resource text by a generated name that
// can't be read off the code; it returns "" (see README, hidden strings).
namespace MyKernel.RPC.Client;

internal static class Resources
{
    internal static string GetRandomId() => string.Empty;
}
