/// <summary>
/// A command configured only by a resource string passed to its base.
/// </summary>
internal sealed class DefaultNamedItem : CommandBase
{
    internal DefaultNamedItem() : base(ResourceStrings.diy(-1113803844))
    {
    }
}
