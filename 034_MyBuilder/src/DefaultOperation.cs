/// <summary>
/// Command whose label comes from a resource string lookup.
/// </summary>
sealed class DefaultOperation : CommandBase
{
    internal DefaultOperation()
      : base(ResourceStrings.diy(-1113803823))
    {
    }
}
