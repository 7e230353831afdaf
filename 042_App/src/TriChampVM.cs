/*
 * Edits the sort settings of one destination field. The constructor offers four sort types,
 * selects ascending and applies it. Only after that does it subscribe to selection changes.
 * Actualiser loads records on a background task, then either shows the first error or lets the
 * current TriDC turn the records into editable values. Undo/redo supports modification only;
 * asking for a creation action throws.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyData.RUI.VueModele.VueModeleDataService;
using MyException.FW;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

internal sealed partial class TriChampVM : ProprieteVueModeleDCBase, IProprieteTriDC
{
    private readonly ProjetDataDC _ProjetDataDC;
    private readonly ProprieteMultiChampsVM _ChampFormuleVM;
    private readonly ChampDestinationVM _ChampDestinationVM;
    private readonly SelecteurUnique<NommableValeurVM<EnumTri>> _SelecteurTypeTri;
    private readonly MyObservableNommableValeurCollection<EnumTri> _TypesTri;
    private readonly SelecteurUnique<ValeurTexteModifiableVM> _SelecteurValeur;
    private readonly ObservableCollection<ValeurTexteModifiableVM> _Valeurs;
    private TriBaseDC _TriDC;
    /// <summary>
    /// These names come from lambda expressions through the reflection helper and are computed
    /// once. The setters and OnPropertyChanged calls reuse them, so renaming a property keeps the
    /// notifications in step.
    /// </summary>
    private static readonly string _NomPorprieteTriDC = ReflexionHelper<TriChampVM>.GetNomMembreAvecAjout(tri => tri.TriDC);
    private static readonly string _NomPorprieteIsTriPersonnalised = ReflexionHelper<TriChampVM>.GetNomMembreAvecAjout(tri => tri.IsTriPersonnalised);
    private static readonly string _NomPorprieteIsTriFixerBase = ReflexionHelper<TriChampVM>.GetNomMembreAvecAjout(tri => tri.IsTriFixerBase);
    private static readonly string _NomPorprieteIsTriValeurs = ReflexionHelper<TriChampVM>.GetNomMembreAvecAjout(tri => tri.IsTriValeurs);
    private static readonly string _NomPorprieteIsLoading = ReflexionHelper<TriChampVM>.GetNomMembreAvecAjout(tri => tri.IsLoading);
    private bool _IsLoading;
    
    internal TriChampVM(ProjetDataDC pProjetDataDC, ProprieteMultiChampsVM pChampFormuleVM, UndoRedoManager pUndoRedoManager) : base(false, pUndoRedoManager, true)
    {
        // The single selected field of the multi-field view model; the window title and the
        // modification action both use it.
        this._ChampDestinationVM = pChampFormuleVM.SelectedChampUnique;
        _ProjetDataDC = pProjetDataDC;
        _ChampFormuleVM = pChampFormuleVM;
        _SelecteurValeur = new SelecteurUnique<ValeurTexteModifiableVM>();
        this._Valeurs = new ObservableCollectionAddRange<ValeurTexteModifiableVM>();
        _SelecteurTypeTri = new SelecteurUnique<NommableValeurVM<EnumTri>>();
        // The order of this list sets the order in which the sort types are offered.
        List<EnumTri> lListeEnum = new() {EnumTri.Croissant, EnumTri.Decroissant, EnumTri.Aucun, EnumTri.FixerValeur};
        _TypesTri = new MyObservableNommableValeurCollection<EnumTri>(lListeEnum, pEnumTypeTri => pEnumTypeTri.GetLibelle(false), this.SelecteurTypeTri);
        // Pre-selects ascending, then AppliquerTypeTri builds the state for that choice.
        this.TypesTri.First(nvlVM => nvlVM.Valeur == EnumTri.Croissant).IsSelected = true;
        this.AppliquerTypeTri();
        // Subscribed last, so the pre-selection above does not go through the change handler.
        this.SelecteurTypeTri.SelectionChanged += this.SelecteurTypeTri_SelectionChanged;
    }
    
    #region ProprieteVueModele
    
    public string TitreFenetre => string.Format(Traduction.rs_TriSurLeChamp0, this._ChampDestinationVM.Nom);
    
    public SelecteurUnique<NommableValeurVM<EnumTri>> SelecteurTypeTri => _SelecteurTypeTri;
    public MyObservableNommableValeurCollection<EnumTri> TypesTri => _TypesTri;
    public SelecteurUnique<ValeurTexteModifiableVM> SelecteurValeur => _SelecteurValeur;
    public ObservableCollection<ValeurTexteModifiableVM> Valeurs => _Valeurs;

    public TriBaseDC TriDC
    {
        get => _TriDC;
        private set
        {
            _TriDC = value;
            OnPropertyChanged(_NomPorprieteTriDC);
        }
    }

    /// <summary>
    /// Field sorts are never indicator sorts.
    /// </summary>
    public bool IsTriIndicateur => false;
    
    /// <summary>
    /// True only when FixerValeur is selected; with no selection it is false.
    /// </summary>
    public bool IsTriPersonnalised => SelecteurTypeTri.SelectedItem is not null && SelecteurTypeTri.SelectedItem.Valeur == EnumTri.FixerValeur;
    
    /// <summary>
    /// With a single value passed to IsIn, this currently gives the same result as
    /// IsTriPersonnalised.
    /// </summary>
    public bool IsTriFixerBase => SelecteurTypeTri.SelectedItem is not null && SelecteurTypeTri.SelectedItem.Valeur.IsIn(EnumTri.FixerValeur);
    
    /// <summary>
    /// The setter raises a notification so the view can show the busy state while Actualiser runs.
    /// </summary>
    public bool IsLoading
    {
        get => _IsLoading;
        private set
        {
            _IsLoading = value;
            OnPropertyChanged(_NomPorprieteIsLoading);
        }
    }
    #endregion

    #region Command-Actualiser

    private ICommand _ActualiserCommand;
    public ICommand ActualiserCommand => _ActualiserCommand ?? (_ActualiserCommand = new DelegateCommand(this.Actualiser));

    /// <summary>
    /// Clears the old values and sets IsLoading, then runs ContinuerTri on a thread-pool task. It
    /// resumes after the await to handle the result.
    /// </summary>
    private async void Actualiser()
    {
        IsLoading = true;
        Valeurs.Clear();
        RetourAvecErreur<List<RetourAvecListErreur<Enregistrement>>> lRetour = await Task.Run(() => this.ContinuerTri());
        // Cleared before the result is examined, so both the error paths and the success path end
        // with loading off.
        IsLoading = false;
        if (lRetour.IsOperationReussie)
        {
            List<RetourAvecListErreur<Enregistrement>> lRetours = lRetour.Retour.ToList();
            // Every inner result is checked. For example, with three results where the second
            // fails, only the second is shown and Valeurs stays empty.
            if (lRetours.Any(pRetour => !pRetour.IsOperationReussie))
            {
                Prompt.ShowRetourAvecErreur(lRetours.First(pRetour => !pRetour.IsOperationReussie));
            }
            else
            {
                // TriDC receives the record lists of all results, in their original order.
                Valeurs.AddRange(TriDC.Actualiser(lRetours.Select(pRetour => pRetour.Retour)));
            }
        }
        else
        {
            // A failure of the whole operation is shown as a single error.
            Prompt.ShowRetourAvecErreur(lRetour);
        }
    }
    #endregion

    #region Command-SupprimerValeurCommand

    private ICommand _SupprimerValeurCommand;
    public ICommand SupprimerValeurCommand => _SupprimerValeurCommand ?? (_SupprimerValeurCommand = new DelegateCommand<ValeurTexteModifiableVM>(this.Supprimer));
    #endregion

    #region Command-LancerRenommerValeurCommand

    private ICommand _LancerRenommerValeurCommand;
    public ICommand LancerRenommerValeurCommand => _LancerRenommerValeurCommand ?? (_LancerRenommerValeurCommand = new DelegateCommand<ValeurTexteModifiableVM>(this.LancerRenommer));
    #endregion

    #region Command-RenommerValeurCommand

    private ICommand _RenommerValeurCommand;
    public ICommand RenommerValeurCommand => _RenommerValeurCommand ?? (_RenommerValeurCommand = new DelegateCommand<ValeurTexteModifiableVM>(this.Renommer));
    #endregion

    #region Command-MonterCommand

    private ICommand _MonterCommand;
    /// <summary>
    /// CanMonter decides whether the move-up command is enabled.
    /// </summary>
    public ICommand MonterCommand => _MonterCommand ?? (_MonterCommand = new DelegateCommand(this.Monter, this.CanMonter));
    #endregion

    #region Command-DescendreCommand

    private ICommand _DescendreCommand;
    public ICommand DescendreCommand => _DescendreCommand ?? (_DescendreCommand = new DelegateCommand(this.Descendre, this.CanDescendre));
    #endregion

    /// <summary>
    /// Creating a field sort through undo/redo is not supported; this always throws
    /// InterneException.
    /// </summary>
    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        throw new InterneException(Traduction.rs_UneOptionConditionneleDoitEtreSelectionneeToutesLesOptionsDansUneListeSontSureeList);
    }

    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        // The action receives this view model, the multi-field view model, the destination field
        // and that field's construction model, with false as the last argument.
        return new ModifierTriChampAction(this, _ChampFormuleVM, _ChampDestinationVM, _ChampDestinationVM.ConstructionModeleDataVM, false);
    }
}
