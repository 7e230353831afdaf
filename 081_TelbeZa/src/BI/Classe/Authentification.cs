using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace TelbeZa.BI.Classe
{
    /// <summary>
    /// Classe des authentifications
    /// </summary>
    [ClasseAutomatized(Cle = "Authentification")]
    public class Authentification : ICopyable, IEnregistrable
    {
        /// <summary>
        /// Constructeur
        /// </summary>
        public Authentification()
        {
            Initialiser();
        }

        /// <summary>
        /// Nom du serveur auquel on se connecte
        /// </summary>
        [ProprieteAutomatized(Cle = "Server", ValeurParDefaut = "localhost")]
        public string Serveur { get; set; }

        /// <summary>
        /// Port sur lequel on se connecte au serveur
        /// </summary>
        [ProprieteAutomatized(Cle = "Port", ValeurParDefaut = 9089)]
        public int Port { get; set; }

        /// <summary>
        /// Connexion sécurisé par Certificat SSL
        /// </summary>
        [ProprieteAutomatized(Cle = "IsSSL", ValeurParDefaut = false)]
        public bool IsSSL { get; set; }

        /// <summary>
        /// Adresse mail du compte associable qui permet de se connecter au serveur
        /// </summary>
        [ProprieteAutomatized(Cle = "Account", ValeurParDefaut = "")]
        public string Compte { get; set; }

        /// <summary>
        /// Mot de passe du compte associable crypter qui permet de se connecter au serveur
        /// </summary>
        [ProprieteAutomatized(Cle = "Password", ValeurParDefaut = "")]
        public string PasswordSysteme { get; set; }

        /// <summary>
        /// Nom du projet
        /// </summary>
        [ProprieteAutomatized(Cle = "Project", ValeurParDefaut = "")]
        public string? Projet { get; set; }

        /// <summary>
        /// Nom l'utilisateur du projet
        /// </summary>
        [ProprieteAutomatized(Cle = "ProjectLogin", ValeurParDefaut = "")]
        public string? LoginProjet { get; set; }

        /// <summary>
        /// Mot de passe de l'utilisateur du projet
        /// </summary>
        [ProprieteAutomatized(Cle = "ProjectPassword", ValeurParDefaut = "")]
        public string? PasswordProjet { get; set; }

        /// <summary>
        /// Creer une instance vierge de la meme classe
        /// </summary>
        public virtual ICopyable CreerInstance()
        {
            return new Authentification();
        }

        /// <summary>
        /// Chargement
        /// </summary>
        public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Initialiser();

            RetourAvecListErreur retour = new();

            // ------------- Server
            Serveur = groupe.GetProprieteAndRemove("Server", defaut: "localhost")!;

            // ------------- Port
            Port = groupe.GetProprieteAndRemove("Port", defaut: 9089);

            // ------------- IsSSL
            IsSSL = groupe.GetProprieteAndRemove("IsSSL", defaut: false);

            // ------------- Account ( Compte email authentification )
            Compte = groupe.GetProprieteAndRemove("Account", defaut: "")!;

            // ------------- Password du compte de authentification
            PasswordSysteme = groupe.GetProprieteAndRemove("Password", defaut: "")!;

            // ------------- Project du compte de authentification
            Projet = groupe.GetProprieteAndRemove("Project", defaut: "")!;

            // ------------- ProjectLogin du compte authentification du projet
            LoginProjet = groupe.GetProprieteAndRemove("ProjectLogin", defaut: "")!;

            // ------------- ProjectPassword du projet de authentification
            PasswordProjet = groupe.GetProprieteAndRemove("ProjectPassword", defaut: "")!;

            return retour;
        }

        /// <summary>
        /// Enregistrer
        /// </summary>
        public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // ------------- Server
            groupe.AjouterValeur(Serveur, "Server", defaut: "localhost");

            // ------------- Port
            groupe.AjouterValeur(Port, "Port", defaut: 9089);

            // ------------- IsSSL
            groupe.AjouterValeur(IsSSL, "IsSSL", defaut: false);

            // ------------- Account ( Nom du compte authentification )
            groupe.AjouterValeur(Compte, "Account", defaut: "");

            // ------------- Password du compte authentification
            groupe.AjouterValeur(PasswordSysteme, "Password", defaut: "");

            // ------------- Project du compte authentification
            groupe.AjouterValeur(Projet, "Project", defaut: "");

            // ------------- ProjectLogin du projet authentification
            groupe.AjouterValeur(LoginProjet, "ProjectLogin", defaut: "");

            // ------------- ProjectPassword du compte authentification
            groupe.AjouterValeur(PasswordProjet, "ProjectPassword", defaut: "");
        }

        /// <summary>
        /// Faire une copie 
        /// </summary>
        public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // ------------- Convertir en type Authentification
            if (elementACopier is not Authentification authent)
            {
                throw new InterneException("Interne : l'élément à copier est du mauvais type, il est du type " + elementACopier.GetType() + ", mais devrait être du type " + GetType());
            }

            // ------------- Server
            Serveur = authent.Serveur!;

            // ------------- Port
            Port = authent.Port;

            // ------------- IsSSL
            IsSSL = authent.IsSSL;

            // ------------- Account
            Compte = authent.Compte;

            // ------------- Password
            PasswordSysteme = authent.PasswordSysteme;

            // ------------- Project
            Projet = authent.Projet!;

            // ------------- ProjectLogin
            LoginProjet = authent.LoginProjet!;

            // ------------- ProjectPassword
            PasswordProjet = authent.PasswordProjet!;
        }

        /// <summary>
        /// Initialisation
        /// </summary>
        protected virtual void Initialiser()
        {
            // ------------- Server
            Serveur = "localhost";

            // ------------- Port
            Port = 9089;

            // ------------- IsSSL
            IsSSL = false;

            // ------------- Account ( Nom du compte authentification )
            Compte = "";

            // ------------- Password du compte authentification
            PasswordSysteme = "";

            // ------------- Project du compte authentification
            Projet = "";

            // ------------- ProjectLogin du projet authentification
            LoginProjet = "";

            // ------------- ProjectPassword du compte authentification
            PasswordProjet = "";
        }

        /// <summary>
        /// Cle de l'authentification
        /// </summary>
        public virtual string? Cle
        {
            get { return "Authentification"; }
        }
    }
}
