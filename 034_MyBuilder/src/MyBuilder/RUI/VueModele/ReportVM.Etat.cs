/*
 * Part of the report view model that handles selection vetoes, field lists, source, folder and
 * model selection, and event listeners. Single-item selections can be vetoed. The observable field
 * collections and their expander titles are built from the bound report. The source, folder and
 * model setters update backing fields and the bound report and raise change notifications; each
 * has an UndoRedo wrapper that asks for confirmation before handing the change to the undo
 * manager. Listeners refresh spreadsheet elements in parallel and keep the filter selectors and
 * field selectors mutually exclusive.
 */
#region

using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.RUI.VueModele.MapBox;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.MyReglable;
using MyBuilder.RUI.VueModele.Regles;
using MyBuilder.RUI.VueModele.Ribbon;
using MyBuilder.RUI.VueModele.StaticData;
using MyCore.FW.Helper;
using MyException.FW;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Client.Fichier;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.Command;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.Vue.MessageGenerique;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.ChampComplement;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Regle;
using MyKernel.RUI.VueModele.SelecteurModele;
using MyOffice.FW.Win.Excel;
using MyPersistance.FW.Helper;
using MyTableur.FW;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using MyKernel.RPC.Client;
using MyTranslation.FW;
using ChampReport = MyBuilder.BI.BI.Classe.ChampReport;

#endregion

// ReSharper disable ArrangeRedundantParentheses

namespace MyBuilder.RUI.VueModele;

public partial class ReportVM : SelectedBaseVM<ReportExecutableBase>, INom, IIdentifiable, IFiltreGestionOwnerLight, IConteneurDraggable<IChampBaseComplementVM>, IConteneurDraggable, IConteneurDraggable<ChampReportVM>, IConteneurDroppable<IChampBaseComplementVM>, IConteneurDroppable, ISelectionAnnulable
{
    #region Methods

    /// <summary>
    /// Returns true when the pending selection must be cancelled. Only a selection of exactly one
    /// item is examined: empty or multi-item selections always return false, as does any item that
    /// is neither a source nor a published model.
    /// </summary>
    public bool IsAnnulerSelection(IList nouveauxItems)
    {
        if (nouveauxItems.Count != 1)
        {
            return false;
        }

        switch (nouveauxItems[0])
        {
            // Re-selecting the current source falls to default and is never vetoed. For a
            // different source the || short-circuits, so ValidateSource runs only after the user
            // accepts ConfirmKeepReportSettings.
            case ISourceVM<SourceBase> selectedItem when SelectedSourceBaseVM != selectedItem:
                return !ConfirmKeepReportSettings() || !ValidateSource(selectedItem);
            case ModelePubliedVM modelePubliedVM:
                // Re-selecting the model already chosen is vetoed, as is a model that fails
                // IsSelectionModeleValide.
                return SelectedModelePubliedVM == modelePubliedVM || !IsSelectionModeleValide(modelePubliedVM);
            default:
                return false;
        }
    }

    protected virtual string GetLibelleHeaderLigne()
    {
        return IsWaterfall ? Traduction.rs_Variation : Traduction.rs_Ligne;
    }

    protected virtual string GetLibelleHeaderColonne()
    {
        return IsWaterfall ? Traduction.rs_Dimension : Traduction.rs_Colonne;
    }

    /// <summary>
    /// Adds the item count in parentheses only when the list is non-empty. For example, "Lignes"
    /// with 3 items gives "Lignes (3)", and with 0 items it stays "Lignes".
    /// </summary>
    private static string AppendCountSuffix(string libelle, ICollection liste)
    {
        var libelleExpanderChampsLignes = libelle;
        if (liste.Count > 0)
        {
            libelleExpanderChampsLignes += $" ({liste.Count})";
        }

        return libelleExpanderChampsLignes;
    }

    internal PreferenceBuilder GetPreferenceBuilder()
    {
        return preferenceBuilder;
    }

