/*
 * Holds the domain, login and encrypted password used to connect to servers, and moves them
 * between instances and a persisted group. Charger resets all three fields, then reads each key
 * from the group, using an empty string when a key is absent. Enregistrer writes the same three
 * keys back. CreerInstance gives an empty instance, and Copy then fills it from another
 * IdentifiantConnexion. The key strings "Domain", "Login" and "Password" must match between
 * Charger and Enregistrer for a saved object to load again.
 */
using GalroVik.FW.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyException.FW.Classe;
using MyCore.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Attribut;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Identifiants de connexion aux serveurs.
    /// </summary>
    [ClasseAutomatized(Cle = IdentifiantConnexion.CLE)]
    public sealed class IdentifiantConnexion : IIdentifiantConnexion, ICopyable, IEnregistrable
    {
        /// <summary>
        /// Clé de l'identifiant
        /// </summary>
        public const string CLE = "LoginID";

        /// <summary>
        /// Login en si
        /// </summary>
        private string _Login;

        /// <summary>
        /// Domaine
        /// </summary>
        private string _Domaine;

        /// <summary>
        /// Mot de passse crypté
        /// </summary>
        private string _PasswordCrypted;

        /// <summary>
        /// Constructeur
        /// </summary>
        public IdentifiantConnexion()
        {
            // Resetting here means a new instance starts with empty strings rather than null in
            // all three fields.
            this.ReinitialiserProprietes();
        }

        /// <summary>
        /// Le domaine
        /// </summary>
        [ProprieteAutomatized(Cle = "Domain", ValeurParDefaut = "")]
        public string Domaine
        {
            get { return _Domaine; }
            set { _Domaine = value; }
        }

        /// <summary>
        /// Le login en soi
        /// </summary>
        [ProprieteAutomatized(Cle = "Login", ValeurParDefaut = "")]
        public string Login
        {
            get { return _Login; }
            set { _Login = value; }
        }

        /// <summary>
        /// Le mot de passe crypté.
        /// </summary>
        [ProprieteAutomatized(Cle = "Password", ValeurParDefaut = "")]
        public string PasswordCrypted
        {
            get { return _PasswordCrypted; }
            set { _PasswordCrypted = value; }
        }

        #region ICopyable

        /// <inheritdoc cref="ICopyable.CreerInstance"/>
        public ICopyable CreerInstance()
        {
            // The returned instance is empty; Copy is what gives it values.
            return new IdentifiantConnexion();
        }

        /// <inheritdoc cref="IEnregistrable.Charger(GroupePersistantDico, EnumEnregistrerArgs, bool)"/>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Loading starts from a reset state, so nothing from this instance's earlier contents
            // is kept.
            ReinitialiserProprietes();

            var retour = new RetourAvecListErreur();
            // Each read removes its key from the group, so the group no longer holds these entries
            // after loading.
            Domaine = groupe.GetProprieteAndRemove("Domain", null, string.Empty);
            Login = groupe.GetProprieteAndRemove("Login", null, string.Empty);
            PasswordCrypted = groupe.GetProprieteAndRemove("Password", null, string.Empty);
            return retour;
        }

        /// <inheritdoc cref="IEnregistrable.Enregistrer(GroupePersistantDico, EnumEnregistrerArgs)"/>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // These key names are the ones Charger reads; renaming one side alone would stop saved
            // values from loading.
            groupe.AjouterValeur(this.Domaine, "Domain", "");
            groupe.AjouterValeur(this.Login, "Login", "");
            groupe.AjouterValeur(this.PasswordCrypted, "Password", "");
        }

        #endregion // IEnregistrable

        /// <inheritdoc cref="ICopyable.Copy"/>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Only another IdentifiantConnexion is accepted; any other type raises an
            // InterneException naming both types.
            if (!(elementACopier is IdentifiantConnexion deElementACopier))
                throw new InterneException("Impossible de copier '" + elementACopier.GetType() + "' dans '" + (GetType()));
            
            this.Domaine = deElementACopier.Domaine;
            this.Login = deElementACopier.Login;
            // The password is copied as the stored encrypted string, with no decryption step.
            this.PasswordCrypted = deElementACopier.PasswordCrypted;
        }

        /// <summary>
        /// Réinitialise les propriétés de cette instance.
        /// </summary>
        private void ReinitialiserProprietes()
        {
            // Empty strings are used so the getters return "" rather than null right after a
            // reset.
            this.Domaine = string.Empty;
            this.Login = string.Empty;
            this.PasswordCrypted = string.Empty;
        }

        #region Clé de condition
        /// <summary>
        /// Clé pour les lire/écrire de/dans l'objet Gray
        /// </summary>
        public string Cle => CLE;

        #endregion // Clé de condition
    }
}
