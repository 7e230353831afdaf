/*
 * Picks a vector pictogram for a chart type. The type is first reduced to its group with
 * GetGroupeFromType, and the group then selects a dictionary key. Several groups share a key:
 * Barres and Histogramme both use the bars image, and Colonnes and Graphique3D both use the
 * columns image. An unset binding returns null. A group without a case throws. Any value that is
 * not an EnumTypeGraphique, including null, gets the bars image. ConvertBack throws.
 */
using GalroVik.RUI.Vue.Resources;
using MyTableur.FW.FW.MyEnum;

using System;
using System.Globalization;
using System.Windows;
using DataConverter = System.Windows.Data.IValueConverter;

namespace MyBuilder.RUI.Vue.Converters
{

    public sealed class TypeGraphiqueImageVercorielConverter : DataConverter
    {
        #region Méthodes Publiques

        #region IValueConverter Membres

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only DependencyProperty.UnsetValue produces null; a plain null continues and ends at
            // the default image below.
            if (value == DependencyProperty.UnsetValue)
                return null;

            if (value is EnumTypeGraphique typeGraphique)
            {
                // The image depends only on the group, so two chart types in the same group always
                // share a pictogram.
                switch (typeGraphique.GetGroupeFromType())
                {
                    case EnumGroupeTypeGraphique.Barres:
                        return ResourceImagesVectorielles.DictionaryVectoriels["svg_graphe barres"];
                    case EnumGroupeTypeGraphique.Histogramme:
                        return ResourceImagesVectorielles.DictionaryVectoriels["svg_graphe barres"];
                    case EnumGroupeTypeGraphique.Colonnes:
                        return ResourceImagesVectorielles.DictionaryVectoriels["svg_graphe colonnes"];
                    case EnumGroupeTypeGraphique.CourbesZones:
                        return ResourceImagesVectorielles.DictionaryVectoriels["svg_graphe courbes_avec_zones"];
                    case EnumGroupeTypeGraphique.Secteurs:
                        return ResourceImagesVectorielles.DictionaryVectoriels["svg_graphe disques"];
                    case EnumGroupeTypeGraphique.MarketCaps:
                        return ResourceImagesVectorielles.DictionaryVectoriels["svg_graphe marketcaps"];
                    case EnumGroupeTypeGraphique.NuagesPoints:
                        return ResourceImagesVectorielles.DictionaryVectoriels["svg_graphe nuages_points"];
                    case EnumGroupeTypeGraphique.Radars:
                        return ResourceImagesVectorielles.DictionaryVectoriels["svg_graphe radars"];
                    case EnumGroupeTypeGraphique.JaugeClassique:
                        return ResourceImagesVectorielles.DictionaryVectoriels["svg_graphe jauge"];
                    case EnumGroupeTypeGraphique.Graphique3D:
                        return ResourceImagesVectorielles.DictionaryVectoriels["svg_graphe colonnes"];
                    case EnumGroupeTypeGraphique.Bulles:
                        return ResourceImagesVectorielles.DictionaryVectoriels["svg_graphe bulles"];
                    case EnumGroupeTypeGraphique.Surfaces:
                        return ResourceImagesVectorielles.DictionaryVectoriels["svg_graphe surfaces"];
                    // A new group added to EnumGroupeTypeGraphique needs a case here, or binding
                    // to it will throw.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // This is the fallback for null and non-enum values, and it matches the Barres image.
            return ResourceImagesVectorielles.DictionaryVectoriels["svg_graphe barres"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion
    }
}
