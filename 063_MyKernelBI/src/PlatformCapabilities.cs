using System;

/// <summary>
/// Detects capabilities of the operating system once.
/// </summary>
internal static partial class PlatformCapabilities
{
    /// <summary>
    /// Indicates whether the system is Windows NT 6.0 or later.
    /// </summary>
    private static readonly bool isWindowsNt6OrLater;

    private static readonly bool isSupported;

    static PlatformCapabilities()
    {
        OperatingSystem os = Environment.OSVersion;
        // Version 6.0 is the lowest version that counts, so 6.0 itself passes.
        isWindowsNt6OrLater = os.Platform == PlatformID.Win32NT && os.Version >= new Version(6, 0);

        // When CheckSupport throws, or CanCheckSupport is false, isSupported keeps its default of
        // false.
        if (CanCheckSupport())
        {
            try
            {
                isSupported = CheckSupport(os);
            }
            catch
            {
                isSupported = false;
            }
        }
    }
}
