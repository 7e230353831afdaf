/*
 * Backs the editing screen for one ETL programme. It shows the project's items as a searchable
 * tree, tracks which data models the programme loads, edits its frequency settings and its
 * sequential or parallel mode, and opens an execution window. Each user edit appends an entry to
 * the shared undo list and raises the pending-changes flag, which HasPendingChanges combines with
 * the frequency view model's own modified state. The constructor builds the frequency editor, but
 * the item tree and tick state are built only by InitialiserProgrammation, which it skips while
 * the project's models are still loading. Ticking a model goes through ApplyChecked, and
 * InitialiserInclusionDependances then rebuilds ModelesACharger from the ticked models plus the
 * dependencies they pull in.
 */
using App.Views;
using MyCore.FW.Helper;
using MyData.RUI.Vue;
using MyData.RUI.VueModele.Interface;
using IxbeRix.RUI.VueModele;
using IxbeRix.RUI.VueModele.Helper;
using IxbeRix.RUI.VueModele.Interface;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele.Interface;
using Frequence = MyKernel.BI.BI.Classe.Frequence;

namespace MyData.RUI.VueModele;

public sealed class ProgrammeEtlVM : ProgrammeEtlBaseVM, IProgrammationVM, IItemExtensionVM
{
    #region Attributes

    /// <summary>
    /// Holds the caller's list by reference, so entries appended here appear in the caller's undo
    /// history.
    /// </summary>
    private readonly List<UndoRedoBase> _undoRedos;
    private readonly ProjetDataDC _projetDataDc;
    private readonly ItemExtensionVM _itemExtensionVM;
    /// <summary>
    /// Pending-changes flag. Every edit sets it through SetPendingChanges(true), and the
    /// constructor clears it once loading is done.
    /// </summary>
    private bool isReloadAtDC;

    #endregion

    #region Cte
        
    /// <summary>
    /// Property-name strings are computed once per type from the lambdas and passed to
    /// OnPropertyChanged, so renaming a property keeps its notification in step.
    /// </summary>
    private static readonly string PROPERTY_TEXTERECHERCHEITEMPROJET = MyCore.FW.Helper.ReflexionHelper<ProgrammeEtlVM>.GetNomMembreAvecAjout(p => p.TexteRechercheItemProjet);
    private string _texteRechercheMembre;
    private bool _isAfficherArbreMembres = true;
    private static readonly string PROPERTY_ISAFFICHERARBREITEMSPROJET = MyCore.FW.Helper.ReflexionHelper<ProgrammeEtlVM>.GetNomMembreAvecAjout(p => p.IsAfficherArbreItemsProjet);

    private static readonly string PROPERTY_PROGRESSION = MyCore.FW.Helper.ReflexionHelper<ProgrammeEtlVM>.GetNomMembreAvecAjout(p => p.Progression);
    private int _progression;
    private static readonly string PROPERTY_ETATPROGRESSION = MyCore.FW.Helper.ReflexionHelper<ProgrammeEtlVM>.GetNomMembreAvecAjout(p => p.EtatProgression);
    private EnumEtatProgression _stateProgression;
    private readonly string _etapeProgression;

    private readonly string _historiqueProgression = string.Empty;
    private static readonly string PROPERTY_ISINEDITION = MyCore.FW.Helper.ReflexionHelper<ProgrammeEtlVM>.GetNomMembreAvecAjout(p => p.IsInEdition);
    private bool _isInEdition;
    private static readonly string PROPERTY_NOMENCOURSRENOMMAGE = MyCore.FW.Helper.ReflexionHelper<ProgrammeEtlVM>.GetNomMembreAvecAjout(p => p.NomEnCoursRenommage);
    private string _nomEnCoursRenommage;
    private static readonly string PROPERTY_FREQUENCES = MyCore.FW.Helper.ReflexionHelper<ProgrammeEtlVM>.GetNomMembreAvecAjout(p => p.Frequences);
    private FrequencesVM _frequences;
    private static readonly string PROPERTY_SELECTEDONGLET = MyCore.FW.Helper.ReflexionHelper<ProgrammeEtlVM>.GetNomMembreAvecAjout(p => p.SelectedOnglet);
    private int _selectedOnglet;
    private static readonly string PROPERTY_ISEXECUTIONPARALLELE = MyCore.FW.Helper.ReflexionHelper<ProgrammeEtlVM>.GetNomMembreAvecAjout(p => p.IsExecutionParallele);
    /// <summary>
    /// Starts from ObjetBinded.TypeExecution. IsExecutionParallele reports true only for Task and
    /// false for every other value.
    /// </summary>
    private EnumParallelisation _parallelisation;

