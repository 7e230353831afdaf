using MyCore.FW.Helper;
using MyKernel.BI.BI.Helper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MyKernel.BI.BI.Classe
{
    public static class GenerateurNomSQL
    {
        /// <summary>
        /// Genere un nom de table en MAJUSCULE avec "_" à la place des espaces
        /// Ne contient pas de mot clé SQL
        /// Ne contient pas d'accent
        /// Ne dépasse pas tailleMax caractères (-1 : pas de limite)
        /// </summary>
        public static string GenererNomSQL(string defaut, List<String> nomsUtilised, int tailleMax)
        {
            string retour = defaut;

            if (!string.IsNullOrEmpty(retour))
            {
                retour = NormalizeIdentifier(retour);
                // The name is cut before any suffix is added; NomUnique shortens it again to make
                // room for the number.
                if (tailleMax != -1 && retour.Length > tailleMax) retour = retour.Substring(0, tailleMax);
            }

            // Keywords are checked before the used names, and each pass appends its own suffix to
            // the result of the previous one.
            retour = NomUnique(retour, MotCleSQLHelper.GetMotsCleSQL().ToList(), tailleMax);
            retour = NomUnique(retour, nomsUtilised, tailleMax);
            return retour;
        }

        internal static string NormalizeIdentifier(string source)
        {
            string retour = source;

            retour = StringHelper.RemplaceAccents(retour);
            retour = retour.ToUpper();
            retour = NormalizeIdentifier(retour, '_');

            // The first character is overwritten, not prefixed, so "1ER" becomes "CER" and the
            // length is kept.
            if (retour[0] >= '0' && retour[0] <= '9' || retour[0] == '_')
            {
                retour = "C" + retour.Substring(1);
            }
            return retour;
        }

        /// <summary>
        /// Remplace tout ce qui n'est pas une lettre ou un chiffre par le caractère donné
        /// </summary>
        private static string NormalizeIdentifier(string source, Char by)
        {
            var retour = source;

            for (var i = 0; i < retour.Length; i++)
            {
                if (!((retour[i] >= 'A' && retour[i] <= 'Z')
                    || (retour[i] >= 'a' && retour[i] <= 'z')
                    || (retour[i] >= '0' && retour[i] <= '9'))
                    || retour[i] == ' ')
                {
                    // Replace swaps every occurrence of this character at once, and the length
                    // never changes, so the index stays valid and later copies are already
                    // handled.
                    retour = retour.Replace(retour[i], by);
                }
            }
            return retour;
        }

        /// <summary>
        /// Transforme un nom pour ajouter un numéro en suffixe si nécessaire
        /// JL => JL
        /// JL existe déja => JL2
        /// JL2 existe déjà => JL3
        /// </summary>
        public static string NomUnique(string nomParDefaut, List<string> nomsUtilised, int tailleMax)
        {
            var num = 0;
            string nomUnique;
            while (true)
            {
                num++;
                nomUnique = nomParDefaut;
                // The first try has no suffix, so the first added number is 2.
                if (1 != num) { nomUnique += num.ToString(); }
                var col = nomsUtilised.FirstOrDefault(c => c == nomUnique);
                if (col == null)
                {
                    if (tailleMax != -1 && nomUnique.Length > tailleMax)
                    {
                        var taille = num.ToString(CultureInfo.InvariantCulture).Length;
                        // Keeps tailleMax - digits characters of the base, then appends the
                        // number. With tailleMax 10 and num 12, that is 8 + 2 = 10 characters.
                        nomUnique = nomParDefaut.Substring(0, tailleMax - taille) + num.ToString();
                    }
                    // The shortened name can itself be taken, so it is checked again before being
                    // accepted.
                    if (!nomsUtilised.Contains(nomUnique))
                        break;
                }
            }
            return nomUnique;
        }
    }
}
