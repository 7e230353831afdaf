/// <summary>
/// Command that only hands its resource key to CommandBase and adds no behaviour.
/// </summary>
internal sealed class ResetKeyedAction : CommandBase
{
    internal ResetKeyedAction()
        : base("UNREADABLE_KEY_4")
    {
    }
}
