/*
 * Stores a secondary server's host, port and SSL flag, persists them under property-name keys and
 * copies them between instances. Initialiser sets the defaults: empty host, port 9089 and no SSL.
 * Both the constructor and Charger call it, so every load starts from these values.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace MyKernel.BI.BI.Classe
{
    [ClasseAutomatized(Cle = "SecondServer")]
    public sealed partial class ServeurSecondaire : ICopyable, IEnregistrable
    {
        public ServeurSecondaire()
        {
            Initialiser();
        }

        [ProprieteAutomatized(Cle = "Server", ValeurParDefaut = "")]
        public string Serveur
        {
            get;
            set;
        }

        [ProprieteAutomatized(Cle = nameof(Port), ValeurParDefaut = 9089)]
        public int Port { get; set; }

        [ProprieteAutomatized(Cle = nameof(IsSSL), ValeurParDefaut = false)]
        public bool IsSSL { get; set; }

        /// <summary>
        /// Equality ignores IsSSL: entries with the same host and port match even if only one uses
        /// SSL.
        /// </summary>
        public bool IsEgaleA(ServeurSecondaire serveur)
        {
            return Serveur == serveur.Serveur && Port == serveur.Port;
        }

        #region IEnregistrable Members

        public ICopyable CreerInstance()
        {
            return new ServeurSecondaire();
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Initialiser();
            var retour = new RetourAvecListErreur();

            // Each key is the property name and is read with the same default Initialiser sets.
            Serveur = groupe.GetProprieteAndRemove(nameof(Serveur), (string)null, string.Empty);
            Port    = groupe.GetProprieteAndRemove(nameof(Port)   , (string)null, 9089);
            IsSSL   = groupe.GetProprieteAndRemove(nameof(IsSSL)  , (string)null, false);

            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(Serveur, nameof(Serveur), string.Empty);
            // The defaults passed here match those in Charger and Initialiser; change all three
            // together.
            groupe.AjouterValeur(Port   , nameof(Port)   , 9089);
            groupe.AjouterValeur(IsSSL  , nameof(IsSSL)  , false);
        }

        #endregion

        #region ICopyable Members

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (!(elementACopier is ServeurSecondaire serveur))
                throw new InterneException(@"Impossible de copier : " + elementACopier.GetType() + " vers : " + GetType());

            // All three fields are copied, whereas IsEgaleA compares only two.
            Serveur = serveur.Serveur;
            Port    = serveur.Port;
            IsSSL   = serveur.IsSSL;
        }

        #endregion

        #region IAide Members

        /// <summary>
        /// The persistence key comes from a translation resource rather than the class name.
        /// </summary>
        public string Cle => Traduction.rs_CleServeurSecondaire;

        #endregion

        private void Initialiser()
        {
            Serveur   = string.Empty;
            Port      = 9089;
            IsSSL     = false;
        }
    }
}
