using System.Drawing;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Charts;
using MyTableur.FW.FW.MyEnum;

namespace IxteTroExpressDS.FW.FW.Classe
{
    /// <summary>
    /// The spreadsheet engine's values for the project's enumerations.
    /// </summary>
    internal static class EnumConverter
    {
        private static readonly Color Vert = Color.FromArgb(99, 190, 123);
        private static readonly Color Rouge = Color.FromArgb(248, 105, 107);
        private static readonly Color Jaune = Color.FromArgb(255, 235, 132);
        private static readonly Color Bleu = Color.FromArgb(90, 138, 198);

        /// <summary>The document format of a file, by its extension.</summary>
        internal static DocumentFormat ToDevExpress(string chemin)
        {
            switch (Path.GetExtension(chemin ?? string.Empty).ToLowerInvariant())
            {
                case ".csv":
                    return DocumentFormat.Csv;
                case ".xls":
                    return DocumentFormat.Xls;
                case ".xlsm":
                    return DocumentFormat.Xlsm;
                default:
                    return DocumentFormat.Xlsx;
            }
        }

        /// <summary>The icon set of an icon alert: Icone1 to Icone17 in the order of the 17 classic sets.</summary>
        internal static IconSetType ToDevExpress(EnumAlerteAvanced alerte)
        {
            var nom = alerte.ToString();
            if (nom.StartsWith("Icone", StringComparison.Ordinal) && int.TryParse(nom.Substring(5), out var numero) && numero >= 1 && numero <= 17)
                return (IconSetType)numero;
            return IconSetType.None;
        }

        /// <summary>The chart type of a graph type, by its family (columns, bars, lines, areas, pies, rings, ...).</summary>
        internal static ChartType ToDevExpress(EnumTypeGraphique type)
        {
            var nom = type.ToString();
            bool Est(string famille) => nom.StartsWith(famille, StringComparison.Ordinal);
            bool Empile100 = nom.Contains("Empile100", StringComparison.Ordinal) || nom.Contains("StockedFull", StringComparison.Ordinal);
            bool Empile = nom.Contains("Empile", StringComparison.Ordinal) || nom.StartsWith("Stocked", StringComparison.Ordinal);
            if (Est("Waterfall") || Est("Cascade"))
                return ChartType.Waterfall;
            if (Est("Barre") || Est("Bar") || Est("Brochette"))
                return Empile100 ? ChartType.BarFullStacked : Empile ? ChartType.BarStacked : ChartType.BarClustered;
            if (Est("Courbe") || Est("Puissance") || Est("Logarithmique") || Est("Exponentielle") || Est("Polynomiale"))
                return Empile ? ChartType.LineStacked : nom.Contains("Pointee", StringComparison.Ordinal) ? ChartType.LineMarker : ChartType.Line;
            if (Est("Aire"))
                return Empile100 ? ChartType.AreaFullStacked : Empile ? ChartType.AreaStacked : ChartType.Area;
            if (Est("Camembert") || nom.Contains("Pie", StringComparison.Ordinal) || nom.Contains("Cirque", StringComparison.Ordinal))
                return nom.Contains("3D", StringComparison.Ordinal) ? ChartType.Pie3D : nom.Contains("Explose", StringComparison.Ordinal) ? ChartType.PieExploded : ChartType.Pie;
            if (Est("Anneau") || nom.Contains("Donut", StringComparison.Ordinal))
                return ChartType.Doughnut;
            if (Est("Bulle"))
                return ChartType.Bubble;
            if (Est("Radar"))
                return ChartType.Radar;
            if (Est("Stocked") || Est("Histogramme"))
                return Empile100 ? ChartType.ColumnFullStacked : Empile ? ChartType.ColumnStacked : nom.Contains("3D", StringComparison.Ordinal) ? ChartType.Column3DClustered : ChartType.ColumnClustered;
            return ChartType.ColumnClustered;
        }

        internal static LegendPosition ToDevExpress(EnumPositionLegendeGraphique position)
        {
            switch (position)
            {
                case EnumPositionLegendeGraphique.Top:
                    return LegendPosition.Top;
                case EnumPositionLegendeGraphique.Bottom:
                    return LegendPosition.Bottom;
                default:
                    return LegendPosition.Right;
            }
        }

        /// <summary>The two colours of a colour scale, from its name (NuanceVertRouge goes from green to red).</summary>
        internal static (Color, Color) GetCouleursNuance2Couleurs(EnumAlerteAvanced alerte)
        {
            var couleurs = Couleurs(alerte);
            return (couleurs[0], couleurs[1]);
        }

        /// <summary>The three colours of a colour scale: its two ends with yellow between them, or white when an end is yellow.</summary>
        internal static (Color, Color, Color) GetCouleursNuance3Couleurs(EnumAlerteAvanced alerte)
        {
            var couleurs = Couleurs(alerte);
            var milieu = couleurs.Contains(Jaune) ? Color.White : Jaune;
            return (couleurs[0], milieu, couleurs[1]);
        }

        private static List<Color> Couleurs(EnumAlerteAvanced alerte)
        {
            var nom = alerte.ToString().Replace("Nuance", string.Empty, StringComparison.Ordinal);
            var couleurs = new List<(int Position, Color Couleur)>();
            foreach (var (mot, couleur) in new[] { ("Vert", Vert), ("Rouge", Rouge), ("Jaune", Jaune), ("Bleu", Bleu) })
            {
                var position = nom.IndexOf(mot, StringComparison.Ordinal);
                if (position >= 0)
                    couleurs.Add((position, couleur));
            }
            var liste = couleurs.OrderBy(c => c.Position).Select(c => c.Couleur).ToList();
            return liste.Count >= 2 ? liste : new List<Color> { Vert, Rouge };
        }
    }

    internal static class AlignmentHorizontalConverter
    {
        internal static SpreadsheetHorizontalAlignment GetHorizontalAlignmentDx(EnumAlignementHorizontal alignement)
        {
            switch (alignement)
            {
                case EnumAlignementHorizontal.Centre_continu:
                    return SpreadsheetHorizontalAlignment.CenterContinuous;
                case EnumAlignementHorizontal.Gauche:
                    return SpreadsheetHorizontalAlignment.Left;
                case EnumAlignementHorizontal.Centre:
                    return SpreadsheetHorizontalAlignment.Center;
                case EnumAlignementHorizontal.Droite:
                    return SpreadsheetHorizontalAlignment.Right;
                default:
                    return SpreadsheetHorizontalAlignment.General;
            }
        }
    }

    internal static class AlignmentVerticalConverter
    {
        internal static SpreadsheetVerticalAlignment GetVerticalAlignmentDx(EnumAlignementVertical alignement)
        {
            switch (alignement)
            {
                case EnumAlignementVertical.Haut:
                    return SpreadsheetVerticalAlignment.Top;
                case EnumAlignementVertical.Centre:
                    return SpreadsheetVerticalAlignment.Center;
                default:
                    return SpreadsheetVerticalAlignment.Bottom;
            }
        }
    }
}
