namespace Sec.FW.Const
{
    /// <summary>
    /// The API keys, in clear text, that this program sends to the identity server (header x-api-key).
    /// None is shipped: a program that holds one adds it at its start.
    /// </summary>
    public static class ApiKeys
    {
        public static List<string> ClearTextApiKeys { get; } = new();
    }
}

// 009 Module imports this namespace without calling anything in it.
namespace Sec.FW.Const.Configuration
{
    internal static class NamespaceConfiguration { }
}
