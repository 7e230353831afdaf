/// <summary>
/// Static and empty, so it holds no state and exposes nothing.
/// </summary>
internal static partial class UtilisateurGrayTraversal {
}
