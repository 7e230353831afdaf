using System.Collections.Generic;
using System.Linq;
using App.Views;
using IxbeRix.RUI.VueModele;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue;
using MyData.BI.Persistance.Classe;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;

namespace MyData.RUI.VueModele;

public sealed partial class ProjetDataDC
{
    private bool isShowModification;
    private bool isShowWarnings;
    private bool isVisible;
    private string toolTipSiActivie;
    private bool isInEdition;
    private string nomEnCoursRenommage;

    /// <summary>The ETL runs create their tables empty in the datawarehouse (the debug menu's switch).</summary>
    internal bool IsCreerTableAVide { get; set; }

    /// <summary>The ETL run that the project started last; its window closes with the project.</summary>
    internal ExecutionETLDC GetExecutionETL() => executionETL;

    /// <summary>
    /// The models chosen: the selected models of the project's tree, those under a selected folder or
    /// connection, and the model of the selected published hierarchy.
    /// </summary>
    internal List<ItemModeleDataVM> GetModeleSelectionnesHierarchie()
    {
        IEnumerable<ItemModeleDataVM> modeles = GetSelectedItemsProjet()
            .SelectMany(item => item is IDossierVM<Dossier> dossier ? ItemProjetHelper2.EnumererItems(dossier) : new IItemProjetVM[] { item })
            .OfType<ItemModeleDataVM>();
        if (SelectedHierarchie?.Modele != null)
            modeles = modeles.Append(SelectedHierarchie.Modele);
        return modeles.Distinct().ToList();
    }

    /// <summary>The project's models that use the model with this identifier.</summary>
    internal IEnumerable<ItemModeleDataVM> GetModeleUtilisantVM(string identifiant) =>
        ItemProjetHelper2.EnumererItems(Liste).OfType<ItemModeleDataVM>().Where(m => m.ObjetBinded.ModelesUtilised.Any(u => u.Identifiant == identifiant));

    /// <summary>Runs the ETL of the given models in the execution window; a simulation writes nothing.</summary>
    private void EtlSurOrdre(bool isSimulation, List<ItemModeleDataVM> modeles)
    {
        executionETL = new ExecutionETLDC(ObjetBinded, modeles, GetSourceProjetClient(), true, isSimulation, ObjetBinded.Nom, EnumParallelisation.Sequentiel,
            enregistrerProjet: EnregistrerElementsProjet, isCreerTablesAVide: IsCreerTableAVide, areModelesLoading: AreModelesLoading);
        WindowManager.ShowWindow(new EtlExecutionWindow(executionETL, true), executionETL, false, false);
    }

    /// <summary>Runs the ETL of every model of the project.</summary>
    private void EtlProjet(bool isSimulation) => EtlSurOrdre(isSimulation, ItemProjetHelper2.EnumererItems(Liste).OfType<ItemModeleDataVM>().ToList());

    /// <summary>Runs the ETL of the given models and of every model that uses them, directly or not.</summary>
    private void EtlModeleUtilisant(bool isSimulation, List<ItemModeleDataVM> modeles) =>
        EtlSurOrdre(isSimulation, modeles.Concat(modeles.SelectMany(GetModeleUtilisantRecursif)).Distinct().ToList());

    /// <summary>Reloads every model and its connection from the server, with the identifiers that an ETL run gave them.</summary>
    internal void RechargerModelesAvecIdentifiantsAJour()
    {
        foreach (ItemModeleDataVM itemModele in ItemProjetHelper2.EnumererItems(Liste).OfType<ItemModeleDataVM>().ToList())
        {
            var retour = GetSourceProjetClient().ChargerModeleEtConnexion(itemModele.ObjetBinded, true);
            if (!retour.IsOperationReussie)
                Prompt.ShowRetourAvecErreur(retour);
        }
    }

    /// <summary>Opens the selected models' properties (name, description, the ETL's load and destination) for editing.</summary>
    private void CmdProprieteModele()
    {
        var proprietes = new ModeleEtlEditVM(this, GetUndoRedoManager(), GetSourceProjetClient().Configuration);
        WindowManager.ShowWindow(new FormulaParameterWindow(proprietes), proprietes, true, true);
    }

