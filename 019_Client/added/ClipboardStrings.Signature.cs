// Signature only of the string hider that the Office copy and paste calls (ClipboardStrings.al(int)); its strings stay
// unreadable: it returns an empty string (see README, hidden strings).
internal static partial class ClipboardStrings
{
	[global::System.Flags]
	private enum ConversionFlags
	{
		None = 0,
		Initialized = 1
	}

	internal static string al(int id) => string.Empty;
}
