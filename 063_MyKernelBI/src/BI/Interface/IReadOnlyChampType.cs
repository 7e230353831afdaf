/*
 * Exposes a field's data type as a read-only EnumChamp.
 */
using MyKernel.BI.BI.MyEnum;


namespace MyKernel.BI.BI.Interface
{
    public interface IReadOnlyChampType
    {
        EnumChamp Type { get; }
    }
}
