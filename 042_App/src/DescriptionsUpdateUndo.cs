/*
 * Applies a set of field descriptions to several model items as one undoable step. Descriptions
 * are keyed by table name and field name. The constructor snapshots the current descriptions under
 * the same keys. Do applies the new set and UnDo applies the snapshot, with the display refreshed
 * after each in the post step.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

using MyTranslation.FW;

internal sealed partial class DescriptionsUpdateUndo : UndoRedoBase
{
  private readonly IReadOnlyList<ItemModeleDataVM> _items;
  /// <summary>
  /// Keys are Tuple values, which compare by content, so separately created keys with the same
  /// names match.
  /// </summary>
  private readonly Dictionary<Tuple<string, string>, string> _nouvellesDescriptions;
  private readonly Func<IItemProjetVM<ItemProjetBase>> _getItemProjet;
  private readonly Dictionary<Tuple<string, string>, string> _anciennesDescriptions;

  public DescriptionsUpdateUndo(
    IReadOnlyList<ItemModeleDataVM> items,
    Dictionary<Tuple<string, string>, string> nouvellesDescriptions,
    Func<IItemProjetVM<ItemProjetBase>> getItemProjet)
  {
    _items = items;
    _nouvellesDescriptions = nouvellesDescriptions;
    _getItemProjet = getItemProjet;
    _anciennesDescriptions = new Dictionary<Tuple<string, string>, string>();
    foreach (ItemModeleDataVM item in items)
    {
      Tuple<string, string> cle;
      foreach (Table table in ((VueModeleBase<Modele>)item).ObjetBinded.Tables)
      {
        // Walks nested fields as a flat sequence and keeps only Champ entries.
        foreach (Champ champ in ChampHelper.EnumererArbreChamp(table.Champs).OfType<Champ>())
        {
          // The table part drops everything before the first dot. For example, "dbo.Clients" with
          // field "Nom" gives ("Clients", "Nom"), and "Clients" stays whole. With two dots, only
          // the middle segment is kept.
          cle = Tuple.Create(
            table.Nom.Contains('.') ? table.Nom.Split('.', StringSplitOptions.None)[1] : table.Nom,
            ((ChampBase)champ).Nom);
          // When tables in different items share a short name and field name, the first one met
          // across all items and tables supplies the saved description.
          if (!_anciennesDescriptions.ContainsKey(cle))
            _anciennesDescriptions.Add(cle, champ.Description);
        }
      }
    }
  }

  protected override void InternalDo()
  {
    foreach (ItemModeleDataVM item in _items)
      AppliquerDescriptions(item, _nouvellesDescriptions);
  }

  protected override void InternalPostDo()
  {
    RafraichirAffichage();
  }

  protected override void InternalUnDo()
  {
    foreach (ItemModeleDataVM item in _items)
      AppliquerDescriptions(item, _anciennesDescriptions);
  }

  protected override void InternalPostUnDo()
  {
    RafraichirAffichage();
  }

  protected override bool InternalIsUtile()
  {
    return true;
  }

  public override string GetLibelle()
  {
    return Traduction.rs_MettreAJourDescriptionsChamps;
  }
}
