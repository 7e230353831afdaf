/*
 * Exposes a stored pivot-table property to the ribbon, writing changes straight to the bound
 * object, unlike the dialog context that keeps local copies. The three label flags change only
 * through the report's undo/redo manager. Each UndoRedo setter records the previous and new values
 * with a translated label, and the modifier callbacks write the object and notify under the
 * UndoRedo property name. The freeze flags are read-only pass-throughs. A block of derived
 * booleans enables axis options from the number of row and column fields currently in the report,
 * and these are recomputed on every read.
 */
using System.Linq.Expressions;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele.Ribbon;

public sealed class ProprieteTableauCroiseVM : VueModeleBase<MyBuilder.BI.BI.Classe.ProprieteTableauCroise>
{
    /// <summary>
    /// Source of the undo/redo manager and of the row and column field lists that drive the option
    /// flags.
    /// </summary>
    private readonly ReportVM _rvm;

    internal ProprieteTableauCroiseVM(MyBuilder.BI.BI.Classe.ProprieteTableauCroise propriete, ReportVM rvm) : base(propriete)
    {
        _rvm = rvm;
    }

    #region IsAfficheLibelleIndicateur
 
    internal bool GetIsAfficheLibelleIndicateur()
    {
        return ObjetBinded.IsAfficheLibelleIndicateur;
    }
 
    /// <summary>
    /// Notifies under IsAfficherLibelleIndicateurUndoRedo, not under a name for this method, so the
    /// bound control refreshes after do, undo and redo alike.
    /// </summary>
    internal void SetIsAfficheLibelleIndicateur(bool value)
    {
        ObjetBinded.IsAfficheLibelleIndicateur = value;
        OnPropertyChanged(IsAfficherLibelleIndicateurName);
    }
    private static readonly string IsAfficherLibelleIndicateurName = ReflexionHelper<ProprieteTableauCroiseVM>.GetNomMembreAvecAjout(vm => vm.IsAfficherLibelleIndicateurUndoRedo);
 
    public bool IsAfficherLibelleIndicateurUndoRedo
    {
        get 
        {
            return GetIsAfficheLibelleIndicateur();
        }
        set
        {
            // Captures the current value before the change so that undo can restore it through
            // modifierIsAfficheLibelleIndicateur.
            var undoRedo = new ChangerPropriete<ProprieteTableauCroiseVM, bool>(
                this, 
                modifierIsAfficheLibelleIndicateur, 
                GetIsAfficheLibelleIndicateur(), 
                value, 
                Traduction.rs_AfficherLeLibelleDesIndicateurs);
            _rvm.UndoRedoManager.AjouterEtDo(undoRedo);
        }
    }
       
    #endregion

    #region IsAfficheLibelleLigne
 
    internal bool GetIsAfficheLibelleLigne()
    {
        return ObjetBinded.IsAfficheLibelleLigne;
    }
 
    internal void SetIsAfficheLibelleLigne(bool value)
    {
        ObjetBinded.IsAfficheLibelleLigne = value;
        // Each setter raises the name of its matching UndoRedo property; these names are computed
        // once and held in static fields.
        OnPropertyChanged(IsAfficherLibelleLigneUndoRedoName);
    }
    private static readonly string IsAfficherLibelleLigneUndoRedoName = ReflexionHelper<ProprieteTableauCroiseVM>.GetNomMembreAvecAjout(vm => vm.IsAfficherLibelleLigneUndoRedo);
    public bool IsAfficherLibelleLigneUndoRedo
    {
        get
        {
            return GetIsAfficheLibelleLigne();
        }
        set
        {
            // Same pattern for row labels, with its own translated label for the history entry.
            var undoRedo = new ChangerPropriete<ProprieteTableauCroiseVM, bool>(
                this, 
                modifierIsAfficheLibelleLigne, 
                GetIsAfficheLibelleLigne(), 
                value, 
                Traduction.rs_AfficherLeLibelleDesLignes);
            _rvm.UndoRedoManager.AjouterEtDo(undoRedo);
        }
    }
 
    #endregion

    #region IsAfficheLibelleColonne
 
    internal bool GetIsAfficheLibelleColonne()
    {
        return ObjetBinded.IsAfficheLibelleColonne;
    }
 
