using System.Globalization;
using MyTranslation.FW;

namespace App.Views;

/// <summary>
/// The editor's texts read by their resource name.
/// </summary>
internal static class Global
{
    /// <summary>The resource's text in the current language, the argument put in its place holder.</summary>
    internal static string T(string nomRessource, object argument) =>
        string.Format(Traduction.GetRessource(nomRessource, CultureInfo.CurrentUICulture), argument);
}
