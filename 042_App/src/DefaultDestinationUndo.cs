/*
 * Builds an undo entry whose Do and UnDo change nothing and whose label is empty. Its only effect
 * is InternalIsUtile. The entry counts as useful only when the item's destination field tree holds
 * a ChampDestinationVM that has no SQL name.
 */
using System.Collections.Generic;
using System.Linq;

using MyData.RUI.VueModele;

using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;

internal sealed partial class DefaultDestinationUndo : UndoRedoBase
{
  private readonly ItemModeleDataVM _item;
  private readonly ChampDestinationVM _champDestination;

  public DefaultDestinationUndo(ItemModeleDataVM item)
  {
    _item = item;
    // Flattens the nested destination fields and keeps only ChampDestinationVM entries.
    List<ChampDestinationVM> champs = ChampVMHelper
      .EnumererArbreChamp<ChampBaseDestinationBaseVM>(item.GetOrCreateConstructionModele(false).ChampsDestinations)
      .OfType<ChampDestinationVM>()
      .ToList();
    // Gives the first match in tree enumeration order, or null when every field has a SQL name or
    // there are none.
    _champDestination = champs.FirstOrDefault(IsDestinationParDefaut);
  }

  protected override void InternalDo()
  {
  }

  protected override void InternalUnDo()
  {
  }

  protected override bool InternalIsUtile()
  {
    return _champDestination != null;
  }

  public override string GetLibelle()
  {
    return string.Empty;
  }

  /// <summary>
  /// Un champ garde sa destination par défaut tant qu'aucun nom SQL ne remplace son nom.
  /// </summary>
  private static bool IsDestinationParDefaut(ChampDestinationVM champ) => string.IsNullOrEmpty(champ.NomSQL);
}
