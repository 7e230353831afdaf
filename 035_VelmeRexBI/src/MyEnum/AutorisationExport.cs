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
#if DASHBOARD_CENTER // takes Dashboard (out, with the project theme)
    public static bool IsExportAutorised(this EnumAutorisationExport autorisationExport, Dashboard dashboard)
    {
        // Defaut falls back to the dashboard's own setting; Interdit always refuses.
        return autorisationExport == EnumAutorisationExport.Autorised || autorisationExport == EnumAutorisationExport.Defaut && dashboard.IsExportAutorised;
    }
#endif
}
