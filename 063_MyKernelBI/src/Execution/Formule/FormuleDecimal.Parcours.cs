/*
 * Treats a decimal formula as a leaf in traversal, yielding itself unless excluded.
 */
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Execution.Formule;

public sealed partial class FormuleDecimal : FormuleBase
{
	#region Method - Getter

	internal override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? formuleExclue)
	{
		if (Formule != formuleExclue)
		{
			yield return this;
		}
	}
	#endregion Method - Getter
}
