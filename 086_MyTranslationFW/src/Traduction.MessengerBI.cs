namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lu par son nom dans les ressources de traduction (appelé par MyMessenger.BI).
        /// </summary>
        public static string strErreurCopieType => GetRessource(nameof(strErreurCopieType), string.Empty);
    }
}

namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lus par leur nom dans les ressources de traduction (appelés par les persistances fichier et zip de MyKernel.BI) :
        /// le suffixe du fichier des droits d'un item, les messages d'une publication et d'un modèle introuvables.
        /// </summary>
        public static string ex_Droit => GetRessource(nameof(ex_Droit), ResourceStrings.Cult());
        public static string rs_PublicationIntrouvable => GetRessource(nameof(rs_PublicationIntrouvable), ResourceStrings.Cult());
        public static string rs_ModeleIntrouvable => GetRessource(nameof(rs_ModeleIntrouvable), ResourceStrings.Cult());
    }
}

namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lus par leur nom (appelés par la persistance zip de MyKernel.BI) : l'opération {0} qu'une archive de projet
        /// ne tient pas (journaux, analyses d'impact, fichiers du serveur), l'utilisateur ou le groupe {0} introuvable.
        /// </summary>
        public static string rs_OperationIndisponibleArchive0 => GetRessource(nameof(rs_OperationIndisponibleArchive0), ResourceStrings.Cult());
        public static string rs_UtilisateurOuGroupe0Introuvable => GetRessource(nameof(rs_UtilisateurOuGroupe0Introuvable), ResourceStrings.Cult());
    }
}

namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lu par son nom (appelé par la persistance dossier de MyKernel.BI) : l'opération {0} que cette persistance ne
        /// tient pas (analyses d'impact et de dépendance, mises à jour d'un projet sur un serveur).
        /// </summary>
        public static string rs_OperationIndisponible0 => GetRessource(nameof(rs_OperationIndisponible0), ResourceStrings.Cult());
    }
}

namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lus par leur nom (appelés par le générateur d'enregistrements de MyKernel.Engine) : les noms des calculateurs
        /// des filtres where et having.
        /// </summary>
        public static string rs_CalculateurFiltreWhere => GetRessource(nameof(rs_CalculateurFiltreWhere), ResourceStrings.Cult());
        public static string rs_CalculateurFiltreHaving => GetRessource(nameof(rs_CalculateurFiltreHaving), ResourceStrings.Cult());
    }
}

namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>Separators that the distribution's sender puts between names.</summary>
        public const string Espace = " ";
        public const string Underscore = "_";
        public const string PointFinSansRC = ".";
    }
}