    internal ManagerProjetBuilderBase GetManagerProjetBuilder()
    {
        return managerProjetBuilder;
    }

    internal UniqueNamesRule GetReportRules()
    {
        return controleurReportNl;
    }

    internal ReportAvertissementsGestionnaire GetReportDossierRules()
    {
        return gestionnairePreferences;
    }

    internal ReportFieldsRule GetReportPiRules()
    {
        return controleurPi;
    }

    internal ReportFormulaRule GetReportKwRules()
    {
        return controleurKw;
    }

    internal ReportChampsRule GetReportKiRules()
    {
        return controleurKi;
    }

    /// <summary>
    /// Raises change notifications for every property that depends on the selected source, and also
    /// refreshes the configuration title. The SelectedSourceBaseVM setter calls this on every
    /// assignment.
    /// </summary>
    internal void RaiseSourceRelatedPropertiesChanged()
    {
        OnPropertyChanged(cleNomReport);
        OnPropertyChanged(cleSourceCode);
        OnPropertyChanged(cleComplementAide);
        OnPropertyChanged(cleSourceDescription);
        OnPropertyChanged(cleComplementValeur);
        BuilderDC.ManagerConfigurationVM.OnTitreChanged();
        OnPropertyChanged(champsCalculedPropertyName);
        OnPropertyChanged(cleSourceLibelle);
    }

    /// <summary>
    /// Only raises the cleRegleInformation notification, so bindings re-read the rule information
    /// after totals change.
    /// </summary>
    public void MettreAJourHasTotauxModeles()
    {
        OnPropertyChanged(cleRegleInformation);
    }

    #endregion

    #region Etat

