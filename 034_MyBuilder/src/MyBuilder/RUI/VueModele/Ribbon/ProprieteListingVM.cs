/*
 * Lets ribbon controls change three flags of a listing property so that each change can be undone
 * through the report's undo/redo manager. Each public UndoRedo setter builds a ChangerPropriete
 * entry holding the current value, the new value and a translated label, then passes it to
 * AjouterEtDo. The private modifier callbacks are what write the bound object and raise change
 * notification, so the same path runs for the first change and for later undo or redo. Turning the
 * automatic filter on also forces field labels on within the same entry. Hiding labels is refused
 * while the filter is on or while the report is a pivot-style listing.
 */
using System.Linq.Expressions;
using System.Windows.Input;
using App.Views;
using MyBuilder.BI.BI.Classe;
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele.Ribbon;

public sealed class ProprieteListingVM : VueModeleBase<ProprieteListing>
{
    /// <summary>
    /// Report view model shared with the rest of the ribbon; it supplies the undo/redo manager and
    /// the IsListingTCD state checked before hiding labels.
    /// </summary>
    private readonly ReportVM _rvm;
    
    internal ProprieteListingVM(ProprieteListing propriete, ReportVM rvm) : base(propriete)
    {
        _rvm = rvm;
    }
 
    #region IsAfficheLibelleListing
 
    internal bool GetIsAfficheLibelleListing()
    {
        return ObjetBinded.IsAfficheLibelleListing;
    }
 
    /// <summary>
    /// Writes the bound object directly and notifies under the UndoRedo property's name, so
    /// bindings refresh whether the change comes from the user, an undo or a redo.
    /// </summary>
    internal void SetIsAfficheLibelleListing(bool value)
    {
        ObjetBinded.IsAfficheLibelleListing = value;
        OnPropertyChanged(IsAfficheLibelleListingName);
    }
    /// <summary>
    /// Computed once from an expression that points at IsAfficheLibelleListingUndoRedo, so the
    /// notification targets the property the view binds to rather than the getter method.
    /// </summary>
    private static readonly string IsAfficheLibelleListingName = ReflexionHelper<ProprieteListingVM>.GetNomMembreAvecAjout(vm => vm.IsAfficheLibelleListingUndoRedo);
 
    public bool IsAfficheLibelleListingUndoRedo
    {
        get 
        {
            return GetIsAfficheLibelleListing();
        }
        set
        {
            // Labels must stay visible while the automatic filter is on. For example, with
            // IsFiltreAuto true and value false, a message is shown and nothing is recorded or
            // changed.
            if (IsFiltreAuto && value == false)
            {
                Prompt.ShowInformation(Traduction.rs_IlEstPasPossibleEnleverLibelleChampsAyantFiltreColonnes);
                return ;
            }
            // A pivot-style listing must also show field labels, so hiding them is refused here
            // with its own message.
            if (_rvm.IsListingTCD && value == false)
            {
                Prompt.ShowInformation(Traduction.rs_UnTCDListingDoitAfficherLesLibellesDesChamps);
                return;
            }
            // The entry carries the value read before the change, so undoing it restores that
            // value through the same callback.
            var undoRedo = new ChangerPropriete<ProprieteListingVM, bool>(
                this, 
                modifierIsAfficheLibelleListing, 
                GetIsAfficheLibelleListing(), 
                value, 
                Traduction.rs_AfficherLeLibelleDesChamps);
            _rvm.UndoRedoManager.AjouterEtDo(undoRedo);
        }
    }
       
    #endregion

    #region IsDistinct
 
    internal bool GetIsDistinct()
    {
        return ObjetBinded.IsDistinct;
    }
 
