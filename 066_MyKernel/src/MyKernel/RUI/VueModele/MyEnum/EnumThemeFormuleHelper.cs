using MyKernel.BI.Execution.Formule;
using System.Collections;

namespace MyKernel.RUI.VueModele.MyEnum
{
    /// <summary>
    /// Helper sur les formules
    /// </summary>
    public static class EnumThemeFormuleHelper
    {
        /// <summary>
        /// Permet d'enumerer les différents thèmes de formules disponibles
        /// </summary>
        /// <returns>Retourne l'énumérateur sur les thèmes</returns>
        public static IEnumerable<EnumThemeFormule> EnumererThemesFormules()
        {
            // Standard themes keep their order and come first; the two zone themes are only in the
            // full list.
            foreach (var item in GetThemesStandard())
            {
                yield return item;
            }
            yield return EnumThemeFormule.Zones;
            yield return EnumThemeFormule.ZonesDuClasseur;
        }

        /// <summary>
        /// Obtention des thèmes standards
        /// </summary>
        /// <returns>Retourne l'énumérateur sur les thèmes standards</returns>
        public static IEnumerable<EnumThemeFormule> GetThemesStandard()
        {
            // Display order follows this sequence, with "Toutes" always first.
            yield return EnumThemeFormule.Toutes;
            yield return EnumThemeFormule.Texte;
            yield return EnumThemeFormule.Mathematiques;
            yield return EnumThemeFormule.Date;
            yield return EnumThemeFormule.Heure;
            yield return EnumThemeFormule.Logique;
            yield return EnumThemeFormule.Variable;
            yield return EnumThemeFormule.Divers;
            yield return EnumThemeFormule.Sql;
            yield return EnumThemeFormule.Excel;
            yield return EnumThemeFormule.Attribut;
            yield return EnumThemeFormule.Geographie;
        }
    }
}