    /// <summary>
    /// Builds every field collection and expander label for the report. ObjetBinded and
    /// UndoRedoManager must already be set, because each MyObservableChampReportCollection receives
    /// both plus this view model.
    /// </summary>
    private void InitialiserListesChamps()
    {
        ListeChampsRuptures = new MyObservableChampReportCollection(ObjetBinded.ChampRuptures, UndoRedoManager, this);

        // For chart, point-center or map reports the indicator list starts empty. Otherwise ToList
        // gives a separate list filled from ObjetBinded.ChampIndicateurs, and SyncChampIndicateurs
        // is subscribed to the collection that wraps it.
        listeChampsListing = IsGraphiqueOuPointCenter || IsTypeCarte ? new List<ChampReport>() : ObjetBinded.ChampIndicateurs.ToList();
        ListeChampsIndicateurs = new MyObservableChampReportCollection(listeChampsListing, UndoRedoManager, this);
        ListeChampsIndicateurs.CollectionChanged += SyncChampIndicateurs;

        // The main, secondary and tertiary chart lists are each a fresh list filled by indicator
        // position. All three share the SyncChampIndicateursGraphiques handler.
        listeChampsGraphique = new List<ChampReport>();
        RemplirChampsIndicateursGraphiques(listeChampsGraphique, EnumPositionIndicateurGraphique.IndicateurPrincipal);
        ListeChampsIndicateursGraphiques = new MyObservableChampReportCollection(listeChampsGraphique, UndoRedoManager, this);
        ListeChampsIndicateursGraphiques.CollectionChanged += SyncChampIndicateursGraphiques;

        listeChampsJauge = new List<ChampReport>();
        RemplirChampsIndicateursGraphiques(listeChampsJauge, EnumPositionIndicateurGraphique.IndicateurSecondaire);
        ListeChampsIndicateursGraphiquesSecondaires = new MyObservableChampReportCollection(listeChampsJauge, UndoRedoManager, this);
        ListeChampsIndicateursGraphiquesSecondaires.CollectionChanged += SyncChampIndicateursGraphiques;

        listeChampsCellule = new List<ChampReport>();
        RemplirChampsIndicateursGraphiques(listeChampsCellule, EnumPositionIndicateurGraphique.IndicateurTertiaire);
        ListeChampsIndicateursGraphiquesTertiaires = new MyObservableChampReportCollection(listeChampsCellule, UndoRedoManager, this);
        ListeChampsIndicateursGraphiquesTertiaires.CollectionChanged += SyncChampIndicateursGraphiques;

        // The map lists are filled by representation. The marker list takes fields of two
        // representations, Marqueur and ChoroplétheMarqueur.
        listeChampsCroiseSousTitre = new List<ChampReport>();
        RemplirChampsIndicateursCarto(listeChampsCroiseSousTitre, EnumRepresentationCarte.Choroplethe);
        ListeChampsIndicateursChoroplethe = new MyObservableChampReportCollection(listeChampsCroiseSousTitre, UndoRedoManager, this);
        ListeChampsIndicateursChoroplethe.CollectionChanged += SyncChampIndicateursCarto;

        listeChampsCroiseLigne = new List<ChampReport>();
        RemplirChampsIndicateursCarto(listeChampsCroiseLigne, EnumRepresentationCarte.Marqueur, EnumRepresentationCarte.ChoroplétheMarqueur);
        ListeChampsIndicateursMarqueur = new MyObservableChampReportCollection(listeChampsCroiseLigne, UndoRedoManager, this);
        ListeChampsIndicateursMarqueur.CollectionChanged += SyncChampIndicateursCarto;

        // The tooltip list takes Bulle map fields for map reports and IndicateurInfobulle chart
        // fields otherwise. The handler chosen below must match this branch.
        listeChampsCroiseColonne = new List<ChampReport>();
        if (IsTypeCarte)
        {
            RemplirChampsIndicateursCarto(listeChampsCroiseColonne, EnumRepresentationCarte.Bulle);
        }
        else
        {
            RemplirChampsIndicateursGraphiques(listeChampsCroiseColonne, EnumPositionIndicateurGraphique.IndicateurInfobulle);
        }

        ListeChampsIndicateursInfobulle = new MyObservableChampReportCollection(listeChampsCroiseColonne, UndoRedoManager, this);
        // The explicit NotifyCollectionChangedEventHandler construction gives the conditional
        // operator a delegate type, since two method groups alone have no common type.
        ListeChampsIndicateursInfobulle.CollectionChanged += IsTypeCarte ? new NotifyCollectionChangedEventHandler(SyncChampIndicateursCarto) : SyncChampIndicateursGraphiques;

        // These collections are built directly on the bound report's lists, with no local copy and
        // no sync handler subscribed here.
        ListeChampsColonnes = new MyObservableChampReportCollection(ObjetBinded.ChampColonnes, UndoRedoManager, this);
        ListeChampsLignes = new MyObservableChampReportCollection(ObjetBinded.ChampLignes, UndoRedoManager, this);
        ListeChampsSegments = new MyObservableChampReportCollection(ObjetBinded.ChampSegments, UndoRedoManager, this);
        ListeChampsListing = new MyObservableChampReportCollection(ObjetBinded.ChampListings, UndoRedoManager, this);
        ListeChampsCellules = new MyObservableChampReportCollection(ObjetBinded.ChampCellules, UndoRedoManager, this);
        SeuilBas = new MyObservableChampReportCollection(ObjetBinded.ChampSeuilBas, UndoRedoManager, this);
        SeuilHaut = new MyObservableChampReportCollection(ObjetBinded.ChampSeuilHaut, UndoRedoManager, this);
        ListeChampsInvite = new MyObservableChampReportCollection(ObjetBinded.ChampInvites, UndoRedoManager, this);
        ListeChampsListeDeroulante = new MyObservableChampReportCollection(ObjetBinded.ChampListeDeroulantes, UndoRedoManager, this);

        // Each label receives a title-building delegate rather than a fixed string.
        LibelleExpanderChampsLignes = new NommableTraduisibleSimpleVM(BuildLigneHeaderTitle);
        LibelleExpanderChampsLignesCarte = new NommableTraduisibleSimpleVM(BuildLocalisationTitle);
        LibelleExpanderChampsColonnes = new NommableTraduisibleSimpleVM(BuildColonneHeaderTitle);
        LibelleExpanderChampsIndicateurs = new NommableTraduisibleSimpleVM(BuildIndicateurTitle);
        LibelleExpanderChampsIndicateursGraphiques = new NommableTraduisibleSimpleVM(BuildIndicateurGraphiqueTitle);
        LibelleExpanderChampsIndicateursGraphiquesSecondaires = new NommableTraduisibleSimpleVM(BuildIndicateurSecondaireTitle);
        LibelleExpanderChampsIndicateursGraphiquesTertiaires = new NommableTraduisibleSimpleVM(BuildIndicateurTailleTitle);
        LibelleExpanderChampsIndicateursChoroplethe = new NommableTraduisibleSimpleVM(BuildChoroplethTitle);
        LibelleExpanderChampsIndicateursMarqueur = new NommableTraduisibleSimpleVM(BuildMarqueurTitle);
        LibelleExpanderChampsIndicateursInfobulle = new NommableTraduisibleSimpleVM(BuildInfobulleTitle);
        LibelleExpanderChampsListing = new NommableTraduisibleSimpleVM(BuildListingTitle);
        LibelleExpanderChampsCellules = new NommableTraduisibleSimpleVM(BuildCelluleTitle);
        LibelleExpanderSeuilBas = new NommableTraduisibleSimpleVM(BuildSeuilBasTitle);
        LibelleExpanderSeuilHaut = new NommableTraduisibleSimpleVM(BuildSeuilHautTitle);
        LibelleExpanderChampsListeDeroulante = new NommableTraduisibleSimpleVM(BuildListeDeroulanteTitle);
        LibelleExpanderChampsInvite = new NommableTraduisibleSimpleVM(BuildInviteTitle);
    }