    /// <summary>
    /// Each command is created on first read and then reused for the life of this view model.
    /// </summary>
    private ICommand _renommerCommand;
    private ICommand _modifierListeModelesAChargerCommand;
    private ICommand _lancerExecutionCommand;
    private ICommand _toutDecocherCommand;
    private ICommand _toutCocherCommand;

    #endregion

    #region Constructor

    internal ProgrammeEtlVM(ProgrammeEtl programmeEtl, GestionETLVM gestionETLVM, SourceProjetClient sourceVM,
        List<UndoRedoBase> undoRedoCollection, UndoRedoManager undoRedoManager, ProjetDataDC projetDataDc)
        : base(programmeEtl, gestionETLVM, sourceVM, false)
    {
        _undoRedos = undoRedoCollection;
        _projetDataDc = projetDataDc;
        // The name is passed as a delegate, so the extension view model reads the current Nom,
        // including after a rename.
        _itemExtensionVM = new ItemExtensionVM(programmeEtl.InfoExtension, GetNomItemProjet);

        // When no programmation contains this programme, a new Frequence is edited instead.
        var source = _Projet.GetProgrammationContenant(ObjetBinded);
        var frequence = source != null ? source.Frequence : new Frequence();
        Frequences = new FrequencesVM(frequence, _undoRedos, undoRedoManager);
        // FrequencesVM raises DemandeResume to ask for its summary to be rebuilt, which
        // InitializeFrequences does.
        Frequences.DemandeResume += Frequences_DemandeResume;

        DateDerniereExecution = ObjetBinded.DateDerniereExecution;

        RefreshStatus();
        // Cleared after loading, so building the view model is not reported as an unsaved change.
        SetPendingChanges(false);

        ActualiserHistoriqueLancements();

        // Tab 0 is selected when the management view model allows deleting elements; otherwise tab
        // 2 is selected.
        SelectedOnglet = _GestionETLVM.CanSupprimerElement ? 0 : 2;
        _parallelisation = ObjetBinded.TypeExecution;

        InitializeFrequences();

        // While models are loading, ItemsProjet and ItemsProjetFiltred stay null.
        // InitialiserProgrammation must therefore be called before searching or using the tick
        // commands.
        if (!projetDataDc.AreModelesLoading)
        {
            InitialiserProgrammation(undoRedoManager);
        }
    }

    #endregion

    #region IGestionProgrammeVM

    public IGestionProgrammeVM GestionETLVM => (IGestionProgrammeVM)_GestionETLVM;

    #endregion

    #region IItemExtensionVM

    public ItemExtensionVM ItemExtensionVM => _itemExtensionVM;

    #endregion

    #region GestionProgrammeVM Override

    /// <summary>
    /// True after any edit made here, or when the frequency editor reports its own modification.
    /// </summary>
    internal bool HasPendingChanges() => isReloadAtDC || Frequences.IsModified;

    internal void SetPendingChanges(bool valeur) => isReloadAtDC = valeur;

    #endregion

    #region IItemProjetRecherche

    public string TexteRechercheItemProjet
    {
        get { return _texteRechercheMembre; }
        set
        {
            _texteRechercheMembre = value;
            // The filter is rebuilt before the tree visibility changes, so the filtered list is
            // ready when the tree is hidden.
            UpdateItemProjetFiltered();
            // A blank or whitespace-only search shows the full tree; any other text shows the
            // filtered list.
            IsAfficherArbreItemsProjet = string.IsNullOrWhiteSpace(value);
            OnPropertyChanged(PROPERTY_TEXTERECHERCHEITEMPROJET);
        }
    }

