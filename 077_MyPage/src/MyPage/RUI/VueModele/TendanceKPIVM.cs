/*
 * Wraps a TendanceKPI for binding and sends every indicator toggle through the shared undo
 * manager. Each public *UndoRedo setter builds a ChangerPropriete from the current and requested
 * values, and AjouterEtDo records and runs it. The private Set* method it targets writes the
 * model, usually re-runs the required-fields rule, and raises PropertyChanged. Variation and
 * completion rate exclude each other: switching one on while the other is on adds a sub-action
 * that switches the other off. The positive, negative and zero formats are each wrapped once in a
 * MiseEnFormeTendanceVM that shares the theme, undo manager and rule.
 */
using System;
using System.Linq.Expressions;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Interface.Theme;
using MyTranslation.FW;
using MyBuilder.RUI.VueModele.Regles;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

namespace MyPage.RUI.VueModele;

/// <summary>
/// Defines the <see cref="TendanceKPIVM" />
/// </summary>
public sealed class TendanceKPIVM : VueModeleBase<TendanceKPI>
{
    #region Fields

    /// <summary>
    /// Re-checked after every indicator change except the label toggle, which leaves the fields a
    /// report needs unchanged.
    /// </summary>
    private readonly RegleReportChampsNecessaires _regleReportChampsNecessaires;

    /// <summary>
    /// Le gestionnaire undoredo.
    /// </summary>
    private readonly UndoRedoManager _undoRedoManager;

    /// <summary>
    /// Property names are computed once per type from lambdas, so renaming a property keeps the
    /// notification name in step.
    /// </summary>
    private static readonly string _isEcartUndoRedoName = ReflexionHelper<TendanceKPIVM>.GetNomMembreAvecAjout<bool>(x => x.IsEcartUndoRedo);

    private static readonly string _isVariationUndoRedoName = ReflexionHelper<TendanceKPIVM>.GetNomMembreAvecAjout<bool>(x => x.IsVariationUndoRedo);

    private static readonly string _isTauxCompletionUndoRedoName = ReflexionHelper<TendanceKPIVM>.GetNomMembreAvecAjout<bool>(x => x.IsTauxCompletionUndoRedo);

    private static readonly string _isSymboleUndoRedoName = ReflexionHelper<TendanceKPIVM>.GetNomMembreAvecAjout<bool>(x => x.IsSymboleUndoRedo);

    private static readonly string _isAfficherLibelleIndicateurUndoRedoName = ReflexionHelper<TendanceKPIVM>.GetNomMembreAvecAjout<bool>(x => x.IsAfficherLibelleIndicateurUndoRedo);

    /// <summary>
    /// Built only in the constructor and exposed read-only, so the view always sees the same three
    /// instances.
    /// </summary>
    private readonly MiseEnFormeTendanceVM _miseEnFormeValeurPositive;
    private readonly MiseEnFormeTendanceVM _miseEnFormeValeurNegative;
    private readonly MiseEnFormeTendanceVM _miseEnFormeValeurNulle;

    #endregion Fields

    #region Constructors
    internal TendanceKPIVM(RegleReportChampsNecessaires regle, TendanceKPI objet, IThemeDashboard theme, UndoRedoManager undoRedoManager) : base(objet)
    {
        _regleReportChampsNecessaires = regle;
        _undoRedoManager = undoRedoManager;

        // Each wrapper gets its own part of the model but shares the theme, undo manager and rule
        // passed to this view model.
        _miseEnFormeValeurPositive = new(ObjetBinded.MiseEnFormeValeurPositive, theme, undoRedoManager, regle);
        _miseEnFormeValeurNegative = new(ObjetBinded.MiseEnFormeValeurNegative, theme, undoRedoManager, regle);
        _miseEnFormeValeurNulle = new(ObjetBinded.MiseEnFormeValeurNulle, theme, undoRedoManager, regle);
    }
    #endregion Constructors

    #region Properties

    #region Indicateurs

    private bool GetIsEcart()
    {
        return ObjetBinded.IsEcart;
    }

    private void SetIsEcart(bool value)
    {
        ObjetBinded.IsEcart = value;
        // Runs after the model is written, so the rule sees the new flag value.
        _regleReportChampsNecessaires.Verifier();
        OnPropertyChanged(_isEcartUndoRedoName);
    }

    public bool IsEcartUndoRedo
    {
        get { return GetIsEcart(); }
        set
        {
            // The current value is read before the action is built, so undo restores the value
            // held at click time.
            ChangerPropriete<TendanceKPIVM, bool> undoRedo = new ChangerPropriete<TendanceKPIVM, bool>(this, (o, v) => o.SetIsEcart(v), GetIsEcart(), value, Traduction.rs_Ecart, false);
            _undoRedoManager.AjouterEtDo(undoRedo);
        }
    }

    private bool GetIsVariation()
    {
        return ObjetBinded.IsVariation;
    }

    private void SetIsVariation(bool value)
    {
        ObjetBinded.IsVariation = value;
        _regleReportChampsNecessaires.Verifier();
        OnPropertyChanged(_isVariationUndoRedoName);
    }

    public bool IsVariationUndoRedo
    {
        get { return GetIsVariation(); }
        set
        {
            // Routed through SetPourceIndicateur so that turning Variation on can also turn
            // completion rate off in the same undo entry.
            ChangerPropriete<TendanceKPIVM, bool> undoRedo = SetPourceIndicateur(value, Traduction.rs_VariationPrct);
            _undoRedoManager.AjouterEtDo(undoRedo);
        }
    }

