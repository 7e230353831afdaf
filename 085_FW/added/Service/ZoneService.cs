using MyTableur.FW.FW.Helper;

namespace MyTableur.FW.FW.Service
{
    /// <summary>
    /// The sheet names that an address of a zone leaves out when it is shown.
    /// </summary>
    public static class ZoneService
    {
        /// <summary>The sheet that would hold the comments apart from their cells: none, comments stand on their cells.</summary>
        public const string OngletCommentaireNom = null;

        /// <summary>The sheet under which a spreadsheet lists the workbook's own zones.</summary>
        public const string OngletClasseurGenerique = TableurHelper.ZoneWorkbook;
    }
}
