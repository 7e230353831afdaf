using System.Linq;
using System.Threading.Tasks;
using MyData.BI.Persistance.Classe;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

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
        DroitUtilisateurLogued = DroitChecker.GetDroit(Droit, GetSourceProjetClient().UtilisateurLogged, ObjetBinded);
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
        foreach (ItemModeleDataVM modele in ItemProjetHelper2.EnumererItems(Liste).OfType<ItemModeleDataVM>())
        {
            modele.MettreAJourIconeModele();
            modele.MettreAJourVerrouillage();
        }
    }

    /// <summary>A folder's or data file's right for the logged user: hidden without any right, then its contents shown again.</summary>
    private void GererVisibiliteSelonGestionDroits(IDossierVM<Dossier> dossier)
    {
        dossier.DroitUtilisateurLogued = DroitChecker.GetDroitUtilisateurLogue(dossier.ObjetBinded.Droit, GetSourceProjetClient(), ObjetBinded);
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

    /// <summary>A publication saved at once reaches the other users of a server project; a local project saves it with the project.</summary>
    private bool IsSynchronisationAutomatique() => GetSourceProjetClient().IsSourceMySystem;

    /// <summary>
    /// Another user published a model in a folder (the folder's name comes as the parent's id): the folder takes the
    /// model and the published folders are built again. False when the folder or the model is not in this project.
    /// </summary>
    private bool StockerEtChargerHierarchie(ConteneurCollaboratifDataContractData conteneur, out HierarchieVM hierarchieVM, ProjetDataDC projet)
    {
        hierarchieVM = null;
        DossierPublied dossier = ObjetBinded.DossierPublies.FirstOrDefault(d => d.Nom == conteneur.IdentifiantParent);
        Modele modele = ObjetBinded.GetModeleByIdentifiant(conteneur.Identifiant);
        if (dossier == null || modele == null)
            return false;
        if (!dossier.Modeles.Contains(modele))
            dossier.Modeles.Add(modele);
        CalculerPublicationDossier();
        hierarchieVM = DossiersPublied.GetToutesLesHierarchies().FirstOrDefault(h => h.Modele.ObjetBinded == modele);
        return hierarchieVM != null;
    }

    /// <summary>
    /// Another user added an item: it is read from the message into its folder (the project when the parent is
    /// unknown here), with its rights, and shown in the tree.
    /// </summary>
    private void AjouterItemProjet(ConteneurCollaboratifDataContractData conteneur)
    {
        IDossierVM<Dossier> dossier = (IDossierVM<Dossier>)GetDossierDataVM(conteneur.IdentifiantParent) ?? this;
        ItemProjetBase item = ObjetBinded.GetItemProjet(conteneur.Item.ToGroupePersistantDico(), dossier.ObjetBinded);
        if (item == null || GetItemModeleDataVM(item.Identifiant) != null)
            return;
        if (!conteneur.Droit.IsEmpty())
            item.Droit.Charger(conteneur.Droit);
        item.Parent = dossier.ObjetBinded;
        IItemProjetVM<ItemProjetBase> itemVM = dossier.Liste.Convertir(item);
        itemVM.SetParent(dossier);
        dossier.Liste.Add(itemVM);
        DataDC.NotifierSessionAutreUtilisateur(string.Format(Traduction.rs_ProjetEnregistreParX, conteneur.JetonModificateur.NomUtilisateur));
    }
}
