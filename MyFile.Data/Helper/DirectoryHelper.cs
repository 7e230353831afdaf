namespace MyFile.Data.Helper
{
    /// <summary>
    ///     Opérations sur les dossiers.
    /// </summary>
    public static partial class DirectoryHelper
    {
        public static bool IsDossierExiste(this string chemin) => !string.IsNullOrEmpty(chemin) && Directory.Exists(chemin);

        /// <summary>
        ///     Crée le dossier (et ses parents) s'il n'existe pas.
        /// </summary>
        public static void CreerDossier(string chemin)
        {
            if (!string.IsNullOrEmpty(chemin) && !Directory.Exists(chemin))
                Directory.CreateDirectory(chemin);
        }

        /// <summary>
        ///     Crée le dossier et le marque caché.
        /// </summary>
        public static void CreerDossierMasqued(string chemin)
        {
            CreerDossier(chemin);
            if (string.IsNullOrEmpty(chemin))
                return;
            DirectoryInfo info = new DirectoryInfo(chemin);
            info.Attributes |= FileAttributes.Hidden;
        }

        /// <summary>
        ///     Supprime le dossier s'il existe.
        /// </summary>
        public static void SupprimerDossier(string chemin, bool isRecursif = true)
        {
            if (IsDossierExiste(chemin))
                Directory.Delete(chemin, isRecursif);
        }

        /// <summary>
        ///     Déplace le dossier ; la destination ne doit pas exister.
        /// </summary>
        public static void DeplacerDossier(string source, string destination)
        {
            string parent = Path.GetDirectoryName(destination.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            CreerDossier(parent);
            Directory.Move(source, destination);
        }

        /// <summary>
        ///     Copie le dossier source, ses fichiers et ses sous-dossiers, dans la destination (fichiers existants remplacés).
        /// </summary>
        public static void CopieDossierRecursif(string source, string destination)
        {
            CreerDossier(destination);
            foreach (string fichier in Directory.EnumerateFiles(source))
                File.Copy(fichier, Path.Combine(destination, Path.GetFileName(fichier)), true);
            foreach (string dossier in Directory.EnumerateDirectories(source))
                CopieDossierRecursif(dossier, Path.Combine(destination, Path.GetFileName(dossier)));
        }

        /// <summary>
        ///     Fichiers du dossier (et des sous-dossiers si <paramref name="isRecursif"/>), filtrés par masque ("*.xml").
        /// </summary>
        public static IEnumerable<string> EnumererFichiers(string chemin, bool isRecursif, string masque = null)
        {
            if (!IsDossierExiste(chemin))
                return Enumerable.Empty<string>();
            return Directory.EnumerateFiles(chemin, string.IsNullOrEmpty(masque) ? "*" : masque,
                isRecursif ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        ///     Sous-dossiers du dossier (et leurs sous-dossiers si <paramref name="isRecursif"/>), filtrés par masque.
        /// </summary>
        public static IEnumerable<string> EnumererDossiers(string chemin, bool isRecursif, string masque = null)
        {
            if (!IsDossierExiste(chemin))
                return Enumerable.Empty<string>();
            return Directory.EnumerateDirectories(chemin, string.IsNullOrEmpty(masque) ? "*" : masque,
                isRecursif ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        ///     Nom du dossier désigné par le chemin (dernier morceau, séparateur final ignoré).
        /// </summary>
        public static string GetNomDossier(string chemin)
        {
            if (string.IsNullOrEmpty(chemin))
                return chemin;
            return Path.GetFileName(Sans(chemin));
        }

        /// <summary>
        ///     Chemin complet du dossier parent (séparateur final ignoré).
        /// </summary>
        public static string GetNomCompletDossierParent(string chemin)
        {
            if (string.IsNullOrEmpty(chemin))
                return null;
            return Path.GetDirectoryName(Sans(chemin));
        }

        public static string GetCheminCompletParent(string chemin) => GetNomCompletDossierParent(chemin);

        /// <summary>
        ///     Nom (court) du dossier parent.
        /// </summary>
        public static string GetNomDossierParent(string chemin)
        {
            string parent = GetNomCompletDossierParent(chemin);
            return parent == null ? null : Path.GetFileName(parent);
        }

        private static string Sans(string chemin)
        {
            string normalise = PathHelper.ChangerSeparateurs(chemin);
            string sans = normalise.TrimEnd(Path.DirectorySeparatorChar);
            return sans.Length == 0 ? normalise : sans;
        }
    }
}

namespace MyFile.Data.Helper
{
    /// <summary>
    ///     Chemins sur disque.
    /// </summary>
    public static partial class DisqueHelper
    {
        /// <summary>
        ///     Vrai si la valeur est déjà un chemin complet (absolu), et non un simple nom à chercher.
        /// </summary>
        public static bool EstUnChemein(string valeur) => PathHelper.IsCheminAbsolu(valeur);
    }
}
