/*
 * Maps a period value to its translated label and converts a count of that period into a TimeSpan.
 * GetPeriodesJour yields Seconde, Minute, Heure and Jour, which are exactly the periods
 * GetTimeFromPeriod can convert. GetLibelle also labels Mois and Annee. Any period a method does
 * not handle throws ArgumentOutOfRangeException carrying the offending value.
 */
using MyTranslation.FW;
using System;
using System.Collections;
using System.Collections.Generic;

namespace GalroVik.FW.Helper
{
    /// <summary>
    /// Helper gérant les périodes concernant les années, mois et jour
    /// </summary>
    public static class AnMoisJourHelper
    {
        /// <summary>
        /// Permet de lister les périodes allant de la seconde au jour
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<EnumPeriode> GetPeriodesJour()
        {
            // The iterator is lazy and yields periods from smallest to largest, so callers get
            // them in ascending order.
            yield return EnumPeriode.Seconde;
            yield return EnumPeriode.Minute;
            yield return EnumPeriode.Heure;
            yield return EnumPeriode.Jour;
        }

        /// <summary>
        /// Retourne le libellé traduit de la période
        /// </summary>
        public static string GetLibelle(this EnumPeriode periode)
        {
            // Mois and Annee take different resource strings from the four periods above them.
            string libelle;
            switch (periode)
            {
                case EnumPeriode.Seconde:
                    libelle = Traduction.rs_SecondesParentheses;
                    break;
                case EnumPeriode.Minute:
                    libelle = Traduction.rs_MinutesParentheses;
                    break;
                case EnumPeriode.Heure:
                    libelle = Traduction.rs_HeuresParentheses;
                    break;
                case EnumPeriode.Jour:
                    libelle = Traduction.rs_JoursParentheses;
                    break;
                case EnumPeriode.Mois:
                    libelle = Traduction.rs_Mois;
                    break;
                case EnumPeriode.Annee:
                    libelle = Traduction.rs_Annee;
                    break;
                default:
                    // Throwing here means an enum value added later fails loudly instead of
                    // returning a null label.
                    throw new ArgumentOutOfRangeException(nameof(periode), periode, string.Format("Période non gérée : {0}", periode));
            }

            return libelle;
        }

        /// <summary>
        /// Convertit une durée exprimée dans la période en TimeSpan
        /// </summary>
        public static TimeSpan GetTimeFromPeriod(this EnumPeriode periode, int time)
        {
            // A Mois or Annee value is rejected here because those periods have no fixed length in
            // a TimeSpan.
            try
            {
                TimeSpan duree;
                switch (periode)
                {
                    case EnumPeriode.Seconde:
                        // For example, Seconde with 90 gives 00:01:30, and Heure with 3 gives
                        // 03:00:00.
                        duree = TimeSpan.FromSeconds(time);
                        break;
                    case EnumPeriode.Minute:
                        duree = TimeSpan.FromMinutes(time);
                        break;
                    case EnumPeriode.Heure:
                        duree = TimeSpan.FromHours(time);
                        break;
                    case EnumPeriode.Jour:
                        duree = TimeSpan.FromDays(time);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(periode), periode, string.Format("Période non gérée : {0}", periode));
                }

                return duree;
            }
            catch (ArgumentOutOfRangeException)
            {
                // The rethrow keeps an unhandled period visible to the caller rather than turning
                // it into a zero duration.
                throw;
            }
            catch (Exception)
            {
                // Any other exception raised while building the TimeSpan ends in a zero duration
                // instead of propagating.
                return TimeSpan.Zero;
            }
        }
    }
}
