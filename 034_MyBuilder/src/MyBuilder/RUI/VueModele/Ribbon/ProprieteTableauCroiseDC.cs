/*
 * Acts as an editing context for pivot-table settings in a dialog, so that nothing is written back
 * to the stored property while the user edits. The constructor copies the stored flags into local
 * fields, clones the row and column freeze trees, and builds view models for row and column
 * totals. Turning a freeze flag on with an empty tree opens a tree selection window over the
 * cloned tree. Cancelling that window resets the flag to whether the tree holds any entries, and
 * confirming it marks that a freeze was made. CreerUndoRedoPourModification then wraps the edited
 * state in a ProprieteTableauCroiseUndo for the report's history.
 */
using System.Linq.Expressions;
using System.Windows.Input;
using App.Views;
using MyBuilder.BI.BI.Classe;
using MyCore.FW.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

namespace MyBuilder.RUI.VueModele.Ribbon;

public sealed class ProprieteTableauCroiseDC : ProprieteVueModeleIsValideBase
{
    private readonly ReportVM _rvm;
    /// <summary>
    /// Set to true only when a freeze selection window is confirmed; it is read back through
    /// GetFixageConfirme.
    /// </summary>
    private bool _hasMadeModif;

    /// <summary>
    /// Order matters here: IsFixerLigne and IsFixerColonne are assigned before the freeze trees
    /// exist. Their setters therefore see a null tree and do not open a dialog during construction.
    /// </summary>
    internal ProprieteTableauCroiseDC(ProprieteTableauCroise propriete, ReportVM rvm)
    {
        _rvm = rvm;
        IsAfficheLibelleIndicateur = propriete.IsAfficheLibelleIndicateur;
        IsAfficheLibelleLigne = propriete.IsAfficheLibelleLigne;
        IsAfficheLibelleColonne = propriete.IsAfficheLibelleColonne;
        IsPositionIndicateurAmont = propriete.IsPositionIndicateurAmont;
        IsFusion = propriete.IsFusion;
        IsFixerLigne = propriete.IsFixerLigne;
        IsFixerColonne = propriete.IsFixerColonne;
        // The trees are cloned so that selections made in the freeze windows change only this
        // context, not the stored property.
        TriFixerLigne = propriete.FixerLigne.Cloner();
        TriFixerColonne = propriete.FixerColonne.Cloner();
        _totauxLigne = new ProprieteTotalVM(propriete.ProprieteTotalEnLigne, false, _rvm, isEnLigne : true);
        _totauxColonne = new ProprieteTotalVM(propriete.ProprieteTotalEnColonne, false, _rvm, isEnLigne : false);
    }
    
    /// <summary>
    /// Tells the caller whether at least one freeze selection window was confirmed during this
    /// edit.
    /// </summary>
    internal bool GetFixageConfirme()
    {
        return _hasMadeModif;
    }
    private void SetHasMadeModif(bool value)
    {
        _hasMadeModif = value;
    }

    #region IsAfficheLibelleIndicateur

    private bool _isAfficheLibelleIndicateur;

    public bool IsAfficheLibelleIndicateur
    {
        get { return _isAfficheLibelleIndicateur; }
        set
        {
            _isAfficheLibelleIndicateur = value;
            OnPropertyChanged(IsAfficheLibelleIndicateurName);
        }
    }
    /// <summary>
    /// Notification name taken from an expression on the property itself, so it follows the
    /// property name.
    /// </summary>
    private static readonly string IsAfficheLibelleIndicateurName = ReflexionHelper<ProprieteTableauCroiseDC>.GetNomMembreAvecAjout(vm => vm.IsAfficheLibelleIndicateur);

    #endregion

    #region IsAfficheLibelleLigne

    private bool _isAfficheLibelleLigne;

    public bool IsAfficheLibelleLigne
    {
        get { return _isAfficheLibelleLigne; }
        set
        {
            _isAfficheLibelleLigne = value;
            OnPropertyChanged(IsAfficheLibelleLigneName);
        }
    }
    private static readonly string IsAfficheLibelleLigneName = ReflexionHelper<ProprieteTableauCroiseDC>.GetNomMembreAvecAjout(vm => vm.IsAfficheLibelleLigne);
    #endregion

    #region IsAfficheLibelleColonne

    private bool _isAfficheLibelleColonne;

    public bool IsAfficheLibelleColonne
    {
        get { return _isAfficheLibelleColonne; }
        set
        {
            _isAfficheLibelleColonne = value;
            OnPropertyChanged(IsAfficheLibelleColonneName);
        }
    }
    private static readonly string IsAfficheLibelleColonneName = ReflexionHelper<ProprieteTableauCroiseDC>.GetNomMembreAvecAjout(vm => vm.IsAfficheLibelleColonne);
    #endregion
    
    #region IsPositionIndicateurAmont

    private bool _isPositionIndicateurAmont;

    public bool IsPositionIndicateurAmont
    {
        get { return _isPositionIndicateurAmont; }
        set
        {
            _isPositionIndicateurAmont = value;
            OnPropertyChanged(IsPositionIndicateurAmontName);
        }
    }
    private static readonly string IsPositionIndicateurAmontName = ReflexionHelper<ProprieteTableauCroiseDC>.GetNomMembreAvecAjout(vm => vm.IsPositionIndicateurAmont);
    #endregion
    