    /// <summary>Deletes the project item after the user confirms; a deletion is not undone.</summary>
    private void SupprimerItemProjet(IItemProjetVM<ItemProjetBase> itemProjetVM)
    {
        if (Prompt.ShowQuestion(Traduction.rs_VoulezVousSupprimerEltsSelected) != EnumDialogResult.Yes)
            return;
        GetUndoRedoManager().AjouterEtDo(new DeleteProjectItemAction(this, itemProjetVM, itemProjetVM.Parent, itemProjetVM.Nom, (PersistanceMySystemClientLectureEcriture)GetPersistanceClient(), true));
    }

    /// <summary>
    /// Creates an empty model in the selected folder or connection (the datawarehouse on its tab, the project
    /// itself without selection), through one undo step, and selects it.
    /// </summary>
    private void NouveauModele()
    {
        IItemProjetVM<ItemProjetBase> item = SelectedItemProjet ?? (IsOngletDatawareHouseSelected ? GetConnexion() : null);
        IDossierVM<Dossier> dossierVM = item as IDossierVM<Dossier> ?? item?.Parent ?? this;
        var nom = NomHelper.NouveauNom((IEnumerable<ItemProjetBase>)dossierVM.ObjetBinded, Traduction.rs_NouveauModele, false);
        var modele = new Modele(nom, dossierVM.ObjetBinded, false) { IsCharged = true };
        ((Projet)ObjetBinded).GenererEtModifierId<ItemProjetBase>(modele, false, modele.Nom);
        GetSelecteurItemsProjet().Deselectionner(true);
        var undo = new AddItemProjetUndoRedo(this, modele, dossierVM, false, true);
        GetUndoRedoManager().AjouterEtDo(undo);
        undo.GetItemAjoute().IsSelected = true;
    }

    /// <summary>The folder that a paste goes into: the selected folder or connection, else the folder of the selected item.</summary>
    private IDossierVM<Dossier> GetSelectedDossier() => SelectedItemProjet as IDossierVM<Dossier> ?? SelectedItemProjet?.Parent;

    /// <summary>A pending rename is applied only to an item that the user may rename.</summary>
    private bool CanApplyRenommageItemProjetCommand_Execute(IItemProjetVM<ItemProjetBase> e) => e != null && CanRenommerItemProjet();

    /// <summary>The logged user administers the project (sharing of its items is offered to admins only).</summary>
    internal bool IsAdmin => ObjetBinded.GestionUtilisateurs.IsUtilisateurAdmin(GetSourceProjetClient().UtilisateurLogged);

    /// <summary>
    /// Publishes the selected model into the selected published folder (the folder of the selected hierarchy), or into
    /// a new folder named after the model when none is selected, through one undo step, then saves the publication.
    /// </summary>
    private void Publier()
    {
        var modele = (ItemModeleDataVM)SelectedItemProjet;
        var dossier = hierarchieSelector.SelectedItem as DossierPubliedHierarchieVM ?? (hierarchieSelector.SelectedItem as HierarchieVM)?.GetParent();
        bool isNouveauDossier = dossier == null;
        if (isNouveauDossier)
            dossier = new DossierPubliedHierarchieVM(new DossierPublied(ObjetBinded, NomHelper.NouveauNom(DossiersPublied.Select(d => d.Nom), modele.Nom, false)), this, GetUndoRedoManager(), hierarchieSelector);
        GetUndoRedoManager().AjouterEtDo(new PublicationDossierAction(this, DossiersPublied, dossier, new HierarchieVM(modele, dossier, hierarchieSelector), isNouveauDossier));
        EnregistrerElementsPublication();
    }

    private bool CanPublier() => !isPublicationVerrouilled && SelectedItemProjet is ItemModeleDataVM modele && CheckIsPublicationEnabled(modele);
}
