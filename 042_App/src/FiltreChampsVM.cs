using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using IxbeRix.RUI.Utilitaire;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.FW.Preference;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.Actions.Action.Transformation;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.MyManager.Classe;
using MyKernel.RUI.Commun.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

/// <summary>
/// Représente un filtre DataWorker.
/// </summary>
internal sealed partial class FiltreChampsVM : ProprieteFiltreBaseVM
{
    #region Fields

    private readonly RegleFormuleChampSourceModeleConso _RegleFormuleChampSource;

    private readonly FormuleValideRegle _FormuleValideRegle;

    private readonly SelecteurUnique<IFiltreBaseVM> _SelecteurFiltre;

    private FiltreVariableVM _FiltreVariables;

    private readonly ItemModeleDataVM _ItemModeleData;
    private readonly EnumModeEdition _ModeEdition;

    private int _SelectedOngletChamps;

    private bool _IsReinitialiserETLIfCreate;

    #endregion

    #region Property Names

    private static readonly string FILTRE_VARIABLE_PROPERTYNAME = MyCore.FW.Helper.ReflexionHelper<FiltreChampsVM>.GetNomMembreAvecAjout(vm => vm.FiltreVariables);

    private static readonly string SELECTED_ONGLET_CHAMPS_PROPERTYNAME = MyCore.FW.Helper.ReflexionHelper<FiltreChampsVM>.GetNomMembreAvecAjout(vm => vm.SelectedOngletChamps);

    #endregion

    #region Constructeur

    /// <summary>
    /// Initialise une nouvelle instance de la classe <see cref="FiltreChampsVM"/>. 
    /// </summary>
    /// <param name="elementSrc">Modele src</param>
    /// <param name="filtre">Le filtre lié au vue modèle.</param>
    /// <param name="champ"></param>
    /// <param name="source">La source des données.</param>
    /// <param name="undoRedoManager">Le manager d'Undo/Redo.</param>
    /// <param name="isModeCreation">Précise si on le mode création du filtre.</param>
    /// <param name="managerProjetClient"></param>
    /// <param name="modeEdition"></param>
    /// <param name="isChampsTables"></param>
    /// <param name="isAfficherAjouterFiltre"></param>
    /// <param name="isReadOnlyEdition"></param>
    /// <param name="parent"></param>
    /// <param name="indexFiltre"></param>
    /// <param name="selecteurFitre"></param>
    /// <param name="updateNbreFiltres"></param>
    /// <param name="isAjoutTraductionInRegle"></param>
    internal FiltreChampsVM(ItemModeleDataVM elementSrc, FiltreVM filtre, Champ champ, SourceProjetClient source,
        UndoRedoManager undoRedoManager, bool isModeCreation, ManagerProjetClient managerProjetClient, EnumModeEdition modeEdition,
        bool isChampsTables, bool isAfficherAjouterFiltre, bool isReadOnlyEdition, FiltreGroupeVM parent, int indexFiltre, SelecteurUnique<IFiltreBaseVM> selecteurFitre, Action updateNbreFiltres, bool isAjoutTraductionInRegle = true)
        : base(managerProjetClient.Preference, filtre, parent, indexFiltre, isModeCreation, isReadOnlyEdition, undoRedoManager,
        new ContainerGenerateurIdentifiantChamp(elementSrc.ObjetBinded), source.PersistanceProjet.Projet, new GalroVik.RUI.VueModele.WorkerManager(), managerProjetClient, source, updateNbreFiltres, EnumTypeExecution.ETL, isAjoutTraductionInRegle, elementSrc.GetFilterUpdateAction())
    {
        _ItemModeleData = elementSrc;
        _ModeEdition = modeEdition;
        _SelecteurFiltre = selecteurFitre;

        // Computed once, before the switch, so every destination predicate below sees the same
        // answer about SQL translation for the source model.
        var traductionSqlPossible = GetModeleSource().IsTraductionSQLPossible(EnumTypeExecution.ETL);

        switch (GetModeEdition())
        {
            case EnumModeEdition.Dest:
                {
                    // In Dest mode a destination field is offered whenever SQL translation is
                    // possible, and otherwise only if it is available.
                    ChampsDestinations = SelectedChampBaseVMHelper.ConvertirToSelectedChampBaseVMCollection(GetModeleSource().ChampDestinations, _SelecteurFiltreChamp, null,
                        champDestination => traductionSqlPossible || IsChampDisponible(champDestination));
                    break;
                }
            case EnumModeEdition.DestEtSource:
                {
                    // DestEtSource inverts the Dest test: when SQL translation is possible, only
                    // available destination fields are offered, and otherwise all of them.
                    ChampsDestinations = SelectedChampBaseVMHelper.ConvertirToSelectedChampBaseVMCollection(GetModeleSource().ChampDestinations, _SelecteurFiltreChamp, null,
                        champDestination => !traductionSqlPossible || IsChampDisponible(champDestination));
                    break;
                }
            case EnumModeEdition.DestAvecFiltre:
                {
                    ChampsDestinations = SelectedChampBaseVMHelper.ConvertirToSelectedChampBaseVMCollection(GetModeleSource().ChampDestinations, _SelecteurFiltreChamp, null, IsChampDisponible);
                    break;
                }
            // Source mode builds no destination list, so ChampsDestinations stays null here; only
            // this mode creates the formula validity rule.
            case EnumModeEdition.Source:
                _FormuleValideRegle = new FormuleValideRegle(() => true, GetTexteFormule, Langue, GetModeleSource());
                break;
        }

        IsChampsTables = isChampsTables;
        IsAfficherAjouterFiltre = isAfficherAjouterFiltre;

        // ChampsTables is only created when table fields are requested; with IsChampsTables false
        // it stays null.
        if (IsChampsTables)
        {
            ChampsTables = new ObservableCollection<SelectedChampBaseVM>();
            FillChampsTables(ChampsTables, _SelecteurFiltreChamp);
        }

        OnFormuleChanged += FiltreChampsVM_OnFormuleChanged;

        // Added after the destination and table lists are filled, and before Initialiser, which
        // runs the rules and so needs this one registered.
        _RegleFormuleChampSource = new RegleFormuleChampSourceModeleConso(this, GetModeleSource());
        Regles.Add(_RegleFormuleChampSource);

        // An explicit field takes precedence; otherwise the field already bound to the filter is
        // reused.
        Initialiser(champ ?? filtre.ObjetBinded.Champ);
    }