    public bool IsAfficherArbreItemsProjet
    {
        get { return _isAfficherArbreMembres; }
        private set
        {
            _isAfficherArbreMembres = value;
            OnPropertyChanged(PROPERTY_ISAFFICHERARBREITEMSPROJET);
        }
    }

    #endregion

    #region Properties

    public MyObservableItemProjetCollection ItemsProjet { get; private set; }

    public ObservableCollection<IItemProjetVM> ItemsProjetFiltred { get; private set; }

    private void UpdateItemProjetFiltered()
    {
        var joursData = ItemsProjet.EnumerateItems();
        ItemsProjetFiltred.Clear();

        // An empty search leaves the filtered list empty rather than copying every item into it.
        if (!string.IsNullOrEmpty(TexteRechercheItemProjet))
        {
            ItemsProjetFiltred.AddRange(joursData.Where(IsMatchingRecherche));
        }
    }

    public int Progression
    {
        get { return _progression; }
        set
        {
            _progression = value;
            OnPropertyChanged(PROPERTY_PROGRESSION);
        }
    }

    public EnumEtatProgression EtatProgression
    {
        get { return _stateProgression; }
        set
        {
            _stateProgression = value;
            OnPropertyChanged(PROPERTY_ETATPROGRESSION);
        }
    }

    public string EtapeProgression => _etapeProgression;

    public string HistoriqueProgression => !string.IsNullOrEmpty(_historiqueProgression) ? _historiqueProgression : null;

    public bool IsInEdition
    {
        get { return _isInEdition; }
        set
        {
            _isInEdition = value;
            OnPropertyChanged(PROPERTY_ISINEDITION);
        }
    }

    public string NomEnCoursRenommage
    {
        get { return _nomEnCoursRenommage; }
        set
        {
            _nomEnCoursRenommage = value;
            OnPropertyChanged(PROPERTY_NOMENCOURSRENOMMAGE);
        }
    }

    public FrequencesVM Frequences
    {
        get { return _frequences; }
        private set
        {
            _frequences = value;
            OnPropertyChanged(PROPERTY_FREQUENCES);
        }
    }

    private void ActualiserHistoriqueProgression(string historique)
    {
    }

    private void Frequences_DemandeResume(object? sender, EventArgs e)
    {
        InitializeFrequences();
    }

    public int SelectedOnglet
    {
        get { return _selectedOnglet; }
        set
        {
            _selectedOnglet = value;
            OnPropertyChanged(PROPERTY_SELECTEDONGLET);
        }
    }

    public bool IsExecutionParallele
    {
        // Maps the mode onto a checkbox: Task is parallel, Sequentiel is not.
        get { return _parallelisation == EnumParallelisation.Task; }
        set
        {
            _parallelisation = value
                ? EnumParallelisation.Task
                : EnumParallelisation.Sequentiel;

            SetPendingChanges(true);

            // The undo entry carries the bound programme's current TypeExecution and the new mode.
            // Its lambda writes a value into ObjetBinded.TypeExecution.
            _undoRedos.Add(new ChangerPropriete<ProgrammeEtlVM, EnumParallelisation>(this,
                (sm, p) => sm.ObjetBinded.TypeExecution = p, ObjetBinded.TypeExecution, _parallelisation, string.Empty, true));

            OnPropertyChanged(PROPERTY_ISEXECUTIONPARALLELE);
        }
    }

    #region ItemExtensionVM

    public bool IsHerited => ItemExtensionVM.IsExtension;

    /// <summary>
    /// Inherited (extension) programmes are read-only except for their frequency settings.
    /// </summary>
    public bool IsReadOnlyExceptFrequence => IsHerited;

    #endregion

    #endregion

    #region Commands

    public ICommand RenommerCommand
        => _renommerCommand ?? (_renommerCommand = new DelegateCommand(Renommer_Executed, CanRenommer_Executed));

    /// <summary>
    /// Renaming is offered only while no edit is in progress.
    /// </summary>
    private bool CanRenommer_Executed() => !IsInEdition;

