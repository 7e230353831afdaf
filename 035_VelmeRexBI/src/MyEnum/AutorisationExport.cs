/*
 * Decides whether a dashboard may be exported from a three-state setting.
 */
using VelmeRex.BI.Classe;

namespace VelmeRex.BI.MyEnum;

public enum EnumAutorisationExport
{
    Defaut,
    Autorised,
    Interdit

}

public static class AutorisationExportHelper
{
    public static bool IsExportAutorised(this EnumAutorisationExport autorisationExport, Dashboard dashboard)
    {
        // Autorised always allows and Interdit always refuses, while Defaut follows the
        // dashboard's own IsExportAutorised.
        return autorisationExport == EnumAutorisationExport.Autorised || autorisationExport == EnumAutorisationExport.Defaut && dashboard.IsExportAutorised;
    }
}
