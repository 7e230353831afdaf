namespace DataAccess
{
	internal static partial class EdiHelper
	{
		// EdiElement/EdiField Get/SetChildValue, SetNodeValue (the caller settles it): a component index outside the element, as
		// EdiField's "Invalid repeat index value." (EdiException 1022) for a repeat.
		public static EdiException b(string element, int index) { return new EdiException(1022, "Invalid component index " + index + " for element " + element + "."); }
	}
}
