/*
 * Choices held by IFormatReportOwner.AffectationFormat, six values.
 */
namespace MyBuilder.BI.BI.MyEnum
{
	public enum EnumAffectationFormat
	{
		Affecter,
		NePasAffecter,
		AffecterExecution,
		Libelle,
		Valeur,
		ValeurEtoile
	}
}
