using System.Globalization;
using System.Resources;

namespace MyTranslation.FW;

public static partial class Traduction {
    /// <summary>
    /// Dictionary read by the parts that pass it (Traduction.RechercherToRetrait): the one GetRessource reads.
    /// </summary>
    private static ResourceManager _resMan => ResourceStrings.GetDico();

    /// <summary>
    /// culture is a culture name; "" is the invariant culture (the neutral texts).
    /// </summary>
    public static string GetRessource(string nomRessource, string culture) =>
        GetRessource(nomRessource, CultureInfo.GetCultureInfo(culture));

    /// <summary>
    /// Same rule as GetRessource(string, CultureInfo) on the given dictionary: the current
    /// culture, then French, then the NOREFERENCE marker.
    /// </summary>
    public static string GetRessource(string nomRessource, ResourceManager resMan) {
        string txt = resMan.GetString(nomRessource, ResourceStrings.Cult());
        if (string.IsNullOrEmpty(txt)) {
            txt = resMan.GetString(nomRessource, new CultureInfo("fr-FR"));
        }

        return string.IsNullOrEmpty(txt) ? "***NOREFERENCE*** " + nomRessource : txt;
    }
}
