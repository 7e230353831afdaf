/// <summary>
/// Command that only supplies a label taken from a resource lookup.
/// </summary>
internal sealed class PlaceholderCommandTwo : CommandBase
{
    internal PlaceholderCommandTwo()
        : base(ResourceStrings.diy(-1113803240))
    {
    }
}
