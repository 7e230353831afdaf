using System;
using System.Collections.Generic;
using System.Linq;

namespace MyTableur.FW.FW.MyEnum
{
    /// <summary>
    /// Règles sur les types de graphique (its callers are in 030 and in the Builder's chart gallery and type image).
    /// </summary>
    public static partial class EnumTypeGraphiqueHelper
    {
        /// <summary>
        /// Vrai pour les variantes en relief (Pie3D, Barre3DReel, Camembert3DExplose, ...).
        /// </summary>
        public static bool IsTypeEn3D(this EnumTypeGraphique type) => type.ToString().Contains("3D");

        // The titles of the gallery's families: each family's category carries its title.
        public const string HistogrammesTitle = nameof(HistogrammesTitle);
        public const string BarresTitle = nameof(BarresTitle);
        public const string CourbesTitle = nameof(CourbesTitle);
        public const string SecteursTitle = nameof(SecteursTitle);
        public const string AnneauxTitle = nameof(AnneauxTitle);
        public const string AiresTitle = nameof(AiresTitle);
        public const string NuageDePointsTitle = nameof(NuageDePointsTitle);
        public const string BoursiersTitle = nameof(BoursiersTitle);
        public const string SurfacesTitle = nameof(SurfacesTitle);
        public const string BullesTitle = nameof(BullesTitle);
        public const string RadarTitle = nameof(RadarTitle);

        /// <summary>
        /// The types of a family, in the enum's order: the members named by one of the prefixes; the relief variants only
        /// when <paramref name="avec3D"/> is set.
        /// </summary>
        private static IEnumerable<EnumTypeGraphique> Famille(bool avec3D, params string[] prefixes) =>
            Enum.GetValues<EnumTypeGraphique>().Distinct()
                .Where(t => prefixes.Any(p => t.ToString().StartsWith(p, StringComparison.Ordinal)) && (avec3D || !t.IsTypeEn3D()));

        public static IEnumerable<EnumTypeGraphique> GetHistogrammes(bool avec3D) => Famille(avec3D, "Histogramme");
        public static IEnumerable<EnumTypeGraphique> GetBarres(bool avec3D) =>
            Famille(avec3D, "Barre").Where(t => t != EnumTypeGraphique.BarreVerticale && t != EnumTypeGraphique.BarreHorizontale);
        public static IEnumerable<EnumTypeGraphique> GetCourbes(bool avec3D) => Famille(avec3D, "Courbe");
        public static IEnumerable<EnumTypeGraphique> GetSecteurs(bool avec3D) => Famille(avec3D, "Camembert", "Pie", "SemiPie", "SemiCirque");
        public static IEnumerable<EnumTypeGraphique> GetAnneaux(bool avec3D) => Famille(avec3D, "Anneau", "Donut", "SemiDonut");
        public static IEnumerable<EnumTypeGraphique> GetAires(bool avec3D) => Famille(avec3D, "Aire");
        public static IEnumerable<EnumTypeGraphique> GetNuageDePoints(bool avec3D) => Famille(avec3D, "Brochette");
        public static IEnumerable<EnumTypeGraphique> GetBoursiers(bool avec3D) => Famille(avec3D, "Stocked");
        public static IEnumerable<EnumTypeGraphique> GetSurface(bool avec3D) => Famille(avec3D, "Square");
        public static IEnumerable<EnumTypeGraphique> GetBulles(bool avec3D) => Famille(avec3D, "Bulle");
        public static IEnumerable<EnumTypeGraphique> GetRadars(bool avec3D) => Famille(avec3D, "Radar");

        /// <summary>
        /// The group whose image a type shows; every type falls in one group.
        /// </summary>
        public static EnumGroupeTypeGraphique GetGroupeFromType(this EnumTypeGraphique type)
        {
            if (type is EnumTypeGraphique.Jauge or EnumTypeGraphique.BarreVerticale or EnumTypeGraphique.BarreHorizontale)
                return EnumGroupeTypeGraphique.JaugeClassique;
            if (GetBarres(false).Contains(type)) return EnumGroupeTypeGraphique.Barres;
            if (GetHistogrammes(false).Contains(type)) return EnumGroupeTypeGraphique.Histogramme;
            if (GetCourbes(true).Contains(type) || GetAires(true).Contains(type)) return EnumGroupeTypeGraphique.CourbesZones;
            if (GetSecteurs(true).Contains(type) || GetAnneaux(true).Contains(type)) return EnumGroupeTypeGraphique.Secteurs;
            if (GetBoursiers(true).Contains(type)) return EnumGroupeTypeGraphique.MarketCaps;
            if (GetNuageDePoints(true).Contains(type)) return EnumGroupeTypeGraphique.NuagesPoints;
            if (GetRadars(true).Contains(type)) return EnumGroupeTypeGraphique.Radars;
            if (GetBulles(true).Contains(type)) return EnumGroupeTypeGraphique.Bulles;
            if (GetSurface(true).Contains(type)) return EnumGroupeTypeGraphique.Surfaces;
            if (type.IsTypeEn3D()) return EnumGroupeTypeGraphique.Graphique3D;
            return EnumGroupeTypeGraphique.Colonnes;
        }
    }

    /// <summary>
    /// Famille de types de graphique qui partagent une image.
    /// </summary>
    public enum EnumGroupeTypeGraphique
    {
        Barres,
        Histogramme,
        Colonnes,
        CourbesZones,
        Secteurs,
        MarketCaps,
        NuagesPoints,
        Radars,
        JaugeClassique,
        Graphique3D,
        Bulles,
        Surfaces
    }
}
