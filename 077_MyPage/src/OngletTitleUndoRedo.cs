/*
 * Undo entry for renaming a tab, carrying the new title and the setter through the generic base.
 * Consecutive title edits on the same tab can be merged into one entry, through the base's
 * ProtectedFusionner.
 */
using MyKernel.RUI.UndoRedo;

internal sealed class OngletTitleUndoRedo : UndoRedoGenerique<string>
{
    private readonly MyPage.RUI.VueModele.OngletVM _onglet;

    public OngletTitleUndoRedo(MyPage.RUI.VueModele.OngletVM onglet, string valeur, string proprieteModifiee, Func<string, MyException.FW.Classe.RetourAvecErreur> execute, IEnumerable<UndoRedoBase>? undoRedoConditionnels = null, string? libelle = null)
        : base(valeur, proprieteModifiee, execute, undoRedoConditionnels, libelle)
    {
        this._onglet = onglet;
    }

    public override bool IsFusionnable(UndoRedoBase futureUndoRedo)
    {
        if (futureUndoRedo is OngletTitleUndoRedo futurUndoRedoBlocKpi)
        {
            return futurUndoRedoBlocKpi._onglet == this._onglet;
        }

        // Any other kind of undo action falls back to the base rule.
        return base.IsFusionnable(futureUndoRedo);
    }

    public override void Fusionner(UndoRedoBase futureUndoRedoB)
    {
        this.ProtectedFusionner(futureUndoRedoB);
    }
}
