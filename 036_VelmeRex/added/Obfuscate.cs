namespace VelmeRex.Server.Classe
{
    /// <summary>
    /// The hider of the user-project cache's folder: its called signature only. The folder stays unreadable, so
    /// Decrypter answers an empty string and the cache file lies in the working folder.
    /// </summary>
    internal sealed class Obfuscate
    {
        public static void Complexe(out Obfuscate o) => o = new Obfuscate();

        public string Decrypter() => string.Empty;
    }
}
