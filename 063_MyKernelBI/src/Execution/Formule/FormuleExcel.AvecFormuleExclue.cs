/*
 * Treats an Excel formula as a leaf, yielding itself unless excluded.
 */
namespace MyKernel.BI.Execution.Formule;

public sealed class FormuleExcel : FormuleBase
{
	#region Method - Getter

	public override IEnumerable<FormuleBase> EnumerateFormulas(BI.MyEnum.EnumFormule? formuleExclue)
	{
		if (Formule != formuleExclue)
		{
			yield return this;
		}
	}
	#endregion Method - Getter
}