    protected internal UndoRedoManager UndoRedoManager => gestionnaireAnnulation;

    public RegleNomZone RegleNomZone => regleNomZoneValidation;

    public RegleLambda RegleStarter
    {
        get => regleLambdaDemarrage;
        set => regleLambdaDemarrage = value;
    }

    public bool IsGarderReportPopupDisabled
    {
        get => isChangementEnCours;
        set => isChangementEnCours = value;
    }

    public ProprieteTableauCroiseVM ProprieteTableauCroise => ribbonProprieteTableau;

    public ProprieteListingVM ProprieteListing => ribbonProprieteListing;

    public ProprieteGeneraleVM ProprieteGenerale => ribbonProprieteGenerale;

    public ProprieteGraphiqueVM ProprieteGraphique => ribbonProprieteGraphique;

    public ProprieteJaugeVM ProprieteJauge => ribbonProprieteJauge;

    public bool IsPage => BuilderDC.IsModePage();

    /// <summary>
    /// Assigning the current state does nothing. Otherwise the undo manager is made visible. On
    /// entering VueChamp, the source selector is updated while etatVisualisationCourant still holds
    /// the old state. The new state is then stored, followed by refresh and notifications.
    /// </summary>
    public EnumEtatVisualisationBuilder EtatVisualisationBuilder
    {
        get => etatVisualisationCourant;
        set
        {
            if (value == etatVisualisationCourant)
            {
                return;
            }

            UndoRedoManager.IsVisible = true;
            if (value == EnumEtatVisualisationBuilder.VueChamp)
            {
                MiseAJourSourceSelecteur();
            }

            etatVisualisationCourant = value;
            RafraichirEtat();
            OnPropertyChanged(cleTitreFormule);
            OnPropertyChanged(cleComplementAide);
            OnPropertyChanged(cleSourceCode);
            NotifyProprietesChanged();
            BuilderDC.RafraichirEtatVisualisation();
            BuilderDC.ManagerConfigurationVM.OnTitreChanged();
        }
    }

