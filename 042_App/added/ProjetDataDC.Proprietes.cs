using System.Linq;
using App.Views;
using GalroVik.RUI.Vue;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;

namespace MyData.RUI.VueModele;

/// <summary>
/// The properties of the selected items, and the project's first obsolete element.
/// </summary>
public sealed partial class ProjetDataDC
{
    /// <summary>
    /// A selected connection opens its editor; selected models open their properties (name, description, the ETL's
    /// load and destination).
    /// </summary>
    private void OuvrirConfigurationFichierVM(bool forceAlterationModele)
    {
        if (SelectedItemProjet is ConnexionItemVM connexion)
        {
            connexionEditor = new ConnexionEditorVM(false, connexion, connexion.Parent, connexion, GetUndoRedoManager(), this);
            WindowManager.ShowWindow(new ConnexionBaseDeDonneeWindow(connexionEditor), connexionEditor, true, true);
            connexionEditor = null;
            return;
        }

        if (GetSelectedItemsProjet().OfType<ItemModeleDataVM>().Any())
            CmdProprieteModele();
    }

    /// <summary>The first model, or field of a model, that is marked obsolete; none when the project holds none.</summary>
    private IElementObsolete GetPremierElementObsolete()
    {
        foreach (Modele modele in ObjetBinded.GetModeles())
        {
            if (modele.Obsolescence?.IsObsolete == true)
                return modele;
            if (ChampHelper.EnumererArbreChamp(modele.ChampDestinations).OfType<Champ>().FirstOrDefault(c => c.Obsolescence?.IsObsolete == true) is { } champ)
                return champ;
        }

        return null;
    }
}