    private void Renommer_Executed()
    {
        // The rename action gets the bound programme, the pending name and the management view
        // model's persistence. It is queued on the undo list before Nom changes.
        var renommerCommand = new RenameEtlAction(ObjetBinded, NomEnCoursRenommage, _GestionETLVM.Persistance);
        _undoRedos.Add(renommerCommand);
        Nom = NomEnCoursRenommage;
        SetPendingChanges(true);
    }

    public ICommand ModifierListeModelesAChargerCommand => _modifierListeModelesAChargerCommand ??
                                                           (_modifierListeModelesAChargerCommand =
                                                               new DelegateCommand<ItemModeleDataVM>(
                                                                   ApplyChecked));

    private void ApplyChecked(ItemModeleDataVM? item)
    {
        // Items that are null or cannot be ticked are ignored. The item's IsCheckedForEtl has
        // already been changed by the caller, as ToutCocher and ToutDecocher show.
        if (item == null || !item.IsCheckableForEtl) return;

        var undoRedoCHecked = new List<UndoRedoBase>();

        ApplyChecked(item, undoRedoCHecked);

        // All actions from one click become a single composite undo entry. The removal message is
        // used when the new state is false or null, and the add message when it is true.
        _undoRedos.Add(new UndoRedoComposite(undoRedoCHecked, string.Format(
            !item.IsCheckedForEtl.HasValue || !item.IsCheckedForEtl.Value ? Traduction.rs_SuppressionDuModeleXDesETLs : Traduction.rs_AjoutModeleXauxETLs, item.Nom), null));
    }

    /// <summary>
    /// Chooses the branch from the three-state tick: true adds the model, false removes it as an
    /// explicit untick, and null removes it as undetermined. For example, unticking model M removes
    /// M from ModelesACharger, recomputes the dependencies and records a ModeleEtlUndoAction.
    /// </summary>
    private void ApplyChecked(ItemModeleDataVM item, ICollection<UndoRedoBase> undoRedoCHecked)
    {
        SetPendingChanges(true);

        if (item.IsCheckedForEtl.HasValue)
        {
            if (item.IsCheckedForEtl.Value)
            {
                // If the model is already present, no action is recorded, but the pending flag is
                // still set and the composite entry is empty.
                if (!ModelesACharger.Contains(item))
                {
                    //Etat coché
                    item.IsCheckedForEtl = true;
                    ModelesACharger.Add(item);
                    InitialiserInclusionDependances();

                    undoRedoCHecked.Add(new ToggleModeleEtlAction(ObjetBinded, item));
                }
            }
            else
            {
                SetPendingChanges(true);
                //Etat décoché
                item.IsCheckedForEtl = false;
                ModelesACharger.Remove(item);
                InitialiserInclusionDependances();

                undoRedoCHecked.Add(new ModeleEtlUndoAction(ObjetBinded, item));
            }
        }
        else
        {
            SetPendingChanges(true);
            //Etat indéterminé
            item.IsCheckedForEtl = null;
            ModelesACharger.Remove(item);
            InitialiserInclusionDependances();

            undoRedoCHecked.Add(new ModeleEtlAction(ObjetBinded, item));
        }
    }

    private void InitializeFrequences()
    {
        // The prefix sentence is built from the programme's current name.
        var resumeFrequence = $"{string.Format(Traduction.rs_LeLancementProgrammationXAuraLieu, Nom)}";
        Frequences.Resume = Frequences.GenererResume();
        // The regenerated summary is lowercased and appended to the prefix sentence.
        ActualiserHistoriqueProgression($"{resumeFrequence}{Frequences.Resume.ToLower()}");
    }

    public ICommand LancerExecutionCommand
        => _lancerExecutionCommand ?? (_lancerExecutionCommand = new DelegateCommand(LancerExecution_Executed, CanLancerExecution_Executed));

