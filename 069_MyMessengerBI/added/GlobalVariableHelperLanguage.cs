using System.Globalization;
using MyTranslation.FW;

namespace MyMessenger.BI.Languages
{
    /// <summary>
    /// Texts of the messenger read by their resource key (callers: DiffusionGroupe.Copy).
    /// </summary>
    public static class GlobalVariableHelperLanguage
    {
        /// <summary>The text of the key in the current interface culture (Traduction's rule).</summary>
        public static string Translate(string cle) => Traduction.GetRessource(cle, CultureInfo.CurrentUICulture);
    }
}
