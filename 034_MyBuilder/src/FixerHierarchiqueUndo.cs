/*
 * Undo step that resets hierarchical fixing on a cross table, for rows, columns or both. The
 * constructor snapshots the current fixing only for sides that are requested and currently on. Do
 * turns those sides off and gives them a fresh tree, and UnDo puts the snapshot back only where
 * one was taken.
 */
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed class FixerHierarchiqueUndo : UndoRedoBase
{
    #region Fields
    private readonly ProprieteTableauCroise _ProprieteTableauCroise;
    private readonly bool _IsReinitialiserLigne;
    private readonly bool _IsReinitialiserColonne;
    private readonly bool _IsFirstFixerLigne;
    private readonly TriFixerHierarchique _FirstTriFixerLigne;
    private readonly bool _IsFirstFixerColonne;
    private readonly TriFixerHierarchique _FirstTriFixerColonne;
    #endregion

    #region Constructors
    public FixerHierarchiqueUndo(ProprieteTableauCroise pProprieteTableauCroise, bool pIsReinitialiserLigne, bool pIsReinitialiserColonne)
    {
        _ProprieteTableauCroise = pProprieteTableauCroise;
        _IsReinitialiserLigne = pIsReinitialiserLigne;
        _IsReinitialiserColonne = pIsReinitialiserColonne;

        // When the line is not fixed, _IsFirstFixerLigne stays false, so UnDo leaves the line
        // untouched.
        if (_IsReinitialiserLigne && _ProprieteTableauCroise.IsFixerLigne)
        {
            _IsFirstFixerLigne = _ProprieteTableauCroise.IsFixerLigne;
            // Cloned so that later edits of the live tree don't alter the value UnDo restores.
            _FirstTriFixerLigne = _ProprieteTableauCroise.FixerLigne.Cloner();
        }
        if (_IsReinitialiserColonne && _ProprieteTableauCroise.IsFixerColonne)
        {
            _IsFirstFixerColonne = _ProprieteTableauCroise.IsFixerColonne;
            _FirstTriFixerColonne = _ProprieteTableauCroise.FixerColonne.Cloner();
        }
    }
    #endregion

    #region Methods

    #region Methods Services
    protected override void InternalDo()
    {
        if (_IsReinitialiserLigne && _ProprieteTableauCroise.IsFixerLigne)
        {
            _ProprieteTableauCroise.IsFixerLigne = false;
            // A new tree replaces the old one; the kept clone is what UnDo reinstates.
            _ProprieteTableauCroise.FixerLigne = new TriFixerHierarchique(true);
        }
        if (_IsReinitialiserColonne && _ProprieteTableauCroise.IsFixerColonne)
        {
            _ProprieteTableauCroise.IsFixerColonne = false;
            // Same as the line reset, except that false is passed to the new tree.
            _ProprieteTableauCroise.FixerColonne = new TriFixerHierarchique(false);
        }
    }

    protected override void InternalUnDo()
    {
        // Restores only the sides that were fixed at construction.
        if (_IsReinitialiserLigne && _IsFirstFixerLigne)
        {
            _ProprieteTableauCroise.IsFixerLigne = _IsFirstFixerLigne;
            _ProprieteTableauCroise.FixerLigne = _FirstTriFixerLigne;
        }
        if (_IsReinitialiserColonne && _IsFirstFixerColonne)
        {
            _ProprieteTableauCroise.IsFixerColonne = _IsFirstFixerColonne;
            _ProprieteTableauCroise.FixerColonne = _FirstTriFixerColonne;
        }
    }

    protected override bool InternalIsUtile()
    {
        // && binds before ||, so this is true when a requested side is currently fixed. For
        // example, a requested line reset with the line not fixed, plus a fixed column whose reset
        // was not requested, gives false.
        return _IsReinitialiserLigne && _ProprieteTableauCroise.IsFixerLigne || _IsReinitialiserColonne && _ProprieteTableauCroise.IsFixerColonne;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_ReinitialiserTriFixerHierarchique;
    }
    #endregion

    #endregion
}
