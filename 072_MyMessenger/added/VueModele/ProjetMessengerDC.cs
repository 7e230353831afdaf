using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.Persistance.Classe;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.MyDiffusionVM;
using MyPersistance.FW.Persistance.Classe;
using MyPersistanceCenter.Interface;

namespace MyMessenger.RUI.VueModele;

/// <summary>
/// A Messenger project opened in the main window: its tree of diffusions, read through the
/// project's persistence client, and the server's notices about them (locks, saves, renames).
/// </summary>
public sealed partial class ProjetMessengerDC : VueModeleBase<ProjetMessenger>, IAuthentificationPersistanceMySystemCallback
{
    private readonly SourceProjetClient _source;

    public ProjetMessengerDC(ProjetMessenger projet, MessengerDC messengerDC, SourceProjetClient source, EnumEditionProduit edition, UndoRedoManager undoRedoManager) : base(projet)
    {
        _source = source;
        MessengerDC = messengerDC;
        Edition = edition;
        UndoRedoManager = undoRedoManager;
        Diffusions = new MyObservableDiffusionCollection(projet.Diffusions, this, DiffusionsSelecteur);
    }

    public MessengerDC MessengerDC { get; }

    public SourceProjetClient Source => _source;

    public EnumEditionProduit Edition { get; }

    public UndoRedoManager UndoRedoManager { get; }

    public MyObservableDiffusionCollection Diffusions { get; private set; }

    public IDiffusionBaseVM? SelectedDiffusion { get; set; }

    /// <summary>
    /// The selection in the project's tree of diffusions.
    /// </summary>
    public SelecteurUnique<IDiffusionBaseVM> DiffusionsSelecteur { get; } = new();

    public string Nom => ObjetBinded.Projet.Nom;

    public PersistanceMySystemClientLectureMessenger GetPersistance() => (PersistanceMySystemClientLectureMessenger)_source.PersistanceProjet.GetPersistance();

    internal MyKernel.BI.Classe.Jeton GetJetonPersistance() => GetPersistance().Jeton;

    /// <summary>
    /// The Center's side of the project's diffusions (a Center diffusion's record is removed there).
    /// </summary>
    public IPersistanceCenter PersistanceMySystemLectureMessengerClient => GetPersistanceCenter();

    /// <summary>
    /// The project's diffusions as stored on its server (their folders and names).
    /// </summary>
    public PersistanceMySystemClientLectureMessenger? GetExplorateurDiffusion() => GetPersistance();

    /// <summary>
    /// The Center's persistence of the project (its Center diffusions and their history).
    /// </summary>
    public IPersistanceCenter GetPersistanceCenter() => FabriquePersistanceCenter.Fabriquer(_source.Configuration, Nom);

    public void RafraichirDiffusions() => OnPropertyChanged(nameof(Diffusions));

    /// <summary>
    /// The diffusions read after the connection get their view models.
    /// </summary>
    public void Initialiser()
    {
        Diffusions = new MyObservableDiffusionCollection(ObjetBinded.Diffusions, this, DiffusionsSelecteur);
        OnPropertyChanged(nameof(Diffusions));
    }

