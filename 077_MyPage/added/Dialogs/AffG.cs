using System.Globalization;
using MyTranslation.FW;

namespace Dialogs;

/// <summary>Texts of the models-used window: the folder label is Traduction's, the model-folder label is read by its name in the translation resources.</summary>
internal static class AffG
{
    internal static string rs_Dossier => Traduction.rs_Dossier;

    internal static string ot_DossierDeModele => Traduction.GetRessource(nameof(ot_DossierDeModele), CultureInfo.CurrentUICulture);
}