    #endregion;

    #region Methods

    /// <summary>
    /// Initialise le modèle d'un filtre.
    /// </summary>
    /// <param name="champ"></param>
    protected override void Initialiser(Champ champ)
    {
        base.Initialiser(champ);

        // Opens the destinations tab (1) when the current field is one of the destination fields,
        // then the tables tab (0) if tables are shown, and otherwise falls back to tab 1.
        if (champ != null && IsChampsDest && ChampsDestinations.EnumererArbre().OfType<SelectedChampVM>().Any(selChamp => selChamp.ObjetBinded == champ))
        {
            SelectedOngletChamps = 1;
        }
        else if (IsChampsTables)
        {
            SelectedOngletChamps = 0;
        }
        else
        {
            SelectedOngletChamps = 1;
        }

        // File models get no variable filter, so FiltreVariables stays null and every later use of
        // it is guarded.
        if (!GetModeleSource().IsFichier)
        {
            FiltreVariables = new FiltreVariableVM(_Element.ObjetBinded, this, GetModeleSource().GetConnexionBaseDeDonneeParent());
            Regles.Add(FiltreVariables.RegleFiltreVariable);
        }

        // Only present in Source mode; checked immediately so the validation state is correct
        // before VerifierRegles runs the full pass.
        if (_FormuleValideRegle != null)
        {
            Regles.Add(_FormuleValideRegle);
            _FormuleValideRegle.Verifier();
        }

        VerifierRegles();
    }

    /// <summary>
    /// Créer le modèle pour les filtres de champs.
    /// </summary>
    /// <returns>Le modèle pour les filtres de champ.</returns>
    protected override FiltreChampBaseVM CreerFiltreChampVM()
    {
        var filtreGeneriqueVM = new FiltreChampDataVM(this, _UndoRedoManager);
        filtreGeneriqueVM.InitialiserChamps(_Element.ObjetBinded.ChampDest1, _Element.ObjetBinded.ChampDest2);
        return filtreGeneriqueVM;
    }

    /// <summary>
    /// Créer le modèle pour les filtres de valeur.
    /// </summary>
    /// <returns>Le modèle pour les filtres de valeur.</returns>
    protected override FiltreValeurVM CreerFiltreValeurVM()
    {
        var gestionnaire = _Source.Gestionnaire;
        if (GetModeleSource().IsFichier)
        {
            var modele = (ModeleFichier)GetModeleSource();
            // File models read values through a file manager built for this model rather than
            // through the source's own manager.
            gestionnaire = GestionnaireFichierSource.Creer(_Projet, modele).Retour;
        }

        return new FiltreValeurVM(_Element.ObjetBinded, this, _GenerateurIdentifiant, _Preference, _WorkerManager, true, _Source.Configuration, gestionnaire, EnumTypeExecution.ETL,
            _Source.PersistanceProjet.Projet.GestionUtilisateurs, _Source.UtilisateurLogged);
    }

    /// <summary>
    /// Créer le modèle pour les filtre de zone.
    /// </summary>
    /// <returns>Le modèle pour les filtres de zone.</returns>
    protected override FiltreZoneVM CreerFiltreZoneVM()
    {
        // This filter offers no zone filtering.
        return null;
    }

