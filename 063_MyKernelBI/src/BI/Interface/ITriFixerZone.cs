/*
 * Adds the name of the selected zone to the custom sort values.
 */
namespace MyKernel.BI.BI.Interface
{
    public interface ITriFixerZone : ITriFixerBase
    {
        string SelectedZone { get; }
    }
}
