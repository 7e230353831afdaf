/*
 * Undoable action that appends a sort entry for one indicator to a report field's indicator-based
 * sort and takes it out again on undo.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Interface;
using MyKernel.RUI.UndoRedo;

internal sealed partial class AddIndicatorSortAction : UndoRedoBase
{
    private readonly ChampReport champ;
    private readonly IChampIndicateur indicateur;

    public AddIndicatorSortAction(ChampReport champ, IChampIndicateur indicateur)
    {
        this.champ = champ;
        this.indicateur = indicateur;
    }

    /// <summary>
    /// The cast requires champ.Tri to be a TriSurIndicateur; any other sort type throws
    /// InvalidCastException.
    /// </summary>
    protected override void InternalDo()
    {
        ((TriSurIndicateur)this.champ.Tri).Indicateurs.Add(new ItemTriIndicateur(this.indicateur));
    }

    /// <summary>
    /// Removes every entry matched by EstIndicateurCourant, not only the one instance added by Do.
    /// </summary>
    protected override void InternalUnDo()
    {
        ((TriSurIndicateur)this.champ.Tri).Indicateurs.RemoveAll(this.EstIndicateurCourant);
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }
}
