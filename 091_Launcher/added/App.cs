using System;

namespace Launcher
{
    /// <summary>
    /// The Page program's settings that the deployment hands in: PublicKey, the key under which the preference
    /// store is encrypted, is read from the PAGE_PUBLIC_KEY environment variable (none: the product and the key's
    /// kind alone).
    /// </summary>
    internal static class App
    {
        internal static string PublicKey => Environment.GetEnvironmentVariable("PAGE_PUBLIC_KEY") ?? string.Empty;
    }
}
