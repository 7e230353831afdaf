/*
 * Holds one static readonly instance per converter. Each instance is created when the class is
 * first used and then shared by every binding that references it. The shown converters keep no
 * per-call state. The one exception is PositionTitreGraphiqueImageConverter, which appears twice
 * and differs only in its IsJauge flag. The fields are grouped by the screen area they serve:
 * table, chart, sparklines and recent items. A new converter becomes available to views by adding
 * a field here.
 */
using MyBuilder.RUI.Vue.Converters;

// ReSharper disable once CheckNamespace
namespace MyBuilder.RUI.Vue.Resources
{
    /// <summary>
    /// Centraliser les ValueConverter
    /// </summary>
    public static class Converters
    {
        //Tableau

        public static readonly ConverterChampToString ConverterChampToString = new ConverterChampToString();
        public static readonly ConverterImageTri ConverterImageTri = new ConverterImageTri();
        /// <summary>
        /// ConverterLineStyle and ConverterLineWeight read the same border enum, so a border
        /// normally binds both: one for the dash pattern and one for the thickness.
        /// </summary>
        public static readonly ConverterLineStyle ConverterLineStyle = new ConverterLineStyle();
        public static readonly ConverterLineWeight ConverterLineWeight = new ConverterLineWeight();
        public static readonly ConverterPourcentage ConverterPourcentage = new ConverterPourcentage();
        public static readonly ConverterTailleReelTailleExcel ConverterTailleReelTailleExcel = new ConverterTailleReelTailleExcel();
        public static readonly ItalicConverter ItalicConverter = new ItalicConverter();
        /// <summary>
        /// This is a multi-value converter, so it must be used with a binding that supplies at
        /// least two values.
        /// </summary>
        public static readonly SouligneDecorationConverter SouligneDecorationConverter = new SouligneDecorationConverter();

        /// <summary>
        /// This is a multi-value converter that needs three int inputs: the current value and the
        /// two bounds.
        /// </summary>
        public static readonly ConverterMargeJauge ConverterMargeJauge = new ConverterMargeJauge();

        public static readonly PositionTitreGraphiqueImageConverter PositionTitreGraphiqueImageConverter = new PositionTitreGraphiqueImageConverter();
        /// <summary>
        /// This is the same class with IsJauge set at construction. Because the field stays public,
        /// changing it here would change every binding using this instance.
        /// </summary>
        public static readonly PositionTitreGraphiqueImageConverter PositionTitreJaugeImageConverter = new PositionTitreGraphiqueImageConverter
        {
            IsJauge = true
        };

        //Graphique
        public static readonly TypeGraphiqueLibelleConverter TypeGraphiqueLibelleConverter = new TypeGraphiqueLibelleConverter();
        public static readonly TypeGraphiqueImageConverter TypeGraphiqueImageConverter = new TypeGraphiqueImageConverter();
        /// <summary>
        /// Unlike TypeGraphiqueImageConverter, this one resolves images by chart group and falls
        /// back to the bars image for non-enum input.
        /// </summary>
        public static readonly TypeGraphiqueImageVercorielConverter TypeGraphiqueImageVercorielConverter = new TypeGraphiqueImageVercorielConverter();

        public static readonly TypeJaugeImageConverter TypeJaugeImageConverter = new TypeJaugeImageConverter();

        //Sparklines
        public static readonly ConverterCouleurBordureTotauxSparklines ConverterCouleurBordureTotauxSparklines = new ConverterCouleurBordureTotauxSparklines();

        public static readonly ConverterEpaisseurBordureTotauxSparklines ConverterEpaisseurBordureTotauxSparklines = new ConverterEpaisseurBordureTotauxSparklines();

        //Recent
        public static readonly ConverterIconeModeleRecent ConverterIconeModeleRecent = new ConverterIconeModeleRecent();
        
        /// <summary>
        /// Any non-null value shows the pictogram, whatever its content.
        /// </summary>
        public static readonly ConverterPictoExcelReport ConverterPictoExcelReport = new ConverterPictoExcelReport();
        
        public static readonly ConverterDispositionToFormatStyle ConverterDispositionToFormatStyle = new ConverterDispositionToFormatStyle();
        
        /// <summary>
        /// This expects NommableValeurVM-wrapped positions; a bare enum value yields no image.
        /// </summary>
        public static readonly ConverterPositionLegendeGraphiqueToPictogramme ConverterPositionLegendeGraphiqueToPictogramme = new ConverterPositionLegendeGraphiqueToPictogramme();
    }
}
