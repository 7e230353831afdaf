/*
 * Where a file comes from; OneDrive is an alias that shares Drives's value 1.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumSourceFichier
    {
        Local,
        Drives,
        DrivesGraph,
        Serveur,
        OneDrive = Drives
    }
}
