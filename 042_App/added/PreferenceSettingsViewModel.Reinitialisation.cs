using System.Collections.ObjectModel;
using System.Linq;
using GalroVik.FW.Helper;
using MyData.RUI.MyPreference;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW.MyEnum;

internal sealed partial class PreferenceSettingsViewModel
{
    /// <summary>
    /// The screen goes back to the defaults of new preferences; its undo step writes them into the project's preferences.
    /// </summary>
    private void Reinitialiser() => Reinitialiser(new PreferenceData());

    /// <summary>
    /// Shows the given preferences; a question's choice is Aucune when unset, else Oui or Non.
    /// </summary>
    private void Reinitialiser(PreferenceData preference)
    {
        Langues ??= new ObservableCollection<EnumLanguePourFormule>(EnumHelper.GetValeurs<EnumLanguePourFormule>());
        IsProposerOuvrirExportZoom = preference.IsProposerOuvrirExportZoom;
        IsAffichageMultiRequete = preference.IsAffichageMultiRequete;
        IsRubanReduit = preference.IsRubanReduit;
        IsMessageSuppressionElement = preference.IsMessageSuppressionElement;
        LanguePourFormule = preference.LanguePourFormule;
        Choisir(ListeChoixIsConfirmationVoirValeurFiltre, preference.IsConfirmationVoirValeurFiltre);
        Choisir(ListeChoixIsMessageModificationDictionnaire, preference.IsMessageModificationDictionnaire);
        Choisir(ListeChoixIsMessageDescriptionAS400, preference.IsMessageDescriptionAS400);
    }

    private static void Choisir(ObservableCollection<NommableValeurTraduisibleVM<EnumChoixPreference>> liste, bool? valeur)
    {
        var choix = valeur switch { null => EnumChoixPreference.Aucune, true => EnumChoixPreference.Oui, false => EnumChoixPreference.Non };
        var item = liste.FirstOrDefault(c => c.Valeur == choix);
        if (item != null)
        {
            item.IsSelected = true;
        }
    }
}
