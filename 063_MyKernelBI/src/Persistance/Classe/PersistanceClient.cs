using System.Linq;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;

namespace MyKernel.BI.Persistance.Classe
{
    /// <summary>
    /// Clés et noms de la persistance cliente (PersistanceMySystemClientLecture) : une clé dont
    /// la valeur n'est pas dans l'instantané est son propre nom ; USER est la clé de classe d'un utilisateur.
    /// </summary>
    internal static class Str
    {
        public const string DETACHE = nameof(DETACHE);
        public const string USER = "User";
        public const string TOKENS_OAUTH = Projet.KeysTokensConfig;
        public const string CLASSE_NAME = nameof(CLASSE_NAME);
        public const string C_DATA_SOURCE = nameof(C_DATA_SOURCE);
        public const string MA_ONEDRIVE_PERSO = nameof(MA_ONEDRIVE_PERSO);
        public const string MON_DRIVE_GOOGLE_PERSO = nameof(MON_DRIVE_GOOGLE_PERSO);
        public const string ONE_DRIVE_FOLDER_ID_DEFAUT = nameof(ONE_DRIVE_FOLDER_ID_DEFAUT);
        public const string GOOGLE_DRIVE_FOLDER_ID_DEFAUT = nameof(GOOGLE_DRIVE_FOLDER_ID_DEFAUT);
    }

    /// <summary>
    /// Clés de la persistance cliente : le groupe de l'e-mail d'information, le nom en cache de la programmation de
    /// maintenance.
    /// </summary>
    internal static class KeyHelper
    {
        public const string EmailInformation = nameof(EmailInformation);
        public const string ProgrammationMaintenanceNomCache = nameof(ProgrammationMaintenanceNomCache);
    }

    internal static class DriveHelper
    {
        /// <summary>
        /// Un lecteur est un lecteur personnel par défaut quand il porte l'identifiant fixe que lui donne la persistance
        /// cliente (OneDrive ou Google Drive).
        /// </summary>
        public static bool IsDefaultDrive(this Drive drive) =>
            drive.Identifiant == Str.ONE_DRIVE_FOLDER_ID_DEFAUT || drive.Identifiant == Str.GOOGLE_DRIVE_FOLDER_ID_DEFAUT;
    }
}

namespace MyKernel.BI.BI.Classe
{
    public sealed partial class Drive
    {
        /// <summary>Clé du groupe d'un lecteur dans la liste des lecteurs du projet.</summary>
        public const string KeyDrivePersistante = "Drive";
    }

    public sealed partial class Programmation
    {
        /// <summary>
        /// Le nom de la programmation en cache : celui de la maintenance pour la programmation qui porte le programme de
        /// maintenance, son nom sinon.
        /// </summary>
        public string NomCacheCompatibility => Programmes != null && Programmes.OfType<ProgrammeMaintenance>().Any()
            ? MyKernel.BI.Persistance.Classe.KeyHelper.ProgrammationMaintenanceNomCache
            : Nom;
    }
}

namespace MyKernel.BI.Service.Persistance.Interface
{
    public partial interface IPersistanceMySystemSimple
    {
        /// <summary>
        /// Enregistre la gestion des utilisateurs (appelé par PersistanceMySystemClientProgramation).
        /// </summary>
        RetourAvecErreur EnregistrerUtilisateurs(GestionUtilisateurs utilisateurs, Jeton jeton, bool passerLesValeursBase64, bool modifierMotDePasse);
    }
}

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Un attribut se charge par niveau d'héritage comme les ETL et les programmations (PersistanceMySystemClientProgramation).
    /// </summary>
    public sealed partial class Attribut : IInfoExtension, MyKernel.BI.BI.Interface.IChargerHeritable
    {
        /// <summary>
        /// Un attribut n'a pas de valeur par défaut à remettre avant le chargement d'un niveau.
        /// </summary>
        public void InitialiserHeritable()
        {
        }
    }
}