    internal void SetIsAfficheLibelleColonne(bool value)
    {
        ObjetBinded.IsAfficheLibelleColonne = value;
        OnPropertyChanged(IsAfficherLibelleColonneName);
    }
    private static readonly string IsAfficherLibelleColonneName = ReflexionHelper<ProprieteTableauCroiseVM>.GetNomMembreAvecAjout(vm => vm.IsAfficherLibelleColonneUndoRedo);
 
    public bool IsAfficherLibelleColonneUndoRedo
    {
        get 
        {
            return GetIsAfficheLibelleColonne();
        }
        set
        {
            // Same pattern for column labels.
            var undoRedo = new ChangerPropriete<ProprieteTableauCroiseVM, bool>(
                this, 
                modifierIsAfficheLibelleColonne, 
                GetIsAfficheLibelleColonne(), 
                value, 
                Traduction.rs_AfficherLeLibelleDesColonnes);
            _rvm.UndoRedoManager.AjouterEtDo(undoRedo);
        }
    }
    #endregion


    #region Options of the axes

    // The stored freeze flags; each option of an axis is offered once the other axis holds a field, so the
    // report raises the column options when a row field changes and the row options when a column field does.
    public bool IsFixerLigne => ObjetBinded.IsFixerLigne;
    /// <summary>
    /// Read-only here; freeze changes are made elsewhere and this only reflects the stored flag.
    /// </summary>
    public bool IsFixerColonne => ObjetBinded.IsFixerColonne;
    /// <summary>
    /// Counts the report's row fields on each read; nothing is cached, so the value is always
    /// current.
    /// </summary>
    private bool HasLignes => _rvm.ListeChampsLignes.Count > 0;
    private bool HasColonnes => _rvm.ListeChampsColonnes.Count > 0;
    /// <summary>
    /// Every column option below depends only on HasLignes. For example, with one row field and no
    /// column field, all column options are true and all row options are false.
    /// </summary>
    public bool IsTotalColonnesFixer => HasLignes;
    public bool IsTotalColonnesCalculer => HasLignes;
    public bool IsTotalColonnesSurveiller => HasLignes;
    public bool IsTotalColonnesValorise => HasLignes;
    public bool IsResultatColonnesFixer => HasLignes;
    public bool IsResultatColonnesRepeter => HasLignes;
    public bool IsResultatColonnesIntegrer => HasLignes;
    public bool IsResultatColonnesValorise => HasLignes;
    public bool IsCalculIndicateursColonnesFixer => HasLignes;
    public bool IsCalculIndicateursColonnesCroiser => HasLignes;
    public bool IsDimensionColonnesFixer => HasLignes;
    public bool IsDimensionColonnesCroiser => HasLignes;
    public bool IsDimensionColonnesValorise => HasLignes;
    public bool IsTotalLignesFixer => HasColonnes;
    public bool IsTotalLignesCalculer => HasColonnes;
    public bool IsTotalLignesSurveiller => HasColonnes;
    public bool IsTotalLignesValorise => HasColonnes;
    public bool IsResultatLignesFixer => HasColonnes;
    public bool IsResultatLignesRepeter => HasColonnes;
    public bool IsResultatLignesIntegrer => HasColonnes;
    public bool IsResultatLignesValorise => HasColonnes;
    public bool IsCalculIndicateursLignesFixer => HasColonnes;
    public bool IsCalculIndicateursLignesCroiser => HasColonnes;
    public bool IsDimensionLignesFixer => HasColonnes;
    public bool IsDimensionLignesCroiser => HasColonnes;
    public bool IsDimensionLignesValorise => HasColonnes;
    /// <summary>
    /// Offered as soon as either axis has a field. It is false only when both lists are empty.
    /// </summary>
    public bool IsCalculIndicateursValorise => HasLignes || HasColonnes;

    #endregion

    /// <summary>
    /// Undo callbacks: they ignore the vm argument and act on this instance through the matching
    /// setter.
    /// </summary>
    private void modifierIsAfficheLibelleIndicateur(ProprieteTableauCroiseVM vm, bool value)
    {
        SetIsAfficheLibelleIndicateur(value);
    }

    private void modifierIsAfficheLibelleLigne(ProprieteTableauCroiseVM vm, bool value)
    {
        SetIsAfficheLibelleLigne(value);
    }

    private void modifierIsAfficheLibelleColonne(ProprieteTableauCroiseVM vm, bool value)
    {
        SetIsAfficheLibelleColonne(value);
    }
}
