/*
 * Checks file paths and range strings for Excel workbooks and builds the file-dialog filters.
 * EnumerateRows expands a range into a sequence of string lists from TableurCell. A single cell
 * gives one item, a one-column span gives one item per row, and a one-row span gives one item per
 * column.
 */
using MyCore.FW.Helper;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyTableur.FW;
using MyTranslation.FW;

namespace MyKernel.BI.Helper;

public static partial class FichierExcelHelper
{
    public const string EXTENSION_XLSX = ".xlsx";
    public const string EXTENSION_EXCEL = ".xls;.xlsx;.xlsm;.xlsb";
    public const string EXTENSION_EXCEL_SANS_XLS = ".xlsx;.xlsm;.xlsb";

    public static bool IsPathFichierExcel(string pathfichier)
    {
        string? extension = pathfichier.GetExtension();
        // The check uses the extension from GetExtension; a path without an extension returns
        // false.
        return extension != null && extension.IsIn(new string[] { ".xlsx", ".xls", ".xlsm", ".xlsb" });
    }

    /// <summary>
    /// The text before the pipe is the translated label and the text after it is the pattern list,
    /// as file dialogs expect.
    /// </summary>
    public static string FiltreExcel => Traduction.rs_FichierExcel + "|*.xlsx;*.xls;*.xlsm;*.xlsb";
    public static string FiltreExcelSansXls => Traduction.rs_FichierExcel + "|*.xlsx;*.xlsm;*.xlsb";
    public static bool IsRangeValide(string range)
    {
        // Without a '!' there is no sheet part, so the range is rejected; otherwise the text after
        // the first '!' must pass ContientChiffre.
        if (!range.Contains("!", StringComparison.OrdinalIgnoreCase))
            return false;
        return range.Split('!')[1].ContientChiffre();
    }

    internal static IEnumerable<List<string>> EnumerateRows(string range)
    {
        // Only a range with exactly one ':' is expanded. Any other count of parts falls through to
        // the single-cell case at the end.
        if (range.Contains(':'))
        {
            string[] sousRange = range.Split(':');
            if (sousRange.Length == 2)
            {
                var tabDebut = TableurCell.GetListColonneLigne(sousRange[0]);
                var tabFin = TableurCell.GetListColonneLigne(sousRange[1]);

                string colonneD = tabDebut[0].Trim();
                int ligneD = Convert.ToInt32(tabDebut[1].Trim());
                string colonneF = tabFin[0].Trim();
                int ligneF = Convert.ToInt32(tabFin[1].Trim());

                // For a single column there is one item per row, both ends included. For example,
                // A2:A4 gives rows 2, 3 and 4, and a start row below the end gives nothing.
                if (colonneD == colonneF)
                {
                    for (int ligneCourante = ligneD; ligneCourante <= ligneF; ligneCourante++)
                        yield return TableurCell.GetColonneSurLigne(colonneD, ligneCourante.ToString());
                    yield break;
                }
                if (ligneD == ligneF)
                {
                    // Columns are walked by their NomColonne enum values, so each item is a column
                    // name paired with the shared row.
                    for (int colonneCourante = (int)TableurCell.GetNomSuperieure(colonneD); colonneCourante <= (int)TableurCell.GetNomSuperieure(colonneF); colonneCourante++)
                        yield return new List<string>() { ((TableurCell.NomColonne)colonneCourante).ToString(), ligneD.ToString() };
                    yield break;
                }
                // A block that spans several columns and several rows is rejected.
                throw new NotSupportedException();
            }
        }
        // The whole range is treated as one cell reference.
        yield return TableurCell.GetListColonneLigne(range).ToList();
        yield break;
    }
}
