/// <summary>
/// Node holding a private sbyte field. It passes 17 to the NodeBase constructor.
/// </summary>
internal sealed class SByteCell : NodeBase
{
    private sbyte value;

    public SByteCell() : base(17) { }
}
