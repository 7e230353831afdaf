/*
 * Resolves the display format of a report for a given disposition. The report type selects between
 * listing formats and cross-table formats. A full format is the named general format model merged
 * with the report's own format through the shared FusionneurFormat; otherwise only the report's
 * own format is returned.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using GalroVik.FW.Helper;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyBuilder.BI.BI.Interface;

namespace MyBuilder.Engine.Moteur.Helper
{
    public static class FormatHelper
    {
        public static IReadOnlyFormat GetFormat(this IReportFormat report, EnumDisposition disposition, bool isFormatComplet, FusionneurFormat fusionneurFormat, EnumTypeReport typeReport)
        {
            bool isTableauCroise = TypeReportHelper.IsFormatTableauCroise(typeReport);
            // Without a full format, the report's own format is returned unmerged, so no general
            // model is looked up.
            if (!isFormatComplet)
            {
                if (!isTableauCroise)
                    return report.GetFormatListing(disposition);
                else
                    return report.GetFormatTableauCroise(disposition);
            }
            else
            {
                IReadOnlyFormat formatGeneral = null;
                if (isTableauCroise)
                {
                    // The named general format is looked up unless the name is
                    // "IReportModeleUnknown" on a remote report. In that case formatGeneral stays
                    // null and the merge keeps only the specific values.
                    if (report.GetNomModeleFormatTableauCroise() != "IReportModeleUnknown" || !report.IsRemote())
                        formatGeneral = FormatReports.GetFormatTableauCroise(report.GetNomModeleFormatTableauCroise()).GetFormat(disposition);
                    var formatSpecifique = report.GetFormatTableauCroise(disposition);
                    // isFormatAvanced is true, so every non-null specific property, borders and
                    // alignment included, overrides the general one.
                    return fusionneurFormat.Fusionner(formatGeneral, formatSpecifique, true);
                }
                else
                {
                    if (report.GetNomModeleFormatListing() != "IReportModeleUnknown" || !report.IsRemote())
                        formatGeneral = FormatReports.GetFormatListing(report.GetNomModeleFormatListing()).GetFormat(disposition);
                    var formatSpecifique = report.GetFormatListing(disposition);
                    return fusionneurFormat.Fusionner(formatGeneral, formatSpecifique, true);
                }
            }
        }

        /// <summary>
        /// Shortcut for the full merged format, using the report's own type.
        /// </summary>
        internal static IReadOnlyFormat GetFullFormat(this IReportFormat report, EnumDisposition disposition, FusionneurFormat fusionneurFormat)
        {
            return GetFormat(report, disposition, true, fusionneurFormat, report.TypeReport);
        }
    }
}
