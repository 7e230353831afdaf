/*
 * The drive kinds, four values from 0 to 3.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumTypeDrive
    {
        OneDrive,
        GoogleDrive,
        Dropbox,
        OneDriveGraph
    }
}
