using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyException.FW.Classe;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Un serveur de projets joignable par le client : sa configuration, le compte qui s'y connecte et les
    /// sources (projets) qu'il sert, enregistrés avec lui.
    /// </summary>
    public partial class ServeurProjet : INom, IEnregistrable
    {
        public const string CleServeurProjet = "ServeurProjet";
        private const string CleConfiguration = "Configuration";
        private const string CleCompte = "Account";
        private const string CleSources = "Sources";

        public ServeurProjet() : this(new ConfigurationServeur())
        {
        }

        public ServeurProjet(ConfigurationServeur configurationServeur)
        {
            ConfigurationServeur = configurationServeur;
        }

        public ConfigurationServeur ConfigurationServeur { get; }

        public InfoCompte Compte { get; } = new InfoCompte();

        /// <summary>Le nom du serveur : son hôte.</summary>
        public string Nom => ConfigurationServeur.Serveur;

        /// <summary>Vrai quand le serveur est désigné (un hôte est renseigné) ; seuls ceux-là sont enregistrés.</summary>
        public bool IsOk => !string.IsNullOrEmpty(ConfigurationServeur.Serveur);

        public string Cle => CleServeurProjet;

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();
            retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ConfigurationServeur, CleConfiguration));
            retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Compte, CleCompte));
            retour.AddRange(groupe.GetListAndRemove(Sources, isChargerDepuisGray, args, CleSources, _ => FabriqueSourceProjet.CreateSourceProjet(this)));
            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterIEnregistrable(args, ConfigurationServeur, false, CleConfiguration);
            groupe.AjouterIEnregistrable(args, Compte, false, CleCompte);
            groupe.AjouterFromList(args, Sources, CleSources);
        }
    }
}
