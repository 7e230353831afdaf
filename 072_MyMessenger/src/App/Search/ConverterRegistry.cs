/*
 * Holds one shared instance of each of five value converters in static readonly fields, created
 * once when the class is first used, so every caller reuses the same converter objects instead of
 * creating its own.
 */
using MyMessenger.RUI.Vue.Converters;

namespace App.Search
{
    internal static class ConverterRegistry
    {
        public static readonly DonneeFichierToLabelConverter UserSelector = new DonneeFichierToLabelConverter();
        public static readonly DiffusionTypeIconConverter GroupSelector = new DiffusionTypeIconConverter();
        public static readonly TypeDiffusionLabelConverter PictoKeyConverter = new TypeDiffusionLabelConverter();
        public static readonly ProgressStateToBrushConverter ExecutionWindowKey = new ProgressStateToBrushConverter();
        public static readonly ConverterFormatFichierToPicto FichierToPictoConverter = new ConverterFormatFichierToPicto();
    }
}
