/*
 * Orders project item view models by their bound items through ItemProjetComparer; a null view
 * model passes null.
 */
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Comparer;
using System.Collections.Generic;

internal sealed class ProjectItemComparer : IComparer<IItemProjetVM<ItemProjetBase>>
{
	public int Compare(IItemProjetVM<ItemProjetBase> x, IItemProjetVM<ItemProjetBase> y)
	{
		return ItemProjetComparer.Comparer(x?.ObjetBinded, y?.ObjetBinded);
	}
}
