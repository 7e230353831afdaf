using System.Globalization;
using System.Text;

namespace MyCore.FW.Helper
{
    /// <summary>
    ///     Extensions et outils sur les chaînes.
    /// </summary>
    public static partial class StringHelper
    {
        #region Constante(s)
        public const string Pourcent = "%";
        #endregion

        #region Méthode(s)
        public static bool IsStringNullOrEmpty(this string valeur) => string.IsNullOrEmpty(valeur);

        public static bool IsStringNotNullOrEmpty(this string valeur) => !string.IsNullOrEmpty(valeur);

        public static bool IsNotNullAndNotEmpty(this string valeur) => !string.IsNullOrEmpty(valeur);

        /// <summary>
        ///     Remplace toutes les occurrences (comparaison ordinale par défaut) ; une chaîne nulle reste nulle.
        /// </summary>
        public static string Remplacer(this string texte, string ancienne, string nouvelle, StringComparison comparaison = StringComparison.Ordinal)
        {
            if (string.IsNullOrEmpty(texte) || string.IsNullOrEmpty(ancienne))
                return texte;
            return texte.Replace(ancienne, nouvelle ?? string.Empty, comparaison);
        }

        /// <summary>
        ///     Remplace la première occurrence seulement.
        /// </summary>
        public static string ReplaceOnce(string texte, string ancienne, string nouvelle, StringComparison comparaison)
        {
            int position = string.IsNullOrEmpty(texte) || string.IsNullOrEmpty(ancienne) ? -1 : texte.IndexOf(ancienne, comparaison);
            return position < 0 ? texte : texte.Substring(0, position) + nouvelle + texte.Substring(position + ancienne.Length);
        }

        /// <summary>
        ///     Remplace la dernière occurrence seulement.
        /// </summary>
        public static string ReplaceLastOnce(string texte, string ancienne, string nouvelle, StringComparison comparaison)
        {
            int position = string.IsNullOrEmpty(texte) || string.IsNullOrEmpty(ancienne) ? -1 : texte.LastIndexOf(ancienne, comparaison);
            return position < 0 ? texte : texte.Substring(0, position) + nouvelle + texte.Substring(position + ancienne.Length);
        }

        /// <summary>
        ///     Caractères refusés dans un nom de zone (nom défini d'un classeur).
        /// </summary>
        public static char[] CharacteresNomZoneInvalides() =>
            new[] { ' ', '!', '"', '#', '$', '%', '&', '\'', '(', ')', '*', '+', ',', '-', '/', ':', ';', '<', '=', '>', '?', '@', '[', ']', '^', '`', '{', '|', '}', '~' };

        /// <summary>
        ///     Nom de zone valide : chaque caractère refusé (<see cref="CharacteresNomZoneInvalides"/>) devient "_",
        ///     et un nom qui commence par un chiffre est préfixé par "_".
        /// </summary>
        public static string FormatNomZone(this string nom)
        {
            if (string.IsNullOrEmpty(nom))
                return nom;
            char[] invalides = CharacteresNomZoneInvalides();
            string resultat = new string(nom.Select(c => Array.IndexOf(invalides, c) >= 0 ? '_' : c).ToArray());
            return char.IsDigit(resultat[0]) ? "_" + resultat : resultat;
        }

        /// <summary>
        ///     Texte de l'objet, ou <paramref name="defaut"/> s'il est nul.
        /// </summary>
        public static string ToSecureString(this object valeur, string defaut = "") => valeur?.ToString() ?? defaut;

        public static string AjouterCrochet(this string texte) => "[" + texte + "]";

        public static string EnleverCrochet(this string texte)
        {
            if (DebuteEtFiniParCrochet(texte))
                return texte.Substring(1, texte.Length - 2);
            return texte;
        }

        public static bool DebuteEtFiniParCrochet(string texte) => texte != null && texte.Length >= 2 && texte[0] == '[' && texte[^1] == ']';

        public static string AjouterParenthese(this string texte) => "(" + texte + ")";

        public static string AjouterAccolade(this string texte) => "{" + texte + "}";

        public static string AjouterGuillemets(this string texte) => "\"" + texte + "\"";

        /// <summary>
        ///     Ôte les guillemets qui entourent le texte.
        /// </summary>
        public static string SupprimerGuillemets(this string texte)
        {
            if (texte != null && texte.Length >= 2 && texte[0] == '"' && texte[^1] == '"')
                return texte.Substring(1, texte.Length - 2);
            return texte;
        }

        /// <summary>
        ///     Préfixe "#" : il garde au texte persisté ses espaces de début et de fin.
        /// </summary>
        public static string AjouterDiese(this string texte) => texte == null ? null : "#" + texte;

        /// <summary>
        ///     Ôte le "#" ajouté par <see cref="AjouterDiese"/>.
        /// </summary>
        public static string OterDiese(this string texte)
        {
            if (!string.IsNullOrEmpty(texte) && texte[0] == '#')
                return texte.Substring(1);
            return texte;
        }

        /// <summary>
        ///     Entoure le texte de ses délimiteurs (ceux déjà présents ne sont pas doublés) ; avec
        ///     <paramref name="isParPartie"/>, chaque partie séparée par un point est délimitée ("a.b" donne "[a].[b]").
        /// </summary>
        public static string FormaterAvecDelimiteurs(this string texte, string delimiteurGauche = "\"", string delimiteurDroit = "\"", bool isParPartie = false)
        {
            if (texte == null)
                return null;
            if (isParPartie && texte.Contains('.'))
                return string.Join(".", texte.Split('.').Select(p => FormaterAvecDelimiteurs(p, delimiteurGauche, delimiteurDroit, false)));
            string sans = texte;
            if (!string.IsNullOrEmpty(delimiteurGauche) && sans.StartsWith(delimiteurGauche, StringComparison.Ordinal)
                && !string.IsNullOrEmpty(delimiteurDroit) && sans.EndsWith(delimiteurDroit, StringComparison.Ordinal)
                && sans.Length >= delimiteurGauche.Length + delimiteurDroit.Length)
                sans = sans.Substring(delimiteurGauche.Length, sans.Length - delimiteurGauche.Length - delimiteurDroit.Length);
            return delimiteurGauche + sans + delimiteurDroit;
        }

