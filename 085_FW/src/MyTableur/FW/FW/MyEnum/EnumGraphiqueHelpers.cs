using System;
using System.Collections.Generic;
using System.Linq;

namespace MyTableur.FW.FW.MyEnum
{
    // The value lists and labels that the Builder's chart and gauge properties offer:
    // every distinct value of the enum in its order, labelled by its member name.

    public static class EnumPositionGraphiqueHelper
    {
        public static IEnumerable<EnumPositionGraphique> Positions => Enum.GetValues<EnumPositionGraphique>().Distinct();
        public static string GetLibelle(EnumPositionGraphique position) => position.ToString();
    }

    public static class EnumPositionLegendeGraphiqueHelper
    {
        public static IEnumerable<EnumPositionLegendeGraphique> Legendes => Enum.GetValues<EnumPositionLegendeGraphique>().Distinct();
        public static string GetLibelle(EnumPositionLegendeGraphique position) => position.ToString();
    }

    public static class EnumPositionTitreGraphiqueHelper
    {
        public static string GetLibelle(EnumPositionTitreGraphique position) => position.ToString();
        public static string GetImage(this EnumPositionTitreGraphique position, bool isJauge) => ImagesGraphique.Uri((isJauge ? "JaugeTitre" : "GraphiqueTitre") + position);
    }

    public static class EnumAffichageJaugeHelper
    {
        public static IEnumerable<EnumAffichageJauge> Affichages => Enum.GetValues<EnumAffichageJauge>().Distinct();
        public static string GetLibelle(EnumAffichageJauge affichage) => affichage.ToString();
    }

    public static class EnumTypeJaugeHelper
    {
        public static IEnumerable<EnumTypeJauge> Types => Enum.GetValues<EnumTypeJauge>().Distinct();
        public static string GetLibelle(EnumTypeJauge type) => type.ToString();
        public static string GetImage(this EnumTypeJauge type) => ImagesGraphique.Uri("Jauge" + type);
    }

    /// <summary>
    /// The pictograms of the chart and gauge galleries: pack URIs of the Builder's image resources, one per value
    /// (the image files are not in the repository).
    /// </summary>
    public static class ImagesGraphique
    {
        public static string Uri(string nom) => "pack://application:,,,/MyBuilder.RUI;component/Vue/Resources/Images/" + nom + ".png";

        public static string GetImage(this EnumTypeGraphique type) => Uri("Graphique" + type);
    }

    public static partial class EnumEpaisseurBordureHelper
    {
        /// <summary>
        /// Every thickness a format can hold, so a chosen one is always in the list.
        /// </summary>
        public static IEnumerable<EnumEpaisseurBordure> Bordures => Enum.GetValues<EnumEpaisseurBordure>().Distinct();
    }
}
