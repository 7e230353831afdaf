/*
 * Lists the three choices for contact details in an extension export and gives each a translated
 * label.
 */
using System;
using System.Collections.Generic;
using MyTranslation.FW;
namespace MyAdministrator.BI.MyEnum
{
    public enum    EnumCoordonneesExportExtension
    {
        Email,
        SiteInternet,
        Aucun
    }

    public static class    EnumCoordonneestExportExtensionHelper
    {
        /// <summary>
        /// Yields all three values lazily in declaration order, so a list built from it covers the
        /// whole enum.
        /// </summary>
        public static IEnumerable<EnumCoordonneesExportExtension> GetTypes()
        {
            yield return EnumCoordonneesExportExtension.Email;
            yield return EnumCoordonneesExportExtension.SiteInternet;
            yield return EnumCoordonneesExportExtension.Aucun;
        }
        /// <summary>
        /// Any other value, such as an integer cast to the enum, throws ArgumentOutOfRangeException
        /// carrying that value.
        /// </summary>
        public static string GetLibelle(this EnumCoordonneesExportExtension enumCoordonneesExport)
        {
            switch (enumCoordonneesExport)
            {
                case EnumCoordonneesExportExtension.Email:
                    return Traduction.rs_Email;

                case EnumCoordonneesExportExtension.SiteInternet:
                    return Traduction.rs_AdresseSiteInternet;

                case EnumCoordonneesExportExtension.Aucun:
                    return Traduction.rs_Aucun;

                default:
                    throw new    ArgumentOutOfRangeException(nameof(enumCoordonneesExport), enumCoordonneesExport, null);
            }
        }
    }
}
