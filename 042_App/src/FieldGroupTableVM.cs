/*
 * Binds an undo/redo-aware field group to one table. The overrides send each added field,
 * positional insert and reverted addition to that table's Champs collection.
 */
using MyData.RUI.VueModele;
using MyKernel.RUI.VueModele;
using System.Collections.Generic;

internal sealed class FieldGroupTableVM : ChampsGroupeUndoRedo<ChampBaseTableBaseVM, ChampGroupeTableVM, ObservableCollectionAddRange<ChampBaseTableBaseVM>>
{
    /// <summary>
    /// Kept alongside the base call so the overrides below can reach the same table's Champs
    /// collection.
    /// </summary>
    private readonly TableVM _Table;

    public FieldGroupTableVM(IList<ChampBaseTableBaseVM> source, ChampGroupeTableVM parent, TableVM table, ConstructionModeleVM cmVM, int index)
        : base(source, parent, table, cmVM, index)
    {
        this._Table = table;
    }

    protected override void AjouterChampSansPosition(ChampBaseTableBaseVM champ) => _Table.Champs.Add(champ);

    /// <summary>
    /// The index i is passed straight to Insert, so it must lie between zero and the current Champs
    /// count.
    /// </summary>
    protected override void AjouterChampALaPosition(int i, ChampBaseTableBaseVM champ) => _Table.Champs.Insert(i, champ);

    protected override void AnnulerAjoutChamp(ChampBaseTableBaseVM champ) => _Table.Champs.Remove(champ);
}