    #endregion

    #region Propriétés

    /// <summary>
    /// Obtient ou définit le vm des variables du filtre.
    /// </summary>
    public FiltreVariableVM FiltreVariables
    {
        get { return _FiltreVariables; }
        private set { _FiltreVariables = value; OnPropertyChanged(FILTRE_VARIABLE_PROPERTYNAME); }
    }

    public bool HasFiltreVariable => _FiltreVariables != null;

    /// <summary>
    /// Destination fields are searched first, then table fields; the source code is ignored and the
    /// lookup is by field code only.
    /// </summary>
    protected override ISelectable GetChamp(string codeChamp, string codeSource) => ChampsDestinations?.EnumererArbre().GetByIdentifiant(codeChamp) ?? ChampsTables?.EnumererArbre().GetByIdentifiant(codeChamp);

    /// <summary>
    /// Obtient le modèle des champs générique valeurs.
    /// </summary>
    public FiltreChampDataVM FiltreChampData => FiltreChamp as FiltreChampDataVM;

    #endregion

    #region IProprieteChampBaseVM

    /// <inheritdoc />
    public bool IsChampsDest => GetModeEdition().IsIn(EnumModeEdition.Dest, EnumModeEdition.DestEtSource, EnumModeEdition.DestAvecFiltre);

    /// <inheritdoc />
    public bool IsChampsTables { get; }

    /// <inheritdoc />
    public ObservableCollection<SelectedChampBaseVM> ChampsDestinations { get; }

    /// <inheritdoc />
    public ObservableCollection<SelectedChampBaseVM> ChampsTables { get; }

    /// <inheritdoc />
    public bool IsHerited => _Element.ObjetBinded.Heritage.IsItemVerrouilled;

    #endregion

    /// <summary>
    /// Obtient ou définit l'onglet parmi les champs tables ou destinations sélectionné.
    /// </summary>
    public int SelectedOngletChamps
    {
        get { return _SelectedOngletChamps; }
        set { _SelectedOngletChamps = value; OnPropertyChanged(SELECTED_ONGLET_CHAMPS_PROPERTYNAME); }
    }

    /// <summary>
    /// Précise si l'on doit affiche les bouton d'options de filtres
    /// </summary>
    public bool IsAfficherAjouterFiltre { get; }

    #region Méthodes

    /// <summary>
    /// Vérifie les règles de validation.
    /// </summary>
    protected override void VerifierRegles()
    {
        base.VerifierRegles();
        _FormuleValideRegle?.Verifier();
        FiltreVariables?.RegleFiltreVariable.Verifier();
    }

    /// <summary>
    /// Obtient les champs disponible pour le filtre.
    /// </summary>
    /// <returns>Les champs disponibles.</returns>
    protected override IEnumerable<ChampBase> GetChamps()
    {
        // Table-only, destination-only or both; with neither list enabled the result is null.
        if (IsChampsTables && !IsChampsDest)
        {
            return ChampsTables.Select(d => d.ObjetBinded);
        }

        if (IsChampsDest && !IsChampsTables)
        {
            return ChampsDestinations.Select(d => d.ObjetBinded);
        }

        if (IsChampsDest && IsChampsTables)
        {
            // When both lists are present, destination fields come before table fields.
            return ChampsDestinations.Concat(ChampsTables).Select(d => d.ObjetBinded);
        }

        return null;
    }

