/*
 * Two project versions, Gray at 0 and Pink at 1.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumVersionProjet
    {
        Gray,
        Pink
    }
}
