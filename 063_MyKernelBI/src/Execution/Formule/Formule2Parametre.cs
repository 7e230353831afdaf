/*
 * Walks a two-parameter formula tree in pre-order: this node, then the whole Parametre1 subtree,
 * then the Parametre2 subtree.
 */
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Execution.Formule;

public partial class Formule2Parametre : FormuleBase
{
	#region Methode

	internal override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? formuleExclue)
	{
		// A node whose Formule equals formuleExclue is dropped together with both of its parameter
		// subtrees.
		if (Formule != formuleExclue)
		{
			yield return this;

			foreach (var item in Parametre1.EnumerateFormulas(formuleExclue))
				yield return item;

			foreach (var item in Parametre2.EnumerateFormulas(formuleExclue))
				yield return item;
		}
	}

	#endregion
}