        public static string ReplaceNewLine(this string texte, string remplacement)
        {
            if (texte == null)
                return null;
            return texte.Replace("\r\n", remplacement).Replace("\n", remplacement).Replace("\r", remplacement);
        }

        public static string Repeter(this string texte, int nombre) => nombre <= 0 ? string.Empty : string.Concat(Enumerable.Repeat(texte, nombre));

        /// <summary>
        ///     Découpe le texte en morceaux d'au plus <paramref name="taille"/> caractères.
        /// </summary>
        public static IEnumerable<string> DecouperString(string texte, int taille)
        {
            if (string.IsNullOrEmpty(texte))
                yield break;
            for (int i = 0; i < texte.Length; i += taille)
                yield return texte.Substring(i, Math.Min(taille, texte.Length - i));
        }

        /// <summary>
        ///     Chaîne aléatoire de lettres et de chiffres.
        /// </summary>
        public static string GenererChaineAleatoire(int longueur)
        {
            const string caracteres = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            StringBuilder sb = new StringBuilder(longueur);
            for (int i = 0; i < longueur; i++)
                sb.Append(caracteres[Random.Shared.Next(caracteres.Length)]);
            return sb.ToString();
        }

        /// <summary>
        ///     Ôte les accents (é donne e).
        /// </summary>
        public static string RemplaceAccents(this string texte)
        {
            if (string.IsNullOrEmpty(texte))
                return texte;
            string decompose = texte.Normalize(NormalizationForm.FormD);
            StringBuilder sb = new StringBuilder(decompose.Length);
            foreach (char c in decompose)
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }

        public static string SetFirstCharToUpper(this string texte) => string.IsNullOrEmpty(texte) ? texte : char.ToUpper(texte[0]) + texte.Substring(1);

        public static string SetFirstCharToLower(this string texte) => string.IsNullOrEmpty(texte) ? texte : char.ToLower(texte[0]) + texte.Substring(1);

        public static bool IsInIgnoreCase(this string texte, params string[] valeurs) => IsInIgnoreCase(texte, (IEnumerable<string>)valeurs);

        public static bool IsInIgnoreCase(this string texte, IEnumerable<string> valeurs) => valeurs != null && valeurs.Contains(texte, StringComparer.OrdinalIgnoreCase);

        public static bool ContientChiffre(this string texte) => texte != null && texte.Any(char.IsDigit);

        public static bool IsContient2Points(this string texte) => texte != null && texte.Contains(':');

        /// <summary>
        ///     Position de la n-ième occurrence du caractère au niveau de parenthèses donné, à partir de
        ///     <paramref name="debut"/> ; avec <paramref name="isIgnorerGuillemets"/> ce qui est entre guillemets est sauté. -1 si absent.
        /// </summary>
        public static int PositionCaractere(this string texte, char caractere, int occurrence, int niveauParenthese, int debut, bool isIgnorerGuillemets)
        {
            if (texte == null)
                return -1;
            int niveau = 0, trouves = 0;
            bool isDansGuillemets = false;
            for (int i = Math.Max(0, debut); i < texte.Length; i++)
            {
                char c = texte[i];
                if (isIgnorerGuillemets && c == '"' && caractere != '"')
                {
                    isDansGuillemets = !isDansGuillemets;
                    continue;
                }
                if (isDansGuillemets)
                    continue;
                if (c == caractere && niveau == niveauParenthese && ++trouves == occurrence)
                    return i;
                if (c == '(')
                    niveau++;
                else if (c == ')')
                    niveau--;
            }
            return -1;
        }

        /// <summary>
        ///     Texte utilisable comme nom de fichier : "/" et "\" sont remplacés par <paramref name="remplacementSlash"/>,
        ///     ":" par <paramref name="remplacementDeuxPoints"/>, les autres caractères interdits par
        ///     <paramref name="remplacementAutre"/> (ôtés s'il est nul).
        /// </summary>
        public static string ToNomBonPourFichier(this string texte, char remplacementSlash = '_', char remplacementDeuxPoints = '_', char? remplacementAutre = '_')
        {
            if (texte == null)
                return null;
            char[] interdits = Path.GetInvalidFileNameChars().Concat(new[] { '<', '>', '"', '|', '?', '*' }).ToArray();
            StringBuilder sb = new StringBuilder(texte.Length);
            foreach (char c in texte)
            {
                if (c == '/' || c == '\\')
                    sb.Append(remplacementSlash);
                else if (c == ':')
                    sb.Append(remplacementDeuxPoints);
                else if (Array.IndexOf(interdits, c) >= 0 || char.IsControl(c))
                {
                    if (remplacementAutre.HasValue)
                        sb.Append(remplacementAutre.Value);
                }
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        ///     Date et heure utilisables dans un nom de fichier ("2024-01-31 10-20-30").
        /// </summary>
        public static string ToNomBonPourFichier(this DateTime date, char separateurDate = '-', char separateurHeure = '-', char? separateurDateHeure = null)
        {
            char entre = separateurDateHeure ?? ' ';
            return date.ToString($"yyyy'{separateurDate}'MM'{separateurDate}'dd'{entre}'HH'{separateurHeure}'mm'{separateurHeure}'ss", CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
