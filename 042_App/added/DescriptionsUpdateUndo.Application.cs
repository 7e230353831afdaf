using System;
using System.Collections.Generic;
using System.Linq;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.VueModele;

/// <summary>
/// Each field of the model's tables takes the description found under its key (the table's name after its first dot,
/// the field's name); a field without a key keeps its own.
/// </summary>
internal sealed partial class DescriptionsUpdateUndo
{
  private static void AppliquerDescriptions(ItemModeleDataVM item, Dictionary<Tuple<string, string>, string> descriptions)
  {
    foreach (Table table in ((VueModeleBase<Modele>)item).ObjetBinded.Tables)
    {
      string nomTable = table.Nom.Contains('.') ? table.Nom.Split('.', StringSplitOptions.None)[1] : table.Nom;
      foreach (Champ champ in ChampHelper.EnumererArbreChamp(table.Champs).OfType<Champ>())
      {
        if (descriptions.TryGetValue(Tuple.Create(nomTable, ((ChampBase)champ).Nom), out string description))
          champ.Description = description;
      }
    }
  }

  /// <summary>The model shown in the project, when its editor is open, has its bound views read again.</summary>
  private void RafraichirAffichage() => (_getItemProjet() as ItemModeleDataVM)?.GetConstructionModele()?.Actualiser(true);
}
