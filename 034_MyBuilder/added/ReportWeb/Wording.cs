using System.Globalization;
using MyTranslation.FW;

/// <summary>
/// The screens' texts read by key: each WORDINGRUI key is the name of its text in the translation
/// resources, in the language the application runs in.
/// </summary>
internal static class Wording
{
    internal static string GetWording(WORDINGRUI cle) => Traduction.GetRessource(cle.ToString(), CultureInfo.CurrentUICulture);
}

internal enum WORDINGRUI
{
    /// <summary>A command line whose options cannot be applied.</summary>
    TECHNIQUE_SYNTAXE_PARAMETRE,
}
