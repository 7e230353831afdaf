/*
 * Walks a three-parameter formula tree in pre-order, yielding this node before the subtrees of
 * Parametre1, Parametre2 and Parametre3 in that order.
 */
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Execution.Formule;

public sealed partial class Formule3Parametre : FormuleBase
{
	#region Methode

	public override IEnumerable<FormuleBase> EnumerateFormulas (EnumFormule? formuleExclue)
	{
		// An excluded node hides its whole subtree, so no parameter below it is visited even if
		// its own kind differs.
		if (Formule != formuleExclue)
		{
			yield return this;

			foreach (var item in Parametre1.EnumerateFormulas(formuleExclue))
				yield return item;
			foreach (var item in Parametre2.EnumerateFormulas(formuleExclue))
				yield return item;
			foreach (var item in Parametre3.EnumerateFormulas(formuleExclue))
				yield return item;
		}
	}
	#endregion
}
