/*
 * Treats an integer formula as a leaf, yielding only itself when not excluded.
 */
namespace MyKernel.BI.Execution.Formule;

public sealed partial class FormuleEntier : FormuleBase
{
	#region Getter

	internal override IEnumerable<FormuleBase> EnumerateFormulas (BI.MyEnum.EnumFormule? formuleExclue)
	{
		if (Formule != formuleExclue)
		{
			yield return this;
		}
	}
	#endregion
}
