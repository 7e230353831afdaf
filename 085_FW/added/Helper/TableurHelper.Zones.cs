using System.Collections.Generic;
using MyTableur.FW.FW.Struct;

namespace MyTableur.FW.FW.Helper
{
    public static partial class TableurHelper
    {
        /// <summary>The sheet name under which a spreadsheet lists the workbook's own zones: none.</summary>
        public const string ZoneWorkbook = null;

        /// <summary>The zones of single sheets that a spreadsheet lists beside the workbook's own zones.</summary>
        public static List<ZoneFeuille> ZonesFeuilles { get; } = new List<ZoneFeuille>();
    }
}

namespace MyTableur.FW.FW.Struct
{
    /// <summary>A zone named on one sheet.</summary>
    public readonly record struct ZoneFeuille(string NomFeuille, string Zone);
}
