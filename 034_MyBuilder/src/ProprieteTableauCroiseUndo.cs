/*
 * Undo step that applies the settings chosen in a cross-table properties editor to the report's
 * cross table. For each setting, the constructor keeps both the bound model's value at
 * construction and the editor's value. Do writes the editor values and UnDo writes the original
 * ones, each only when it differs from the live value. The row and column fixing trees are cloned
 * and later copied into the live trees. The row and column totals editors contribute their own
 * modification steps as sub-actions.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.Ribbon;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;

internal sealed class ProprieteTableauCroiseUndo : UndoRedoBase
{
    #region Fields
    private readonly ReportVM _ReportVM;

    /// <summary>
    /// Each First field holds the bound model's value when the step is built, and each Second field
    /// holds the editor's value; Do applies Second and UnDo applies First.
    /// </summary>
    bool _IsFirstAfficheLibelleIndicateur;
    bool _IsSecondAfficheLibelleIndicateur;
    bool _IsFirstAfficheLibelleLigne;
    bool _IsSecondAfficheLibelleLigne;
    bool _IsFirstAfficheLibelleColonne;
    bool _IsSecondAfficheLibelleColonne;
    bool _IsFirstPositionIndicateurAmont;
    bool _IsSecondPositionIndicateurAmont;
    bool _IsFirstFusion;
    bool _IsSecondFusion;
    bool _IsFirstFixerLigne;
    bool _IsSecondFixerLigne;
    bool _IsFirstFixerColonne;
    bool _IsSecondFixerColonne;

    /// <summary>
    /// Clones of the fixing trees taken at construction; Do and UnDo copy them into the live trees.
    /// </summary>
    TriFixerHierarchique _FirstTriFixerLigne;
    TriFixerHierarchique _FirstTriFixerColonne;

    TriFixerHierarchique _SecondTriFixerLigne;
    TriFixerHierarchique _SecondTriFixerColonne;

    /// <summary>
    /// Taken from the editor; when set, it makes the step useful even if no flag differs.
    /// </summary>
    bool _IsFixageConfirme;
    #endregion

    #region Properties
    #region Calculated
    #endregion
    #endregion

    #region Constructors
    /// <summary>
    /// The bound model's and the editor's fixing trees are both cloned here, so neither may be
    /// null.
    /// </summary>
    public ProprieteTableauCroiseUndo(ProprieteTableauCroiseDC pProprieteTableauCroiseDC, ReportVM pReportVM)
    {
        _ReportVM = pReportVM;

        _IsFirstAfficheLibelleIndicateur = pReportVM.ObjetBinded.ProprieteTableauCroise.IsAfficheLibelleIndicateur;
        _IsSecondAfficheLibelleIndicateur = pProprieteTableauCroiseDC.IsAfficheLibelleIndicateur;
        _IsFirstAfficheLibelleLigne = pReportVM.ObjetBinded.ProprieteTableauCroise.IsAfficheLibelleLigne;
        _IsSecondAfficheLibelleLigne = pProprieteTableauCroiseDC.IsAfficheLibelleLigne;
        _IsFirstAfficheLibelleColonne = pReportVM.ObjetBinded.ProprieteTableauCroise.IsAfficheLibelleColonne;
        _IsSecondAfficheLibelleColonne = pProprieteTableauCroiseDC.IsAfficheLibelleColonne;
        _IsFirstPositionIndicateurAmont = pReportVM.ObjetBinded.ProprieteTableauCroise.IsPositionIndicateurAmont;
        _IsSecondPositionIndicateurAmont = pProprieteTableauCroiseDC.IsPositionIndicateurAmont;
        _IsFirstFusion = pReportVM.ObjetBinded.ProprieteTableauCroise.IsFusion;
        _IsSecondFusion = pProprieteTableauCroiseDC.IsFusion;
        _IsFirstFixerLigne = pReportVM.ObjetBinded.ProprieteTableauCroise.IsFixerLigne;
        _IsSecondFixerLigne = pProprieteTableauCroiseDC.IsFixerLigne;
        _IsFirstFixerColonne = pReportVM.ObjetBinded.ProprieteTableauCroise.IsFixerColonne;
        _IsSecondFixerColonne = pProprieteTableauCroiseDC.IsFixerColonne;

        // Cloning freezes both trees, so edits made in the editor or on the report after this
        // point don't change what Do or UnDo apply.
        _FirstTriFixerLigne = pReportVM.ObjetBinded.ProprieteTableauCroise.FixerLigne.Cloner();
        _SecondTriFixerLigne = pProprieteTableauCroiseDC.GetFixerLigneTri().Cloner();

        _FirstTriFixerColonne = pReportVM.ObjetBinded.ProprieteTableauCroise.FixerColonne.Cloner();
        _SecondTriFixerColonne = pProprieteTableauCroiseDC.GetFixerColonneTri().Cloner();

        // Read once here and used only by InternalIsUtile.
        _IsFixageConfirme = pProprieteTableauCroiseDC.GetFixageConfirme();

        // The totals editors build their own modification steps, which are attached as sub-actions
        // of this step.
        this.AddSousAction(pProprieteTableauCroiseDC.TotauxLigne.CreerUndoRedoPourModification());

        this.AddSousAction(pProprieteTableauCroiseDC.TotauxColonne.CreerUndoRedoPourModification());
    }
    #endregion

    #region Methods

    #region Methods Services
    protected override void InternalDo()
    {
        // The three label flags go through the view model's getters and setters, while the
        // remaining settings are written straight onto the bound object.
        if (_ReportVM.ProprieteTableauCroise.GetIsAfficheLibelleIndicateur() != _IsSecondAfficheLibelleIndicateur)
        {
            _ReportVM.ProprieteTableauCroise.SetIsAfficheLibelleIndicateur(_IsSecondAfficheLibelleIndicateur);
        }
        if (_ReportVM.ProprieteTableauCroise.GetIsAfficheLibelleLigne() != _IsSecondAfficheLibelleLigne)
        {
            _ReportVM.ProprieteTableauCroise.SetIsAfficheLibelleLigne(_IsSecondAfficheLibelleLigne);
        }
        if (_ReportVM.ProprieteTableauCroise.GetIsAfficheLibelleColonne() != _IsSecondAfficheLibelleColonne)
        {
            _ReportVM.ProprieteTableauCroise.SetIsAfficheLibelleColonne(_IsSecondAfficheLibelleColonne);
        }
        if (_ReportVM.ProprieteTableauCroise.ObjetBinded.IsPositionIndicateurAmont != _IsSecondPositionIndicateurAmont)
        {
            _ReportVM.ProprieteTableauCroise.ObjetBinded.IsPositionIndicateurAmont = _IsSecondPositionIndicateurAmont;
        }
        if (_ReportVM.ProprieteTableauCroise.ObjetBinded.IsFusion != _IsSecondFusion)
        {
            _ReportVM.ProprieteTableauCroise.ObjetBinded.IsFusion = _IsSecondFusion;
        }
        if (_ReportVM.ProprieteTableauCroise.ObjetBinded.IsFixerLigne != _IsSecondFixerLigne)
        {
            _ReportVM.ProprieteTableauCroise.ObjetBinded.IsFixerLigne = _IsSecondFixerLigne;
        }
        if (_ReportVM.ProprieteTableauCroise.ObjetBinded.IsFixerColonne != _IsSecondFixerColonne)
        {
            _ReportVM.ProprieteTableauCroise.ObjetBinded.IsFixerColonne = _IsSecondFixerColonne;
        }
        if (_ReportVM.ProprieteTableauCroise.ObjetBinded.IsFixerColonne != _IsSecondFixerColonne)
        {
            _ReportVM.ProprieteTableauCroise.ObjetBinded.IsFixerColonne = _IsSecondFixerColonne;
        }

        // Trees are copied into the existing live instances rather than replacing them, so
        // anything holding those instances sees the new content.
        _ReportVM.ProprieteTableauCroise.ObjetBinded.FixerLigne.Copy(_SecondTriFixerLigne, CopyArgs.Defaut);
        _ReportVM.ProprieteTableauCroise.ObjetBinded.FixerColonne.Copy(_SecondTriFixerColonne, CopyArgs.Defaut);
    }

    protected override void InternalUnDo()
    {
        if (_ReportVM.ProprieteTableauCroise.GetIsAfficheLibelleIndicateur() != _IsFirstAfficheLibelleIndicateur)
        {
            _ReportVM.ProprieteTableauCroise.SetIsAfficheLibelleIndicateur(_IsFirstAfficheLibelleIndicateur);
        }
        if (_ReportVM.ProprieteTableauCroise.GetIsAfficheLibelleLigne() != _IsFirstAfficheLibelleLigne)
        {
            _ReportVM.ProprieteTableauCroise.SetIsAfficheLibelleLigne(_IsFirstAfficheLibelleLigne);
        }
        if (_ReportVM.ProprieteTableauCroise.GetIsAfficheLibelleColonne() != _IsFirstAfficheLibelleColonne)
        {
            _ReportVM.ProprieteTableauCroise.SetIsAfficheLibelleColonne(_IsFirstAfficheLibelleColonne);
        }
        if (_ReportVM.ProprieteTableauCroise.ObjetBinded.IsPositionIndicateurAmont != _IsFirstPositionIndicateurAmont)
        {
            _ReportVM.ProprieteTableauCroise.ObjetBinded.IsPositionIndicateurAmont = _IsFirstPositionIndicateurAmont;
        }
        if (_ReportVM.ProprieteTableauCroise.ObjetBinded.IsFusion != _IsFirstFusion)
        {
            _ReportVM.ProprieteTableauCroise.ObjetBinded.IsFusion = _IsFirstFusion;
        }
        if (_ReportVM.ProprieteTableauCroise.ObjetBinded.IsFixerLigne != _IsFirstFixerLigne)
        {
            _ReportVM.ProprieteTableauCroise.ObjetBinded.IsFixerLigne = _IsFirstFixerLigne;
        }
        if (_ReportVM.ProprieteTableauCroise.ObjetBinded.IsFixerColonne != _IsFirstFixerColonne)
        {
            _ReportVM.ProprieteTableauCroise.ObjetBinded.IsFixerColonne = _IsFirstFixerColonne;
        }
        if (_ReportVM.ProprieteTableauCroise.ObjetBinded.IsFixerColonne != _IsFirstFixerColonne)
        {
            _ReportVM.ProprieteTableauCroise.ObjetBinded.IsFixerColonne = _IsFirstFixerColonne;
        }

        // Restores the trees captured at construction by copying them into the live instances.
        _ReportVM.ProprieteTableauCroise.ObjetBinded.FixerLigne.Copy(_FirstTriFixerLigne, CopyArgs.Defaut);
        _ReportVM.ProprieteTableauCroise.ObjetBinded.FixerColonne.Copy(_FirstTriFixerColonne, CopyArgs.Defaut);
    }

    /// <summary>
    /// Compares live values with the editor's values; any difference makes the step worth keeping.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        if (_ReportVM.ProprieteTableauCroise.GetIsAfficheLibelleIndicateur() != _IsSecondAfficheLibelleIndicateur)
        {
            return true;
        }
        if (_ReportVM.ProprieteTableauCroise.GetIsAfficheLibelleLigne() != _IsSecondAfficheLibelleLigne)
        {
            return true;
        }
        if (_ReportVM.ProprieteTableauCroise.GetIsAfficheLibelleColonne() != _IsSecondAfficheLibelleColonne)
        {
            return true;
        }
        if (_ReportVM.ProprieteTableauCroise.ObjetBinded.IsPositionIndicateurAmont != _IsSecondPositionIndicateurAmont)
        {
            return true;
        }
        if (_ReportVM.ProprieteTableauCroise.ObjetBinded.IsFusion != _IsSecondFusion)
        {
            return true;
        }
        if (_ReportVM.ProprieteTableauCroise.ObjetBinded.IsFixerLigne != _IsSecondFixerLigne)
        {
            return true;
        }
        if (_ReportVM.ProprieteTableauCroise.ObjetBinded.IsFixerColonne != _IsSecondFixerColonne)
        {
            return true;
        }
        if (_ReportVM.ProprieteTableauCroise.ObjetBinded.IsFixerColonne != _IsSecondFixerColonne)
        {
            return true;
        }


        // The fixing trees are not compared, so a change to a tree alone counts only through the
        // confirmed fixing flag.
        if (_IsFixageConfirme)
        {
            return true;
        }

        return false;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }
    #endregion

    #region Methods Calculated
    #endregion

    #region Methods Static
    #endregion

    #endregion
}
