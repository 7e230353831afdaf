/// <summary>
/// Command type whose only member passes an empty string to its base.
/// </summary>
sealed class DefaultKeyedItem : CommandBase
{
    internal DefaultKeyedItem() : base("")
    {
    }
}
