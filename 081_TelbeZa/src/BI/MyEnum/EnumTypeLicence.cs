/*
 * Names three licence types with fixed values 0, 1 and 2.
 */
namespace TelbeZa.BI.MyEnum
{
    internal enum EnumTypeLicence
    {
        Manager = 0,
        Viewer = 1,
        Center = 2
    }
}
