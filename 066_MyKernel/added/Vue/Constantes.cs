namespace GalroVik.FW.Constantes
{
    /// <summary>
    /// The native window class of the splash screen, which MyMessageBox closes when it closes the secondary
    /// windows. Its text is in no part: the constant holds its own name.
    /// </summary>
    internal static class Constantes
    {
        public const string MACLASSEDUSPLASHSCREEN = nameof(MACLASSEDUSPLASHSCREEN);
    }
}
