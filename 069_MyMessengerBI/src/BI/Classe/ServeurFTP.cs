/*
 * Holds one FTP server's connection settings and moves them to and from a GroupePersistantDico.
 * Every setting has a primary persistence key, sometimes a second key, and a default. These are
 * repeated in the property attributes, in Initialiser, in Charger and in Enregistrer, so a change
 * to one must be made in all four. Charger resets everything to defaults, reads each key, then
 * runs the private overload Initialiser(groupe, ...) as a final step. CreerInstance and Copy
 * together produce a duplicate that carries the source's identifier.
 */
using System;
using System.Collections.Generic;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyMessenger.BI.BI.MyEnum;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyException.FW.Classe;

namespace MyMessenger.BI.BI.Classe {
    [ClasseAutomatized(Cle = "FTPServer", HasPostCharger = true)]
    public sealed class ServeurFTP : INomModifiable, INom, IEquatable<ServeurFTP>, IIdentifiable, IEnregistrable, ICopyable {
        /// <summary>
        /// Port 21 is the standard FTP control port. It is the default in the Port attribute and in
        /// Initialiser, and the default passed in Charger and Enregistrer.
        /// </summary>
        public const int PORT_PAR_DEFAUT = 21;
        private string nom;
        private string identifiant;
        private string hote;
        private int port;
        private string login;
        private string description;
        private string motDePasse;
        private EnumModeTransfert modeTransfert;
        private EnumProtocolFTP protocole;
        private EnumAuthentificationFTP typeAuthentification;
        private string fichierCle;
        private EnumValidationCertificat validationCertificat;

        /// <summary>
        /// Initialiser sets Identifiant to an empty string, so the generated identifier must be
        /// assigned after it. Swapping the two lines would leave every new server with an empty ID.
        /// Each instance gets "FTP" followed by a new GUID.
        /// </summary>
        private ServeurFTP() {
            Initialiser();
            Identifiant = "FTP" + Guid.NewGuid();
        }

        public ServeurFTP(string nom)
            : this() {
            Nom = nom;
        }

        /// <summary>
        /// Each ProprieteAutomatized attribute repeats the Cle, the CleGray second key and the
        /// default that Charger, Enregistrer and Initialiser use for the same property. Keep them
        /// equal when renaming a key or changing a default.
        /// </summary>
        [ProprieteAutomatized(Cle = "Name", CleGray = "Nom", ValeurParDefaut = "")]
        public string Nom {
            get {
                return nom;
            }
            set {
                nom = value;
            }
        }

        [ProprieteAutomatized(Cle = "ID", ValeurParDefaut = "")]
        public string Identifiant {
            get {
                return identifiant;
            }
            private set {
                identifiant = value;
            }
        }

        [ProprieteAutomatized(Cle = "FTPHost", CleGray = "ServeurFTP", ValeurParDefaut = "")]
        public string Hote {
            get {
                return hote;
            }
            set {
                hote = value;
            }
        }

        [ProprieteAutomatized(Cle = "FTPPort", CleGray = "PortFTP", ValeurParDefaut = PORT_PAR_DEFAUT)]
        public int Port {
            get {
                return port;
            }
            set {
                port = value;
            }
        }

        [ProprieteAutomatized(Cle = "FTPUser", CleGray = "UserFTP", ValeurParDefaut = "")]
        public string Login {
            get {
                return login;
            }
            set {
                login = value;
            }
        }

        [ProprieteAutomatized(Cle = "Description", ValeurParDefaut = "", IsAvecRetourChariot = true)]
        public string Description {
            get {
                return description;
            }
            set {
                description = value;
            }
        }

        /// <summary>
        /// Kept exactly as given, with no transformation in this class. It is saved under Password
        /// and read from Password or MotDePasseFTPUnicode.
        /// </summary>
        [ProprieteAutomatized(Cle = "Password", CleGray = "MotDePasseFTPUnicode", ValeurParDefaut = "")]
        public string MotDePasseCrypyed {
            get {
                return motDePasse;
            }
            set {
                motDePasse = value;
            }
        }

        [ProprieteAutomatized(Cle = "TransfertMode", ValeurParDefaut = default(EnumModeTransfert))]
        public EnumModeTransfert ModeTransfert {
            get {
                return modeTransfert;
            }
            set {
                modeTransfert = value;
            }
        }

