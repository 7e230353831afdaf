namespace MyMessenger.BI.BI.Classe
{
    /// <summary>
    /// Clés de persistance de la diffusion (l'autre partie de la classe n'est pas dans l'instantané). Celles que les
    /// attributs ProprieteAutomatized/ClasseAutomatized de DiffusionLocal nomment en prennent la valeur ; les autres
    /// sont leur propre nom.
    /// </summary>
    public partial class DiffusionLocal
    {
        public const string CLE_RACINE = "Distribution";
        public const string CLE_ID = "ID";
        public const string CLE_TYPE = "Type";
        public const string CLE_DATE_CREATION = "CreationDate";
        public const string CLE_LISTE_FICHIERS_DIFFUSION = "Files";
        public const string CLE_JOINDRE_FICHIERS_DIFFUSED = "JoinFiles";
        public const string CLE_EMAIL_INFO = "InfoEmail";
        public const string CLE_EMAIL_ERREUR = "ErrorEmail";
        public const string CLE_CONDITIONS = "Conditions";
        public const string CLE_IS_DIFFUSION_PUBLIC = "IsDiffusionPublic";
        public const string CLE_DESTINATAIRES_UTILISATEUR = "Recipients";
        public const string CLE_DESTINATAIRES_GROUPE = "RecipientGroups";
        public const string CLE_LANGUE = "IdLanguage";
        public const string CLE_EXPEDITEUR_IDLICENCE = "UserSender";
        public const string CLE_CREATEUR_IDLICENCE = "UserOwner";
        public const string CLE_EXPEDITEUR = nameof(CLE_EXPEDITEUR);
        public const string CLE_CREATEUR = nameof(CLE_CREATEUR);
        public const string CLE_LAST_SEND = nameof(CLE_LAST_SEND);
        public const string CLE_BALISE_DATE = nameof(CLE_BALISE_DATE);
    }

    /// <summary>
    /// Préfixes des identifiants de diffusion (DiffusionLocal : CLE_ID_DIFFUSION devant le Guid, CLE_ID_DIFFUSION_U
    /// à sa place pour le dossier de la diffusion unique). Valeurs hors de l'instantané : leur propre nom.
    /// </summary>
    public static class s
    {
        public const string CLE_ID_DIFFUSION = nameof(CLE_ID_DIFFUSION);
        public const string CLE_ID_DIFFUSION_U = nameof(CLE_ID_DIFFUSION_U);
    }

    /// <summary>Clé de catégorie que les diffusions nomment par nameof (ClasseAutomatized.Cle).</summary>
    public static class EnumCategorieGenerationItemHelper
    {
        public const string Distribution = nameof(Distribution);
    }

    public sealed partial class IdDestinataireGroup
    {
        /// <summary>Un identifiant de groupe vide ne désigne aucun groupe.</summary>
        public bool IsValid() => !string.IsNullOrEmpty(IdGroupe);
    }
}
