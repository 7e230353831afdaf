/*
 * Undoable removal of a series override from a list, which remembers its position so undo puts it
 * back there.
 */
using MyTranslation.FW;
using MyKernel.RUI.UndoRedo;
using MyBuilder.BI.BI.Classe;
using System.Collections.Generic;

internal sealed class RemoveSurchargeSerieUndoRedo : UndoRedoBase
{
    private readonly SurchargeSerie _Serie;
    private readonly List<SurchargeSerie> _ListSerie;
    private readonly int _Index;

    public RemoveSurchargeSerieUndoRedo(List<SurchargeSerie> listSerie, SurchargeSerie serie)
    {
        _ListSerie = listSerie;
        _Serie = serie;
        // The index is read at construction, before InternalDo removes the item; if the series is
        // absent it is -1.
        _Index = _ListSerie.IndexOf(_Serie);
    }


    protected override void InternalDo()
    {
        _ListSerie.Remove(_Serie);
    }

    protected override void InternalUnDo()
    {
        _ListSerie.Insert(_Index, _Serie);
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_SuppressionSurchargeSerie, _Serie.Nom);
    }
}
