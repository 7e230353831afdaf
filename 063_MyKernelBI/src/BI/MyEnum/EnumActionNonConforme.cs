/*
 * Two ways to handle a non-conforming value: MiseDefaut (0) or LigneIgnoree (1).
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumActionNonConforme
    {
        MiseDefaut = 0,
        LigneIgnoree = 1
    }
}
