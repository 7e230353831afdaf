using System.Text;

namespace MyFile.Data.Helper
{
    /// <summary>
    ///     Opérations sur les fichiers.
    /// </summary>
    public static partial class FileHelper
    {
        #region Champ(s)
        private static Action<string> _publierInformation;
        #endregion

        #region Propriété(s)
        /// <summary>
        ///     Noms de fichiers réservés par Windows, refusés quelle que soit la casse.
        /// </summary>
        public static readonly string[] ListNomFichiersInterdits =
        {
            "CON", "PRN", "AUX", "NUL",
            "COM1", "COM2", "COM3", "COM4", "COM5", "COM6", "COM7", "COM8", "COM9",
            "LPT1", "LPT2", "LPT3", "LPT4", "LPT5", "LPT6", "LPT7", "LPT8", "LPT9"
        };

        public static bool IsInitialized => _publierInformation != null;
        #endregion

        #region Méthode(s)
        /// <summary>
        ///     Donne la méthode qui publie les messages d'information sur les fichiers.
        /// </summary>
        public static void Initialiser(Action<string> publierInformation)
        {
            _publierInformation = publierInformation;
        }

        public static bool IsFichierExiste(this string chemin) => !string.IsNullOrEmpty(chemin) && File.Exists(chemin);

        /// <summary>
        ///     Supprime le fichier s'il existe.
        /// </summary>
        public static void SupprimerFichier(this string chemin)
        {
            if (IsFichierExiste(chemin))
            {
                File.SetAttributes(chemin, FileAttributes.Normal);
                File.Delete(chemin);
            }
        }

        /// <summary>
        ///     Copie le fichier ; le dossier de destination est créé au besoin.
        /// </summary>
        public static void CopierFichier(string source, string destination, bool isEcraser)
        {
            DirectoryHelper.CreerDossier(Path.GetDirectoryName(destination));
            File.Copy(source, destination, isEcraser);
        }

        /// <summary>
        ///     Déplace le fichier en remplaçant la destination si elle existe ; le dossier de destination est créé au besoin.
        /// </summary>
        public static void DeplacerFichier(string source, string destination)
        {
            DirectoryHelper.CreerDossier(Path.GetDirectoryName(destination));
            File.Move(source, destination, true);
        }

        /// <summary>
        ///     Crée (ou vide) le fichier et l'ouvre en écriture.
        /// </summary>
        public static Stream CreerFichier(string chemin)
        {
            DirectoryHelper.CreerDossier(Path.GetDirectoryName(chemin));
            return new FileStream(chemin, FileMode.Create, FileAccess.Write, FileShare.None);
        }

        /// <summary>
        ///     Ouvre le fichier pour l'enregistrer : il est créé ou remplacé.
        /// </summary>
        public static Stream OuvrirFichierPourEnregistrer(string chemin) => CreerFichier(chemin);

        /// <summary>
        ///     Ouvre le fichier en écriture, remplacé s'il existe.
        /// </summary>
        public static Stream OuvrirFichierEcriture(string chemin) => CreerFichier(chemin);

        /// <summary>
        ///     Ouvre un fichier existant en lecture (partagé en lecture et écriture).
        /// </summary>
        public static Stream OuvrirFichierLecture(string chemin) => new FileStream(chemin, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

        /// <summary>
        ///     Ouvre un fichier existant en lecture.
        /// </summary>
        public static Stream OuvrirFichier(string chemin) => OuvrirFichierLecture(chemin);

        /// <summary>
        ///     Ouvre le fichier en lecture et écriture ; il est créé s'il n'existe pas.
        /// </summary>
        public static Stream OuvrirFichierOrCreate(string chemin)
        {
            DirectoryHelper.CreerDossier(Path.GetDirectoryName(chemin));
            return new FileStream(chemin, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
        }

        /// <summary>
        ///     Ouvre le fichier pour écrire à sa fin ; il est créé s'il n'existe pas.
        /// </summary>
        public static Stream OuvrirFichierAppend(string chemin)
        {
            DirectoryHelper.CreerDossier(Path.GetDirectoryName(chemin));
            return new FileStream(chemin, FileMode.Append, FileAccess.Write, FileShare.Read);
        }

        /// <summary>
        ///     Lit les lignes du fichier : (false, vide) si le fichier n'existe pas.
        /// </summary>
        public static (bool, IEnumerable<string>) LireLigne(string chemin, Encoding encodage)
        {
            if (!IsFichierExiste(chemin))
                return (false, Enumerable.Empty<string>());
            return (true, File.ReadAllLines(chemin, encodage ?? Encoding.UTF8));
        }

        /// <summary>
        ///     Contenu texte du fichier.
        /// </summary>
        public static string LireContenuFichier(string chemin) => File.ReadAllText(chemin);

        /// <summary>
        ///     Nom de fichier sans caractère interdit (remplacé par "_") ni nom réservé ; <paramref name="nomParDefaut"/> si le nom est vide.
        /// </summary>
        public static string GetValidFileName(string nom, string nomParDefaut)
        {
            if (string.IsNullOrWhiteSpace(nom))
                nom = nomParDefaut ?? string.Empty;
            char[] interdits = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
            StringBuilder sb = new StringBuilder(nom.Length);
            foreach (char c in nom)
                sb.Append(Array.IndexOf(interdits, c) >= 0 ? '_' : c);
            string resultat = sb.ToString().Trim();
            if (ListNomFichiersInterdits.Contains(resultat, StringComparer.OrdinalIgnoreCase))
                resultat = "_" + resultat;
            return resultat;
        }
        #endregion
    }
}
