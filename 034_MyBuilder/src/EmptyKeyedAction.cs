/// <summary>
/// Command that only hands its resource key to CommandBase and adds no behaviour.
/// </summary>
internal sealed class EmptyKeyedAction : CommandBase
{
    internal EmptyKeyedAction()
        : base("UNREADABLE_KEY_1")
    {
    }
}
