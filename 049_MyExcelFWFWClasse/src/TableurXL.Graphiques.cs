/*
 * Creates, fills and formats Excel charts as worksheet shapes through the Office interop object
 * model. Chart shapes are recognised by the IdentifiantGraph name prefix, either across every
 * sheet of the workbook field or on one wrapped sheet. CreerGraphique drives creation in stages.
 * CreerBaseGraphique yields the shape and a default chart type; each series then gets its name,
 * values and categories; ConfigureSeries styles each one; finally the axis number formats and the
 * special stacked-column settings are applied. Chart.Refresh is called between stages so each
 * later step works on an updated chart.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using MyException.FW.Classe;
using GalroVik.FW.Diagnostics;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.FW.ObjetCommun;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using _XlFileFormat = Microsoft.Office.Interop.Excel.XlFileFormat;
using _XlSheetType = Microsoft.Office.Interop.Excel.XlSheetType;
using _XlSheetVisibility = Microsoft.Office.Interop.Excel.XlSheetVisibility;
using _XlSheetView = Microsoft.Office.Interop.Excel.XlSheetView;

namespace MyExcel.FW.FW.Classe
{
    /// <summary>
    /// Classe regroupant les méthodes concernant les tableurs Excel avec utilisation de Microsoft Office Interop Excel 2010+
    /// </summary>
    public sealed partial class TableurXL : TableurBase
    {
        #region Methodes isXX
        /// <summary>
        /// True si le graphique existe.
        /// </summary>
        /// <param name="nom">Le nom du graph.</param>
        public override bool IsGraphiqueExiste(string nom, IMyRange rangeReport)
        {
            // Existence depends only on whether GetGraphique returns a non-null result for the
            // name within the report range.
            return GetGraphique(nom, rangeReport) != null;
        }
        #endregion

        #region Methodes GetXX
        /// <summary>
        /// Retourne les identifiants de tous les graphiques du Tableur.
        /// </summary>
        public override List<string> GetIdentifiantsGraphiques()
        {
            // Identifiers are gathered sheet by sheet in workbook order, so the list follows sheet
            // order and then shape order within each sheet. An empty list means no shape carries
            // the prefix.
            List<string> retour = new List<string>();
            foreach (Worksheet worksheet in workbook.Sheets)
                retour.AddRange(InterneGetGraphiques(worksheet));
            return retour;
        }

        /// <summary>
        /// Retourne les identifiants de tous les graphiques de la feuille donnée.
        /// </summary>
        public override List<string> GetIdentifiantsGraphiques(IMyWorksheet worksheet)
        {
            // The interface value must be an ExcelWorksheetWrapper; the cast exposes the
            // underlying interop sheet so the same prefix filter can be reused.
            return InterneGetGraphiques(((ExcelWorksheetWrapper)worksheet).GetExcelWorksheet());
        }
        #endregion

        /// <summary>
        /// Méthode interne pour obtenir les identifiants des graphiques.
        /// </summary>
        private static List<string> InterneGetGraphiques(_Worksheet worksheet)
        {
            // Any shape whose Name begins with IdentifiantGraph is returned, chart or not. A shape
            // named otherwise is not listed. StartsWith(string) compares using the current
            // culture.
            return worksheet.Shapes.OfType<Shape>().Where(s => s.Name.StartsWith(IdentifiantGraph)).Select(s => s.Name).ToList();
        }

        #region Methodes Graphique
        /// <summary>
        /// Méthode interne pour calculer la taille d'un graphe.
        /// </summary>
        public override void CalculTailleGraphe(bool isAjusterTaille, bool isConserverProportion, double proportion, EnumPositionGraphique positionGraphique, int nbLignes, int nbColonnes, IMyRange newCellule, ref int hauteur, ref int largeur)
        {
            // When no adjustment is requested, hauteur and largeur come back unchanged whatever
            // the position. Adjustment only enlarges: a dimension is raised to the cell block's
            // size and is never reduced.
            if (isAjusterTaille)
            {
                switch (positionGraphique)
                {
                    case EnumPositionGraphique.HorizontalAuBas:
                        // A block of nbLignes rows in one column starting at newCellule sets the
                        // minimum height in points. Example: 10 rows of 15 points give 150, so a
                        // hauteur of 120 becomes 150. With kept proportions and a proportion of
                        // 1.5, largeur then becomes 225.
                        IMyRange rangeBas = newCellule.Resize(nbLignes, 1);
                        double hauteurMax = ((ExcelRange)rangeBas).GetRange().Height;
                        if (hauteur < hauteurMax)
                            hauteur = (int)hauteurMax;
                        if (isConserverProportion)
                            largeur = (int)(hauteur * proportion);
                        break;
                    case EnumPositionGraphique.VerticalADroite:
                        // Mirror of the case above: one row spanning nbColonnes columns sets the
                        // minimum width. Height is then width divided by proportion, so proportion
                        // means width over height. Example: a width of 300 with proportion 1.5
                        // gives a height of 200.
                        IMyRange rangeDroite = newCellule.Resize(1, nbColonnes);
                        double largeurMax = ((ExcelRange)rangeDroite).GetRange().Width;
                        if (largeur < largeurMax)
                            largeur = (int)largeurMax;
                        if (isConserverProportion)
                            hauteur = (int)(largeur / proportion);
                        break;
                    case EnumPositionGraphique.ADroiteEtAuBas:
                        // Both dimensions are raised independently from the full nbLignes by
                        // nbColonnes block; isConserverProportion has no effect in this case.
                        IMyRange rangeDroiteEtBas = newCellule.Resize(nbLignes, nbColonnes);
                        largeurMax = ((ExcelRange)rangeDroiteEtBas).GetRange().Width;
                        hauteurMax = ((ExcelRange)rangeDroiteEtBas).GetRange().Height;
                        if (largeur < largeurMax)
                            largeur = (int)largeurMax;
                        if (hauteur < hauteurMax)
                            hauteur = (int)hauteurMax;
                        break;
                    default:
                        // Only reached when adjustment is requested, so an unknown position is
                        // ignored when isAjusterTaille is false.
                        throw new ArgumentOutOfRangeException("positionGraphique");
                }
            }
        }

        /// <summary>
        /// Makes the chart hold exactly nbSerie series, all of them blank. Missing series are
        /// appended with NewSeries, and surplus ones are removed.
        /// </summary>
        private static void InterneSetSerie(Shape shape, int nbSerie)
        {
            SeriesCollection series = shape.Chart.SeriesCollection();
            int toAdd = nbSerie - series.Count;
            if (toAdd > 0)
            {
                for (int i = 0; i < toAdd; ++i)
                    series.NewSeries();
            }
            else if (toAdd < 0)
            {
                // Surplus series are removed from the front by deleting item 1 repeatedly, since
                // the 1-based collection reindexes after each deletion. Example: 5 existing with
                // nbSerie 3 gives toAdd −2, so two deletions leave the former series 3 to 5.
                for (int i = toAdd; i < 0; ++i)
                    series.Item(1).Delete();
            }
            // Every remaining series, new or kept, loses its formatting, values, categories and
            // name, so it can be filled by position afterwards.
            for (int i = 1; i <= series.Count; ++i)
            {
                Series serie = series.Item(i);
                serie.ClearFormats();
                serie.Values = String.Empty;
                serie.XValues = String.Empty;
                serie.Name = String.Empty;
            }

            shape.Chart.Refresh();
        }

        private Shape InterneCreerGraphiqueBase(IMyRange range, XlChartType type)
        {
            // The range only selects the sheet by its NomFeuille; it plays no part in where the
            // chart is placed.
            Sheets sheets = (Sheets)workbook.Worksheets;
            Worksheet sheet = (Worksheet)sheets[range.NomFeuille];
            Shapes shapes = sheet.Shapes;
            // AddChart2 is reached through dynamic with style argument −1, so the call is bound at
            // run time rather than through the typed Shapes interface.
            if (IsExcel2013OuSuperieur())
                return (Shape)((dynamic)shapes).AddChart2(-1, type);
            // Below that version, a console message is written and the older AddChart is used
            // instead.
            ConsoleHelper.WriteLine(@"Attention ! Nous ne sommes plus en mode Excel >= 2013. Cette version de création des graphes est obsolète et ne fonctionne pas. La fonctionnalité est à revoir.");
            return shapes.AddChart(type);
        }

        /// <summary>
        /// Maps the border enumeration onto the shape outline. The line is made visible first,
        /// Aucun then hides it, and each other listed value sets a dash style and a weight in
        /// points. A value not listed keeps a visible line with its current dash and weight. Any
        /// interop error is swallowed, so a failure can leave the border partly set without
        /// reaching the caller.
        /// </summary>
        private static void InterneSetEpaisseurBordure(EnumEpaisseurBordure epaisseurBordure, Shape shape)
        {
            try
            {
                LineFormat linef = shape.Line;
                linef.Visible = MsoTriState.msoCTrue;

                switch (epaisseurBordure)
                {
                    case EnumEpaisseurBordure.Aucun: linef.Visible = MsoTriState.msoFalse; break;
                    case EnumEpaisseurBordure.UnpointSolid: linef.DashStyle = MsoLineDashStyle.msoLineSolid; linef.Weight = 1f; break;
                    case EnumEpaisseurBordure.TroispointSolid: linef.DashStyle = MsoLineDashStyle.msoLineSolid; linef.Weight = 3f; break;
                    case EnumEpaisseurBordure.CincopointSolid: linef.DashStyle = MsoLineDashStyle.msoLineSolid; linef.Weight = 5f; break;
                    case EnumEpaisseurBordure.UnPointDash: linef.DashStyle = MsoLineDashStyle.msoLineDash; linef.Weight = 1f; break;
                    case EnumEpaisseurBordure.TroisPointDash: linef.DashStyle = MsoLineDashStyle.msoLineDash; linef.Weight = 3f; break;
                    case EnumEpaisseurBordure.UnPointSquareDot: linef.DashStyle = MsoLineDashStyle.msoLineSquareDot; linef.Weight = 1f; break;
                    case EnumEpaisseurBordure.UnPointDashDot: linef.DashStyle = MsoLineDashStyle.msoLineDashDot; linef.Weight = 1f; break;
                    case EnumEpaisseurBordure.TroisPointDashDot: linef.DashStyle = MsoLineDashStyle.msoLineDashDot; linef.Weight = 3f; break;
                    case EnumEpaisseurBordure.UnPointDashDotDot: linef.DashStyle = MsoLineDashStyle.msoLineDashDotDot; linef.Weight = 1f; break;
                    case EnumEpaisseurBordure.TroisPointDashDotDot: linef.DashStyle = MsoLineDashStyle.msoLineDashDotDot; linef.Weight = 3f; break;
                    // The double border combines the thin-thin compound line style with a solid
                    // dash at a 2-point weight.
                    case EnumEpaisseurBordure.DoubleSolidLines: linef.Style = MsoLineStyle.msoLineThinThin; linef.DashStyle = MsoLineDashStyle.msoLineSolid; linef.Weight = 2.0F; break;
                }
            }
            catch
            { }
        }

        #region Dessin complexe du graphique
        /// <summary>
        /// Crée un graphique.
        /// </summary>
        public override void CreerGraphique(IMyRange rangeOldReport, IMyRange celluleGraphe, GraphiqueProperties properties, string feuilleDepart, IMyGraphe modele)
        {
            // CreerBaseGraphique receives the layout values, their redefined variants, the series
            // count and the model cast to ExcelShapeWrapper. It returns the shape and the default
            // chart type that ConfigureSeries needs later.
            CreerBaseGraphique(celluleGraphe, rangeOldReport, properties.Identifiant, properties.IsAjusterTaille, properties.Height, properties.Width, properties.TypeGraphe, properties.PositionLegende, properties.PositionTitre, properties.Titre,
                properties.BackgroundColor1, properties.BackgroundColor2, properties.IsCoinsArrondi,
                properties.Border, properties.BorderColor, properties.Series.Count, properties.IsRedefinition,
                properties.HeightRedefini, properties.WidthRedefini, properties.PositionRedefini, properties.PositionTitreRedefini, properties.PositionLegendeRedefini,
                properties.BackgroundColor1Redefini, properties.BackgroundColor2Redefini, properties.IsCoinsArrondisRedefini,
                properties.BorderRedefini, properties.BorderColorRedefini, properties.TypeGrapheRedefini, (ExcelShapeWrapper)modele,
                true, out Shape shape, out XlChartType defaultType);
            shape.Chart.Refresh();

            // axisRange stays null unless the chart is autonomous with more than one category
            // dimension. Only then does InterneCreerSerie need it to format the joined category
            // labels.
            IMyRange axisRange = null;
            if (properties.IsAutonome)
            {
                // The alternative text carries the comment only for autonomous charts.
                shape.AlternativeText = properties.Commentaire;
                if (properties.NbDimensionXValue > 1)
                {
                    axisRange = FindLeafRange(celluleGraphe);
                }
            }

            // Series are matched by position: property series i fills chart series i + 1, because
            // the interop collection starts at 1. The chart must already hold at least
            // Series.Count series.
            SeriesCollection series = (SeriesCollection)shape.Chart.SeriesCollection();
            for (int i = 0; i < properties.Series.Count; i++)
            {
                GraphiqueSerie serie = properties.Series[i];
                Series excelSerie = series.Item(i + 1);
                InterneCreerSerie(shape, serie, excelSerie, properties.IsAutonome, properties.IsAfficheLibelleIndicateur, properties.NbDimensionXValue, axisRange, properties.MasqueCategorieAutonome);
            }

            // All data is assigned in the first pass and all styling in this second one, so
            // ConfigureSeries runs only once every series has its values.
            for (int i = 0; i < properties.Series.Count; i++)
            {
                GraphiqueSerie curSerie = properties.Series[i];
                Series curXLSerie = series.Item(i + 1);
                ConfigureSeries(properties, shape, defaultType, curSerie, curXLSerie);
            }

            InterneSetMasqueMillierEtMasqueAxe(properties, shape);

            InterneSetMasqueMillierEtMasqueAxe(properties, shape);
            // The stacked-column settings come last, after the axis formats.
            InterneSetMasqueQuadrillage(properties, shape);
        }

        /// <summary>
        /// Acts only for the UnliensurGroupeColonneEmpileeHorizontale type; other types get just
        /// the refresh. Points of the first series listed in TotalSeriesIndex are marked as totals.
        /// Legend entries 1, 2 and 3 then receive the positive, negative and total colours, and the
        /// legend is deleted when its position is Masquer.
        /// </summary>
        private void InterneSetMasqueQuadrillage(GraphiqueProperties properties, Shape shape)
        {
            shape.Chart.Refresh();
            if (properties.TypeGraphe == EnumTypeGraphique.UnliensurGroupeColonneEmpileeHorizontale)
            {
                SeriesCollection series = (SeriesCollection)shape.Chart.SeriesCollection();
                Series serie = series.Item(1);
                Points points = serie.Points();
                foreach (int serieIndex in properties.TotalSeriesIndex)
                {
                    // Indexes in TotalSeriesIndex are 0-based, so index 0 marks point 1; each
                    // index must be below the point count for Item to succeed.
                    points.Item(serieIndex + 1).IsTotal = true;
                }

                // ColorTranslator.ToOle turns the .NET colour into the OLE colour integer that the
                // RGB property takes.
                shape.Chart.Legend.LegendEntries(1).Format.Fill.ForeColor.RGB = ColorTranslator.ToOle(properties.PositiveColor);
                shape.Chart.Legend.LegendEntries(2).Format.Fill.ForeColor.RGB = ColorTranslator.ToOle(properties.NegativeColor);
                shape.Chart.Legend.LegendEntries(3).Format.Fill.ForeColor.RGB = ColorTranslator.ToOle(properties.TotalColor);

                if (properties.PositionLegende == EnumPositionLegendeGraphique.Masquer)
                    shape.Chart.Legend.Delete();
            }
        }

        /// <summary>
        /// Formats the primary and secondary value axes and, with a single category dimension, the
        /// primary category axis. Each block runs only when its flag or mask is set, and each
        /// swallows its own errors. A chart without, for example, a secondary axis is therefore
        /// left unchanged for that part.
        /// </summary>
        private void InterneSetMasqueMillierEtMasqueAxe(GraphiqueProperties properties, Shape shape)
        {
            if (properties.IsMasqueMillierAxePrincipal || !string.IsNullOrEmpty(properties.MasqueAxePrincipalAutonome))
            {
                try
                {
                    Axis excelAxis = shape.Chart.Axes(XlAxisType.xlValue, Microsoft.Office.Interop.Excel.XlAxisGroup.xlPrimary);
                    if (properties.IsMasqueMillierAxePrincipal)
                    {
                        // The axis shows values in thousands with the unit label hidden, so 25000
                        // appears as 25 with no unit caption.
                        excelAxis.DisplayUnit = Microsoft.Office.Interop.Excel.XlDisplayUnit.xlThousands;
                        excelAxis.HasDisplayUnitLabel = false;
                    }
                    if (!string.IsNullOrEmpty(properties.MasqueAxePrincipalAutonome))
                    {
                        // Linking to the source format is switched off before a custom tick-label
                        // format is set. If translating the mask fails, no format is assigned, but
                        // the link stays off.
                        excelAxis.TickLabels.NumberFormatLinked = false;
                        // Le masque est soumis à la locale du serveur donc on doit traduire le masque de l'international en masque local !
                        RetourAvecErreur<string> masqueLocal = TraduireDeMasqueInternationalALocal(properties.MasqueAxePrincipalAutonome);
                        if (masqueLocal.IsOperationReussie)
                            excelAxis.TickLabels.NumberFormat = masqueLocal.Retour;
                    }
                }
                catch (Exception)
                { }
            }
            // Same treatment as the primary axis, applied to the secondary value axis.
            if (properties.IsMasqueMillierAxeSecondaire || !string.IsNullOrEmpty(properties.MasqueAxeSecondaireAutonome))
            {
                try
                {
                    Axis excelAxis = shape.Chart.Axes(XlAxisType.xlValue, Microsoft.Office.Interop.Excel.XlAxisGroup.xlSecondary);
                    if (properties.IsMasqueMillierAxeSecondaire)
                    {
                        excelAxis.DisplayUnit = Microsoft.Office.Interop.Excel.XlDisplayUnit.xlThousands;
                        excelAxis.HasDisplayUnitLabel = false;
                    }
                    if (!string.IsNullOrEmpty(properties.MasqueAxeSecondaireAutonome))
                    {
                        excelAxis.TickLabels.NumberFormatLinked = false;
                        // Le masque est soumis à la locale du serveur donc on doit traduire le masque de l'international en masque local !
                        RetourAvecErreur<string> masqueLocal = TraduireDeMasqueInternationalALocal(properties.MasqueAxeSecondaireAutonome);
                        if (masqueLocal.IsOperationReussie)
                            excelAxis.TickLabels.NumberFormat = masqueLocal.Retour;
                    }
                }
                catch (Exception)
                { }
            }
            if (properties.NbDimensionXValue == 1)
            {
                // Only the first category mask is used here. A null mask list is skipped through
                // the null-conditional access.
                if (!string.IsNullOrEmpty(properties.MasqueCategorieAutonome?[0]))
                {
                    try
                    {
                        Axis excelAxis = shape.Chart.Axes(XlAxisType.xlCategory, Microsoft.Office.Interop.Excel.XlAxisGroup.xlPrimary);
                        excelAxis.TickLabels.NumberFormatLinked = false;
                        // Le masque est soumis à la locale du serveur donc on doit traduire le masque de l'international en masque local !
                        RetourAvecErreur<string> masqueLocal = InterneTraduireDeMasqueInternationalALocal(properties.MasqueCategorieAutonome[0]);
                        if (masqueLocal.IsOperationReussie)
                            excelAxis.TickLabels.NumberFormat = masqueLocal.Retour;
                    }
                    catch (Exception)
                    { }
                }
            }

            // On rafraichit pour ne pas avoir une erreur si on ne peut pas appliquer le format !
            shape.Chart.Refresh();
        }
        #endregion

        #region Dessin des series
        /// <summary>
        /// Fills one chart series: its name from GetNom, then either literal arrays for autonomous
        /// charts or worksheet ranges merged by MyUnion. Without a category range, the categories
        /// are cleared to an empty string.
        /// </summary>
        private void InterneCreerSerie(Shape shape, GraphiqueSerie serie, Series excelSerie, bool isAutonome, bool isAfficheLibelleIndicateur, int nbDimensionXValue, IMyRange axisRange, List<string> masqueCategorie)
        {
            excelSerie.Name = serie.GetNom(isAfficheLibelleIndicateur);

            // On affecte les valeurs des séries
            if (isAutonome)
            {
                // On les links sur les données autonomes
                excelSerie.Values = (object[])serie.ValeursAutonome;

                // On les links sur les données autonomes
                if (nbDimensionXValue == 1)
                {
                    // With one dimension, the category values are assigned as they are; the mask
                    // is applied later on the axis instead.
                    excelSerie.XValues = (object[])serie.XValeursAutonome;
                }
                else
                {
                    List<string> axisLabels = new List<string>();
                    object[] xValeurs = (object[])serie.XValeursAutonome;
                    // XValeursAutonome is read as consecutive groups of nbDimensionXValue values,
                    // one group per category. Example: 2 dimensions and values A, x, A, y give two
                    // labels: A + separator + x, then A + separator + y. The array length should
                    // be a multiple of the dimension count, and masqueCategorie needs one mask per
                    // dimension.
                    for (int i = 0; i < xValeurs.Length; i += nbDimensionXValue)
                    {
                        // Starting from null keeps the separator out of the front of the first
                        // part.
                        string axisLabel = null;
                        for (int j = 0; j < nbDimensionXValue; ++j)
                        {
                            // Each part is rendered as text by ReadValueText, using axisRange and
                            // the mask of its own dimension.
                            string curAxis = ReadValueText(axisRange, xValeurs[i + j], masqueCategorie[j]);
                            if (axisLabel == null)
                                axisLabel = curAxis;
                            else
                                axisLabel = axisLabel + SeparatoreValeurAxeCategorie + curAxis;
                        }
                        axisLabels.Add(axisLabel);
                    }
                    // The joined labels replace the raw values as the series categories.
                    excelSerie.XValues = axisLabels.ToArray();
                }
            }
            else
            {
                // On les links sur les valeurs
                excelSerie.Values = ((ExcelRange)MyUnion(serie.RangeValue)).GetRange();
                // On les links sur les categories
                if (serie.RangeXValue != null)
                    excelSerie.XValues = ((ExcelRange)MyUnion(serie.RangeXValue)).GetRange();
                else
                    excelSerie.XValues = string.Empty;
            }

            // The refresh makes the new values visible to the styling pass that follows in
            // CreerGraphique.
            shape.Chart.Refresh();
        }
        #endregion
        #endregion
    }
}
