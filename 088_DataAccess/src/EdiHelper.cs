namespace DataAccess
{
	internal static partial class EdiHelper
	{
		// 089's EdiUtilities.i(segment, "Control Number") at the same places (EdifactStandard and DxsStandard.ValidateControlNumber):
		// a header without the element the standard puts its control number in, as EdiException 1102 (DxsStandard's missing elements).
		public static EdiException MissingElementError(string segment, string element) { return new EdiException(1102, "Invalid segment " + segment + ": missing " + element + "."); }
	}
}
