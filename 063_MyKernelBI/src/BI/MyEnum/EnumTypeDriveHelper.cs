/*
 * Tells how a file is identified on each cloud drive: OneDrive, Dropbox and OneDriveGraph by local
 * tree path, Google Drive by identifier. Any other drive type throws ArgumentOutOfRangeException.
 */
using MyCore.FW.Classe;

namespace MyKernel.BI.BI.MyEnum;

public static class EnumTypeDriveHelper
{
    public static EnumIdentificationFichier ToIdentificationFichier(this EnumTypeDrive drive)
    {
        switch (drive)
        {
            case EnumTypeDrive.OneDrive:
            case EnumTypeDrive.Dropbox:
            case EnumTypeDrive.OneDriveGraph:
                return EnumIdentificationFichier.ArborescenceLocale;

            case EnumTypeDrive.GoogleDrive:
                return EnumIdentificationFichier.Identifiant;

            default:
                throw new ArgumentOutOfRangeException(nameof(drive), drive, null);
        }
    }
}
