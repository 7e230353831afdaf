/*
 * Two choices for a simple join, Tous and Commun, with Tous as the default value 0.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumJointureSimple
    {
        Tous,
        Commun
    }
}
