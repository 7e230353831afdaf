// Stand-in for DevExpress.Xpf.Grid, which no registry serves: the fixed-column position that the
// Administrator's grid converters return.
namespace DevExpress.Xpf.Grid
{
    /// <summary>Where a grid column is pinned: not pinned, on the left or on the right.</summary>
    public enum FixedStyle
    {
        None,
        Left,
        Right
    }
}
