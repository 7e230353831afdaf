/*
 * Exposes two tri-state flags that say whether the listing total sits at the head or at the foot
 * of the report, read from `ObjetBinded.ProprieteListing.ProprieteTotalListing`. Setting a flag
 * wraps the private setter overload in a `ChangerPropriete` undo action that is applied at once.
 * When several totals exist, the options window opens instead. Both flags share one
 * `PositionTotal`, so every change re-runs the rule check and notifies both properties.
 */
using System.Linq;
using App.Views;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.Resources;
using MyCore.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using GalroVik.RUI.VueModele.Interface;

namespace MyBuilder.RUI.VueModele;

public sealed class ListingVM : VueModeleBase<ReportExecutableBase>
{
    #region Fields

    /// <summary>
    /// Supplies the bound report, the rule checker re-run after each change, and the context for
    /// the options window.
    /// </summary>
    private readonly ReportVM _reportVM;
    private readonly UndoRedoManager _undoRedoManager;

    #endregion

    #region Constructeurs

    internal ListingVM(ReportVM reportVM, UndoRedoManager undoRedoManager)
        : base(reportVM.ObjetBinded)
    {
        _reportVM = reportVM;
        _undoRedoManager = undoRedoManager;
    }

    #endregion

    #region Propriétés de liaison données

    #region PositionTotalH de la propriété TotalListing

    /// <summary>
    /// The name is resolved once and reused for change notifications raised from either setter.
    /// </summary>
    private static readonly string _IsTotalHautUndoRedoPropertyName = ReflexionHelper<ListingVM>.GetNomMembreAvecAjout(x => x.IsTotalHautUndoRedo);

    /// <summary>
    /// Returns false when the position is not the head or when no total exists, and true for
    /// exactly one total at the head. It returns null when several totals are at the head. For
    /// example, `Tete` with 3 totals gives null.
    /// </summary>
    private bool? IsTotalHaut()
    {
        if (ObjetBinded.ProprieteListing.ProprieteTotalListing.PositionTotal != EnumPositionElement.Tete) return false;
        if (ObjetBinded.ProprieteListing.ProprieteTotalListing.Totaux.Count == 0) return false;
        if (ObjetBinded.ProprieteListing.ProprieteTotalListing.Totaux.Count == 1) return true;
        return null;
    }

    /// <summary>
    /// Called through the undo action, both on do and on undo. True adds a default sum total if the
    /// list is empty, then moves it to the head. False clears every total and sets the position to
    /// `Aucun`. Null changes nothing, but the rules are still re-verified and both flags are
    /// notified.
    /// </summary>
    private void IsTotalHaut(bool? value)
    {
        if (value != null)
        {
            if (value.Value)
            {
                if (!ObjetBinded.ProprieteListing.ProprieteTotalListing.Totaux.Any()) ObjetBinded.ProprieteListing.ProprieteTotalListing.Totaux.Add(new Total(ProprieteTotal.GetLibelle(EnumAgregation.Somme, false)));
                ObjetBinded.ProprieteListing.ProprieteTotalListing.PositionTotal = EnumPositionElement.Tete;
            }
            else
            {
                ObjetBinded.ProprieteListing.ProprieteTotalListing.Totaux.Clear();
                ObjetBinded.ProprieteListing.ProprieteTotalListing.PositionTotal = EnumPositionElement.Aucun;
            }
        }

        _reportVM.RegleVM.Verifier();
        OnPropertyChanged(_IsTotalHautUndoRedoPropertyName);
        OnPropertyChanged(_IsTotalBasUndoRedoPropertyName);
    }

    public bool? IsTotalHautUndoRedo
    {
        get => IsTotalHaut();
        set
        {
            // Several totals cannot be shown as a checkbox, so the full listing options are opened
            // and no undo entry is recorded.
            if (IsTotalHaut() == null)
            {
                Changement();
                return;
            }
            // The current value is captured as the undo state. `AjouterEtDo` records the action
            // and applies it immediately.
            var undo = new ChangerPropriete<ListingVM, bool?>(this, (vm, b) => vm.IsTotalHaut(b), IsTotalHaut(), value, value != null && value.Value ? Traduction.rs_TotalEnHautDuListing : Traduction.rs_TotalEnBasDuListing);
                _undoRedoManager.AjouterEtDo(undo);
            }
    }