    /// <summary>
    /// Saves each modified diffusion; the first failure is shown and leaves the rest modified.
    /// </summary>
    public void EnregistrerObjet()
    {
        foreach (DiffusionVM diffusion in DiffusionsVM().Where(d => d.IsModified))
        {
            var retour = GetPersistance().EnregistrerDiffusion(diffusion.ObjetBinded);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour);
                return;
            }
            diffusion.IsModified = false;
            diffusion.DeverrouillerDiffusion();
        }
    }

    internal IEnumerable<DiffusionVM> DiffusionsVM() => Diffusions.SelectMany(d => d is DiffusionGroupeVM g ? g.Enumerer() : [d]).OfType<DiffusionVM>();

    private DiffusionVM? GetDiffusion(string idDiffusion) => DiffusionsVM().FirstOrDefault(d => d.Identifiant == idDiffusion);

    private void RetournerSelectionProjet() => MessengerDC.ManagerConfigurationVM.RetourSelectionProjet();

    #region Notices of the server

    public void CallBack_VerrouillerDiffusion(string idDiffusion, Jeton jetonModificateur)
    {
        if (GetDiffusion(idDiffusion) is { } diffusion)
        {
            diffusion.Collaboratif.SetModificateur(jetonModificateur);
            diffusion.Collaboratif.IsUtilised = true;
            diffusion.MettreAJourVerrouillage();
        }
    }

    public void CallBack_DeverrouillerDiffusion(string idDiffusion, Jeton jetonModificateur)
    {
        if (GetDiffusion(idDiffusion) is { } diffusion)
        {
            diffusion.Collaboratif.IsUtilised = false;
            diffusion.MettreAJourVerrouillage();
        }
    }

    public void CallBack_RenommerDiffusion(string idDiffusion, string nom)
    {
        if (GetDiffusion(idDiffusion) is { } diffusion)
        {
            diffusion.Nom = nom;
        }
    }

    public void OnFaulted() => RetournerSelectionProjet();
    public void CallBack_DeconnecterUtilisateur() => RetournerSelectionProjet();
    public void CallBack_DemanderUtilisateurDeconnecter() => RetournerSelectionProjet();
    public void CallBack_IsAlive() { }
    public bool CallBack_IsUtilisateurVivant() => true;

    // Notices about the items that the Messenger doesn't show have no effect here.
    public void CallBack_ModificationModeleManagement(GroupePersistantBinaire dossiers, Jeton jetonModificateur) { }
    public void CallBack_AjouterItemProjet(ConteneurCollaboratifDataContractData conteneur) { }
    public void CallBack_SupprimerItemProjet(ConteneurCollaboratifDataContractData conteneur) { }
    public void CallBack_VerrouillerItem(string idItem, Jeton jetonModificateur) { }
    public void CallBack_DeverrouillerItem(string idItem, Jeton jetonModificateur) { }
    public void CallBack_VerrouillerModelesPublied(Jeton jetonModificateur) { }
    public void CallBack_DeverrouillerModelesPublied() { }
    public void CallBack_RenommerTableCorrespondance(string ancienNom, string nouveauNom) { }
    public void CallBack_SupprimerTableCorrespondance(string nomTableCorresp) { }
    public void CallBack_AjouterTableCorrespondance(string tableNom, GroupePersistantBinaire groupe) { }
    public void CallBack_EnregistrerTableCorrespondance(string tableNom, GroupePersistantBinaire groupe) { }
    public void CallBack_DeverrouillerTablesCorrespondances(Jeton jetonModificateur) { }
    public void CallBack_VerrouillerTablesCorrespondances(Jeton jetonModificateur) { }
    public void CallBack_DeverrouillerGestionETL(Jeton jetonModificateur) { }
    public void CallBack_VerrouillerGestionETL(Jeton jetonModificateur) { }
    public void CallBack_EnregistrerItem(string idItem, GroupePersistantBinaire nouveauxDroits, Jeton jetonModificateur, EnumContexteEnregistrement contexteEnregistrement) { }
    public void CallBack_RenommerItem(string idItem, string nom) { }
    public void CallBack_AjouterDiffusion(ConteneurCollaboratifDataContractMessenger conteneur) { }
    public void CallBack_SupprimerDiffusion(ConteneurCollaboratifDataContractMessenger conteneur) { }
    public void CallBack_EnregistrerDiffusion(string idDiffusion, Jeton jetonModificateur) { }
    public void CallBack_AjouterProgrammation(string nom, GroupePersistantBinaire groupe) { }
    public void CallBack_EnregistrerProgrammation(string identifiant, GroupePersistantBinaire groupe, Jeton jetonModificateur) { }
    public void CallBack_SupprimerProgrammation(string identifiant) { }
    public void CallBack_NotifierServeurSMTP(GroupePersistantBinaire groupe) { }
    public void CallBack_EnregistrerServeursFTP(GroupePersistantBinaire groupe, Jeton jeton) { }
    public void CallBack_EnregistrerProprietesOneDrives(GroupePersistantBinaire groupe, Jeton jeton) { }
    public void CallBack_EnregistrerTokensOAuth() { }
    public void CallBack_EnregistrerProprietesCenter(string cheminCenter) => ObjetBinded.CheminCenter = cheminCenter;
    public void CallBack_EnregistrerProprietesIdentifiantConnexion(GroupePersistantBinaire groupe) { }
    public void CallBack_VerrouillerEmailSiErreurMessenger(Jeton jeton) { }
    public void CallBack_DeverrouillerEmailSiErreurMessenger() { }
    public void CallBack_EnregistrerEmailErreurParDefaut(GroupePersistantBinaire groupe) { }
    public void CallBack_ModifierProgrammation(string nomProgrammation, Jeton jeton) { }
    public void CallBack_VerrouillerDashboard(string idDashboard, Jeton jetonModificateur) { }
    public void CallBack_DeverrouillerDashboard(string idDashboard, Jeton jetonModificateur) { }
    public void CallBack_ProjetModified(string nomProjet, EnumProjetOrigineModification origineModification, Jeton jetonModificateur) { }

    #endregion
}
