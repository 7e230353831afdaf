namespace MyFile.Data
{
    /// <summary>
    /// The hider of the user-project cache's folder: its called signature only. Decrypter gives an
    /// empty text, so the store's file lies in the working folder.
    /// </summary>
    internal sealed class Obfuscate
    {
        internal static void Complexe(out Obfuscate o) => o = new Obfuscate();

        internal string Decrypter() => string.Empty;
    }
}
