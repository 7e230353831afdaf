namespace MyFile.Data.Helper
{
    /// <summary>
    ///     Chemins de fichiers et de dossiers.
    /// </summary>
    public static partial class PathHelper
    {
        #region Constante(s)
        public const string BackSlash = "\\";
        public const string Slash = "/";
        /// <summary>Forme d'un séparateur "\" dans les noms d'entrée d'un fichier modèle (une archive zip : "/", la forme que DotNetZip garde).</summary>
        public const string BackSlashCorrespondanceModelFile = "/";
        /// <summary>Forme d'un séparateur "/" dans les noms d'entrée d'un fichier modèle.</summary>
        public const string SlashCorrespondanceModelFile = "/";
        public const string DoubleSlashCorrespondanceModelFile = "//";
        public const string MyModuleExtensionWithoutDot = "mymodule";
        public const string MyModuleExtension = "." + MyModuleExtensionWithoutDot;
        #endregion

        #region Méthode(s)
        /// <summary>
        ///     Combine les morceaux d'un chemin ; les morceaux vides ou nuls sont ignorés.
        /// </summary>
        public static string Combiner(params string[] morceaux)
        {
            if (morceaux == null || morceaux.Length == 0)
                return string.Empty;
            string[] nonVides = morceaux.Where(m => !string.IsNullOrEmpty(m)).ToArray();
            return nonVides.Length == 0 ? string.Empty : Path.Combine(nonVides);
        }

        /// <summary>
        ///     Combine le chemin et crée le dossier s'il n'existe pas.
        /// </summary>
        public static string CombinerEtCreer(params string[] morceaux)
        {
            string chemin = Combiner(morceaux);
            DirectoryHelper.CreerDossier(chemin);
            return chemin;
        }

        /// <summary>
        ///     Remplace les séparateurs "\" et "/" par le séparateur du système.
        /// </summary>
        public static string ChangerSeparateurs(string chemin)
        {
            if (string.IsNullOrEmpty(chemin))
                return chemin;
            return chemin.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        }

        public static char GetSeparateurDossier() => Path.DirectorySeparatorChar;

        public static char GetSeparateurDossierAlt() => Path.AltDirectorySeparatorChar;

        public static char[] GetInvalidFileNameChars() => Path.GetInvalidFileNameChars();

        public static char[] GetInvalidPathChars() => Path.GetInvalidPathChars();

        /// <summary>
        ///     Un chemin absolu commence par une racine (lecteur, "\\serveur" ou "/").
        /// </summary>
        public static bool IsCheminAbsolu(this string chemin)
        {
            if (string.IsNullOrWhiteSpace(chemin))
                return false;
            if (chemin.Length >= 2 && chemin[1] == ':' && char.IsLetter(chemin[0]))
                return true;
            if (chemin.StartsWith(@"\\", StringComparison.Ordinal))
                return true;
            return Path.IsPathRooted(chemin) && Path.IsPathFullyQualified(ChangerSeparateurs(chemin));
        }

        /// <summary>
        ///     Nom du fichier d'un chemin, avec ou sans son extension.
        /// </summary>
        public static string GetNomFichier(this string chemin, bool avecExtension = true)
        {
            if (chemin == null)
                return null;
            string normalise = ChangerSeparateurs(chemin);
            return avecExtension ? Path.GetFileName(normalise) : Path.GetFileNameWithoutExtension(normalise);
        }

        /// <summary>
        ///     Dossier qui contient le fichier ou le dossier du chemin.
        /// </summary>
        public static string GetNomDossier(string chemin)
        {
            if (string.IsNullOrEmpty(chemin))
                return chemin;
            return Path.GetDirectoryName(ChangerSeparateurs(chemin));
        }

        /// <summary>
        ///     Extension du fichier, point compris (".xlsx"), ou chaîne vide.
        /// </summary>
        public static string GetExtension(this string chemin)
        {
            if (chemin == null)
                return null;
            return Path.GetExtension(ChangerSeparateurs(chemin));
        }

        public static bool HasExtension(string chemin) => chemin != null && Path.HasExtension(chemin);

        public static string ChangerExtension(string chemin, string extension) => Path.ChangeExtension(chemin, extension);

        public static string GetCheminRoot(string chemin) => Path.GetPathRoot(chemin);

        /// <summary>
        ///     Dossier temporaire de l'utilisateur.
        /// </summary>
        public static string GetDossierTemporaire() => Path.GetTempPath();

        /// <summary>
        ///     Chemin d'un nouveau fichier temporaire vide (dans <paramref name="dossier"/> s'il est renseigné).
        /// </summary>
        public static string GetNomFichierTemporaire(string dossier = null)
        {
            if (string.IsNullOrEmpty(dossier))
                return Path.GetTempFileName();
            DirectoryHelper.CreerDossier(dossier);
            string chemin = Combiner(dossier, Path.GetRandomFileName());
            using (File.Create(chemin)) { }
            return chemin;
        }

        /// <summary>
        ///     Ajoute un suffixe au nom du fichier, avant son extension : "a.txt" + "x" donne "a-x.txt".
        /// </summary>
        public static string SuffixerNomFichier(string chemin, string suffixe, char separateur)
        {
            string dossier = GetNomDossier(chemin);
            string nom = Path.GetFileNameWithoutExtension(chemin) + separateur + suffixe + Path.GetExtension(chemin);
            return string.IsNullOrEmpty(dossier) ? nom : Combiner(dossier, nom);
        }
        #endregion
    }
}
