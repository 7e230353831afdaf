namespace MyAdministrator.BI.MyEnum;

using System.Collections.Generic;

/// <summary>enum des types de classeur à exporter</summary>
public enum EnumTypeExportExtension
{
    Libre,
    Verrouilled,
    Commercial
}

/// <summary>
/// Helper de EnumTypeExportExtension
/// </summary>
public static class EnumTypeExportExtensionHelper
{
    /// <summary>
    /// Commercial comes first here, unlike the declaration order, so any list built from this
    /// helper shows it on top.
    /// </summary>
    public static IEnumerable<EnumTypeExportExtension> Values()
    {
        yield return EnumTypeExportExtension.Commercial;
        yield return EnumTypeExportExtension.Libre;
        yield return EnumTypeExportExtension.Verrouilled;
    }
}