    public ISourceVM<SourceBase> SelectedSourceBaseVM
    {
        get => sourceVmCourante;
        // The setter notifies even when the value is unchanged. Setting null also deselects the
        // configuration's source selector.
        internal set
        {
            sourceVmCourante = value;
            RaiseSourceRelatedPropertiesChanged();
            if (value == null)
            {
                BuilderDC.ManagerConfigurationVM.SelecteurSource.Deselectionner(true);
            }
        }
    }

    public bool IsSourceFichier => SelectedSourceBaseVM is SourceLocaleVM;

    /// <summary>
    /// A different source is not assigned here: it is wrapped in an undo action and passed to
    /// AjouterEtDo, so the change can be undone. The same source is ignored.
    /// </summary>
    public ISourceVM<SourceBase> SelectedSourceBaseUndoRedo
    {
        get => SelectedSourceBaseVM;
        set
        {
            if (SelectedSourceBaseVM != value)
            {
                var undoRedo = CreateSourceSelectionUndo(value);
                UndoRedoManager.AjouterEtDo(undoRedo);
            }
        }
    }

    public SourceProjetBuilderVM SelectedSourceProjetBuilder => SelectedSourceBaseVM as SourceProjetBuilderVM;

    /// <summary>
    /// The getter and setter use isSourceModifiee as the backing field. Each assignment raises
    /// cleDossierLibelle.
    /// </summary>
    public bool IsComboDossiersOpen
    {
        get => isSourceModifiee;
        set
        {
            isSourceModifiee = value;
            OnPropertyChanged(cleDossierLibelle);
        }
    }

    /// <summary>
    /// An unchanged value returns early. Otherwise the folder is written through to
    /// ObjetBinded.DossierPublied, which is set to null when the value is null, and the folder
    /// combo is closed.
    /// </summary>
    public DossierPubliedVM SelectedDossierPublied
    {
        get => dossierPublieVm;
        set
        {
            if (value == dossierPublieVm)
            {
                return;
            }

            dossierPublieVm = value;
            ObjetBinded.DossierPublied = value?.ObjetBinded;
            OnPropertyChanged(cleDossierCode);
            OnPropertyChanged(cleModeleLibelle);
            OnPropertyChanged(champsCalculedPropertyName);
            IsComboDossiersOpen = false;
        }
    }

    public DossierPubliedVM SelectedDossierPubliedUndoRedo
    {
        get => dossierPublieVm;
        set
        {
            // The confirmation prompt only appears when the folder actually changes. If the user
            // declines, nothing is recorded.
            if (value != dossierPublieVm && ConfirmKeepReportSettings())
            {
                UndoRedoManager.AjouterEtDo(CreateDossierSelectionUndo(value));
            }
        }
    }

    /// <summary>
    /// The getter and setter use isModelePublie as the backing field. Each assignment raises
    /// cleModeleCode.
    /// </summary>
    public bool IsComboModelesOpen
    {
        get => isModelePublie;
        set
        {
            isModelePublie = value;
            OnPropertyChanged(cleModeleCode);
        }
    }

    /// <summary>
    /// An unchanged value returns early. Otherwise the model is written through to
    /// ObjetBinded.Modele, with null when cleared.
    /// </summary>
    public ModelePubliedVM SelectedModelePubliedVM
    {
        get => modelePublieVM;
        set
        {
            if (value == modelePublieVM)
            {
                return;
            }

            modelePublieVM = value;
            ObjetBinded.Modele = value?.ObjetBinded;
            OnPropertyChanged(cleModeleDescription);
            OnPropertyChanged(cleRegleNom);
            OnPropertyChanged(champsCalculedPropertyName);
            // ApplyPendingModeleSource runs only while undo is suspended and the view is VueChamp
            // or VueReportFinal.
            if (IsUndoSuspended && EtatVisualisationBuilder.IsIn(EnumEtatVisualisationBuilder.VueChamp, EnumEtatVisualisationBuilder.VueReportFinal))
            {
                ApplyPendingModeleSource();
            }
        }
    }

