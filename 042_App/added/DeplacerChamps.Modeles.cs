using System.Linq;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;

/// <summary>
/// The models whose warehouse tables read the edited model get the same move of their tables' matching fields (a field
/// by its SQL name, a group by its name), each as a sub-action that places them from the raw position.
/// </summary>
internal partial class DeplacerChamps
{
	private void GererFiltreEtAction(ConstructionModeleVM modele, ChampGroupeDestinationVM groupeDsCible, int position)
	{
		var modeleLu = modele.ObjetBinded;
		foreach (var itemModele in modele.ProjetDataDC.EnumererTousModelesDataItem().Where(item => item.ObjetBinded != modeleLu && item.ObjetBinded.Tables.OfType<TableDW>().Any(table => table.ModeleSource == modeleLu)).ToList())
		{
			if (!modele.ProjetDataDC.SourceProjet.ChargerModeleEtConnexion(itemModele.ObjetBinded, false).IsOperationReussie)
				continue;
			foreach (var tableVM in itemModele.GetOrCreateConstructionModele(false).GetTableVMs().Where(table => table.ObjetBinded is TableDW tableDW && tableDW.ModeleSource == modeleLu).ToList())
			{
				var champsTable = ChampTableFilters.CreateChampVM(tableVM.Champs, false).ToList();
				var champs = _ChampsDestination.Select(champ => champsTable.FirstOrDefault(champTable => IsChampLie(champTable.ObjetBinded, champ.ObjetBinded))).Where(champTable => champTable != null).ToList();
				var groupeTable = groupeDsCible == null ? null : champsTable.OfType<ChampGroupeTableVM>().FirstOrDefault(groupe => groupe.Nom == groupeDsCible.Nom);
				if (champs.Count == 0 || (groupeDsCible != null && groupeTable == null))
					continue;
				AddSousAction(new MoveChampsAction(champs, tableVM, groupeTable, position, _IsFirstLevel));
				itemModele.IsModified = true;
			}
		}
	}

	private static bool IsChampLie(ChampBase champTable, ChampBase champ)
		=> champ is Champ champSql ? champTable is Champ champTableSql && champTableSql.NomSQL == champSql.NomSQL : champTable is ChampGroupe && champTable.Nom == champ.Nom;
}
