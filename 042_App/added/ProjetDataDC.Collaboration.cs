using System.Linq;
using System.Threading.Tasks;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyPersistance.FW.Persistance.Classe;

namespace MyData.RUI.VueModele;

/// <summary>
/// What the project does when the server tells it that another user saved it or one of its items.
/// </summary>
public sealed partial class ProjetDataDC
{
    private bool publicationIsEnCours;

    /// <summary>Set while the published models are checked one after the other.</summary>
    public bool PublicationIsEnCours
    {
        get => publicationIsEnCours;
        set
        {
            publicationIsEnCours = value;
            OnPropertyChanged(nameof(PublicationIsEnCours));
        }
    }

    /// <summary>The logged user's right on the project, read again from the project's rights.</summary>
    private void CalculerProprieteDroit()
    {
        DroitUtilisateurLogued = DroitChecker.cwh(Droit, GetSourceProjetClient().UtilisateurLogged, ObjetBinded);
        MettreAJourAccesPublic();
        NotifierEtatCommandes();
    }

    /// <summary>The new rights reach every item: access, icons and locks are shown again.</summary>
    private void SetDroitCfn(GroupePersistantBinaire nouveauxDroits, Jeton jetonModificateur)
    {
        foreach (IItemProjetVM item in Liste)
        {
            MettreAJourProprieteDeveloppeur(item);
        }
    }

    /// <summary>After another user's execution, the models' icons and locks show their new state.</summary>
    private void ExecutionCfn(GroupePersistantBinaire nouveauxDroits, Jeton jetonModificateur)
    {
        foreach (ItemModeleDataVM modele in ItemProjetHelper2.cxp(Liste).OfType<ItemModeleDataVM>())
        {
            modele.MettreAJourIconeModele();
            modele.MettreAJourVerrouillage();
        }
    }

    /// <summary>A folder's or data file's right for the logged user: hidden without any right, then its contents shown again.</summary>
    private void GererVisibiliteSelonGestionDroits(IDossierVM<Dossier> dossier)
    {
        dossier.DroitUtilisateurLogued = DroitChecker.cwh(dossier.ObjetBinded.Droit, GetSourceProjetClient(), ObjetBinded);
        dossier.IsVisible = dossier.DroitUtilisateurLogued != EnumDroit.Aucun;
        MettreAJourProprieteDeveloppeur(dossier);
    }

    /// <summary>The published folders built again from the project's, sorted.</summary>
    private void CalculerPublicationDossier()
    {
        DossiersPublied = new MyObservableDossierHierarchieCollectionBase(ObjetBinded.DossierPublies, this, GetUndoRedoManager(), hierarchieSelector);
        DossiersPublied.TrierDossiers();
    }

    private Task CalculerPublicationDossierAsync()
    {
        CalculerPublicationDossier();
        return Task.CompletedTask;
    }

    private void RefreshDossiersPublied() => DossiersPublied.TrierDossiers();

    /// <summary>True when every folder above the item is visible and the selected item is the item or one of them.</summary>
    private bool IsParentVisibleAndSelected_ModeleData(IItemProjetVM item)
    {
        bool isSelected = ReferenceEquals(SelectedItemProjet, item);
        for (IItemProjetVM parent = item.Parent; parent != null && !ReferenceEquals(parent, this); parent = parent.Parent)
        {
            if (!parent.IsVisible)
                return false;
            isSelected |= ReferenceEquals(SelectedItemProjet, parent);
        }

        return isSelected;
    }
}
