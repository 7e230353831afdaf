using MyTranslation.FW;

/// <summary>
/// Keys of the texts that the report panels' selectors are named with.
/// </summary>
internal enum KeyResources
{
    SélectionDesFeuillesDétailséventuelles
}

/// <summary>
/// The name of a selector, read in the resources under its key.
/// </summary>
internal static class SelecteurHelper
{
    internal static string GetMessage(int cle) => Traduction.GetString(((KeyResources)cle).ToString());
}
