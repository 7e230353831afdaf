using System;
using System.Globalization;

namespace MyKernel.BI.BI.Classe;

public readonly partial struct LogHistoriqueLancement
{
    /// <summary> Gets NomObjet.</summary>
    public string NomObjet => mNomObjet;

    /// <summary> Date et heure de début du lancement (converties).</summary>
    public DateTime ETLStartDateTime => mStartDateTimeConverted;

    private static partial class DateParser
    {
        /// <summary>
        /// Convertit la date, suivie de l'heure quand elle est donnée, dans la culture du journal ; une valeur illisible
        /// donne DateTime.MinValue. Les conversions sont mémoïsées.
        /// </summary>
        internal static DateTime GetDateTime(string date, string heure)
        {
            lock (SyncRoot)
            {
                return MemoizedParse((date, heure));
            }
        }

        private static DateTime ParseDateTime((string date, string heure) valeur)
        {
            string texte = valeur.heure == null ? valeur.date : valeur.date + " " + valeur.heure;
            return DateTime.TryParse(texte, Culture, DateTimeStyles.None, out DateTime resultat) ? resultat : DateTime.MinValue;
        }
    }
}
