namespace MyKernel.BI.BI.Helper;

/// <summary>
/// The qualification modes of the open project, which each sign-in (ProcessusAuthentificationHelper.ValiderLogin) turns off.
/// </summary>
public static class ProjetHelper
{
    public static bool IsQualiteElite { get; set; }

    public static bool IsTopDownQualifiable { get; set; }
}
