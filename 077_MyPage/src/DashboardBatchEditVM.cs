/*
 * Builds the view model for replacing, in one batch, the models used by a dashboard's default
 * reports. The constructor publishes the folders of the builder source and turns their authorized
 * models into a choice list. It then works on a clone of the dashboard's persisted group and sorts
 * its default-report entries into groups that share a function id. Appliquer saves every entry,
 * and the undo step pairs the untouched original with the edited clone.
 */
using System.Collections.Generic;
using System.Linq;
using Dialogs;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;
using MyPage.RUI.VueModele.MyDashboardVM;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;

/// <summary>
/// Modification par lot des modèles publiés d'un tableau de bord
/// </summary>
internal sealed partial class DashboardBatchEditVM : ProprieteVueModeleDCBase
{
    private readonly DashboardVM _dashboardVM;
    private readonly ProjetPageDC _projetPageDC;
    private readonly GroupePersistantDico _oldParcDashboardPersitant;
    private readonly GroupePersistantDico _newParcDashboardPersitant;

    #region Constructeurs

    /// <summary>
    /// The cast that follows throws InvalidCastException when the project source is not a
    /// SourceProjetBuilder.
    /// </summary>
    internal DashboardBatchEditVM(DashboardVM dashboardVM, GroupePersistantDico oldParcDashboardPersitant, ProjetPageDC projetPageDc) : base(false, projetPageDc.UndoRedoManager, true)
    {
        ModelesEnDefaut = new System.Collections.ObjectModel.ObservableCollection<ModeleDefautGroup>();

        //on récupere les modeles et dossier depuis la source builder car c'est dans la builder qu'on les publie
        SourceProjetBuilder sourceBuilder = (SourceProjetBuilder)projetPageDc.GetSourceProjet();

        List<DossierPubliedVM> dossiersDisponibles = new List<DossierPubliedVM>(sourceBuilder.Dossiers.Select(dp => new DossierPubliedVM(dp, sourceBuilder)));

        // A failed publication only shows its errors, and construction goes on with the folders
        // already wrapped.
        RetourAvecListErreur retour = DossierPubliedVMHelper.Publier(dossiersDisponibles, sourceBuilder);
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour.ToRetourAvecErreur());
        }

        // The first choice is a placeholder with a null model, labelled with
        // Traduction.rs_VeuillezSelectionnerModelePublied; its name selector tolerates a null
        // model.
        List<ModelePublicationChoice> modelesDispos = new List<ModelePublicationChoice>() { new ModelePublicationChoice(null, Traduction.rs_VeuillezSelectionnerModelePublied, modele => modele?.Nom, null, null, null) };

        foreach (DossierPubliedVM dossierPublied in dossiersDisponibles)
        {
            modelesDispos.AddRange(dossierPublied.ModelesAutorised.Select(modele => new ModelePublicationChoice(modele.ObjetBinded, dossierPublied.Nom, m => m.Nom, null, sourceBuilder, dossierPublied.ObjetBinded)));
        }

        _dashboardVM = dashboardVM;
        _oldParcDashboardPersitant = oldParcDashboardPersitant;
        _projetPageDC = projetPageDc;
        // Edits are made on a clone, so _oldParcDashboardPersitant stays as it was and can serve
        // as the undo state.
        _newParcDashboardPersitant = (GroupePersistantDico)oldParcDashboardPersitant.Clone();

        // Every entry and every group receives the same choice objects. For example, three entries
        // with the same IdFonctionEtat give one group holding all three, built from the first
        // entry's old source, folder and model.
        foreach (ReportDefautEntry donneePers in CreerReportsEnDefaut(_newParcDashboardPersitant).ToList())
        {
            donneePers.ModelesPublied.AddRange(modelesDispos);
            // The group is matched on its IdFonctionUnique against the entry's IdFonctionEtat;
            // this linear search runs once per entry.
            ModeleDefautGroup modelePublied = ModelesEnDefaut.FirstOrDefault(m => m.IdFonctionUnique == donneePers.IdFonctionEtat);

            if (modelePublied == null)
            {
                modelePublied = new ModeleDefautGroup(donneePers.AncienneSource, donneePers.AncienDossier, donneePers.AncienModele, donneePers.AncienModeleId);
                ModelesEnDefaut.Add(modelePublied);
                modelePublied.ModelesPublied.AddRange(modelesDispos);
            }

            donneePers.SetModeleEnDefaut(modelePublied);
            modelePublied.ReportsEnDefaut.Add(donneePers);
            donneePers.PublierReportSource();
        }

        // The replacement function ids are checked by a validation rule registered on the view
        // model.
        Regles.Add(new RegleLambda(ValiderIdentifiantFonctionReplacement));
    }

    #endregion

    #region Propriétés

    public System.Collections.ObjectModel.ObservableCollection<ModeleDefautGroup> ModelesEnDefaut { get; }

    public string TitreFenetre => string.Format(Traduction.rs_ModificationParLotTableauBordX, _dashboardVM.Nom);

    #endregion


    /// <inheritdoc/>
    protected override void Appliquer()
    {
        // Every entry in every group is saved before the base Appliquer runs.
        foreach (ModeleDefautGroup modeleEnDefaut in ModelesEnDefaut)
        {
            foreach (ReportDefautEntry reportCenterParametrageVM in modeleEnDefaut.ReportsEnDefaut)
            {
                reportCenterParametrageVM.Enregistrer();
            }
        }

        base.Appliquer();
    }

    #region UndoRedo

    /// <inheritdoc/>
    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        // Both persisted groups go into the undo step, so undoing brings back the state from
        // before the batch edit.
        return new UndoRedoIModifiable(new DashboardPersistenceUndo(_oldParcDashboardPersitant, _newParcDashboardPersitant, _dashboardVM, _projetPageDC), false);
    }

    #endregion
}