    internal void SetIsDistinct(bool value)
    {
        ObjetBinded.IsDistinct = value;
        OnPropertyChanged(IsDistinctName);
    }
    private static readonly string IsDistinctName = ReflexionHelper<ProprieteListingVM>.GetNomMembreAvecAjout(vm => vm.IsDistinctUndoRedo);
    public bool IsDistinctUndoRedo
    {
        get
        {
            return GetIsDistinct();
        }
        set
        {
            // No guard applies here, so every new value is recorded, including one equal to the
            // current value.
            var undoRedo = new ChangerPropriete<ProprieteListingVM, bool>(
                this, 
                modifierIsDistinct, 
                GetIsDistinct(), 
                value, 
                Traduction.rs_SansDoublons);
            _rvm.UndoRedoManager.AjouterEtDo(undoRedo);
        }
    }
 
    #endregion
    
    #region IsFiltreAuto

    /// <summary>
    /// This setter writes the bound object without recording an undo entry; the undo path reaches
    /// it through modifierIsFiltreAuto.
    /// </summary>
    public bool IsFiltreAuto
    {
        get => ObjetBinded.IsFiltreAuto;
        set
        {
            ObjetBinded.IsFiltreAuto = value;
            // Notifies under the IsFiltreAutoUndoRedo name, which is the property the view binds
            // to.
            OnPropertyChanged(IsFiltreAutoName);
        }
    }
    private static readonly string IsFiltreAutoName = ReflexionHelper<ProprieteListingVM>.GetNomMembreAvecAjout(vm => vm.IsFiltreAutoUndoRedo);

    public bool IsFiltreAutoUndoRedo
    {
        get => IsFiltreAuto;
        set
        {
            var undoRedo = new ChangerPropriete<ProprieteListingVM, bool>(
                this,
                modifierIsFiltreAuto,
                IsFiltreAuto,
                value,
                Traduction.rs_FiltreAutomatique);
            // Enabling the filter attaches a sub-action that sets labels to true, so one undo
            // reverts both the filter and the labels. Disabling the filter leaves the labels as
            // they are.
            if (value)
            {
                var sousAction = new ChangerPropriete<ProprieteListingVM, bool>(
                    this,
                    modifierIsAfficheLibelleListingSansUndoRedo,
                    GetIsAfficheLibelleListing(),
                    true,
                    string.Empty);
                undoRedo.AddSousAction(sousAction);
            }
            _rvm.UndoRedoManager.AjouterEtDo(undoRedo);
        }
    }

    #endregion

    #region OrdreDesTrisCommand
 
    public ICommand? OrdreDesTrisCommand
    {
        // The command is created on the first read and then reused.
        get { return _ordreDesTrisCommand ??= new DelegateCommand(OrdreDesTris); }
    }
    private ICommand? _ordreDesTrisCommand;
 
    /// <summary>
    /// The sort-order window gets the report's own undo manager, so reorderings made there go into
    /// the same history as the ribbon flags.
    /// </summary>
    private void OrdreDesTris()
    {
        var undoRedoCollection = _rvm.UndoRedoManager;
        var vm = new ChampListingOrderDC(undoRedoCollection, _rvm);
        var winOrdreDesTris = new DragListWindow(vm);
        WindowManager.ShowWindow(winOrdreDesTris, vm);
    }
    #endregion
   
    /// <summary>
    /// Callbacks given to ChangerPropriete; they ignore the vm argument and act on this instance.
    /// </summary>
    private void modifierIsAfficheLibelleListing(ProprieteListingVM vm, bool value)
    {
        SetIsAfficheLibelleListing(value);
    }
    private void modifierIsDistinct(ProprieteListingVM vm, bool value)
    {
        SetIsDistinct(value);    
    }

    private void modifierIsFiltreAuto(ProprieteListingVM vm, bool value)
    {
        IsFiltreAuto = value;
    }

    /// <summary>
    /// Same effect as modifierIsAfficheLibelleListing; it is kept as a separate callback for the
    /// sub-action, which is recorded with an empty label.
    /// </summary>
    private void modifierIsAfficheLibelleListingSansUndoRedo(ProprieteListingVM vm, bool value)
    {
        SetIsAfficheLibelleListing(value);
    }
}
