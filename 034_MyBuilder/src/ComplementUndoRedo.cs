/*
 * Wraps another undo action as its single sub-action and adds follow-up work to it. Its own Do and
 * UnDo are empty, so the real change comes from the wrapped action. After doing or undoing, it
 * recalculates every calculated field of the complement model and then sends the configuration.
 * Its label is the wrapped action's label.
 */
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;

internal sealed partial class ComplementUndoRedo : UndoRedoBase
{
    #region Fields

    private readonly UndoRedoBase m_UndoRedoBase;
    private readonly ComplementModeleVM m_ComplementModele;
    private readonly MyBuilder.BI.BI.Classe.ManagerProjetBuilderBase m_ManagerProjetBuilderBase;
    private readonly SourceBase m_SourceBase;

    #endregion Fields

    #region Constructors

    internal ComplementUndoRedo(UndoRedoBase undoRedoBase, ComplementModeleVM complementModele, MyBuilder.BI.BI.Classe.ManagerProjetBuilderBase managerProjetBuilderBase, SourceBase sourceBase)
    {
        this.m_UndoRedoBase = undoRedoBase;
        this.m_ComplementModele = complementModele;
        this.m_ManagerProjetBuilderBase = managerProjetBuilderBase;
        this.m_SourceBase = sourceBase;

        // The wrapped action, the model, the manager and the source are all required.
        if (this.m_UndoRedoBase == null || this.m_ComplementModele == null || this.m_ManagerProjetBuilderBase == null || this.m_SourceBase == null)
            throw new MyCore.FW.Classe.InterneException("rs_ErreurParametreNull");

        // The action is added only after the null check has passed, so a wrapper is never built
        // around a missing action.
        this.AddSousAction(undoRedoBase);
    }

    #endregion Constructors

    #region Methods

    protected override void InternalDo() { }

    protected override void InternalUnDo() { }

    protected override void InternalPostDo()
    {
        // Recalculation runs before EnvoyerConfiguration, in both directions, so the configuration
        // is sent after the calculated fields are updated.
        this.m_ComplementModele.ChampsCalculed.ReCalculateAll();
        this.EnvoyerConfiguration();
    }

    protected override void InternalPostUnDo()
    {
        this.m_ComplementModele.ChampsCalculed.ReCalculateAll();
        this.EnvoyerConfiguration();
    }

    protected override bool InternalIsUtile()
    {
        // Returns false whatever the wrapped action reports about itself.
        return false;
    }

    public override string GetLibelle()
    {
        return this.m_UndoRedoBase.GetLibelle();
    }

    #endregion Methods
}
