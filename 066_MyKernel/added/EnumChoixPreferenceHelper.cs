using MyTranslation.FW;

namespace MyKernel.RUI.VueModele.MyEnum;

public static class EnumChoixPreferenceHelper
{
    /// <summary>The choice's label: the translation of its name, as the preference windows show it.</summary>
    public static string GetLibelle(this EnumChoixPreference choix) => Traduction.GetRessource(choix.ToString(), System.Globalization.CultureInfo.CurrentUICulture);
}
