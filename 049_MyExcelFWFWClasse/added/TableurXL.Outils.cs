using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using GalroVik.FW.Win;
using MyException.FW.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using Excel = Microsoft.Office.Interop.Excel;

namespace MyExcel.FW.FW.Classe
{
    /// <summary>Finding the running Excel.</summary>
    internal static partial class AssemblyIdentity
    {
        /// <summary>
        /// The Excel that the user started, or null; when a workbook is required, an Excel with no workbook open counts as none.
        /// </summary>
        internal static Excel.Application RechercherInstanceExcel(bool isClasseurRequis)
        {
            try
            {
                MethodesNatives.CLSIDFromProgID("Excel.Application", out Guid clsid);
                MethodesNatives.GetActiveObject(ref clsid, IntPtr.Zero, out object instance);
                Excel.Application application = instance as Excel.Application;
                if (application == null || (isClasseurRequis && application.ActiveWorkbook == null))
                {
                    return null;
                }
                return application;
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal static Process[] RechercherProcessusExcel() => Process.GetProcessesByName("EXCEL");
    }

    public sealed partial class TableurXL
    {
        /// <summary>Opens a workbook given as a stream: it is copied to a temporary file of the stand-alone form, then opened.</summary>
        private static RetourAvecErreurDisposable<TableurBase> OpenFromStream(Stream classeur, bool isEditable, bool isVerbose, EnumFiger enumFiger, bool isPerformance)
        {
            string chemin = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            using (FileStream fichier = File.Create(chemin))
            {
                classeur.CopyTo(fichier);
            }
            return OpenFileTableur(chemin, isEditable, isVerbose, enumFiger, isPerformance);
        }

        /// <summary>Opens the workbook unless the caller already cancelled.</summary>
        private static RetourAvecErreurDisposable<TableurBase> OpenFromFileAsync(string fichierPath, bool isEditable, bool isVerbose, EnumFiger enumFiger, bool isPerformance, CancellationToken? cancellationToken)
        {
            if (cancellationToken?.IsCancellationRequested == true)
            {
                return new RetourAvecErreurDisposable<TableurBase>((TableurBase)null, false, null, null);
            }
            return OpenFileTableur(fichierPath, isEditable, isVerbose, enumFiger, isPerformance);
        }

        /// <summary>The prefix of the names of the charts that the product draws.</summary>
        private const string IdentifiantGraph = "Graph";

        /// <summary>Joins the parts of a category label made of several dimensions.</summary>
        private const string SeparatoreValeurAxeCategorie = " - ";

        /// <summary>
        /// A cell address with the inside borders that do not apply to it: the horizontal ones for a single row, the vertical
        /// ones for a single column.
        /// </summary>
        private static (string, (bool, bool)) BorderEnum(string identifiant)
        {
            MatchCollection coins = Regex.Matches(identifiant, @"\$?([A-Za-z]+)\$?(\d+)");
            if (coins.Count < 2)
            {
                return (identifiant, (true, true));
            }
            bool isUneLigne = coins[0].Groups[2].Value == coins[coins.Count - 1].Groups[2].Value;
            bool isUneColonne = string.Equals(coins[0].Groups[1].Value, coins[coins.Count - 1].Groups[1].Value, StringComparison.OrdinalIgnoreCase);
            return (identifiant, (isUneLigne, isUneColonne));
        }

        /// <summary>Matches a defined name to a selection: same sheet and same address.</summary>
        private sealed class RangePairContext
        {
            public string SourceRange;
            public string TargetRange;

            public bool Matches(Excel.Name name) => MatchesName(name, SourceRange, TargetRange);
        }

        /// <summary>Matches a defined name to one range of a multiple selection: same address and same sheet.</summary>
        private sealed class AdvancedRangeFilter
        {
            public string PrimaryText;
            public string SecondaryText;

            public bool Matches(Excel.Name name) => MatchesName(name, PrimaryText, SecondaryText);
        }

        private static bool MatchesName(Excel.Name name, string adresse, string nomFeuille)
        {
            Excel.Range range = name.RefersToRange;
            return range != null && range.Worksheet.Name == nomFeuille
                && range.get_Address(Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing) == adresse;
        }

        /// <summary>
        /// Draws the base of a chart (type, place, size, title, legend, background and border) on the sheet of its cell, under its
        /// identifier, replacing any chart of that name. When a model chart is redefined, only the redefined settings are
        /// applied and the others are taken from the model.
        /// </summary>
        private void CreerBaseGraphique(IMyRange celluleGraphe, IMyRange rangeOldReport, string identifiant, bool isAjusterTaille, int height, int width,
            EnumTypeGraphique typeGraphe, EnumPositionLegendeGraphique positionLegende, EnumPositionTitreGraphique positionTitre, string titre,
            Color backgroundColor1, Color backgroundColor2, bool isCoinsArrondi, EnumEpaisseurBordure border, Color borderColor, int nbSeries,
            bool isRedefinition, bool heightRedefini, bool widthRedefini, bool positionRedefini, bool positionTitreRedefini, bool positionLegendeRedefini,
            bool backgroundColor1Redefini, bool backgroundColor2Redefini, bool isCoinsArrondiRedefini, bool borderRedefini, bool borderColorRedefini,
            bool typeGrapheRedefini, ExcelShapeWrapper modele, bool isRemplacer, out Excel.Shape shape, out Excel.XlChartType xlChartType)
        {
            Excel.Shape shapeModele = modele?.GetShape();
            bool Appliquer(bool isRedefini) => shapeModele == null || !isRedefinition || isRedefini;

            xlChartType = Appliquer(typeGrapheRedefini) ? ChartTypeMapper.ToXlChartType(typeGraphe) : shapeModele.Chart.ChartType;
            if (isRemplacer && shapeModele != null)
            {
                shapeModele.Delete();
            }

            shape = InterneCreerGraphiqueBase(celluleGraphe, xlChartType);
            shape.Name = identifiant;
            Excel.Range cellule = ((ExcelRange)celluleGraphe).GetRange();
            shape.Left = Appliquer(positionRedefini) ? Convert.ToSingle(cellule.Left) : shapeModele.Left;
            shape.Top = Appliquer(positionRedefini) ? Convert.ToSingle(cellule.Top) : shapeModele.Top;
            shape.Width = Appliquer(widthRedefini) ? width : shapeModele.Width;
            shape.Height = Appliquer(heightRedefini) ? height : shapeModele.Height;

            Excel.Chart chart = shape.Chart;
            chart.HasTitle = !string.IsNullOrEmpty(titre) && positionTitre != EnumPositionTitreGraphique.Aucun;
            if (chart.HasTitle)
            {
                chart.ChartTitle.Text = titre;
            }
            chart.HasLegend = positionLegende != EnumPositionLegendeGraphique.Aucune;
            if (Appliquer(backgroundColor1Redefini))
            {
                shape.Fill.ForeColor.RGB = ColorTranslator.ToOle(backgroundColor1);
            }
            if (Appliquer(backgroundColor2Redefini))
            {
                shape.Fill.BackColor.RGB = ColorTranslator.ToOle(backgroundColor2);
            }
            if (Appliquer(isCoinsArrondiRedefini))
            {
                chart.ChartArea.RoundedCorners = isCoinsArrondi;
            }
            if (Appliquer(borderRedefini))
            {
                InterneSetEpaisseurBordure(border, shape);
            }
            if (Appliquer(borderColorRedefini))
            {
                shape.Line.ForeColor.RGB = ColorTranslator.ToOle(borderColor);
            }
        }
    }

    /// <summary>The position of a total, as an alert gives it.</summary>
    internal enum EnumPosition
    {
        Aucun,
        Haut,
        Bas
    }

    /// <summary>The cell operations of the Excel driver on Excel ranges.</summary>
    internal static class GroupSites
    {
        internal static string GetAddress(Excel.Range range) => range.get_Address(false, false, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing);

        internal static object GetValueRangeXL(Excel.Range range) => range.Value;

        internal static object GetValueRangeXLFormate(Excel.Range range) => range.Text;

        /// <summary>
        /// The block of that many rows and columns from the range's first cell. The driver writes the swapped table, whose
        /// width is the number of rows.
        /// </summary>
        internal static Excel.Range GetRange(Excel.Range range, int lignes, int colonnes) => range.get_Resize(lignes, colonnes);

        /// <summary>The cell that many rows down and columns right of the range's first cell.</summary>
        internal static Excel.Range GetOffset(Excel.Range range, int lignes, int colonnes) => range.get_Offset(lignes, colonnes);
    }

    /// <summary>The keys of the spreadsheet configurations kept in the workbook's document properties.</summary>
    internal static class HkCst
    {
        /// <summary>The index properties listing the configuration keys (the prefix that the reading strips).</summary>
        internal const string KEY_PARAMETRETABLEUR = "TITRE_";

        /// <summary>The configuration properties, of the same length as the index prefix.</summary>
        internal const string KEY_CONFIGTABLEUR = "MrConf";

        internal const string SEPARATEUR_CONFIG = "_";

        internal const string SEPARATEUR_KEY_CONFIG = ",";
    }

    /// <summary>Excel's printer round trips, switched off while the driver writes.</summary>
    internal static class CallSiteGroups
    {
        internal static void ActiverPerformanceMode(Excel.Application application) => application.PrintCommunication = false;

        internal static void DesactiverPerformanceMode(Excel.Application application) => application.PrintCommunication = true;
    }

    /// <summary>The Excel forms of the product's file formats, chart types and colour scales.</summary>
    internal static class ChartTypeMapper
    {
        internal static Excel.XlFileFormat GetXlFileFormat(string chemin) => Path.GetExtension(chemin)?.ToLowerInvariant() switch
        {
            ".xlsm" => Excel.XlFileFormat.xlOpenXMLWorkbookMacroEnabled,
            ".xls" => Excel.XlFileFormat.xlExcel8,
            ".csv" => Excel.XlFileFormat.xlCSV,
            ".htm" or ".html" => Excel.XlFileFormat.xlHtml,
            _ => Excel.XlFileFormat.xlOpenXMLWorkbook,
        };

        /// <summary>The chart type of a graph type, by its family (columns, bars, lines, areas, pies, rings, ...).</summary>
        internal static Excel.XlChartType ToXlChartType(EnumTypeGraphique type)
        {
            string nom = type.ToString();
            bool Est(string famille) => nom.StartsWith(famille, StringComparison.Ordinal);
            bool empile100 = nom.Contains("Empile100", StringComparison.Ordinal) || nom.Contains("StockedFull", StringComparison.Ordinal);
            bool empile = nom.Contains("Empile", StringComparison.Ordinal) || nom.StartsWith("Stocked", StringComparison.Ordinal);
            if (Est("Waterfall") || Est("Cascade"))
                return Excel.XlChartType.xlWaterfall;
            if (Est("Barre") || Est("Bar") || Est("Brochette") || Est("Jauge"))
                return empile100 ? Excel.XlChartType.xlBarStacked100 : empile || type == EnumTypeGraphique.Jauge ? Excel.XlChartType.xlBarStacked : Excel.XlChartType.xlBarClustered;
            if (Est("Courbe") || Est("Puissance") || Est("Logarithmique") || Est("Exponentielle") || Est("Polynomiale"))
                return empile ? Excel.XlChartType.xlLineStacked : nom.Contains("Pointee", StringComparison.Ordinal) ? Excel.XlChartType.xlLineMarkers : Excel.XlChartType.xlLine;
            if (Est("Aire"))
                return empile100 ? Excel.XlChartType.xlAreaStacked100 : empile ? Excel.XlChartType.xlAreaStacked : Excel.XlChartType.xlArea;
            if (Est("Camembert") || nom.Contains("Pie", StringComparison.Ordinal) || nom.Contains("Cirque", StringComparison.Ordinal))
                return nom.Contains("3D", StringComparison.Ordinal) ? Excel.XlChartType.xl3DPie : nom.Contains("Explose", StringComparison.Ordinal) ? Excel.XlChartType.xlPieExploded : Excel.XlChartType.xlPie;
            if (Est("Anneau") || nom.Contains("Donut", StringComparison.Ordinal))
                return Excel.XlChartType.xlDoughnut;
            if (Est("Bulle"))
                return Excel.XlChartType.xlBubble;
            if (Est("Radar"))
                return Excel.XlChartType.xlRadar;
            if (Est("Stocked") || Est("Histogramme"))
                return empile100 ? Excel.XlChartType.xlColumnStacked100 : empile ? Excel.XlChartType.xlColumnStacked : nom.Contains("3D", StringComparison.Ordinal) ? Excel.XlChartType.xl3DColumnClustered : Excel.XlChartType.xlColumnClustered;
            return Excel.XlChartType.xlColumnClustered;
        }

        private static readonly int Vert = ColorTranslator.ToOle(Color.FromArgb(99, 190, 123));
        private static readonly int Rouge = ColorTranslator.ToOle(Color.FromArgb(248, 105, 107));
        private static readonly int Jaune = ColorTranslator.ToOle(Color.FromArgb(255, 235, 132));
        private static readonly int Bleu = ColorTranslator.ToOle(Color.FromArgb(90, 138, 198));
        private static readonly int Blanc = ColorTranslator.ToOle(Color.White);

        /// <summary>The two ends of a colour scale, from its name (NuanceVertRouge goes from green to red).</summary>
        internal static (int, int) GetCouleurNuanceValeur(EnumAlerteAvanced alerte)
        {
            List<int> couleurs = Couleurs(alerte);
            return (couleurs[0], couleurs[1]);
        }

        /// <summary>The three colours of a colour scale: its two ends with yellow between them, or white when an end is yellow.</summary>
        internal static (int, int, int) GetCouleurNuanceValeur2(EnumAlerteAvanced alerte)
        {
            List<int> couleurs = Couleurs(alerte);
            return (couleurs[0], couleurs.Contains(Jaune) ? Blanc : Jaune, couleurs[1]);
        }

        private static List<int> Couleurs(EnumAlerteAvanced alerte)
        {
            string nom = alerte.ToString().Replace("Nuance", string.Empty, StringComparison.Ordinal);
            List<int> couleurs = new[] { ("Vert", Vert), ("Rouge", Rouge), ("Jaune", Jaune), ("Bleu", Bleu) }
                .Select(c => (Position: nom.IndexOf(c.Item1, StringComparison.Ordinal), Couleur: c.Item2))
                .Where(c => c.Position >= 0).OrderBy(c => c.Position).Select(c => c.Couleur).ToList();
            return couleurs.Count >= 2 ? couleurs : new List<int> { Vert, Rouge };
        }
    }

    /// <summary>The forms of Excel ranges that the driver reads.</summary>
    internal static class RangeHelper
    {
        internal static object ValueOrDefault(this Excel.Range range)
        {
            try
            {
                return range.Value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>"$B$3" or "$B$3:$D$5".</summary>
        internal static string AddressFixed(this Excel.Range range) => range.get_Address(true, true, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing);

        /// <summary>The sheet name always quoted, e.g. 'Data'!$B$3.</summary>
        internal static string AddressAbsolute(this Excel.Range range) => "'" + range.Worksheet.Name + "'!" + range.AddressFixed();

        /// <summary>The relative form, e.g. "B3" or "B3:D5".</summary>
        internal static string AddressRange(this Excel.Range range) => range.get_Address(false, false, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing);

        /// <summary>The block of that height and width from the range's first cell.</summary>
        internal static Excel.Range AddressRange(this Excel.Range range, int hauteur, int largeur) => range.get_Resize(hauteur, largeur);

        internal static Excel.Range OffsetRange(this Excel.Range range, int lignes, int colonnes) => range.get_Offset(lignes, colonnes);

        internal static string WorksheetName(this Excel.Range range) => range.Worksheet.Name;

        /// <summary>The cells of the range, row by row.</summary>
        internal static IEnumerable<List<IMyRange>> Ranges(this Excel.Range range)
        {
            for (int ligne = 1; ligne <= range.Rows.Count; ligne++)
            {
                List<IMyRange> cellules = new List<IMyRange>();
                for (int colonne = 1; colonne <= range.Columns.Count; colonne++)
                {
                    cellules.Add(new ExcelRange(range[ligne, colonne]));
                }
                yield return cellules;
            }
        }

        /// <summary>The first cell of an address in the R1C1 form, e.g. "B3" gives "R3C2".</summary>
        internal static string GetAdresseRC(this string adresse)
        {
            Match cellule = Regex.Match(adresse, @"\$?([A-Za-z]+)\$?(\d+)");
            int colonne = cellule.Groups[1].Value.ToUpperInvariant().Aggregate(0, (n, c) => n * 26 + c - 'A' + 1);
            return "R" + cellule.Groups[2].Value + "C" + colonne;
        }

        /// <summary>An Excel text as compared by the driver: trimmed, in capitals.</summary>
        internal static string NormalizeMyExcel(this string texte) => (texte ?? string.Empty).Trim().ToUpperInvariant();

        /// <summary>The text without its white space.</summary>
        internal static string NormalizeString(this string texte) => Regex.Replace(texte ?? string.Empty, @"\s+", string.Empty);
    }
}

namespace MyExcel.FW.FW.Classe
{
    /// <summary>
    /// The driver's hidden texts (names excluded from the zones, error arguments): their signatures only, they answer an
    /// empty text.
    /// </summary>
    internal static class BinaryKeyStore
    {
        internal static string jr(int cle) => string.Empty;

        internal static string GetString(int cle) => string.Empty;
    }
}