    public ModelePubliedVM SelectedModelePubliedUndoRedo
    {
        get => modelePublieVM;
        set
        {
            // The guard order matters: the confirmation prompt is skipped when the model is
            // unchanged.
            if (value == modelePublieVM || !ConfirmKeepReportSettings())
            {
                return;
            }

            UndoRedoManager.AjouterEtDo(CreateModeleSelectionUndo(value));
            // After recording the change, for an editable sub-report of a multi-report, the final
            // report's rules are re-verified, then each sub-report.
            if (ObjetBinded != null && ObjetBinded.IsSousReport && MultiReportDC != null && CanEditMultiReport())
            {
                RegleHelper.Verifier(MultiReportDC.ReportFinalVM.Regles);
                MultiReportDC.SousReports.ForEach(DelegateCache.Instance.VerifierSousReport);
            }
        }
    }

    public RegleBase RegleVM => regleBasePrincipale;

    /// <summary>
    /// This is false unless the report is a multi-report or sub-report, or has a complement model
    /// that reports model totals. In those cases it is true if any column total, row total, listing
    /// total or report field matches the model-total predicates.
    /// </summary>
    public bool HasTotauxModelesInMulti
    {
        get
        {
            if (IsMultiReportOuSousReport || (SelectedComplementModeleVM != null && SelectedComplementModeleVM.HasTotauxModeles()))
            {
                return ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.Any(DelegateCache.Instance.IsTotalEnColonneModele)
                       || ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.Any(DelegateCache.Instance.IsTotalEnLigneModele)
                       || ObjetBinded.ProprieteListing.ProprieteTotalListing.Totaux.Any(DelegateCache.Instance.IsModeleTotal)
                       || ObjetBinded.GetChampsReport(true, true, true).Any(DelegateCache.Instance.IsModeleTotal);
            }

            return false;
        }
    }

    public RegleInformation InformationTotauxModelesInMulti => regleInformationMultiReport;

    public RegleBase AvertissementVM => regleBaseSecondaire;

    public RegleReportChampsNecessaires RegleChampsNecessaires => regleChampsNecessaires;

    public RegleReportContientChampObsolete RegleReportContientChampObsolete => regleChampObsolete;

    public bool IsAfficherOptionsGraphique => IsTableauCroised || IsWaterfall;

    /// <summary>
    /// True for both crossed-table types, TableauCroise and TableauCroiseTcd.
    /// </summary>
    public bool IsTableauCroised => SelectedTypeReportVM.IsIn(EnumTypeReportVM.TableauCroise, EnumTypeReportVM.TableauCroiseTcd);

    public TableauCroiseVM TableauCroiseVM => tableauCroiseVm;

    public MyObservableChampReportCollection ListeChampsLignes
    {
        get => collectionChampsTableau;
        private set => collectionChampsTableau = value;
    }

    public NommableTraduisibleSimpleVM LibelleExpanderChampsLignes
    {
        get => nommableTableau;
        private set => nommableTableau = value;
    }

    public MyObservableChampReportCollection ListeChampsColonnes
    {
        get => collectionChampsListing;
        private set => collectionChampsListing = value;
    }

    public NommableTraduisibleSimpleVM LibelleExpanderChampsColonnes
    {
        get => nommableListing;
        private set => nommableListing = value;
    }

    public MyObservableChampReportCollection ListeChampsIndicateurs
    {
        get => collectionChampsGraphique;
        private set => collectionChampsGraphique = value;
    }

    #endregion

    #region Listeners

