namespace IxteTroExpressDS.FW.FW.Classe
{
    /// <summary>
    /// The pieces of text that the engine builds its addresses, formulas and conditional-format expressions from
    /// (invariant formula syntax).
    /// </summary>
    public sealed partial class TableurDEDS
    {
        /// <summary>Separator of ranges in a list or a union of ranges.</summary>
        private const string VirguleFr = ",";

        /// <summary>Separator of the two corners of a range.</summary>
        private const string COLON_SEPARATOR = ":";

        /// <summary>Joins the workbook's name and a sheet's name into the file of that sheet's HTML export.</summary>
        private const string EXCEL_SEPARATOR = "_";

        private const string LINE_FEED = "\n";

        /// <summary>Marks of a formula written in R1C1 style.</summary>
        private const string LINE_CODE_BEGIN = "RC[";
        private const string LINE_BEGIN_R1C1 = "R[";
        private const string LINE_END_R1C1 = "]C";

        /// <summary>The mask of a cell written as plain text, never as a formula or a number.</summary>
        private const string SKIP_CHARACTER_DEFAULT_FORMAT = "@";

        /// <summary>The first of the detail values and of the icon thresholds.</summary>
        private const string ValeurInterval = "0";

        // Comparisons and functions of the conditional-format expressions.
        private const string EQUAL_SEPARATOR = "=";
        private const string SUPERIEUR_SEPARATOR = ">";
        private const string SUPERIEUREGALE_SEPARATOR = ">=";
        private const string INFERIEUR_SEPARATOR = "<";
        private const string INFERIEUREGALE_SEPARATOR = "<=";
        private const string DIFFERENT_SEPARATOR = "<>";
        private const string GETVALEUR_PARA_DEB = "AND(";
        private const string FIN_PARA = ")";
        private const string EGALFAUX_SEPARATOR = "FALSE=";
        private const string TEXTCONTAINS_SEPARATOR = "=";
        private const string COUNTCHAR_SEPARATOR = "=1=SEARCH(";
        private const string STARTSWITH_SEPARATOR = ",";

        /// <summary>After "=cell": the date falls in the current week (from its Monday on).</summary>
        private const string WEEKNUM = ">=TODAY()-WEEKDAY(TODAY(),2)+1";

        /// <summary>After "=cell": the date falls in the current month (from its first day on).</summary>
        private const string MONTH = ">=DATE(YEAR(TODAY()),MONTH(TODAY()),1)";
    }
}