    private void LancerExecution_Executed()
    {
        // Runs a real execution with hidden models, using the edited parallel mode and the
        // currently selected models. The save callback reloads the project's models with
        // up-to-date identifiers.
        var execution = new ExecutionETLDC(_Projet, ModelesACharger, _Source, isModelesVisible: false, isSimulation: false,
            nom: ObjetBinded.Nom, parallelisation: _parallelisation, nbLigneALire: -1, etl: ObjetBinded,
            enregistrerProjet: () => _projetDataDc.RechargerModelesAvecIdentifiantsAJour(), _projetDataDc.IsCreerTableAVide, false);
        // The execution object is given both to the window and to WindowManager.
        WindowManager.ShowWindow(new EtlExecutionWindow(execution, false), execution, true, true);
    }

    /// <summary>
    /// Execution is disabled while the extension view model flags the commercial licence as
    /// invalid.
    /// </summary>
    private bool CanLancerExecution_Executed() =>
       !ItemExtensionVM.IsLicenceCommercialeInvalide;

    public ICommand ToutDecocherCommand => _toutDecocherCommand ?? (_toutDecocherCommand = new DelegateCommand(ToutDecocher_Executed));

    private void ToutDecocher_Executed()
    {
        // Unticking all sets each model to null, not false, so each one goes through the
        // undetermined branch. Because the dependency walk only skips explicit false, these models
        // can still be pulled back in as dependencies.
        var listeModeles = ItemsProjet.EnumerateItems().OfType<ItemModeleDataVM>().Where(x => x.IsCheckableForEtl);
        foreach (var itemModelesDataVM in listeModeles)
        {
            itemModelesDataVM.IsCheckedForEtl = null;
            // Each model gets its own composite undo entry, so reversing the whole operation takes
            // one undo per model.
            ApplyChecked(itemModelesDataVM);
        }
    }

    public ICommand ToutCocherCommand => _toutCocherCommand ?? (_toutCocherCommand = new DelegateCommand(ToutCocher_Executed));

    private void ToutCocher_Executed()
    {
        var listeModeles = ItemsProjet.EnumerateItems().OfType<ItemModeleDataVM>().Where(x => x.IsCheckableForEtl);
        foreach (var itemModelesDataVm in listeModeles)
        {
            // Ticking all goes through the true branch, so models already selected add nothing to
            // the undo entry.
            itemModelesDataVm.IsCheckedForEtl = true;
            ApplyChecked(itemModelesDataVm);
        }
    }

    #endregion

    #region Private methods

    internal void InitialiserProgrammation(UndoRedoManager undoRedoManager)
    {
        // The item tree is rebuilt from the project's list, with no parent folder.
        ItemsProjet = new MyObservableItemProjetCollection(_Projet.Liste, undoRedoManager,
            _projetDataDc, _Source, dossierParent: null, _Projet,
            new SelecteurMultiple<IItemProjetVM<ItemProjetBase>>(nameof(MyObservableItemProjetCollection)), false);

        //On place le modèle de données en premier de la liste des items du projet
        //afin que ce soit une source affiché en haut de liste dans le choix des dépendances
        var itemModeleRoot = ItemsProjet.OfType<ConnexionItemVM>().FirstOrDefault(m => !m.IsDatawarehouse);
        // When no non-datawarehouse connection exists, the order is left unchanged.
        if (itemModeleRoot != null)
        {
            var indexInRoot = ItemsProjet.IndexOf(itemModeleRoot);
            ItemsProjet.Move(indexInRoot, 0);
        }

        // Starts empty; it is filled only once search text is entered.
        ItemsProjetFiltred = [];
        // Flags tree items that lack a licence, using the source configuration, before any tick is
        // applied.
        CalculItemProjetSansLicenceHelper.InitialiserElementsSansLicence(_Projet, _Source.Configuration,
            ItemsProjet.EnumerateItems().OfType<IItemExtensionVM>().ToList());

        InitialiserModelesSelected();

        //On coche les modèles sélectionnés de la commande
        var listItemModeleDataVms = ItemsProjet.EnumerateItems().OfType<ItemModeleDataVM>().ToList();

        // Stored identifiers are matched by Identifiant. An identifier with no matching
        // item, or an item that cannot be ticked, is skipped, so stale entries leave no box
        // ticked.
        foreach (var item in ObjetBinded.ModelesACharger.Select(m => listItemModeleDataVms.Find(i => i.Identifiant == m))
                     .Where(item => item?.IsCheckableForEtl == true))
        {
            item.IsCheckedForEtl = true;
        }

        // A model stored in both lists ends up unticked, because this loop runs after the ticking
        // loop.
        foreach (var item in ObjetBinded.ModelesAEnlever.Select(m => listItemModeleDataVms.Find(i => i.Identifiant == m))
                     .Where(item => item?.IsCheckableForEtl == true))
        {
            item.IsCheckedForEtl = false;
        }

        // Rebuilds the selection now that the stored ticks are applied.
        InitialiserInclusionDependances();
    }

