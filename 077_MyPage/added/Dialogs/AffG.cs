using System.Globalization;
using MyTranslation.FW;

namespace Dialogs;

/// <summary>Texts of the models-used window, read by their names in the translation resources.</summary>
internal static class AffG
{
    internal static string rs_Dossier => Traduction.GetRessource(nameof(rs_Dossier), CultureInfo.CurrentUICulture);

    internal static string ot_DossierDeModele => Traduction.GetRessource(nameof(ot_DossierDeModele), CultureInfo.CurrentUICulture);
}