    private bool GetIsTauxCompletion()
    {
        return ObjetBinded.IsTauxCompletion;
    }

    private void SetIsTauxCompletion(bool value)
    {
        ObjetBinded.IsTauxCompletion = value;
        _regleReportChampsNecessaires.Verifier();
        OnPropertyChanged(_isTauxCompletionUndoRedoName);
    }

    public bool IsTauxCompletionUndoRedo
    {
        get { return GetIsTauxCompletion(); }
        set
        {
            ChangerPropriete<TendanceKPIVM, bool> undoRedo = SetPourceIndicateur(value, Traduction.rs_TauxDeCompletion);
            _undoRedoManager.AjouterEtDo(undoRedo);
        }
    }

    /// <summary>
    /// Picks the case by comparing the label against the two translated strings. Example:
    /// completion rate is true and Variation is set to true. The main action takes Variation from
    /// false to true, and a sub-action takes completion rate from true to false, so one undo
    /// restores both. Setting either flag to false adds no sub-action.
    /// </summary>
    private ChangerPropriete<TendanceKPIVM, bool> SetPourceIndicateur(bool value, string caller)
    {
        if (caller == Traduction.rs_VariationPrct)
        {
            ChangerPropriete<TendanceKPIVM, bool> undoRedoVariation = new ChangerPropriete<TendanceKPIVM, bool>(this, (o, v) => o.SetIsVariation(v), GetIsVariation(), value, Traduction.rs_VariationPrct, false);
            // Reads the model flag directly, because the sub-action is only needed when the other
            // percentage is actually on.
            if (value && ObjetBinded.IsTauxCompletion)
            {
                undoRedoVariation.AddSousAction(new ChangerPropriete<TendanceKPIVM, bool>(this, (o, v) => o.SetIsTauxCompletion(v), GetIsTauxCompletion(), false, Traduction.rs_TauxDeCompletion, false));
            }

            return undoRedoVariation;
        }
        if (caller == Traduction.rs_TauxDeCompletion)
        {
            ChangerPropriete<TendanceKPIVM, bool> undoRedoTauxCompletion = new ChangerPropriete<TendanceKPIVM, bool>(this, (o, v) => o.SetIsTauxCompletion(v), GetIsTauxCompletion(), value, Traduction.rs_TauxDeCompletion, false);
            if (value && ObjetBinded.IsVariation)
            {
                undoRedoTauxCompletion.AddSousAction(new ChangerPropriete<TendanceKPIVM, bool>(this, (o, v) => o.SetIsVariation(v), GetIsVariation(), false, Traduction.rs_VariationPrct, false));
            }

            return undoRedoTauxCompletion;
        }
        // Reached only for a label other than the two handled above.
        throw new ArgumentException("Paramètre inconnu");
    }

    private bool GetIsSymbole()
    {
        return ObjetBinded.IsSymbole;
    }

    private void SetIsSymbole(bool value)
    {
        ObjetBinded.IsSymbole = value;
        _regleReportChampsNecessaires.Verifier();
        OnPropertyChanged(_isSymboleUndoRedoName);
    }

    public bool IsSymboleUndoRedo
    {
        get { return GetIsSymbole(); }
        set
        {
            ChangerPropriete<TendanceKPIVM, bool> undoRedo = new ChangerPropriete<TendanceKPIVM, bool>(this, (o, v) => o.SetIsSymbole(v), GetIsSymbole(), value, Traduction.rs_Symbole, false);
            _undoRedoManager.AjouterEtDo(undoRedo);
        }
    }
    private bool GetIsAfficherLibelleIndicateur()
    {
        return ObjetBinded.IsAfficherLibelleIndicateur;
    }

    /// <summary>
    /// The only setter that skips the rule check.
    /// </summary>
    private void SetIsAfficherLibelleIndicateur(bool value)
    {
        ObjetBinded.IsAfficherLibelleIndicateur = value;
        OnPropertyChanged(_isAfficherLibelleIndicateurUndoRedoName);
    }

    public bool IsAfficherLibelleIndicateurUndoRedo
    {
        get { return GetIsAfficherLibelleIndicateur(); }
        set
        {
            // Same pattern as the other toggles: the undo entry is labelled with the translated
            // display-label text.
            ChangerPropriete<TendanceKPIVM, bool> undoRedo = new ChangerPropriete<TendanceKPIVM, bool>(this, (o, v) => o.SetIsAfficherLibelleIndicateur(v), GetIsAfficherLibelleIndicateur(), value, Traduction.rs_AfficherLeLibelleIndicateur, false);
            _undoRedoManager.AjouterEtDo(undoRedo);
        }
    }

    #endregion Indicateurs

    #region Mise en forme

    /// <summary>
    /// These getters return the wrappers themselves, so format edits go through each wrapper's own
    /// undo handling.
    /// </summary>
    public MiseEnFormeTendanceVM MiseEnFormeValeurPositive => _miseEnFormeValeurPositive;

    public MiseEnFormeTendanceVM MiseEnFormeValeurNegative => _miseEnFormeValeurNegative;

    public MiseEnFormeTendanceVM MiseEnFormeValeurNulle => _miseEnFormeValeurNulle;

    #endregion Mise en forme

    #endregion Properties
}
