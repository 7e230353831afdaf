/*
 * Sorts a table's fields by name as an undoable step. The constructor snapshots both the current
 * order and the name-sorted order, then writes the sorted predecessor links onto the bound
 * objects. Do refills the shared observable collection with the sorted snapshot and UnDo refills
 * it with the initial one. Each time, it rebuilds every field's IdChampPrecedent chain so the
 * links match the list shown.
 */
using System.Collections.Generic;
using System.Linq;

using MyData.RUI.VueModele;

using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

using MyTranslation.FW;

internal sealed partial class ChampOrderUndo : UndoRedoBase
{
  private readonly List<ChampBaseTableBaseVM> _ordreInitial;
  private readonly List<ChampBaseTableBaseVM> _ordreTrie;
  private readonly ObservableCollectionAddRange<ChampBaseTableBaseVM> _champs;
  private readonly TableVM _table;

  internal ChampOrderUndo(ObservableCollectionAddRange<ChampBaseTableBaseVM> champs, TableVM table)
  {
    _table = table;
    _champs = champs;
    // ToList copies the items, so the snapshot survives the Clear calls below.
    _ordreInitial = champs.ToList();
    // OrderBy is stable, so fields with equal names keep their original relative order.
    _ordreTrie = champs.OrderBy(GetCleTri).ToList();
    AppliquerPositions(_ordreTrie);
  }

  protected override void InternalDo()
  {
    _champs.Clear();
    _champs.AddRange(_ordreTrie);
    AppliquerPositions(_ordreTrie);
  }

  protected override void InternalUnDo()
  {
    _champs.Clear();
    _champs.AddRange(_ordreInitial);
    AppliquerPositions(_ordreInitial);
  }

  protected override bool InternalIsUtile()
  {
    // The step is always recorded, even when the fields were already in name order.
    return true;
  }

  public override string GetLibelle()
  {
    return Traduction.rs_TrierLesChamps + string.Format(Traduction.rs_DeLaTableX, _table.Nom);
  }

  /// <summary>
  /// Les champs sont triés par nom.
  /// </summary>
  private static string GetCleTri(ChampBaseTableBaseVM champ) => champ.Nom;

  /// <summary>
  /// Chaque champ retient le champ qui le précède dans l'ordre donné, le premier aucun.
  /// </summary>
  private static void AppliquerPositions(List<ChampBaseTableBaseVM> champs)
  {
    // For the order A, B, C: A gets null, B gets A's Identifiant and C gets B's.
    string precedent = null;
    foreach (ChampBaseTableBaseVM champ in champs)
    {
      champ.ObjetBinded.IdChampPrecedent = precedent;
      precedent = champ.ObjetBinded.Identifiant;
    }
  }
}
