using System;
using System.Collections.Generic;
using System.Linq;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;

partial class ModelesPropertyAction
{
    /// <summary>A table of the model that the reloaded source no longer holds.</summary>
    private static bool IsTableAbsente(List<ItemTable> itemTables, TableVM tableVM) => !IsTablePresente(itemTables, tableVM);

    private static bool IsTablePresente(List<ItemTable> itemTables, TableVM tableVM) =>
        itemTables.Any(itemTable => string.Equals(itemTable.Nom, tableVM.ObjetBinded.Nom, StringComparison.OrdinalIgnoreCase));

    /// <summary>A table of the reloaded source that the model doesn't hold yet.</summary>
    private static bool IsNouvelleTable(ItemModeleDataVM itemModeleDataVM, ItemTable itemTable) =>
        !itemModeleDataVM.ObjetBinded.Tables.Any(table => string.Equals(table.Nom, itemTable.Nom, StringComparison.OrdinalIgnoreCase));

    /// <summary>The changed models show their state again.</summary>
    private void RafraichirModeles()
    {
        foreach (ItemModeleDataVM itemModeleDataVM in this.itemModeleDataVMs)
            itemModeleDataVM.MettreAJourIconeModele();
    }
}
