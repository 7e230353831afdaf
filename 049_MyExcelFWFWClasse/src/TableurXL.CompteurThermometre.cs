/*
 * Builds two gauge charts on an Excel sheet and holds helpers that restyle a chart series from
 * user overrides. CreerCompteur and CreerThermometre share one path: note the active cell, select
 * the old report range if given, let CreerBaseGraphique create the shape, reselect the noted cell,
 * clear its series, plot the gauge, and build a label from FindLeafRange and ReadValueText. They
 * then either set alternative text or add a hidden series linked to the report cell.
 * ConfigureSeries drives the four private styling helpers from the overrides of one series. Many
 * Excel calls sit in try blocks that drop errors, leaving the chart as far as it got.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyTableur.FW.FW.Classe;
using GalroVik.FW.Classe;
using MyException.FW.FW.Classe;
using MyFile.Data.SdkMyFile.Helper;
using Microsoft.Office.Interop.Excel;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.Predicate;
using Microsoft.Office.Core;
using System.Drawing;
using MyExcel.FW.FW.Helper;
using MyTranslation.FW.Classe;
using MyCore.FW.Helper;
using System.Linq.Expressions;
using MyTableur.FW.FW.MyEnum;

namespace MyExcel.FW.FW.Classe
{
    public sealed partial class TableurXL : TableurBase
    {

        #region public override void CreerCompteur(IMyRange rangeOldReport, IMyRange celluleGraphe, CompteurProperties properties, string feuilleDepart, IMyGraphe modele)
        /// <summary>
        /// Draws a ring-style gauge: the first value in properties.Serie.Valeurs is coloured, the
        /// second greyed, and the third hidden but carrying the value label. Points(3) is read
        /// outside any try block, so the series needs at least three values.
        /// </summary>
        public override void CreerCompteur(IMyRange rangeOldReport, IMyRange celluleGraphe, MyTableur.FW.FW.Classe.CompteurProperties properties, string feuilleDepart, MyTableur.FW.FW.Interface.IMyGraphe modele)
        {
            // The active cell is read before anything is selected so that it can be selected again
            // after CreerBaseGraphique returns.
            IMyRange celluleActive = GetCelluleActiveBasique();
            // With no earlier report range, the current selection is left as it is.
            if (rangeOldReport != null)
            {
                rangeOldReport.Selectionner();
            }

            CompteurSerie serie;

            // The gauge type, no legend, and the style and redefinition values from properties are
            // passed on; the shape that every later step draws into comes back through myShape.
            this.CreerBaseGraphique(celluleGraphe, rangeOldReport, properties.Identifiant, false,
                properties.Height, properties.Width, EnumTypeGraphique.Jauge, EnumPositionLegendeGraphique.Aucune,
                properties.PositionTitre, properties.Titre, properties.BackgroundColor1, properties.BackgroundColor2, properties.IsCoinsArrondi, properties.Border, properties.BorderColor, 0,
                properties.IsRedefinition, properties.HeightRedefini, properties.WidthRedefini, properties.PositionRedefini, properties.PositionTitreRedefini,
                true,
                properties.BackgroundColor1Redefini, properties.BackgroundColor2Redefini,
                properties.IsCoinsArrondiRedefini, properties.BorderRedefini, properties.BorderColorRedefini,
                false,
                (ExcelShapeWrapper)modele,
                true,
                out Microsoft.Office.Interop.Excel.Shape myShape, out Microsoft.Office.Interop.Excel.XlChartType xlChartType);
            // Restores the cell that was active before the old report range was selected.
            celluleActive.Selectionner();

            SeriesCollection seriesCollection = (SeriesCollection)myShape.Chart.SeriesCollection();

            // Deletes the first series until none remain; the collection is 1-based and re-indexes
            // after each delete, so item 1 exists while Count is above zero.
            while (0 < seriesCollection.Count)
            {
                ((Series)seriesCollection.Item(1)).Delete();
            }

            // FindLeafRange returns celluleGraphe itself when its Valeur is null, else the first
            // celluleGraphe.GetRange(i, 0), i counting from 0, whose Valeur is null.
            IMyRange shape = FindLeafRange(celluleGraphe);
            // Percentage display forces the format "#.#%" and ignores Masque; otherwise Masque is
            // used as given.
            string formatValeur = (properties.Affichage == EnumAffichageJauge.Pourcentage ? "#.#%" : properties.Masque);
            serie = properties.Serie;
            // The label is built from the single Valeur, not from the Valeurs plotted below.
            string texte = ReadValueText(shape, serie.Valeur, formatValeur);

            Series laSerie = seriesCollection.NewSeries();
            serie = properties.Serie;
            // One float per entry of Valeurs, in the same order, so point n of the new series is
            // entry n-1.
            float[] liste = new float[serie.Valeurs.Count];

            for (int i = 0; i < serie.Valeurs.Count; i++)
            {
                serie = properties.Serie;
                float valeurInterface = (float)serie.Valeurs[i];
                liste[i] = valeurInterface;
            }

            laSerie.Values = liste;

            Microsoft.Office.Interop.Excel.ColorFormat colorformat;

            // Point 1 takes the series colour and point 2, on the next statement, the shared grey
            // _GrisComplement; e.g. Valeurs [60, 40, 100] give a coloured 60 part, a grey 40 part
            // and a 100 part hidden below.
            colorformat = (Microsoft.Office.Interop.Excel.ColorFormat)((Microsoft.Office.Interop.Excel.Point)laSerie.Points(1)).Format.Fill.ForeColor;
            serie = properties.Serie;
            colorformat.RGB = ColorTranslator.ToOle(serie.Couleur);

            ((Microsoft.Office.Interop.Excel.Point)laSerie.Points(2)).Format.Fill.ForeColor.RGB = ColorTranslator.ToOle(TableurBase._GrisComplement);

            // Point 3 loses its fill but gets a data label showing only label text, which is then
            // replaced by texte at 18 points without wrapping, so the formatted value sits on an
            // invisible part.
            Microsoft.Office.Interop.Excel.Point point = (Microsoft.Office.Interop.Excel.Point)laSerie.Points(3);
            point.Format.Fill.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
            point.ApplyDataLabels(XlDataLabelsType.xlDataLabelsShowLabel, false, true, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
            point.DataLabel.Text = texte;
            point.DataLabel.Font.Size = 18f;
            point.DataLabel.Format.TextFrame2.WordWrap = Microsoft.Office.Core.MsoTriState.msoFalse;

            // Hides the series outline so the parts are drawn without borders.
            laSerie.Format.Line.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;

            // DoughnutHoleSize is a percentage of the chart size that Excel accepts between 10 and
            // 90.
            myShape.Chart.ChartGroups(1).DoughnutHoleSize = 70;
            myShape.Chart.Refresh();

            myShape.Chart.ChartGroups(1).GapDepth = 225;

            try
            {
                // A stand-alone gauge only gets the comment as alternative text; otherwise a
                // second series tied to the report cell is added and made invisible. Any Excel
                // error in either branch is caught and dropped, leaving the chart as drawn so far.
                if (properties.IsAutonome)
                {
                    myShape.AlternativeText = properties.Commentaire;
                }
                else
                {
                    // Créer la série avec la référence existante
                    Series newSeries = seriesCollection.NewSeries();

                    serie = properties.Serie;
                    newSeries.Name = serie.RangeReportCellule;

                    serie = properties.Serie;
                    newSeries.Values = serie.RangeReportCellule;

                    // The linked series goes to the secondary axis group, apart from the gauge
                    // series on the primary group.
                    newSeries.AxisGroup = XlAxisGroup.xlSecondary;

                    // Point 1 of the linked series loses its fill and outline, so the linked value
                    // draws no visible mark.
                    Microsoft.Office.Interop.Excel.Point point1 = (Microsoft.Office.Interop.Excel.Point)newSeries.Points(1);
                    point1.Format.Fill.Visible = MsoTriState.msoFalse;
                    point1.Format.Line.Visible = MsoTriState.msoFalse;
                }
            }
            catch (Exception exception1)
            {
            }
        }
        #endregion

        #region private static IMyRange FindLeafRange(IMyRange celluleGraphe)
        /// <summary>
        /// Trace: if celluleGraphe and GetRange(0, 0) hold values and GetRange(1, 0) is null, the
        /// loop checks celluleGraphe, then GetRange(0, 0), then GetRange(1, 0), and returns that
        /// last range. The loop ends only on a null Valeur, so the result never holds a value.
        /// </summary>
        private static IMyRange FindLeafRange(IMyRange celluleGraphe)
        {
            IMyRange shape = celluleGraphe;
            int i = 0;
            while (shape.Valeur != null)
            {
                shape = celluleGraphe.GetRange(i, 0);
                i++;
            }
            return shape;
        }
        #endregion

        #region public override void CreerThermometre(IMyRange rangeOldReport, IMyRange celluleGraphe, ThermometreProperties properties, string feuilleDepart, IMyGraphe modele)
        /// <summary>
        /// Draws a bar gauge: one bar for the value, capped at BorneMax, an optional grey
        /// complement bar, and a value axis running from BorneMin to BorneMax. TypeJauge picks
        /// horizontal or vertical bars and also where the value text is shown.
        /// </summary>
        public override void CreerThermometre(IMyRange rangeOldReport, IMyRange celluleGraphe, MyTableur.FW.FW.Classe.ThermometreProperties properties, string feuilleDepart, MyTableur.FW.FW.Interface.IMyGraphe modele)
        {
            IMyRange celluleActive = GetCelluleActiveBasique();
            if (rangeOldReport != null)
            {
                rangeOldReport.Selectionner();
            }

            // isHorizontal chooses the chart type here and, later, whether the value text becomes
            // a data label on the bar or the category label under it.
            bool         isHorizontal = (properties.TypeJauge == EnumTypeJauge.Horizontal);


            // Unlike CreerCompteur, properties.IsRedefinition and TypeJaugeRedefini are passed in
            // the positions where the ring gauge passes false.
            this.CreerBaseGraphique(celluleGraphe, rangeOldReport, properties.Identifiant, properties.IsRedefinition,
                properties.Height, properties.Width, isHorizontal? EnumTypeGraphique.BarreHorizontale
                : EnumTypeGraphique.BarreVerticale, EnumPositionLegendeGraphique.Aucune,
                properties.PositionTitre, properties.Titre, properties.BackgroundColor1, properties.BackgroundColor2, properties.IsCoinsArrondi, properties.Border, properties.BorderColor, 0,
                properties.IsRedefinition, properties.HeightRedefini, properties.WidthRedefini, properties.PositionRedefini, properties.PositionTitreRedefini,
                true,
                properties.BackgroundColor1Redefini, properties.BackgroundColor2Redefini, properties.IsCoinsArrondiRedefini, properties.BorderRedefini, properties.BorderColorRedefini,
                properties.TypeJaugeRedefini,
                (ExcelShapeWrapper)modele,
                true,
                out Microsoft.Office.Interop.Excel.Shape myShape, out Microsoft.Office.Interop.Excel.XlChartType xlChartType);
            celluleActive.Selectionner();

            SeriesCollection seriesCollection = (SeriesCollection)myShape.Chart.SeriesCollection();

            // Same clearing as in the ring gauge: item 1 is deleted until the collection is empty.
            while (0 < seriesCollection.Count)
            {
                ((Series)seriesCollection.Item(1)).Delete();
            }

            float valeurIn;
            // The plotted value is capped at BorneMax: Valeur 130 with BorneMax 100 plots 100,
            // while 80 plots 80. The label text below still uses the uncapped Valeur.
            valeurIn = (float)properties.Serie.Valeur;

            if (properties.Serie.Valeur > properties.Serie.BorneMax)
            {
                valeurIn = (float)properties.Serie.BorneMax;
            }

            Series laSerie =  seriesCollection.NewSeries();
            // A single float is assigned as the series values, giving one bar.
            laSerie.Values = (object)valeurIn;
            Microsoft.Office.Interop.Excel.ColorFormat colorformat;
            colorformat = (Microsoft.Office.Interop.Excel.ColorFormat)laSerie.Format.Fill.ForeColor;
            colorformat.RGB = ColorTranslator.ToOle(properties.Serie.Couleur);
            myShape.Chart.Refresh();

            // The grey complement bar is added only for a positive Complement, capped at BorneMax
            // in the same way, e.g. Complement 150 with BorneMax 100 plots 100.
            if (properties.Serie.Complement > 0)
            {
                Series serieComplement = seriesCollection.NewSeries();
                float complement = (float)properties.Serie.Complement;

                if (properties.Serie.Complement > properties.Serie.BorneMax)
                {
                    complement = (float)properties.Serie.BorneMax;
                }
                serieComplement.Values = (object)complement;
                serieComplement.Format.Fill.ForeColor.RGB = ColorTranslator.ToOle(TableurBase._GrisComplement);
                myShape.Chart.Refresh();
            }

      
            // The primary value axis is fixed to BorneMin..BorneMax instead of Excel's automatic
            // scale, so a capped value reaches exactly the end of the axis.
            Microsoft.Office.Interop.Excel.Axis axis = (Microsoft.Office.Interop.Excel.Axis)myShape.Chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlPrimary);

            axis.MinimumScale = properties.Serie.BorneMin;
            axis.MaximumScale = properties.Serie.BorneMax;

            // With percentage display the tick labels stop following the source number format and
            // use "#.#%", which shows axis values multiplied by 100 with a percent sign.
            if (properties.Affichage == EnumAffichageJauge.Pourcentage)
            {
                axis.TickLabels.NumberFormatLinked = false;
                axis.TickLabels.NumberFormat = "#.#%";
            }


            // Label text is built as in CreerCompteur, from the leaf range and the uncapped
            // Valeur, with "#.#%" replacing Masque for percentage display.
            IMyRange shape = FindLeafRange(celluleGraphe);
            string formatValeur = (properties.Affichage == EnumAffichageJauge.Pourcentage ? "#.#%" : properties.Masque);


            string texte = ReadValueText(shape, properties.Serie.Valeur, formatValeur);

            Axis categoryAxis = (Axis)myShape.Chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
            // Horizontal bars drop the category axis and show the text as a data label on the bar;
            // vertical bars keep the axis and show the text as its category label. Each branch
            // swallows its own Excel errors, so a failed label leaves the chart without text while
            // the later steps still run.
            if (isHorizontal)
            {
                try
                {
                    categoryAxis.Delete();

                    ((Microsoft.Office.Interop.Excel.Point)laSerie.Points(1)).ApplyDataLabels(XlDataLabelsType.xlDataLabelsShowValue, false, false, System.Type.Missing, System.Type.Missing,
                        System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
                    // DataLabels(1) is the label of point 1 created just above; its text is then
                    // replaced by texte.
                    DataLabel dataLabel = (DataLabel)laSerie.DataLabels(1);
                    dataLabel.Text = texte;

                    dataLabel.Font.Size = 18f;
                    // xlLabelPositionInsideBase puts the label inside the bar at its axis end.
                    dataLabel.Position = XlDataLabelPosition.xlLabelPositionInsideBase;
                    laSerie.HasLeaderLines = false;

                    dataLabel.Format.TextFrame2.WordWrap = Microsoft.Office.Core.MsoTriState.msoFalse;


                }
                catch (Exception exception1)
                {
                }
            }
            else
            {
                try
                {
                    // The category values are given as a string built around texte, e.g. texte
                    // "42" gives ({42}); the tick labels are then formatted with Masque at 18
                    // points.
                    laSerie.XValues = string.Concat("({", texte, "})");
                    categoryAxis.TickLabels.Format.Fill.Visible = Microsoft.Office.Core.MsoTriState.msoTrue;
                    categoryAxis.TickLabels.NumberFormat = properties.Masque;
                    categoryAxis.TickLabels.Font.Size = 18f;
                }
                catch (Exception exception2)
                {
                }
            }

            try
            {
                // As in CreerCompteur, except that no axis group is set for the linked series
                // here.
                if (properties.IsAutonome)
                {
                    myShape.AlternativeText = properties.Commentaire;
                }
                else
                {
                    // Créer la série avec la référence existante
                    Series newSeries = seriesCollection.NewSeries();

                    newSeries.Name = properties.Serie.RangeReportCellule;
                    newSeries.Values = properties.Serie.RangeReportCellule;

                    Microsoft.Office.Interop.Excel.Point point1 = (Microsoft.Office.Interop.Excel.Point)newSeries.Points(1);
                    point1.Format.Fill.Visible = MsoTriState.msoFalse;
                    point1.Format.Line.Visible = MsoTriState.msoFalse;
                }
            }
            catch (Exception exception3)
            {
            }
            myShape.Chart.Refresh();
            
        }
        #endregion


        #region private static void SetSecondaryAxis(Microsoft.Office.Interop.Excel.Shape shape, Microsoft.Office.Interop.Excel.Series series, bool isAxeSecondaire)
        /// <summary>
        /// Writes AxisGroup only when it differs from the wanted group, then refreshes; any Excel
        /// error, the refresh included, is caught and dropped.
        /// </summary>
        private static void SetSecondaryAxis(Microsoft.Office.Interop.Excel.Shape shape, Microsoft.Office.Interop.Excel.Series series, bool isAxeSecondaire)
        {
            try
            {
                if (isAxeSecondaire)
                {
                    if (series.AxisGroup != Microsoft.Office.Interop.Excel.XlAxisGroup.xlSecondary)
                    {
                        series.AxisGroup = Microsoft.Office.Interop.Excel.XlAxisGroup.xlSecondary;
                    }
                }
                else if (series.AxisGroup != Microsoft.Office.Interop.Excel.XlAxisGroup.xlPrimary)
                {
                    series.AxisGroup = Microsoft.Office.Interop.Excel.XlAxisGroup.xlPrimary;
                }
                shape.Chart.Refresh();
            }
            catch
            {
            }
        }
        #endregion

        #region private static void ApplyPointColors(Microsoft.Office.Interop.Excel.Shape shape, Microsoft.Office.Interop.Excel.Series series, System.Collections.Generic.List<ISurchargeSerie> surcharges)
        /// <summary>
        /// Recolours single points from element-level overrides, matching each point by the text of
        /// its category. Returns without change when there are no such overrides or when the
        /// series' XValues cannot be read as an array.
        /// </summary>
        private static void ApplyPointColors(Microsoft.Office.Interop.Excel.Shape shape, Microsoft.Office.Interop.Excel.Series series, List<ISurchargeSerie> surcharges)
        {
            // Only element-level overrides count here; series-level colour is handled by
            // ApplySeriesColor through ConfigureSeries.
            List<ISurchargeSerie> surchargesElement = surcharges.Where(new Func<ISurchargeSerie, bool>(isSurchargeSerie => isSurchargeSerie.IsDetail)).ToList();
            if (surchargesElement.Count == 0)
            {
                return;
            }

            System.Array xValues = null;
            try
            {
                // Reading XValues can throw through COM or yield something that is not an array;
                // both cases end the method.
                xValues = series.XValues as System.Array;
            }
            catch
            {
                return;
            }
            if (xValues == null)
            {
                return;
            }

            Points myPoints = ((dynamic)series.Points());

            int count3 = myPoints.Count;
            // Points are 1-based while the XValues array keeps its own lower bound, so the element
            // read is lowerBound + index - 1: with lower bound 1, point 3 reads element 3; with
            // lower bound 0, element 2.
            for (int index = 1; index <= count3; index++)
            {
                // Each point takes the last element-level override of its own category; a point
                // without one, or whose override has no colour, is left unchanged.
                string categorie = xValues.GetValue(xValues.GetLowerBound(0) + index - 1)?.ToString();
                ISurchargeSerie surcharge = surchargesElement.LastOrDefault(isSurchargeSerie => isSurchargeSerie.Categorie == categorie);
                if (surcharge != null && surcharge.Couleur != null)
                {
                    int num = ColorTranslator.ToOle(surcharge.Couleur.Value);
                    try
                    {
                        // Fill and line are set in separate try blocks, so a failure on the fill
                        // does not prevent colouring the outline; each refreshes the chart after
                        // its change.
                        Microsoft.Office.Interop.Excel.FillFormat fill2 = myPoints.Item(index).Format.Fill;
                        fill2.Visible = MsoTriState.msoTrue;
                        fill2.ForeColor.RGB = num;
                        fill2.Transparency = 0f;
                        fill2.Solid();
                        shape.Chart.Refresh();
                    }
                    catch
                    {
                    }
                    try
                    {
                        Microsoft.Office.Interop.Excel.LineFormat line = myPoints.Item(index).Format.Line;
                        line.Visible = MsoTriState.msoTrue;
                        line.ForeColor.RGB = num;
                        line.Transparency = 0f;
                        shape.Chart.Refresh();
                    }
                    catch
                    {
                    }
                }
            }
        }
        #endregion

        #region private static void ApplySeriesColor(Microsoft.Office.Interop.Excel.Shape shape, Microsoft.Office.Interop.Excel.Series series, System.Drawing.Color couleur)
        /// <summary>
        /// Gives the whole series one solid colour for fill and outline, clearing transparency,
        /// tint and brightness so the given RGB shows unchanged. Fill and line are tried
        /// separately; a failure in one still lets the other run.
        /// </summary>
        private static void ApplySeriesColor(Microsoft.Office.Interop.Excel.Shape shape, Microsoft.Office.Interop.Excel.Series series, Color couleur)
        {
            // ColorTranslator.ToOle gives the red-low, blue-high integer that Office RGB
            // properties take, e.g. R 255, G 0, B 0 becomes 255.
            int num = ColorTranslator.ToOle(couleur);
            try
            {
                Microsoft.Office.Interop.Excel.FillFormat fill2 = series.Format.Fill;
                fill2.Visible = MsoTriState.msoTrue;
                fill2.ForeColor.RGB = num;
                fill2.Transparency = 0f;
                fill2.ForeColor.TintAndShade = 0f;
                fill2.ForeColor.Brightness = 0f;
                fill2.Solid();
                shape.Chart.Refresh();
            }
            catch
            {
            }
            try
            {
                Microsoft.Office.Interop.Excel.LineFormat line = series.Format.Line;
                line.Visible = MsoTriState.msoTrue;
                line.ForeColor.RGB = num;
                line.Transparency = 0f;
                line.ForeColor.TintAndShade = 0f;
                line.ForeColor.Brightness = 0f;
                shape.Chart.Refresh();
            }
            catch
            {
            }
        }
        #endregion

        #region private static void SetChartType(Microsoft.Office.Interop.Excel.Shape shape, Microsoft.Office.Interop.Excel.XlChartType chartType, Microsoft.Office.Interop.Excel.Series series)
        /// <summary>
        /// Sets the chart type of one series and, when IsIn finds it among the three radar types,
        /// turns on major value gridlines for the chart; errors from Excel are caught and dropped.
        /// </summary>
        private static void SetChartType(Microsoft.Office.Interop.Excel.Shape shape, Microsoft.Office.Interop.Excel.XlChartType chartType, Microsoft.Office.Interop.Excel.Series series)
        {
            try
            {
                series.ChartType = chartType;
                if (chartType.IsIn(new XlChartType[] {
					XlChartType.xlRadar,
					XlChartType.xlRadarMarkers,
					XlChartType.xlRadarFilled
				}))
                {
                    shape.Chart.SetElement(MsoChartElementType.msoElementPrimaryValueGridLinesMajor);
                }
                shape.Chart.Refresh();
            }
            catch
            {
            }
        }
        #endregion

        #region private static void ConfigureSeries(GraphiqueProperties properties, Microsoft.Office.Interop.Excel.Shape shape, Microsoft.Office.Interop.Excel.XlChartType typeParDefaut, GraphiqueSerie serie, Microsoft.Office.Interop.Excel.Series series)
        /// <summary>
        /// Applies the overrides of one series in this order: chart type, axis group, series
        /// colour, point colours. Overrides are picked by NomSerie equal to serie.Identifiant
        /// without regard to case, so "abc" matches "ABC".
        /// </summary>
        private static void ConfigureSeries(GraphiqueProperties properties, Microsoft.Office.Interop.Excel.Shape shape, Microsoft.Office.Interop.Excel.XlChartType typeParDefaut, GraphiqueSerie serie, Microsoft.Office.Interop.Excel.Series series)
        {
            List<ISurchargeSerie> surcharges = properties.SurchargeSeries.Where(new Func<ISurchargeSerie, bool>(isSurchargeSerie => String.Compare(isSurchargeSerie.NomSerie, serie.Identifiant, true) == 0)).ToList();
            List<ISurchargeSerie> surchargesTypees = surcharges.Where(new Func<ISurchargeSerie, bool>(isSurchargeSerie => isSurchargeSerie.Type != null)).ToList();
            // Where several overrides match, the last one in the list wins for type, axis and
            // colour. Only overrides that set a type are looked at for these three settings, and
            // only series-level ones for type and colour.
            ISurchargeSerie surchargeType = surchargesTypees.LastOrDefault(new Func<ISurchargeSerie, bool>(isSurchargeSerie => !isSurchargeSerie.IsDetail));
            // With no series-level typed override the default type is used; otherwise the
            // override's Type goes through ChartTypeMapper. E.g. typed series-level overrides A
            // then B give B's type.
            SetChartType(shape, surchargeType != null ? ChartTypeMapper.ToXlChartType(surchargeType.Type) : typeParDefaut, series);
            // The axis pick also accepts element-level overrides; one holding IsAxeSecondaire
            // false still counts, so the last with any value decides. With no such override the
            // series goes to the primary group.
            ISurchargeSerie surchargeAxe = surchargesTypees.LastOrDefault(new Func<ISurchargeSerie, bool>(isSurchargeSerie => isSurchargeSerie.IsAxeSecondaire.HasValue));

            SetSecondaryAxis(shape, series, ((surchargeAxe != null) && surchargeAxe.IsAxeSecondaire.GetValueOrDefault()));
            
            ISurchargeSerie surchargeCouleur = surchargesTypees.LastOrDefault(new Func<ISurchargeSerie, bool>(isSurchargeSerie => !isSurchargeSerie.IsDetail && isSurchargeSerie.Couleur != null));
           
            // Colour is applied only when a series-level typed override carries one; otherwise the
            // series keeps its current colour.
            if (surchargeCouleur != null) if(surchargeCouleur.Couleur != null) ApplySeriesColor(shape, series, (Color)surchargeCouleur.Couleur);
            // Point colours see every override of the series, typed or not, so an element-level
            // override without Type can still recolour a point; ApplyPointColors keeps only the
            // element-level ones itself.
            ApplyPointColors(shape, series, surcharges);
        }
        #endregion

        
    }
}