    #endregion

    #region PositionTotalB de la propriété TotalListing

    private static readonly string _IsTotalBasUndoRedoPropertyName = ReflexionHelper<ListingVM>.GetNomMembreAvecAjout(x => x.IsTotalBasUndoRedo);

    /// <summary>
    /// Mirrors `IsTotalHaut()` for `Pied`: it gives false when the position is elsewhere or there
    /// are no totals, true for one total, and null for several.
    /// </summary>
    private bool? IsTotalBas()
    {
        if (ObjetBinded.ProprieteListing.ProprieteTotalListing.PositionTotal != EnumPositionElement.Pied) return false;
        if (ObjetBinded.ProprieteListing.ProprieteTotalListing.Totaux.Count == 0) return false;
        if (ObjetBinded.ProprieteListing.ProprieteTotalListing.Totaux.Count == 1) return true;
        return null;
    }

    /// <summary>
    /// A true value moves any existing totals to the foot, adding a default sum total if none
    /// exist. A false value clears all totals, which also turns the head flag off.
    /// </summary>
    private void IsTotalBas(bool? value)
    {
        if (value != null)
        {
            if (value.Value)
            {
                if (!ObjetBinded.ProprieteListing.ProprieteTotalListing.Totaux.Any()) ObjetBinded.ProprieteListing.ProprieteTotalListing.Totaux.Add(new Total(ProprieteTotal.GetLibelle(EnumAgregation.Somme, false)));
                ObjetBinded.ProprieteListing.ProprieteTotalListing.PositionTotal = EnumPositionElement.Pied;
            }
            else
            {
                ObjetBinded.ProprieteListing.ProprieteTotalListing.Totaux.Clear();
                ObjetBinded.ProprieteListing.ProprieteTotalListing.PositionTotal = EnumPositionElement.Aucun;
            }
        }

        _reportVM.RegleVM.Verifier();
        OnPropertyChanged(_IsTotalBasUndoRedoPropertyName);
        OnPropertyChanged(_IsTotalHautUndoRedoPropertyName);
    }

    public bool? IsTotalBasUndoRedo
    {
        get => IsTotalBas();
        set
        {
            // With several totals at the foot, the options window handles the change instead of an
            // undoable toggle.
            if (IsTotalBas() == null)
            {
                Changement();
                return;
            }
            var undo = new ChangerPropriete<ListingVM, bool?>(this, (vm, b) => vm.IsTotalBas(b), IsTotalBas(), value, value != null && value.Value ? Traduction.rs_TotalEnBasDuListing : Traduction.rs_TotalEnHautDuListing);
            _undoRedoManager.AjouterEtDo(undo);
        }
    }

    #endregion

    #endregion

    #region Methods

    /// <summary>
    /// Opens report properties on the Listing tab. After the window call returns, it re-verifies
    /// the rules and refreshes both flags, because totals may have been edited there.
    /// </summary>
    private void Changement()
    {
        WindowHelper.SetCursorWait();
        var editorVM = new ReportPropertiesVM(_reportVM, _undoRedoManager) { OngletSelected = EnumOnglet.Listing };
        WindowManager.ShowWindow(new ReportOptionsWindow(editorVM), editorVM);

        _reportVM.RegleVM.Verifier();

        RaiseListingStateChanged();
    }

    /// <summary>
    /// Lets other view models refresh both flags after the totals change outside this class.
    /// </summary>
    internal void RaiseListingStateChanged()
    {
        OnPropertyChanged(_IsTotalHautUndoRedoPropertyName);
        OnPropertyChanged(_IsTotalBasUndoRedoPropertyName);
    }

    #endregion
}