    /// <summary>
    /// Indique si le modèle vue est valide par rapport à ses règles de validations.
    /// </summary>
    /// <returns>Information sur la validation.</returns>
    public override RetourAvecErreur IsValide()
    {
        // The first failure is returned: base rules first, then the variable filter.
        var retour = base.IsValide();
        if (!retour.IsOperationReussie)
        {
            return retour;
        }

        if (FiltreVariables != null)
        {
            var retourFiltreVariable = FiltreVariables.IsValide();
            if (!retourFiltreVariable.IsOperationReussie)
            {
                return retourFiltreVariable;
            }
        }

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Méthode appelé lors de la commande ajouter.
    /// </summary>
    protected override void AjouterExecute()
    {
        base.AjouterExecute();

        var parent = _Element.ObjetBinded.Parent;
        // The new filter gets a generated identifier and the same owner and parent as the current
        // one, so the editor is reset to a blank sibling.
        var filtre = new Filtre(_Element.ObjetBinded.Owner, MyKernel.BI.BI.Helper.GenerateurIdentifiant.GenererIdentifiant<IChampBase>(GetModeleSource(), false, Filtre.IdentifiantParDefaut, true, null, 6), parent);

        _Element = FabriqueFiltreVM.CreerFiltreVM(filtre, _Manager, _UndoRedoManager, _SelecteurFiltre, _UpdateNbreFiltres, null, _Projet);
        NettoyerFiltreValeur();

        // Deselecting before Initialiser(null) prevents the previous field from staying selected
        // on the new filter.
        _SelecteurFiltreChamp.Deselectionner();

        Initialiser(null);
    }

    /// <inheritdoc />
    public override IModeleSource GetModele() => GetModeleSource();

    /// <summary>
    /// Prépare le filtre pour l'application des modifications.
    /// </summary>
    protected override void Appliquer()
    {
        // In the table-dropping insertion mode, answering No to the recreate question cancels the whole apply;
        // Yes marks the table to be reset at the next ETL run, recorded later in the undo group.
        if (GetModeleSource().ConfigurationETL.ModeInsertion.Valeur.ModeInsertion == EnumModeInsertion.SuppressionTable && GetModeleSource().CanHasToReset())
        {
            var result = Prompt.ShowMessage(string.Format(MyTranslation.FW.Traduction.rs_VoulezVousRecreerTableDWExistanteProchainETLSupprLigne, ModeInsertionHelper.GetLibelle(GetModeleSource().ConfigurationETL.ModeInsertion.Valeur.ModeInsertion)), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNo);
            if (result == EnumDialogResult.No)
            {
                return;
            }
            if (result == EnumDialogResult.Yes)
            {
                _IsReinitialiserETLIfCreate = true;
            }
        }

        //On affiche le message si le filtre actuel est sur un champs dans tables et si le modele a un champ source associé celui qui a été selectionné et qui n'a pas encore filtré.
        if (IsChampsTables && SelectedChamp != null)
        {
            var champSource = SelectedChamp.ChampSource;
            if (champSource != null)
            {
                var associatedTableChampVM = ChampsTables.EnumererArbre().GetByIdentifiant(champSource.Identifiant);
                if (associatedTableChampVM != null && Prompt.ShowMessage(MyTranslation.FW.Traduction.rs_IlEstConseilleRealiserFiltreSurChampSource, EnumCustomDialogIcons.Information, EnumBoutonsDialog.YesNoCancel, MyTranslation.FW.Traduction.rs_Filtre) == EnumDialogResult.Yes)
                {
                    // Unhooked while the selection is switched so OnSelectionChampChanged does not
                    // react to the swap; the formula is recomputed explicitly and the handler is
                    // restored afterwards.
                    _SelecteurFiltreChamp.SelectionChanged -= OnSelectionChampChanged;

                    _SelecteurFiltreChamp.Deselectionner();
                    associatedTableChampVM.IsSelected = true;
                    CalculerFormule();

                    _SelecteurFiltreChamp.SelectionChanged += OnSelectionChampChanged;
                }
            }
        }

        base.Appliquer();
    }

    /// <summary>
    /// Groups every sub-filter's changes with the filter change itself into one composite, so a
    /// single undo reverts them all.
    /// </summary>
    protected override UndoRedoBase CreerUndoRedoPourModification(FiltreVM element)
    {
        var undoRedos = new List<UndoRedoBase>();

        if (FiltreAttribut != null)
        {
            undoRedos.Add(FiltreAttribut.CreerUndoRedoPourModification(element));
        }

        if (FiltreChamp != null)
        {
            undoRedos.Add(FiltreChamp.CreerUndoRedoPourModification(element));
        }

        if (FiltreValeur != null)
        {
            undoRedos.Add(FiltreValeur.CreerUndoRedoPourModification(element));
        }

        if (FiltreVariables != null)
        {
            undoRedos.Add(FiltreVariables.CreateUndoRedoAction(element));
        }

        if (FiltreZone != null)
        {
            undoRedos.Add(FiltreZone.CreerUndoRedoPourModification(element));
        }

        // An empty name is used when no field is selected.
        var modifierfiltreUndo = new ModifierFiltreVM(element, this, SelectedChamp != null ? SelectedChamp.Nom : string.Empty, _UpdateNbreFiltres, GetItemModeleData().GetFilterUpdateAction());

        undoRedos.Add(modifierfiltreUndo);

        // Recorded as an undoable property change so that undoing the apply also clears the reset
        // flag that was set.
        if (_IsReinitialiserETLIfCreate)
        {
            undoRedos.Add(new ChangerPropriete<FiltreChampsVM, bool>(this, (vm, valeur) => vm.GetModeleSource().IsReinitialiserETL = valeur, GetModeleSource().IsReinitialiserETL, true, modifierfiltreUndo.GetLibelle()));
        }

        // The composite takes its label from the filter modification step.
        return new UndoRedoComposite(undoRedos, modifierfiltreUndo.GetLibelle());
    }

    /// <summary>
    /// Précise si le requéte sql doit être visible.
    /// </summary>
    public bool IsRequeteSQLVisible => !(GetModeleSource() is ModeleFichier);

    #endregion
}
