using System;
using System.Collections.Generic;
using GalroVik.RUI.VueModele.RibbonVueModele;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.RUI.VueModele.Ribbon
{
    /// <summary>
    /// The chart-type gallery of the chart settings (used by ProprieteGraphiqueVM): one category
    /// per chart family, 3D types included, labelled by the family's title, which each family gallery looks up.
    /// </summary>
    internal static class GalleryTypeGraphiqueHelper
    {
        /// <summary>The chart families in the order the settings show them: each family's title and its types (3D ones on demand).</summary>
        internal static readonly (string Titre, Func<bool, IEnumerable<EnumTypeGraphique>> Types)[] Familles =
        {
            (EnumTypeGraphiqueHelper.HistogrammesTitle, EnumTypeGraphiqueHelper.GetHistogrammes),
            (EnumTypeGraphiqueHelper.BarresTitle, EnumTypeGraphiqueHelper.GetBarres),
            (EnumTypeGraphiqueHelper.CourbesTitle, EnumTypeGraphiqueHelper.GetCourbes),
            (EnumTypeGraphiqueHelper.SecteursTitle, EnumTypeGraphiqueHelper.GetSecteurs),
            (EnumTypeGraphiqueHelper.AnneauxTitle, EnumTypeGraphiqueHelper.GetAnneaux),
            (EnumTypeGraphiqueHelper.AiresTitle, EnumTypeGraphiqueHelper.GetAires),
            (EnumTypeGraphiqueHelper.NuageDePointsTitle, EnumTypeGraphiqueHelper.GetNuageDePoints),
            (EnumTypeGraphiqueHelper.BoursiersTitle, EnumTypeGraphiqueHelper.GetBoursiers),
            (EnumTypeGraphiqueHelper.SurfacesTitle, EnumTypeGraphiqueHelper.GetSurface),
            (EnumTypeGraphiqueHelper.BullesTitle, EnumTypeGraphiqueHelper.GetBulles),
            (EnumTypeGraphiqueHelper.RadarTitle, EnumTypeGraphiqueHelper.GetRadars),
        };

        internal static void FillTypeGraphique(this GalleryData<EnumTypeGraphique> gallery)
        {
            foreach (var (titre, types) in Familles)
            {
                var categorie = new GalleryCategoryData<EnumTypeGraphique> { Label = titre };
                foreach (EnumTypeGraphique type in types(true))
                    categorie.GalleryItemDataCollection.Add(type);
                gallery.CategoryDataCollection.Add(categorie);
            }
        }

        internal static bool IsAttributeSame(this GalleryCategoryData<EnumTypeGraphique> categorie, string titre) => categorie.Label == titre;
    }
}
