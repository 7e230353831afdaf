namespace MyAdministrator.BI.MyEnum;

using System.Collections.Generic;

/// <summary>enum des types de coordonnees à exporter</summary>
public enum EnumCoordonneesExportExtension
{
    Email,
    SiteInternet,
    Aucun
}

/// <summary>
/// Helper de EnumCoordonneesExportExtension
/// </summary>
public static class EnumCoordonneestExportExtensionHelper
{
    /// <summary>
    /// Yields all three values in declaration order, including Aucun, so callers building choice
    /// lists get the "none" entry too.
    /// </summary>
    public static IEnumerable<EnumCoordonneesExportExtension> Values()
    {
        yield return EnumCoordonneesExportExtension.Email;
        yield return EnumCoordonneesExportExtension.SiteInternet;
        yield return EnumCoordonneesExportExtension.Aucun;
    }
}