    #region IsFusion

    private bool _isFusion;

    public bool IsFusion
    {
        get { return _isFusion; }
        set
        {
            _isFusion = value;
            OnPropertyChanged(IsFusionName);
        }
    }
    private static readonly string IsFusionName = ReflexionHelper<ProprieteTableauCroiseDC>.GetNomMembreAvecAjout(vm => vm.IsFusion);
    #endregion
    
    #region IsFixerLigne
    
    private bool _isFixerLigne;
    
    public bool IsFixerLigne 
    {
        get => _isFixerLigne;
        set
        {
            _isFixerLigne = value;
            // A tree that already has entries needs no dialog. Only an empty tree makes turning
            // the flag on open the selection window immediately.
            if (value && TriFixerLigne != null && TriFixerLigne.Enfants.Count == 0)
            {
                FixerLigne();
            }
            OnPropertyChanged(IsFixerLigneName);
        }
    }
    private static readonly string IsFixerLigneName = ReflexionHelper<ProprieteTableauCroiseDC>.GetNomMembreAvecAjout(vm => vm.IsFixerLigne);
    #endregion
    
    #region IsFixerColonne
    
    private bool _isFixerColonne;
    
    public bool IsFixerColonne
    {
        get => _isFixerColonne;
        set
        {
            _isFixerColonne = value;
            // Same rule as for rows: enabling with an empty column tree opens the column selection
            // window.
            if (value && TriFixerColonne != null && TriFixerColonne.Enfants.Count == 0)
            {
                FixerColonne();
            }
            OnPropertyChanged(IsFixerColonneName);
        }
    }
    private static readonly string IsFixerColonneName = ReflexionHelper<ProprieteTableauCroiseDC>.GetNomMembreAvecAjout(vm => vm.IsFixerColonne);
    #endregion
    
    #region TriFixerLigne
    
    /// <summary>
    /// Assigned once in the constructor from a clone; the selection window edits this same
    /// instance.
    /// </summary>
    private readonly TriFixerHierarchique TriFixerLigne;

    internal TriFixerHierarchique GetFixerLigneTri()
    {
        return TriFixerLigne;
    }
    #endregion
    
    #region TriFixerColonne

    private readonly TriFixerHierarchique TriFixerColonne;

    internal TriFixerHierarchique GetFixerColonneTri()
    {
        return TriFixerColonne;
    }
    #endregion

    #region FixerLigneCommand
    
    public ICommand? FixerLigneCommand
    {
        // The command can run only while row freezing is enabled, which lets the user re-open the
        // selection without toggling the flag.
        get { return _fixerLigneCommand ??= new DelegateCommand(FixerLigne, CanFixerLigne); }
    }
    private ICommand? _fixerLigneCommand;

    private bool CanFixerLigne()
    {
        return IsFixerLigne;
    }
    /// <summary>
    /// The window edits TriFixerLigne in place. For example, if the user ticks freeze on an empty
    /// tree and cancels, the entry count is 0, so IsFixerLigne goes back to false. That assignment
    /// does not reopen the window because the value is false. If entries already existed,
    /// cancelling keeps the flag true.
    /// </summary>
    private void FixerLigne()
    {
        var vm = new ValueFixerVM(enLigne: true, _rvm, TriFixerLigne);
        var win = new TreeSelectionWindow(vm);
        var dialogResult = WindowManager.ShowWindow(win, vm);
        if (dialogResult )
        {
            SetHasMadeModif(true);
        }
        else
        {
            IsFixerLigne = TriFixerLigne.Enfants.Count != 0;
        }
    }
    #endregion
    
    #region FixerColonneCommand
    
    public ICommand? FixerColonneCommand
    {
        get { return _fixerColonneCommand ??= new DelegateCommand(FixerColonne, CanFixerColonne); }
    }
    private ICommand? _fixerColonneCommand;
    private bool CanFixerColonne()
    {
        return IsFixerColonne;
    }
    /// <summary>
    /// Column counterpart of FixerLigne, with the same confirm and cancel handling applied to
    /// TriFixerColonne.
    /// </summary>
    private void FixerColonne()
    {
        var vm = new ValueFixerVM(enLigne: false, _rvm, TriFixerColonne);
        var win = new TreeSelectionWindow(vm);
        var dialogResult = WindowManager.ShowWindow(win, vm);
        if (dialogResult)
        {
            SetHasMadeModif(true);
        }
        else
        {
            IsFixerColonne = TriFixerColonne.Enfants.Count != 0;
        }
    }
    #endregion

    #region TotauxLigne

    /// <summary>
    /// Totals for the row axis, built with isEnLigne true over the stored row totals.
    /// </summary>
    private readonly ProprieteTotalVM _totauxLigne;
    public ProprieteTotalVM TotauxLigne => _totauxLigne;

    #endregion
    
    #region TotauxColonne

    private readonly ProprieteTotalVM _totauxColonne;
    public ProprieteTotalVM TotauxColonne => _totauxColonne;

    #endregion
    
    /// <summary>
    /// Snapshots this context into an undo entry for the report, so that applying the dialog
    /// becomes one undoable step.
    /// </summary>
    public MyKernel.RUI.UndoRedo.UndoRedoBase CreerUndoRedoPourModification()
    {
        return new ProprieteTableauCroiseUndo(this, _rvm);
    }
}
