/*
 * Drives the dialog that sets how one report field is sorted. The constructor builds the sort
 * kinds allowed for the field from its function and from whether its bound object is aggregated,
 * selects ascending, runs InitialiserTri and only then starts listening for selection changes. The
 * Is* flags, derived from the selected kind, tell the view which parts apply, while TriDC holds
 * the current sort object. A refresh reads values on a worker thread, passes them through TriDC
 * and fills Valeurs; IsLoading blocks the refresh and move commands meanwhile. Changes are
 * recorded through ChampReportTriUndoRedo.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RPC.Client.Demande;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.ObjetModele;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyOffice.FW.Win.Tableur;
using MyPersistance.FW;
using MyTranslation.FW;

/// <summary>
/// Classe représentant un tri
/// </summary>
internal sealed partial class ChampReportTriVM : ProprieteVueModeleDCBase<ChampReportVM>, IProprieteTriDC
{
    #region Méthodes
    internal ChampReportTriVM(ReportVM parent, ChampReportVM objetAModifier, UndoRedoManager undoRedoManager) : base(objetAModifier, false, undoRedoManager, true)
    {
        _Parent = parent;
        SelecteurValeur = new SelecteurUnique<ValeurTexteModifiableVM>(string.Empty);
        Valeurs = new ObservableCollectionAddRange<ValeurTexteModifiableVM>();
        SelecteurTypeTri = new SelecteurUnique<NommableValeurVM<EnumTri>>(string.Empty);
        // The three flags passed are: the function is something other than none or an operator;
        // the function is a two-operand operator; the bound object is not aggregated.
        var types = EnumTriHelper.GetTypeTri(!_Element.Fonction.IsIn(EnumFonction.Aucune, EnumFonction.Operateur2Operandes, EnumFonction.OperateurMultiple), EnumFonction.Operateur2Operandes == _Element.Fonction, !_Element.ObjetBinded.IsAgrege).ToList();
        TypesTri = new MyObservableNommableValeurCollection<EnumTri>(types, o => o.GetLibelle(false), SelecteurTypeTri);
        // First throws if the allowed kinds lack Croissant, so the constructor fails unless
        // GetTypeTri returns it.
        TypesTri.First(o => o.Valeur == EnumTri.Croissant).IsSelected = true;
        InitialiserTri();
        // Subscribed last, so the default selection made above does not run TypeTriSelected.
        SelecteurTypeTri.SelectionChanged += TypeTriSelected;
    }

    protected override UndoRedoBase? CreerUndoRedoPourCreation(ChampReportVM objetAModifier)
    {
        // This view model only edits an existing field; asking it for a creation undo step throws.
        throw new InterneException();
    }

    protected override UndoRedoBase? CreerUndoRedoPourModification(ChampReportVM objetAModifier)
    {
        return new ChampReportTriUndoRedo(this, objetAModifier);
    }

    /// <summary>
    /// Only a TriZoneFixerVM sort is closed; any other TriDC, or null, is left alone.
    /// </summary>
    public override void OnFermer()
    {
        (TriDC as TriZoneFixerVM)?.Fermer();
    }

    private async void Indexer()
    {
        // While IsLoading is true, the refresh, up and down commands report that they cannot
        // execute.
        IsLoading = true;
        // The old selection and values are cleared first, so the list never mixes the results of
        // two reads.
        SelecteurValeur.Deselectionner(true);
        Valeurs.Clear();
        // The values are read on a worker thread to keep the UI responsive; only the project's
        // InterneException is turned into an error result, others propagate.
        var retourAvecErreur = await Task.Run(() =>
        {
            try
            {
                return LireValeursIndexees();
            }
            catch (InterneException exception)
            {
                return new RetourAvecErreur<IEnumerable<RetourAvecListErreur<MyKernel.BI.Execution.Classe.Enregistrement>>>(exception);
            }
        });
        // Reset before the results are inspected, so both the error path and the success path
        // below leave loading off.
        IsLoading = false;
        if (retourAvecErreur.IsOperationReussie)
        {
            var valeurs = retourAvecErreur.Retour.ToList();
            // If any record reports an error, only the first such record is shown and no values
            // are added, even from successful records.
            if (valeurs.Any(o => !o.IsOperationReussie))
            {
                Prompt.ShowRetourAvecErreur(valeurs.First(o => !o.IsOperationReussie), string.Empty);
                return;
            }
            // TriDC turns the record results into the displayed values, so it has to be set before
            // a refresh runs.
            Valeurs.AddRange(TriDC.Actualiser(valeurs.Select(o => o.Retour)));
        }
        else
        {
            Prompt.ShowRetourAvecErreur(retourAvecErreur, string.Empty);
        }
    }
    #endregion

    #region Propriétés
    public string TitreFenetre => string.Format(Traduction.rs_TriSurLaDimensionX, _Element.Nom);

    public SelecteurUnique<NommableValeurVM<EnumTri>> SelecteurTypeTri { get; }

    public MyObservableNommableValeurCollection<EnumTri> TypesTri { get; }

    public SelecteurUnique<ValeurTexteModifiableVM> SelecteurValeur { get; }

    public ObservableCollection<ValeurTexteModifiableVM> Valeurs { get; }

    /// <summary>
    /// The setter raises the change under the name cached in _NomTriDC, so bindings pick up a new
    /// sort object.
    /// </summary>
    public TriBaseDC TriDC
    {
        get => _TriDC;
        private set
        {
            _TriDC = value;
            OnPropertyChanged(_NomTriDC);
        }
    }

    public bool IsTriIndicateur => SelecteurTypeTri.SelectedItem != null && SelecteurTypeTri.SelectedItem.Valeur == EnumTri.Indicateur;

    public bool IsTriPersonnalised => SelecteurTypeTri.SelectedItem != null && SelecteurTypeTri.SelectedItem.Valeur == EnumTri.FixerValeur;

    public bool IsTriFixerBase => SelecteurTypeTri.SelectedItem != null && SelecteurTypeTri.SelectedItem.Valeur.IsIn(EnumTri.FixerValeur, EnumTri.FixerZone);

    /// <summary>
    /// True for any of these five kinds; false when nothing is selected or for any other kind.
    /// </summary>
    public bool IsTriValeurs => SelecteurTypeTri.SelectedItem != null && SelecteurTypeTri.SelectedItem.Valeur.IsIn(EnumTri.FixerValeur, EnumTri.Croissant,
    EnumTri.Indicateur, EnumTri.FixerZone, EnumTri.Decroissant);

    public bool IsTriZone => SelecteurTypeTri.SelectedItem != null && SelecteurTypeTri.SelectedItem.Valeur == EnumTri.FixerZone;

    public bool IsLoading
    {
        get => _IsLoading;
        private set
        {
            _IsLoading = value;
            OnPropertyChanged(_NomIsLoading);
        }
    }

    /// <summary>
    /// The label depends on IsTriSurChamp: the field label when it is true, the indicator label
    /// otherwise.
    /// </summary>
    public string LibelleIndicateur => IsTriSurChamp() ? Traduction.rs_SurChamp : Traduction.rs_Indicateur;

    public bool IsPrendreEnCompteFiltrePourActualiser
    {
        get => _IsPrendreEnCompteFiltrePourActualiser;
        set
        {
            _IsPrendreEnCompteFiltrePourActualiser = value;
            OnPropertyChanged(_NomIsPrendreEnCompteFiltrePourActualiser);
        }
    }
    #endregion

    #region Commandes
    /// <summary>
    /// Created on first use and then reused; its guard returns false while a read is running.
    /// </summary>
    public ICommand ActualiserCommand => _ActualiserCommand ??= new DelegateCommand(Indexer, () => !IsLoading);

    public ICommand SupprimerValeurCommand => _SupprimerValeurCommand ??= new DelegateCommand<ValeurTexteModifiableVM>(SupprimerValeur);

    public ICommand LancerRenommerValeurCommand => _LancerRenommerValeurCommand ??= new DelegateCommand<ValeurTexteModifiableVM>(LancerRenommerValeur);

    public ICommand RenommerValeurCommand => _RenommerValeurCommand ??= new DelegateCommand<ValeurTexteModifiableVM>(RenommerValeur);

    public ICommand MonterCommand => _MonterCommand ??= new DelegateCommand(() => Monter(), () => !IsLoading);

    public ICommand DescendreCommand => _DescendreCommand ??= new DelegateCommand(() => Descendre(), () => !IsLoading);
    #endregion

    #region Champs privés
    private readonly ReportVM? _Parent;
    /// <summary>
    /// Member names are computed once per type and passed to OnPropertyChanged instead of literal
    /// strings.
    /// </summary>
    private static readonly string _NomTriDC = ReflexionHelper<ChampReportTriVM>.GetNomMembreAvecAjout(o => o.TriDC);
    private static readonly string _NomIsTriIndicateur = ReflexionHelper<ChampReportTriVM>.GetNomMembreAvecAjout(o => o.IsTriIndicateur);
    private static readonly string _NomIsTriPersonnalised = ReflexionHelper<ChampReportTriVM>.GetNomMembreAvecAjout(o => o.IsTriPersonnalised);
    private static readonly string _NomIsTriFixerBase = ReflexionHelper<ChampReportTriVM>.GetNomMembreAvecAjout(o => o.IsTriFixerBase);
    private static readonly string _NomIsTriValeurs = ReflexionHelper<ChampReportTriVM>.GetNomMembreAvecAjout(o => o.IsTriValeurs);
    private static readonly string _NomIsTriZone = ReflexionHelper<ChampReportTriVM>.GetNomMembreAvecAjout(o => o.IsTriZone);
    private static readonly string _NomIsLoading = ReflexionHelper<ChampReportTriVM>.GetNomMembreAvecAjout(o => o.IsLoading);
    private static readonly string _NomIsPrendreEnCompteFiltrePourActualiser = ReflexionHelper<ChampReportTriVM>.GetNomMembreAvecAjout(o => o.IsPrendreEnCompteFiltrePourActualiser);
    private TriBaseDC _TriDC;
    private bool _IsLoading;
    /// <summary>
    /// Starts true, so filters are taken into account on refresh until it is set otherwise.
    /// </summary>
    private bool _IsPrendreEnCompteFiltrePourActualiser = true;

    private ICommand _ActualiserCommand;
    private ICommand _SupprimerValeurCommand;
    private ICommand _LancerRenommerValeurCommand;
    private ICommand _RenommerValeurCommand;
    private ICommand _MonterCommand;
    private ICommand _DescendreCommand;
    #endregion
}
