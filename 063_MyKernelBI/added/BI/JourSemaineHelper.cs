using System;
using System.Collections.Generic;
using System.Globalization;

namespace GalroVik.FW.Helper
{
    /// <summary>
    /// Les jours de la semaine, du lundi au dimanche, et leur libellé dans la culture courante.
    /// </summary>
    public static class JourSemaineHelper
    {
        public static string GetLibelle(DayOfWeek jour) => CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(jour);

        /// <summary>
        /// Le libellé commençant par une majuscule (listes de jours des fréquences).
        /// </summary>
        public static string GetLibelleMaj(DayOfWeek jour)
        {
            string libelle = GetLibelle(jour);
            return string.IsNullOrEmpty(libelle) ? libelle : char.ToUpper(libelle[0], CultureInfo.CurrentCulture) + libelle.Substring(1);
        }

        /// <summary>
        /// La première lettre du libellé (cases à cocher des jours d'une programmation).
        /// </summary>
        public static string GetInitiale(DayOfWeek jour) => GetLibelleMaj(jour).Substring(0, 1);

        public static IEnumerable<DayOfWeek> GetJours()
        {
            for (int i = 1; i <= 7; i++)
            {
                yield return (DayOfWeek)(i % 7);
            }
        }
    }
}