    /// <summary>
    /// Starts one task for the report context, with IsFlag set before it launches. It then starts
    /// one task per field view model and one per WHERE and HAVING filter, all running in parallel.
    /// The handler returns without waiting. Terminer runs as a continuation once every task has
    /// ended.
    /// </summary>
    private void RefreshTableurElements(object sender, ElementsTableurEventArgs e)
    {
        var reportContext = new ReportContext { Report = this };
        var taches = new List<Task>();
        reportContext.IsFlag = true;
        taches.Add(Task.Run(reportContext.Demarrer));

        foreach (var champReportVM in GetChampsReportVM(true))
        {
            var champTaskState = new ChampTaskState { ReportCapture = reportContext, ChampReportVm = champReportVM };
            taches.Add(Task.Run(champTaskState.Actualiser));
        }

        // Enumerer's result is cast to IEnumerable and filtered with OfType. Items that are not
        // FiltreReportVM get no task.
        foreach (var filtre in ((IEnumerable)FiltreWhereBuilder.FiltreGroupe.Enumerer()).OfType<FiltreReportVM>())
        {
            var champCaptureContext = new ChampCaptureContext { ReportCapture = reportContext, ChampItem = filtre };
            taches.Add(Task.Run(champCaptureContext.Actualiser));
        }

        foreach (var filtre in ((IEnumerable)FiltreHavingBuilder.FiltreGroupe.Enumerer()).OfType<FiltreReportVM>())
        {
            var champCaptureContext = new ChampCaptureContextB { ReportCapture = reportContext, ChampItem = filtre };
            taches.Add(Task.Run(champCaptureContext.Actualiser));
        }

        // ContinueWith with no options runs Terminer whether the tasks completed, faulted or were
        // cancelled.
        Task.WhenAll(taches).ContinueWith(reportContext.Terminer);
    }

    /// <summary>
    /// Handled only when the secondary filter selector holds an item that is marked selected. The
    /// filter builder and both field selectors are then cleared, so only the filter remains
    /// selected.
    /// </summary>
    private void OnFiltreWhereSelectionChanged(object sender, SelectionEventArgs e)
    {
        if (selecteurFiltreSecondaire.SelectedItem == null || !((ISelectable)selecteurFiltreSecondaire.SelectedItem).IsSelected)
        {
            return;
        }

        FiltreWhereBuilder.DeselectionnerFiltre();
        SelecteurChampReport.Deselectionner(true);
        SelecteurChampDestination.Deselectionner(true);
        // isFiltreDeselectionSuspended is true only during the RefreshSelecteur call and is reset
        // right after it.
        isFiltreDeselectionSuspended = true;
        if (selecteurFiltreSecondaire.SelectedItem is FiltreVM filtreVM)
        {
            // A filter with no field passes a null identifier to RefreshSelecteur.
            RefreshSelecteur(filtreVM.ObjetBinded.Champ?.Identifiant, true);
        }

        isFiltreDeselectionSuspended = false;
    }

    /// <summary>
    /// Same sequence as the WHERE handler, but driven by the primary filter selector and clearing
    /// the HAVING builder.
    /// </summary>
    private void OnFiltreHavingSelectionChanged(object sender, SelectionEventArgs e)
    {
        if (selecteurFiltrePrincipal.SelectedItem == null || !((ISelectable)selecteurFiltrePrincipal.SelectedItem).IsSelected)
        {
            return;
        }

        FiltreHavingBuilder.DeselectionnerFiltre();
        SelecteurChampReport.Deselectionner(true);
        SelecteurChampDestination.Deselectionner(true);
        isFiltreDeselectionSuspended = true;
        if (selecteurFiltrePrincipal.SelectedItem is FiltreVM filtreVM)
        {
            RefreshSelecteur(filtreVM.ObjetBinded.Champ?.Identifiant, true);
        }

        isFiltreDeselectionSuspended = false;
    }

    #endregion
}
