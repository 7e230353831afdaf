/*
 * Lists the seven export assistant steps, Configuration through Programmations, in a fixed order.
 * Each enumeration walks the same lazy sequence again, and the order matches the steps built in
 * ExportEtapeExtensionDC's CreationListeEtapes.
 */
using System.Collections.Generic;
using MyAdministrator.RUI.VueModele.MyEnum;
using GalroVik.RUI;
using MyIdentity.BI.Classe;

internal static class ExportEtapeIterators
{
    #region ConvertDataBaseToDataUI
    public static IEnumerable<EnumEtapeExportExtension> GetItemsSourceEnumModeAuthentification()
    {
        yield return EnumEtapeExportExtension.Configuration;
        yield return EnumEtapeExportExtension.Dashboards;
        yield return EnumEtapeExportExtension.Diffusions;
        yield return EnumEtapeExportExtension.Modeles;
        yield return EnumEtapeExportExtension.ETL;
        yield return EnumEtapeExportExtension.Groupes;
        yield return EnumEtapeExportExtension.Programmations;
    }
    #endregion
}