    private void InitialiserInclusionDependances()
    {
        // Removes every model not ticked true, including dependencies added with a null tick by an
        // earlier walk, so the list is recomputed from scratch each time. For example, if A is
        // ticked and uses B, B is added; after A is unticked, B is removed and nothing adds it
        // back. The array snapshot allows removing during the loop.
        foreach (var modele in ModelesACharger.OfType<ItemModeleDataVM>().Where(m => m.IsCheckedForEtl != true).ToArray())
        {
            ModelesACharger.Remove(modele);
        }

        // A snapshot is needed because the recursive walk adds models to ModelesACharger while
        // this loop runs.
        foreach (var modele in ModelesACharger.ToList())
        {
            InitialiserInclusionDependances(modele.ObjetBinded);
        }
    }

    /// <summary>
    /// Follows the models that a model uses (ModelesUtilised) only when IsInclureSourceETL is set. A dependency is
    /// added, and then walked in turn, only if the user has not explicitly unticked it (null or
    /// true), it is not already present and it can be ticked. The Contains check also stops the
    /// recursion on a cycle, because a model already in the list is never walked again.
    /// </summary>
    private void InitialiserInclusionDependances(Modele modele)
    {
        if (modele.IsInclureSourceETL)
        {
            foreach (var modeleItemProjet in ItemsProjet.EnumerateItems().OfType<ItemModeleDataVM>().Where(item => modele.ModelesUtilised.Any(m => m.Identifiant == item.Identifiant)))
            {
                if (modeleItemProjet.IsCheckedForEtl != false && !ModelesACharger.Contains(modeleItemProjet) &&
                    modeleItemProjet.IsCheckableForEtl)
                {
                    ModelesACharger.Add(modeleItemProjet);
                    InitialiserInclusionDependances(modeleItemProjet.ObjetBinded);
                }
            }
        }
    }

    /// <summary>
    /// Looks up the tree item whose Identifiant equals the model identifier, or null when
    /// there is none.
    /// </summary>
    protected override ModeleExecutionETLVM? GetItemModeleVM(Modele modele)
    {
        var modeleVM = ItemsProjet.EnumerateItems().OfType<ItemModeleDataVM>()
            .FirstOrDefault(item => item.Identifiant == modele.Identifiant);
        return modeleVM;
    }

    /// <summary>
    /// Every tree item must implement IRecherchable, or the cast throws.
    /// </summary>
    private bool IsMatchingRecherche(IItemProjetVM item)
        => ((IRecherchable)item).IsMatchRecherche(TexteRechercheItemProjet, false);

    #endregion

    #region IProgrammationVM Implementation

    /// <summary>
    /// The interface members forward to the base class's Nom, Status, DateDerniereExecution and
    /// IsProgrammationEnCours.
    /// </summary>
    string IProgrammationVM.Nom
    {
        get => Nom;
        set => Nom = value;
    }

    string? IProgrammationVM.Status => Status;

    DateTime? IProgrammationVM.DateDerniereExecution => DateDerniereExecution;

    bool IProgrammationVM.IsProgrammationEnCours => IsProgrammationEnCours;

    #endregion

    /// <summary>
    /// Read through the delegate given to ItemExtensionVM, so it always returns the current name.
    /// </summary>
    private string GetNomItemProjet() => Nom;
}