        [ProprieteAutomatized(Cle = "Protocol", ValeurParDefaut = EnumProtocolFTP.FTP)]
        public EnumProtocolFTP Protocole {
            get {
                return protocole;
            }
            set {
                protocole = value;
            }
        }

        [ProprieteAutomatized(Cle = "AuthType", ValeurParDefaut = EnumAuthentificationFTP.LoginPassword)]
        public EnumAuthentificationFTP TypeAuthentification {
            get {
                return typeAuthentification;
            }
            set {
                typeAuthentification = value;
            }
        }

        [ProprieteAutomatized(Cle = "KeyFile", ValeurParDefaut = "")]
        public string FichierCle {
            get {
                return fichierCle;
            }
            set {
                fichierCle = value;
            }
        }

        [ProprieteAutomatized(Cle = "Certificate", ValeurParDefaut = EnumValidationCertificat.Accepted)]
        public EnumValidationCertificat ValidationCertificat {
            get {
                return validationCertificat;
            }
            set {
                validationCertificat = value;
            }
        }

        /// <summary>
        /// Compares settings one by one and stops at the first difference. Name, identifier, host,
        /// login and MotDePasseCrypyed ignore case, so "Srv" equals "SRV". FichierCle uses == and
        /// is case-sensitive. Description is not compared, so two servers that differ only in
        /// description are equal. A null argument gives false.
        /// </summary>
        public bool Equals(ServeurFTP aComparer) {
            if (aComparer == null) {
                return false;
            }
            if (!string.Equals(aComparer.Nom, Nom, StringComparison.OrdinalIgnoreCase)) {
                return false;
            }
            if (!string.Equals(aComparer.Identifiant, Identifiant, StringComparison.OrdinalIgnoreCase)) {
                return false;
            }
            if (!string.Equals(aComparer.Hote, Hote, StringComparison.OrdinalIgnoreCase)) {
                return false;
            }
            if (aComparer.Port != Port) {
                return false;
            }
            if (!string.Equals(aComparer.Login, Login, StringComparison.OrdinalIgnoreCase)) {
                return false;
            }
            if (!string.Equals(aComparer.MotDePasseCrypyed, MotDePasseCrypyed, StringComparison.OrdinalIgnoreCase)) {
                return false;
            }
            if (aComparer.ModeTransfert != ModeTransfert) {
                return false;
            }
            if (aComparer.Protocole != Protocole) {
                return false;
            }
            if (aComparer.TypeAuthentification != TypeAuthentification) {
                return false;
            }
            if (aComparer.ValidationCertificat != ValidationCertificat) {
                return false;
            }
            if (aComparer.FichierCle != FichierCle) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs at the end of Charger. If the group holds an IsFTPS key, Protocole becomes FTPS,
        /// overwriting whatever the Protocol key set just before. It returns a freshly created
        /// result with nothing added.
        /// </summary>
        private RetourAvecListErreur Initialiser(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray) {
            RetourAvecListErreur retour = new RetourAvecListErreur();
            if (groupe.Contains("IsFTPS")) {
                Protocole = EnumProtocolFTP.FTPS;
            }
            return retour;
        }

        /// <summary>
        /// Used with Copy to duplicate a server. The new instance gets its own generated
        /// identifier, which Copy then overwrites with the source's.
        /// </summary>
        public ICopyable CreerInstance() {
            return new ServeurFTP();
        }

        /// <summary>
        /// Resets every property first, so keys missing from the group fall back to Initialiser's
        /// values rather than to what the instance held before. Each read names a primary key, an
        /// optional second key (e.g. FTPHost, then ServeurFTP) and a default. The ID default is an
        /// empty string, not a generated identifier as in the constructor.
        /// </summary>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray) {
            Initialiser();
            RetourAvecListErreur returnRetour = new RetourAvecListErreur();

            Nom = groupe.GetProprieteAndRemove("Name", "Nom", string.Empty, null);
            Identifiant = groupe.GetProprieteAndRemove("ID", null, string.Empty, null);
            Hote = groupe.GetProprieteAndRemove("FTPHost", "ServeurFTP", string.Empty, null);
            Port = groupe.GetProprieteAndRemove("FTPPort", "PortFTP", PORT_PAR_DEFAUT, null);
            Login = groupe.GetProprieteAndRemove("FTPUser", "UserFTP", string.Empty, null);
            // Description goes through StringHelper.OterDiese here and StringHelper.AjouterDiese
            // in Enregistrer, so the two calls must stay paired.
            Description = StringHelper.OterDiese(groupe.GetProprieteAndRemove("Description", null, string.Empty, null));
            MotDePasseCrypyed = groupe.GetProprieteAndRemove("Password", "MotDePasseFTPUnicode", string.Empty, null);
            ModeTransfert = groupe.GetProprieteAndRemove("TransfertMode", null, default(EnumModeTransfert), null);
            Protocole = groupe.GetProprieteAndRemove("Protocol", null, EnumProtocolFTP.FTP, null);
            TypeAuthentification = groupe.GetProprieteAndRemove("AuthType", null, EnumAuthentificationFTP.LoginPassword, null);
            FichierCle = groupe.GetProprieteAndRemove("KeyFile", null, string.Empty, null);
            ValidationCertificat = groupe.GetProprieteAndRemove("Certificate", null, EnumValidationCertificat.Accepted, null);

            // Runs after all reads so that its protocol override wins. Its errors are merged only
            // when it reports failure.
            RetourAvecListErreur additionnalRetour = Initialiser(groupe, args, isChargerDepuisGray);
            if (!additionnalRetour.IsOperationReussie) {
                returnRetour.AddRange(additionnalRetour);
            }

            return returnRetour;
        }

