/// <summary>
/// Node holding a private ulong field. It passes 14 to the NodeBase constructor.
/// </summary>
internal sealed class UInt64Cell : NodeBase
{
    private ulong value;

    public UInt64Cell() : base(14) { }
}
