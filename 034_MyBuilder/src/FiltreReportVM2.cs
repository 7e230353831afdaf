/*
 * Edits one filter of a report and keeps its pieces in step. The constructor builds the pickable
 * report fields, taken from the selectable list for a WHERE filter and from the full list
 * otherwise, and wraps the model complement. For a multi-report it also adds the link fields, then
 * puts a search filter over the report fields. The overridden factory methods supply the
 * two-field, value and zone sub-models. Validation, undo/redo and value retrieval check or gather
 * those sub-models, with the zone part last, before the filter counts as complete. The link-table
 * calls are valid only when the bound report is a multi-report.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using MyKernel.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.MyPreference;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.Engine.Moteur.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Moteur.Helper;
using MyBuilder.RUI.VueModele.MyEnum;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.Commun;
using MyKernel.RUI.UndoRedo;

internal sealed partial class FiltreReportVM2 : ProprieteFiltreBaseVM, ITableLiaisonProvider
{
    #region Champs
    /// <summary>
    /// Bound report; supplies the model, the project, the multi-report flags and the row enumerator
    /// handed to the zone filter.
    /// </summary>
    private readonly ReportVM _source;
    private readonly MultiReportDC _multiReportDCVM;
    private readonly ElementsTableur _elementsTableurVM;
    private readonly SelecteurUnique<IFiltreBaseVM> _selecteurFiltre;
    /// <summary>
    /// Default view over ChampsReport; its Filter predicate hides fields that do not match the
    /// search text.
    /// </summary>
    private readonly ICollectionView _collectionViewFiltreAChoisir;
    /// <summary>
    /// Passed to every ReportZoneFilter built by CreerFiltreZoneVM.
    /// </summary>
    private readonly bool _regleChampExit;
    private EnumOngletFiltre _ongletSelected;
    /// <summary>
    /// Property names are resolved once through reflection and reused for every change
    /// notification, so renaming a property does not leave a stale string.
    /// </summary>
    private static readonly string _nomProprieteOngletSelected = ReflexionHelper<FiltreReportVM2>.GetNomMembreAvecAjout(f => f.OngletSelected);
    private static readonly string _nomProprieteFiltreReportZone = ReflexionHelper<FiltreReportVM2>.GetNomMembreAvecAjout(f => f.FiltreReportZone);
    private ReportZoneFilter _filtreReportZone;
    private readonly ComplementModeleVM _complementModele;
    private static readonly string _nomProprieteTexteRecherche = ReflexionHelper<FiltreReportVM2>.GetNomMembreAvecAjout(f => f.TexteRecherche);
    #endregion

    #region Constructeurs
    /// <summary>
    /// The base constructor receives the project and project source taken from source, so source
    /// must be non-null before any field here is set.
    /// </summary>
    internal FiltreReportVM2(ReportVM source, PreferenceBase preference, FiltreVM element, Champ initialisationChamp, ContainerGenerateurIdentifiantChamp generateurIdentifiant, UndoRedoManager undoRedoManager, bool readOnly, ManagerProjetClient managerProjet, IEnumerable<ChampReportVM> champsReportSelectionnable, IEnumerable<ChampReportVM> champsReport, MultiReportDC multiReportDCVM, ComplementModele complementModele, ElementsTableur elementsTableurVM, bool isToutDeplier, FiltreGroupeVM filtreContainerReport, int nbreMaxTypeDeFiltreAvecType, SelecteurUnique<IFiltreBaseVM> selecteurFiltre, Action actionLicence, bool regleChampExit)
        : base(preference, element, filtreContainerReport, nbreMaxTypeDeFiltreAvecType, readOnly, isToutDeplier, undoRedoManager, generateurIdentifiant, source.ObjetBinded.Modele.GetProjet(), new WorkerManager(), managerProjet, (source.ObjetBinded.Source as SourceReportProjetBuilder)?.SourceProjet, actionLicence, MyKernel.BI.Moteur.MyEnum.EnumTypeExecution.Report)
    {
        ChampsReport = new ObservableCollection<SelectedChampVM>();
        // A WHERE filter can only use selectable report fields; other filters offer every report
        // field. In both cases fields whose CanBeDisplayed is false are skipped, and a null list
        // leaves ChampsReport empty.
        if (IsFiltreWhere)
        {
            if (champsReportSelectionnable is not null)
                foreach (ChampReport champ in champsReportSelectionnable.Where(cVM => cVM.CanBeDisplayed).Select(cVM => cVM.ObjetBinded))
                    ChampsReport.Add(new SelectedChampVM(champ, _SelecteurFiltreChamp, null, null));
        }
        else
        {
            if (champsReport is not null)
                foreach (ChampReport champ in champsReport.Where(cVM => cVM.CanBeDisplayed).Select(cVM => cVM.ObjetBinded))
                    ChampsReport.Add(new SelectedChampVM(champ, _SelecteurFiltreChamp, null, null));
        }
        // These fields are read by CreerFiltreZoneVM and the other overrides, so they are assigned
        // before Initialiser runs on the last line.
        _source = source;
        _multiReportDCVM = multiReportDCVM;
        _elementsTableurVM = elementsTableurVM;
        _selecteurFiltre = selecteurFiltre;
        _regleChampExit = regleChampExit;
        _complementModele = new ComplementModeleVM(null, complementModele, _SelecteurFiltreChamp, null, _UndoRedoManager, null, null);

        // Only multi-reports expose link fields; the label tells consolidation links from plain
        // links.
        if (source.ObjetBinded.IsMultiReport)
        {
            this.ComplementModele.Liaisons = new MyObservableLiaisonCollection(source.ObjetBinded.ProprieteMultiReport.Liaisons, this, _SelecteurFiltreChamp);
            this.ComplementModele.LiaisonsLibelle = source.ObjetBinded.IsConsolidation ? Traduction.rs_ChampsDeConsolidation : Traduction.rs_ChampsDeLiaison;
        }

        // GetDefaultView returns the view shared by every binding to ChampsReport, so this filter
        // applies wherever the collection is shown through its default view.
        _collectionViewFiltreAChoisir = CollectionViewSource.GetDefaultView(ChampsReport);
        _collectionViewFiltreAChoisir.Filter = CollectionViewSource_Filter;
        // An explicit initial field wins; otherwise the field stored on the bound filter is used.
        Initialiser(initialisationChamp ?? element.ObjetBinded.Champ);
    }
    #endregion

    #region Propri√©t√©s
    /// <summary>
    /// Raises the change notification on every set, even when the tab is unchanged.
    /// </summary>
    public EnumOngletFiltre OngletSelected { get => _ongletSelected; set { _ongletSelected = value; OnPropertyChanged(_nomProprieteOngletSelected); } }
    #endregion
    #region M√©thodes
    protected override void Initialiser(Champ champ)
    {
        base.Initialiser(champ);
        // Rules are checked again once the base has rebuilt the sub-models, so the zone rule
        // reflects the new field.
        VerifierRegles();
    }
    protected override FiltreChampBaseVM CreerFiltreChampVM()
    {
        FiltreDeuxChampsVM res = new FiltreDeuxChampsVM(this, _UndoRedoManager);
        // Seeds the two destination fields from the stored filter so an existing filter reopens
        // with its fields.
        res.InitialiserChamps(_Element.ObjetBinded.ChampDest1, _Element.ObjetBinded.ChampDest2);
        return res;
    }
    protected override FiltreValeurVM CreerFiltreValeurVM() => new ReportFilterValueVM(_Element.ObjetBinded, this, _GenerateurIdentifiant, _Preference, _WorkerManager, true, _source.ObjetBinded);
    protected override FiltreZoneVM CreerFiltreZoneVM()
    {
        // Each call builds a new zone filter, and the setter notifies bindings. Its rule is added
        // to Regles so it is checked with the others.
        FiltreReportZone = new ReportZoneFilter((FiltreReport)_Element.ObjetBinded, this, _elementsTableurVM, _regleChampExit, _source.EnumerateLignes);
        if (FiltreReportZone is not null)
            Regles.Add(FiltreReportZone.RegleFiltreZone);
        return FiltreReportZone;
    }
    /// <summary>
    /// Looks up the identifier in a fixed order: report fields, then favorites, then the whole
    /// destination tree, then calculated fields, then links by name on multi-reports. The first
    /// match wins, so an identifier present in both ChampsReport and favorites resolves to the
    /// report field and selects the Report tab.
    /// </summary>
    protected override ISelectable GetChamp(string identifiant, string nom)
    {
        ISelectable champ = IdentifiableHelper.GetByIdentifiant<SelectedChampVM>(ChampsReport, identifiant);
        if (champ is not null)
        {
            OngletSelected = EnumOngletFiltre.Report;
            return champ;
        }

        champ = IdentifiableHelper.GetByIdentifiant<ChampBaseComplementBaseVM>(ComplementModele.ChampsFavoris, identifiant);
        if (champ is null)
            champ = IdentifiableHelper.GetByIdentifiant<ChampBaseComplementBaseVM>(ChampVMHelper.EnumererArbreChamp<ChampBaseComplementBaseVM>(ComplementModele.ChampsDestinations), identifiant);
        if (champ is null)
            champ = IdentifiableHelper.GetByIdentifiant<ChampCalculedVM>(ComplementModele.ChampsCalculed, identifiant);
        if (champ is null && _source.ObjetBinded.IsMultiReport)
            champ = NomHelper.GetByNomOrDefault<LiaisonVM>(ComplementModele.Liaisons, identifiant, liaison => liaison.ObjetBinded.Nom);
        // The Modele tab is selected even when nothing was found and null is returned.
        OngletSelected = EnumOngletFiltre.Modele;
        return champ;
    }

    public override IModeleSource GetModele() => _source.ObjetBinded.Modele;
    #endregion

    #region Propri√©t√©s
    public FiltreDeuxChampsVM FiltreChampReport => base.FiltreChamp as FiltreDeuxChampsVM;
    public ReportZoneFilter FiltreReportZone { get => _filtreReportZone; private set { _filtreReportZone = value; OnPropertyChanged(_nomProprieteFiltreReportZone); } }
    public ComplementModeleVM ComplementModele => _complementModele;
    public string TexteRecherche { get => ComplementModele.TexteRecherche; set { ComplementModele.TexteRecherche = value; OnPropertyChanged(_nomProprieteTexteRecherche); CollectionViewSource_Filter(); } }

    /// <summary>
    /// When the base has no field selected, the selection may be a link or a link detail, whose
    /// underlying field is returned instead; any other selection gives null.
    /// </summary>
    public override Champ SelectedChamp
    {
        get
        {
            Champ champ = base.SelectedChamp;
            if (champ is not null)
                return champ;
            if (_SelecteurFiltreChamp.SelectedItem is LiaisonVM liaison)
                return liaison.ObjetBinded.GetChamp();
            if (_SelecteurFiltreChamp.SelectedItem is LiaisonDetailVM liaisonDetail)
                return liaisonDetail.ObjetBinded.Champ;

            return null;
        }
    }
    /// <summary>
    /// Returns the first failure: base checks first, then the zone filter when one exists.
    /// </summary>
    public override RetourAvecErreur IsValide()
    {
        RetourAvecErreur isValide = base.IsValide();
        if (!isValide.IsOperationReussie)
            return isValide;
        if (FiltreReportZone is not null)
        {
            RetourAvecErreur isValideFiltreReportZone = FiltreReportZone.IsValide();
            if (!isValideFiltreReportZone.IsOperationReussie)
                return isValideFiltreReportZone;
        }
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Base values are gathered first; a failure there stops before any spreadsheet connection is
    /// opened.
    /// </summary>
    public override RetourAvecErreur RecupererValeur(RecuperateurValeurs recuperateurValeurs, FiltreGroupe filtreGroupe, BaseDeDonnee baseDeDonnee, bool simulationCompilation)
    {
        RetourAvecErreur retour = base.RecupererValeur(recuperateurValeurs, filtreGroupe, baseDeDonnee, simulationCompilation);
        if (!retour.IsOperationReussie)
            return retour;

        // The using block disposes the connection after both the fill and the assignment, so zone
        // values are read and applied over one session.
        using (RetourAvecErreurDisposable<MyTableur.FW.FW.Classe.TableurBase> retourTableur = MyTableur.FW.FW.Classe.FabriqueTableur.SeConnecter(TableurRUI.TableurPourExecution, default(MyTableur.FW.FW.MyEnum.EnumFiger), true, false))
        {
            if (!retourTableur.IsOperationReussie)
                return RetourAvecErreurHelper.ToRetourAvecErreur(retourTableur);

            // Every zone read shares this one connection instead of connecting again each time.
            RetourAvecErreur retourRemplir = RecuperateurValeursZoneBuilderInitialisationHelper.RemplirRecuperateurValeursZonesFromFiltresReport(recuperateurValeurs, () => retourTableur, retourTableur.Retour.GetCelluleActiveAvanced(), filtreGroupe, false);
            if (!retourRemplir.IsOperationReussie)
                return retourRemplir;
            // Runs only when the fill succeeded, so filters never receive partial zone values.
            RecuperateurValeursZoneBuilderUtilisationHelper.AffecterValeursZonesToFiltresReport(recuperateurValeurs, filtreGroupe, false);
        }
        return RetourAvecErreur.OperationReussie;
    }

    public ObservableCollection<SelectedChampVM> ChampsReport { get; }
    #endregion
    #region M√©thodes
    /// <summary>
    /// Offers destination fields followed by calculated fields; favorites, report fields and links
    /// are not included.
    /// </summary>
    protected override IEnumerable<ChampBase> GetChamps()
    {
        return _complementModele.ChampsDestinations.Select(c => c.ObjetBinded).Concat<ChampBase>(_complementModele.ChampsCalculed.Select(c => c.ObjetBinded));
    }
    /// <summary>
    /// A one-operand operator clears the second zone selection so no stale second zone remains.
    /// </summary>
    protected override void SelectedOperateurChanged(EnumOperateur operateurSelected)
    {
        base.SelectedOperateurChanged(operateurSelected);

        if (!IsOperateur2Operandes)
            FiltreReportZone.SelecteurZone2.Deselectionner();
    }

    /// <summary>
    /// Link tables exist only on multi-reports; any other report raises InterneException.
    /// </summary>
    public ReportExecutableBase GetTable(LiaisonDetail liaisonDetailCour)
    {
        if (_source.ObjetBinded.IsMultiReport)
            return _multiReportDCVM.GetTable(liaisonDetailCour);
        else
            throw new InterneException();
    }
    public IEnumerable<NommableChampVM> MiseAJourChamps(LiaisonDetail liaisonDetail)
    {
        if (_source.ObjetBinded.IsMultiReport)
            return _multiReportDCVM.MiseAJourChamps(liaisonDetail);
        else
            throw new InterneException();
    }
    /// <summary>
    /// The zone rule is checked after the base rules, and is skipped while no zone filter exists.
    /// </summary>
    protected override void VerifierRegles()
    {
        base.VerifierRegles();
        FiltreReportZone?.RegleFiltreZone.Verifier();
    }
    /// <summary>
    /// After the base step, the view model is reset onto a new empty FiltreReport. It gets a fresh
    /// identifier from the report model and shares the old filter's owner and parent.
    /// </summary>
    protected override void AjouterExecute()
    {
        base.AjouterExecute();
        string generationIdentifiant = MyKernel.BI.BI.Helper.GenerateurIdentifiant.GenererIdentifiant<IChampBase>((IGenerateurIdentifiant<IChampBase>)_source.ObjetBinded.Modele, false, MyKernel.BI.BI.Classe.Filtre.IdentifiantParDefaut, true, null, 6);

        FiltreReport newFiltreReport = new FiltreReport(_Element.ObjetBinded.Owner, generationIdentifiant, _Element.ObjetBinded.Parent);
        this._Element = FabriqueFiltreVM.CreerFiltreVM((MyKernel.BI.BI.Classe.Filtre)newFiltreReport, (ManagerProjetBuilderBase)_source.ObjetBinded.ManagerReport, _UndoRedoManager, _selecteurFiltre, _UpdateNbreFiltres, () => _source.RegleReportContientChampObsolete, _Projet, false);

        // Clears the value and field selection before Initialiser runs with a null field, so the
        // new filter starts blank.
        NettoyerFiltreValeur();
        _SelecteurFiltreChamp.Deselectionner();

        Initialiser((Champ)null);
    }
    /// <summary>
    /// Bundles an undo step for each sub-model that exists, then the filter modification itself.
    /// The composite takes its label from that last step, and an empty name is used when no field
    /// is selected.
    /// </summary>
    protected override UndoRedoBase CreerUndoRedoPourModification(FiltreVM objSource)
    {
        List<UndoRedoBase> toutesLesActions = new List<UndoRedoBase>();
        if (FiltreAttribut is not null)
            toutesLesActions.Add(FiltreAttribut.CreerUndoRedoPourModification(objSource));
        if (FiltreChamp is not null)
            toutesLesActions.Add(FiltreChamp.CreerUndoRedoPourModification(objSource));
        if (FiltreValeur is not null)
            toutesLesActions.Add(FiltreValeur.CreerUndoRedoPourModification(objSource));
        if (FiltreReportZone is not null)
            toutesLesActions.Add(FiltreReportZone.CreerUndoRedoPourModification(objSource));

        ModifierFiltreVM actionModifierFiltre = new ModifierFiltreVM(objSource, this, SelectedChamp is not null ? SelectedChamp.Nom : string.Empty, _UpdateNbreFiltres, null);
        toutesLesActions.Add(actionModifierFiltre);
        return new UndoRedoComposite(toutesLesActions, actionModifierFiltre.GetLibelle());
    }
    public override void OnFermer()
    {
        base.OnFermer();
        // The zone filter is disposed on close; a null zone is skipped.
        FiltreReportZone?.Dispose();
    }
    #endregion

    #region Propri√©t√©s
    /// <summary>
    /// The SQL query is shown only for a single report whose model is a MySystem model.
    /// </summary>
    public bool IsRequeteSQLVisible => !_source.ObjetBinded.IsMultiReport && _source.ObjetBinded.Modele.IsModeleMySystem;
    public UndoRedoManager UndoRedoManager => _UndoRedoManager;
    #endregion
}
