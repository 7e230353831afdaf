using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Base d'un serveur de sources (used by 030's ServeurLocal): sa configuration, enregistrée sous
    /// "Configuration" et copiée avec lui.
    /// </summary>
    public abstract partial class ServeurBase : IEnregistrable, ICopyable
    {
        private const string CleConfiguration = "Configuration";

        protected ServeurBase(ConfigurationServeur configuration) : this()
        {
            ConfigurationServeur = configuration;
        }

        public ConfigurationServeur ConfigurationServeur { get; private set; }

        /// <summary>The server's name as its configuration holds it (the machine it runs on).</summary>
        public string Nom => ConfigurationServeur.Serveur;

        public abstract string Cle { get; }

        public abstract ICopyable CreerInstance();

        protected virtual void Initialiser()
        {
            ConfigurationServeur = new ConfigurationServeur();
        }

        public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray = false)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();
            retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ConfigurationServeur, CleConfiguration));
            return retour;
        }

        public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterIEnregistrable(args, ConfigurationServeur, false, CleConfiguration);
        }

        public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier is ServeurBase serveur)
                ConfigurationServeur.Copy(serveur.ConfigurationServeur, copyArgs);
        }
    }
}
