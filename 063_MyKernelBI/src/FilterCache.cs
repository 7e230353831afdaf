/// <summary>
/// Holds no members, so it neither stores nor returns anything.
/// </summary>
internal static partial class FilterCache
{
}
