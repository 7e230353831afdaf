namespace DataAccess
{
	/// <summary>
	/// EdifactStandard.AddElement/AddComponent in strict mode (089's twin passes the same three values to its own helper;
	/// the callers settle it): the description of the element just added is kept as its label (kind 1), the text that
	/// validation messages name it by.
	/// </summary>
	internal static class EdiValidationLog
	{
		public static void AddDescription(int kind, SimpleDataElement element, string description)
		{
			if (kind == 1 && element != null)
			{
				element.SetLabel(description ?? "");
			}
		}
	}
}
