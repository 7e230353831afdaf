/*
 * Whether a range is read from the source or from the datawarehouse.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumQualiteSourcePlage
    {
        Source,
        Datawarehouse
    }
}
