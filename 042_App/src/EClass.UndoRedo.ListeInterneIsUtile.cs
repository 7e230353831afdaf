/*
 * Undo step that re-sorts the items of each model data entry on both do and undo, with no label.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MyData.RUI.VueModele;
using MyKernel.RUI.UndoRedo;

internal sealed class ItemModeleDataAction : UndoRedoBase
{
    private readonly List<ItemModeleDataVM> _Datas;

    public ItemModeleDataAction(List<ItemModeleDataVM> datas)
    {
        _Datas = datas;
    }

    protected override void InternalDo()
    {
        _Datas.ForEach(xItem => xItem.SortItem());
    }

    protected override void InternalUnDo()
    {
        _Datas.ForEach(xItem => xItem.SortItem());
    }

    protected override bool InternalIsUtile()
    {
        // Always useful, so the re-sort is kept even when nothing changed.
        return true;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }
}
