using MyBuilder.Engine.Moteur.Helper;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyBuilder.BI.BI.Classe;
using VelmeRex.BI.Classe;

namespace VelmeRex.Engine.Moteur
{
    /// <summary>
    /// Members of the dashboard engine that its calls name and that no part holds.
    /// </summary>
    public sealed partial class MoteurDashboard
    {
        /// <summary>
        /// A report changes the dashboard's other reports when it is a master, or follows one as a detail.
        /// </summary>
        private static bool ReportModifiable(ReportCenter report)
        {
            return report.ProprieteGenerale.IsMaitre || report.ProprieteGenerale.IsDetail;
        }

        /// <summary>
        /// A listing field takes a sort rank only when it is sorted.
        /// </summary>
        private static bool ChampRangTriable(ChampReport champ)
        {
            return champ.IsTri;
        }

        /// <summary>
        /// A field that a chart or a map hands to the export's listing loses the sort rank of its former axis; the
        /// sortable fields are ranked again in the listing's order.
        /// </summary>
        private static void RaffraichirChampListing(ChampReport champ)
        {
            champ.IndexTri = 0;
        }

        /// <summary>
        /// The dashboard hands its cells' values to the Center, which formats them with the dashboard's theme: the cells
        /// take no format of the report.
        /// </summary>
        private static IReadOnlyFormat FormatFusionDisposition(EnumDisposition disposition, FusionneurFormat fusionneur)
        {
            return null;
        }
    }

    /// <summary>
    /// The content types of the files that the dashboard's exports return.
    /// </summary>
    internal static class ApplicationTelbeZa
    {
        /// <summary>An exported listing, as an Excel workbook.</summary>
        public const string MainDataListingMIME = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

        /// <summary>An exported comment, as plain text.</summary>
        public const string Text = "text/plain";
    }
}

namespace VelmeRex.Engine.Moteur
{
    /// <summary>
    /// Comparison of identifiers that the dashboard engine calls on strings.
    /// </summary>
    internal static class IdentifiantHelper
    {
        /// <summary>True when both identifiers are the same text, or both are null.</summary>
        internal static bool IsEquals(this string identifiant, string autre)
        {
            return string.Equals(identifiant, autre, System.StringComparison.Ordinal);
        }
    }
}

namespace VelmeRex.Engine.Moteur
{
    /// <summary>
    /// The fixed cells of an exported table: the whole sheet, from its first cell to the last one a workbook holds.
    /// </summary>
    internal static class Variables
    {
        internal const string CellulePremiereCelluleTableau = "A1";

        internal const string CelluleDerniereCelluleTableau = "XFD1048576";
    }
}
