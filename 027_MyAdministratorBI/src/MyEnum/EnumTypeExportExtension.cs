/*
 * Lists the three extension export types and gives each a translated label.
 */
using System;
using System.Collections.Generic;
using MyTranslation.FW;

namespace MyAdministrator.BI.MyEnum
{
    public enum    EnumTypeExportExtension
    {
        Libre,
        Verrouilled,
        Commercial
    }

    public static class    EnumTypeExportExtensionHelper
    {
        /// <summary>
        /// Yields all three values lazily in declaration order, for filling a choice list.
        /// </summary>
        public static IEnumerable<EnumTypeExportExtension> GetTypes()
        {
            yield return EnumTypeExportExtension.Libre;
            yield return EnumTypeExportExtension.Verrouilled;
            yield return EnumTypeExportExtension.Commercial;
        }

        /// <summary>
        /// Commercial is labelled with the commercial licence text. Any value outside the three
        /// members throws ArgumentOutOfRangeException.
        /// </summary>
        public static string GetLibelle(this EnumTypeExportExtension enumTypeExport)
        {
            switch (enumTypeExport)
            {
                case EnumTypeExportExtension.Libre:
                    return Traduction.rs_Libre;

                case EnumTypeExportExtension.Verrouilled:
                    return Traduction.rs_Verrouilled;

                case EnumTypeExportExtension.Commercial:
                    return Traduction.rs_LicenceCommerciale;

                default:
                    throw new    ArgumentOutOfRangeException(nameof(enumTypeExport), enumTypeExport, null);
            }
        }

    }
}