        /// <summary>
        /// Writes each property under its primary key only, with the same defaults as Charger.
        /// Second keys such as PortFTP, and the IsFTPS flag, are never written.
        /// </summary>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args) {
            groupe.AjouterValeur(Nom, "Name", string.Empty);
            groupe.AjouterValeur(Identifiant, "ID", string.Empty);
            groupe.AjouterValeur(Hote, "FTPHost", string.Empty);
            groupe.AjouterValeur(Port, "FTPPort", PORT_PAR_DEFAUT);
            groupe.AjouterValeur(Login, "FTPUser", string.Empty);
            groupe.AjouterValeur(StringHelper.AjouterDiese(Description), "Description", string.Empty);
            groupe.AjouterValeur(MotDePasseCrypyed, "Password", string.Empty);
            groupe.AjouterValeur(ModeTransfert, "TransfertMode", default(EnumModeTransfert));
            groupe.AjouterValeur(Protocole, "Protocol", EnumProtocolFTP.FTP);
            groupe.AjouterValeur(TypeAuthentification, "AuthType", EnumAuthentificationFTP.LoginPassword);
            groupe.AjouterValeur(FichierCle, "KeyFile", string.Empty);
            groupe.AjouterValeur(ValidationCertificat, "Certificate", EnumValidationCertificat.Accepted);
        }

        /// <summary>
        /// Copies every persisted property, including Identifiant, so the copy shares the source's
        /// identity. Any object that is not a ServeurFTP raises InterneException naming both types.
        /// </summary>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs) {
            ServeurFTP param = elementACopier as ServeurFTP;
            if (param == null) {
                throw new InterneException("Impossible de copier ｫ " + elementACopier.GetType() + " ｻ vers ｫ " + GetType() + " ｻ");
            }
            Nom = param.Nom;
            Identifiant = param.Identifiant;
            Hote = param.Hote;
            Port = param.Port;
            Login = param.Login;
            Description = param.Description;
            MotDePasseCrypyed = param.MotDePasseCrypyed;
            ModeTransfert = param.ModeTransfert;
            Protocole = param.Protocole;
            TypeAuthentification = param.TypeAuthentification;
            FichierCle = param.FichierCle;
            ValidationCertificat = param.ValidationCertificat;
        }

        /// <summary>
        /// Sets the defaults shared with the attributes and Charger: empty strings, port 21, FTP,
        /// login/password authentication, accepted certificates and the enum's default transfer
        /// mode.
        /// </summary>
        private void Initialiser() {
            Nom = string.Empty;
            Identifiant = string.Empty;
            Hote = string.Empty;
            Port = PORT_PAR_DEFAUT;
            Login = string.Empty;
            Description = string.Empty;
            MotDePasseCrypyed = string.Empty;
            ModeTransfert = default(EnumModeTransfert);
            Protocole = EnumProtocolFTP.FTP;
            TypeAuthentification = EnumAuthentificationFTP.LoginPassword;
            FichierCle = string.Empty;
            ValidationCertificat = EnumValidationCertificat.Accepted;
        }

        public string Cle {
            get {
                return Constante.CLE_SERVEUR_FTP;
            }
        }


    }
}
