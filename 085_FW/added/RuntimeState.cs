// Signature only of the string hider that TableurBase calls (RuntimeState.ca(int)); its strings stay
// unreadable: it returns an empty string (see README, "Out of the build" / hidden strings).
internal static class RuntimeState
{
	internal static string ca(int id) => string.Empty;
}
