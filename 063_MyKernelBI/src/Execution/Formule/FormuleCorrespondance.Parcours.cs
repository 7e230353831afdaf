/*
 * Walks a lookup formula in pre-order: this node, then the value formula, then the column and
 * default formulas when they are present.
 */
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Execution.Formule;

public sealed partial class FormuleCorrespondance : FormuleBase
{
	#region Method - Getter

	internal override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? formuleExclue)
	{
		if (Formule != formuleExclue)
		{
			yield return this;

			// The value formula is walked without a null check, while the column and default
			// formulas are walked only when non-null.
			foreach (var item in GetFormuleValeur().EnumerateFormulas(formuleExclue))
				yield return item;

			if (formuleColonne != null)
				foreach (var item in formuleColonne.EnumerateFormulas(formuleExclue))
					yield return item;

			// The default formula is visited last, after any column formula.
			if (formuleDefaut != null)
				foreach (var item in formuleDefaut.EnumerateFormulas(formuleExclue))
					yield return item;
		}
	}
	#endregion Method - Getter
}
