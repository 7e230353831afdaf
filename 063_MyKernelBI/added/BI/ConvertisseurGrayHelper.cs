using System;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace MyKernel.BI.BI.Helper
{
    /// <summary>
    /// Convertit les valeurs de l'ancien format (Gray) : couleurs entières (octets bleu, vert, rouge) et noms
    /// d'énumération précédés d'un préfixe en minuscules.
    /// </summary>
    public static partial class ConvertisseurGrayHelper
    {
        public static Color ConvertColorGrey(string valeur)
        {
            int couleur = int.Parse(valeur, CultureInfo.InvariantCulture);
            return Color.FromArgb(couleur & 0xFF, (couleur >> 8) & 0xFF, (couleur >> 16) & 0xFF);
        }

        /// <summary>
        /// Le nom de la valeur sans son préfixe en minuscules ("agSomme" donne "Somme") ; inchangé sans préfixe.
        /// </summary>
        public static string ConvertStringEnum(string valeur)
        {
            if (string.IsNullOrEmpty(valeur) || !char.IsLower(valeur[0]))
            {
                return valeur;
            }
            int debut = valeur.TakeWhile(char.IsLower).Count();
            return debut < valeur.Length ? valeur.Substring(debut) : valeur;
        }
    }
}
