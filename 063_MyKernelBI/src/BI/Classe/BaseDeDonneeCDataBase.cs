/*
 * Holds the settings of a data-source connection that authenticates by login and password, NTLM,
 * digest or OAuth 2, and turns them into a connection string. CreerBaseConnexionString gathers the
 * entries as key/value pairs chosen by TypeAuthentification, ToConnexionString formats them, and
 * GetParametres hands the result to the base class under the ChoseAFaireLIRE key. Charger and
 * Enregistrer read and write the same properties through a GroupePersistantDico with matching keys
 * and defaults, Copy takes them from another instance, and Initialiser resets them. The OAuth
 * token object stays in memory; only its identifier is persisted. A select limit can be stored in
 * Parametre by SetNombreEnregistrementSelect and consumed once by TryTakeSelectLimit.
 */
namespace MyKernel.BI.BI.Classe
{
    using MyCore.FW.Classe;
    using MyCore.FW.Helper;
    using MyException.FW.Classe;
    using GalroVik.FW.Cryptage;
    using GalroVik.FW.Helper;
    using MyKernel.BI.Attribut;
    using MyKernel.BI.BI.Helper;
    using MyKernel.BI.BI.Interface;
    using MyKernel.BI.BI.MyEnum;
    using MyPersistance.FW.Persistance.Classe;
    using MyPersistance.FW.Persistance.Interface;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [ClasseAutomatized(Cle = "CDataDataBaseRest", HasPostCharger = true)]
    public abstract partial class BaseDeDonneeCDataBase : BaseDeDonnee
    {
        public override string Cle => "BD_CDataDataBase";

        /// <summary>
        /// The parameterless constructor sets every property to its default through Initialiser.
        /// </summary>
        protected BaseDeDonneeCDataBase()
        {
            Initialiser();
        }

        /// <summary>
        /// This constructor sets only the OAuth version, the REFRESH initiate mode and the three
        /// empty lists; it does not call Initialiser, so the other properties keep whatever the
        /// base constructor leaves them with.
        /// </summary>
        protected BaseDeDonneeCDataBase(string nom, MyDatabase.Interface.MyEnum.EnumConnexion typeConnexion) : base(nom, typeConnexion)
        {
            OAuthVersion = AuthOAuthVersion.V20;
            InitiateOAuth = AuthInitiateOAuth.REFRESH;
            ParametreSupplementaireOAuthParams = new List<ParametreSupplementaireCData>();
            ParametreSupplementaireConnecString = new List<ParametreSupplementaireCData>();
            RecurrenceHebdomadaire = new List<DayOfWeek>();
        }

        [ProprieteAutomatized(Cle = "AuthType", ValeurParDefaut = EnumTypeAuthentificationCData.Aucun)]
        public EnumTypeAuthentificationCData TypeAuthentification
        {
            get;
            set;
        }

        [ProprieteAutomatized(Cle = "User", ValeurParDefaut = "")]
        public string Login
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the password in encrypted form; CreerBaseConnexionString decrypts it with
        /// MyDES.DeCrypter, passing Login as the second argument.
        /// </summary>
        [ProprieteAutomatized(Cle = "Password", ValeurParDefaut = "")]
        public string PasswordCrypted
        {
            get;
            set;
        }

        [ProprieteAutomatized(Cle = "Verbosity", ValeurParDefaut = "")]
        public string Verbosity
        {
            get;
            set;
        }

        [ProprieteAutomatized(Cle = "Logfile", ValeurParDefaut = "")]
        public string Logfile
        {
            get;
            set;
        }

        /// <summary>
        /// Maps the authentication type to the AuthScheme entry of the connection string; for
        /// example ClientCredentials, OAuth20 and OAuth20ConnectCloud all give AuthSchemeBASIC,
        /// while Aucun and any unlisted value give an empty string.
        /// </summary>
        public virtual string AuthScheme => TypeAuthentification switch
        {
            EnumTypeAuthentificationCData.Ntlm => AuthSchemeNTLM,
            EnumTypeAuthentificationCData.ClientCredentials => AuthSchemeBASIC,
            EnumTypeAuthentificationCData.OAuth20 => AuthSchemeBASIC,
            EnumTypeAuthentificationCData.OAuth20ConnectCloud => AuthSchemeBASIC,
            EnumTypeAuthentificationCData.BasicAuth => AuthSchemeBASICAuth,
            EnumTypeAuthentificationCData.Digest => AuthSchemeDigest,
            _ => string.Empty,
        };

        /// <summary>
        /// OAuth20ConnectCloud counts as OAuth 2 here even though CreerBaseConnexionString writes
        /// the OAuth block only for ClientCredentials and OAuth20.
        /// </summary>
        public virtual bool IsOAuth2 => TypeAuthentification switch
        {
            EnumTypeAuthentificationCData.ClientCredentials => true,
            EnumTypeAuthentificationCData.OAuth20 => true,
            EnumTypeAuthentificationCData.OAuth20ConnectCloud => true,
            _ => false,
        };

        /// <summary>
        /// Settable only from inside the class: the constructors, Initialiser, Charger and Copy
        /// assign it.
        /// </summary>
        [ProprieteAutomatized(Cle = "OAuthVersion", ValeurParDefaut = "2.0")]
        public string OAuthVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// OAuth20 maps to the authorization-code grant and ClientCredentials to the client grant;
        /// OAuth20ConnectCloud and every other type give an empty string.
        /// </summary>
        public string OAuthGrantType => TypeAuthentification switch
        {
            EnumTypeAuthentificationCData.OAuth20 => AuthOAuthGrantType.AuthorizationCode,
            EnumTypeAuthentificationCData.ClientCredentials => AuthOAuthGrantType.Client,
            _ => string.Empty,
        };

        [ProprieteAutomatized(Cle = "InitiateOAuth", ValeurParDefaut = "REFRESH")]
        public string InitiateOAuth
        {
            get;
            set;
        }

        [ProprieteAutomatized(Cle = "OAuthClientId", ValeurParDefaut = "")]
        public string OAuthClientId
        {
            get;
            set;
        }

        [ProprieteAutomatized(Cle = "OAuthClientSecret", ValeurParDefaut = "")]
        public string OAuthClientSecret
        {
            get;
            set;
        }

        [ProprieteAutomatized(Cle = "OAuthAccessTokenURL", ValeurParDefaut = "")]
        public string OAuthAccessTokenUrl
        {
            get;
            set;
        }

        [ProprieteAutomatized(Cle = "OAuthRefreshTokenURL", ValeurParDefaut = "")]
        public string OAuthRefreshTokenURL
        {
            get;
            set;
        }

        [ProprieteAutomatized(Cle = "CallbackURL", ValeurParDefaut = "")]
        public string CallbackUrl
        {
            get;
            set;
        }

        [ProprieteAutomatized(Cle = "OAuthAuthorizationURL", ValeurParDefaut = "")]
        public string OAuthAuthorizationURL
        {
            get;
            set;
        }

        /// <summary>
        /// Entries of this list are emitted as sub-parameters grouped under the ParamtreOAuthParams
        /// key, whereas ParametreSupplementaireConnecString entries become top-level keys named by
        /// their Libelle.
        /// </summary>
        [ProprieteAutomatized(Cle = "ParametreSupplementaireOAuthParams", ValeurParDefaut = "$g => new ParametreSupplementaireCData()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ParametreSupplementaireCData> ParametreSupplementaireOAuthParams
        {
            get;
            private set;
        }

        [ProprieteAutomatized(Cle = "ParametreSupplementaireConnecString", ValeurParDefaut = "$g => new ParametreSupplementaireCData()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ParametreSupplementaireCData> ParametreSupplementaireConnecString
        {
            get;
            private set;
        }

        [ProprieteAutomatized(Cle = "Recurrence", ValeurParDefaut = 1)]
        public int Recurrence
        {
            get;
            set;
        }

        [ProprieteAutomatized(Cle = "RecurrenceWeekly", ValeurParDefaut = "$new List<DayOfWeek>()$", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase)]
        public List<DayOfWeek> RecurrenceHebdomadaire
        {
            get;
            private set;
        }

        [ProprieteAutomatized(Cle = "TokenID", ValeurParDefaut = "")]
        public string IdTokenOAuth
        {
            get;
            private set;
        }

        /// <summary>
        /// Marked non-persistent: Enregistrer writes only IdTokenOAuth and Charger never reloads
        /// the token object, so after loading TokenOAuth is whatever is already in memory.
        /// </summary>
        [ProprieteAutomatized(Cle = "Token", IsPersistant = false, ValeurParDefaut = "$new TokenCData()$")]
        public TokenCData TokenOAuth
        {
            get;
            private set;
        }

        [ProprieteAutomatized(Cle = "IsOAuth2AutBrowserDefault", ValeurParDefaut = false)]
        public bool IsOAuth2AuthNavDefaut
        {
            get;
            set;
        }

        [ProprieteAutomatized(Cle = "OAuthSettingsLocation", ValeurParDefaut = "")]
        public string OAuthSettingsLocation
        {
            get;
            set;
        }

        /// <summary>
        /// Rebuilds the whole connection string on every call, so it reflects the property values
        /// at that moment.
        /// </summary>
        protected override Dictionary<string, string> GetParametres()
        {
            return new Dictionary<string, string>
            {
                { ChoseAFaireLIRE, ToConnexionString() }
            };
        }

        /// <summary>
        /// Builds the ordered list of entries: credentials first when the type uses a login and
        /// password, then the auth scheme, then the OAuth settings, then the extra parameters.
        /// </summary>
        public List<(string, string)> CreerBaseConnexionString()
        {
            List<(string, string)> res = new List<(string, string)>();

            // The helper decides which types carry a user and password; the password is decrypted
            // only here, so the stored form stays encrypted.
            if (EnumTypeAuthentificationCDataHelper.IsLoginMotDePasse(TypeAuthentification))
            {
                res.AddOrReplaceParametreIfNotEmpty(ParamtreUserID, Login);
                res.AddOrReplaceParametreIfNotEmpty(ParamtrePassword, MyDES.DeCrypter(PasswordCrypted, Login));
            }
            res.AddOrReplaceParametreIfNotEmpty(ParamtreAuthScheme, AuthScheme);
            // OAuth20ConnectCloud is left out of this block, so apart from its auth scheme it
            // contributes only the extra parameters below.
            if (TypeAuthentification.IsIn(EnumTypeAuthentificationCData.ClientCredentials, EnumTypeAuthentificationCData.OAuth20))
            {
                res.AddOrReplaceParametreIfNotEmpty(ParamtreOAuthVersion, OAuthVersion);
                res.AddOrReplaceParametreIfNotEmpty(ParamtreOAuthGrantType, OAuthGrantType);
                res.AddOrReplaceParametreIfNotEmpty(ParamtreInitiateOAuth, InitiateOAuth);
                res.AddOrReplaceParametreIfNotEmpty(ParamtreOAuthClientID, OAuthClientId);
                res.AddOrReplaceParametreIfNotEmpty(ParamtreOAuthClientSecret, OAuthClientSecret);
                // The three endpoint URLs go through URIHelper.EncoderUri before being placed in
                // the connection string.
                res.AddOrReplaceParametreIfNotEmpty(ParamtreOAuthAutorizationUrl, URIHelper.EncoderUri(OAuthAuthorizationURL));
                res.AddOrReplaceParametreIfNotEmpty(ParamtreOAuthAccessTokenUrl, URIHelper.EncoderUri(OAuthAccessTokenUrl));
                res.AddOrReplaceParametreIfNotEmpty(ParamtreOAuthRefreshTokenUrl, URIHelper.EncoderUri(OAuthRefreshTokenURL));
                // Only the authorization-code flow uses the configured CallbackUrl;
                // ClientCredentials always sends DefaultCallBackUrl, whatever CallbackUrl holds.
                if (TypeAuthentification == EnumTypeAuthentificationCData.OAuth20)
                {
                    res.AddOrReplaceParametreIfNotEmpty(ParamtreCallBackURL, URIHelper.EncoderUri(CallbackUrl));
                }
                else
                {
                    res.AddOrReplaceParametreIfNotEmpty(ParamtreCallBackURL, DefaultCallBackUrl);
                }
                res.AddOrReplaceParametreIfNotEmpty(ParamtreOAuthSettingsLocation, OAuthSettingsLocation);
            }
            // Only entries flagged IsSaisi are emitted, each with the value returned by
            // RecupererValeurParametre.
            foreach (ParametreSupplementaireCData param in ParametreSupplementaireOAuthParams.Where(g => g.IsSaisi))
            {
                string value = param.RecupererValeurParametre();
                res.AddOrReplaceSousParametre(ParamtreOAuthParams, param.Libelle, value);
            }
            // These run after every built-in entry, so they are processed last, each keyed by its
            // Libelle.
            foreach (ParametreSupplementaireCData param in ParametreSupplementaireConnecString.Where(g => g.IsSaisi))
            {
                string value = param.RecupererValeurParametre();
                res.AddOrReplaceParametre(param.Libelle, value);
            }

            return res;
        }

        /// <summary>
        /// Virtual so subclasses can change how the entries become the final string that
        /// GetParametres returns.
        /// </summary>
        protected virtual string ToConnexionString()
        {
            return ConnectionStringHelper.ToConnexionString(CreerBaseConnexionString());
        }

        /// <summary>
        /// Stores the limit as text in Parametre for TryTakeSelectLimit to read later.
        /// </summary>
        public void SetNombreEnregistrementSelect(int nombreEnregistrement)
        {
            Parametre.Add(ChoseAFaireNOMBREENREGISTREMENT, nombreEnregistrement.ToString());
        }

        /// <summary>
        /// Reads and consumes the limit: on success the entry is removed, so a second call returns
        /// false until SetNombreEnregistrementSelect is called again. For example a stored "250"
        /// gives nombre = 250 and true; a missing entry gives false, and text that does not parse
        /// gives false with nombre = 0 and the entry left in place.
        /// </summary>
        internal bool TryTakeSelectLimit(out int nombre)
        {
            nombre = 0;
            if (!Parametre.ContainsKey(ChoseAFaireNOMBREENREGISTREMENT))
            {
                return false;
            }

            if (!int.TryParse(Parametre[ChoseAFaireNOMBREENREGISTREMENT], out nombre))
            {
                return false;
            }

            _ = Parametre.Remove(ChoseAFaireNOMBREENREGISTREMENT);

            return true;
        }

        /// <summary>
        /// After this call IdTokenOAuth equals token.Identifiant: it is assigned when empty or
        /// different, and is already equal otherwise. The token must not be null, since its
        /// Identifiant is read.
        /// </summary>
        public void SetToken(TokenCData token)
        {
            TokenOAuth = token;
            if (StringHelper.IsStringNullOrEmpty(IdTokenOAuth) || IdTokenOAuth != token.Identifiant)
            {
                IdTokenOAuth = token.Identifiant;
            }
        }

        /// <summary>
        /// Called at the end of Charger; fills IdTokenOAuth from the in-memory token only when no
        /// identifier was loaded, leaving a loaded one untouched. The result it returns starts
        /// empty and gets no errors added here.
        /// </summary>
        private RetourAvecListErreur SauvegarderToken(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();
            if (TokenOAuth != null && StringHelper.IsStringNullOrEmpty(IdTokenOAuth))
            {
                IdTokenOAuth = TokenOAuth.Identifiant;
            }
            return retour;
        }

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();
            // The base class is loaded first; if it fails, its result is returned and none of this
            // class's properties are read.
            RetourAvecListErreur res = base.Charger(groupe, args, isChargerDepuisGray);
            if (!res.IsOperationReussie)
            {
                return res;
            }
            // Each key and default read here matches the one written by Enregistrer, so the two
            // methods must be kept in step.
            TypeAuthentification = groupe.GetProprieteAndRemove(ChoseAFaireAUTHTYPE, null, EnumTypeAuthentificationCData.Aucun);
            Login = groupe.GetProprieteAndRemove(ChoseAFaireUSER, null, string.Empty);
            PasswordCrypted = groupe.GetProprieteAndRemove(ChoseAFaireMOTDEPASSE, null, string.Empty);
            Verbosity = groupe.GetProprieteAndRemove(ChoseAFaireVERBOSITY, null, string.Empty);
            Logfile = groupe.GetProprieteAndRemove(ChoseAFaireLOGFILE, null, string.Empty);
            OAuthVersion = groupe.GetProprieteAndRemove(ParamtreOAuthVersion, null, AuthOAuthVersion.V20);
            InitiateOAuth = groupe.GetProprieteAndRemove(ParamtreInitiateOAuth, null, AuthInitiateOAuth.REFRESH);
            OAuthClientId = groupe.GetProprieteAndRemove(ParamtreOAuthClientID, null, string.Empty);
            OAuthClientSecret = groupe.GetProprieteAndRemove(ParamtreOAuthClientSecret, null, string.Empty);
            OAuthAccessTokenUrl = groupe.GetProprieteAndRemove(ParamtreOAuthAccessTokenUrl, null, string.Empty);
            OAuthRefreshTokenURL = groupe.GetProprieteAndRemove(ParamtreOAuthRefreshTokenUrl, null, string.Empty);
            CallbackUrl = groupe.GetProprieteAndRemove(ParamtreCallBackURL, null, string.Empty);
            OAuthAuthorizationURL = groupe.GetProprieteAndRemove(ParamtreOAuthAutorizationUrl, null, string.Empty);
            // List loading errors are collected into the returned result instead of stopping the
            // load; the factory creates each ParametreSupplementaireCData entry.
            retour.AddRange(groupe.GetListAndRemove(this.ParametreSupplementaireOAuthParams, isChargerDepuisGray, args, ParamtreOAuthParams, null, a => new ParametreSupplementaireCData()));
            retour.AddRange(groupe.GetListAndRemove(this.ParametreSupplementaireConnecString, isChargerDepuisGray, args, ParamtreAutres, null, a => new ParametreSupplementaireCData()));
            Recurrence = groupe.GetProprieteAndRemove(EnumAttributs.Recurrence, null, 1);
            // RecurrenceHebdomadaire is filled in place, so the existing list instance is kept.
            groupe.FillIListAndRemove(RecurrenceHebdomadaire, EnumAttributs.RecurrenceHebdomadaire, null);
            IdTokenOAuth = groupe.GetProprieteAndRemove(ParamtreTokenID, null, string.Empty);
            IsOAuth2AuthNavDefaut = groupe.GetProprieteAndRemove(EnumAttributs.IsOAuth2AuthNavDefaut, null, false);
            OAuthSettingsLocation = groupe.GetProprieteAndRemove(ParamtreOAuthSettingsLocation, null, string.Empty);            
            // Runs after IdTokenOAuth has been read, so the token's identifier is used only when
            // the stored one is empty.
            RetourAvecListErreur resToken = this.SauvegarderToken(groupe, args, isChargerDepuisGray);
            if (!resToken.IsOperationReussie)
            {
                retour.AddRange(resToken);
            }
            // The returned result holds only the errors collected in this method; the base's
            // successful result is not merged into it.
            return retour;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Base values are written first, then this class's, each with the same key and default
            // that Charger uses; TokenOAuth itself is not written, only IdTokenOAuth.
            base.Enregistrer(groupe, args);
            groupe.AjouterValeur(TypeAuthentification, ChoseAFaireAUTHTYPE, EnumTypeAuthentificationCData.Aucun);
            groupe.AjouterValeur(Login, ChoseAFaireUSER, string.Empty);
            groupe.AjouterValeur(PasswordCrypted, ChoseAFaireMOTDEPASSE, string.Empty);
            groupe.AjouterValeur(Verbosity, ChoseAFaireVERBOSITY, string.Empty);
            groupe.AjouterValeur(Logfile, ChoseAFaireLOGFILE, string.Empty);
            groupe.AjouterValeur(OAuthVersion, ParamtreOAuthVersion, AuthOAuthVersion.V20);
            groupe.AjouterValeur(InitiateOAuth, ParamtreInitiateOAuth, AuthInitiateOAuth.REFRESH);
            groupe.AjouterValeur(OAuthClientId, ParamtreOAuthClientID, string.Empty);
            groupe.AjouterValeur(OAuthClientSecret, ParamtreOAuthClientSecret, string.Empty);
            groupe.AjouterValeur(OAuthAccessTokenUrl, ParamtreOAuthAccessTokenUrl, string.Empty);
            groupe.AjouterValeur(OAuthRefreshTokenURL, ParamtreOAuthRefreshTokenUrl, string.Empty);
            groupe.AjouterValeur(CallbackUrl, ParamtreCallBackURL, string.Empty);
            groupe.AjouterValeur(OAuthAuthorizationURL, ParamtreOAuthAutorizationUrl, string.Empty);
            groupe.AjouterFromList(args, ParametreSupplementaireOAuthParams, ParamtreOAuthParams);
            groupe.AjouterFromList(args, ParametreSupplementaireConnecString, ParamtreAutres);
            groupe.AjouterValeur(Recurrence, EnumAttributs.Recurrence, 1);
            groupe.AjouterFromIList(RecurrenceHebdomadaire, EnumAttributs.RecurrenceHebdomadaire);
            groupe.AjouterValeur(IdTokenOAuth, ParamtreTokenID, string.Empty);
            groupe.AjouterValeur(IsOAuth2AuthNavDefaut, EnumAttributs.IsOAuth2AuthNavDefaut, false);
            groupe.AjouterValeur(OAuthSettingsLocation, ParamtreOAuthSettingsLocation, string.Empty);
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // The base copy runs before the type check, so a source of the wrong type has already
            // had its base values copied when InterneException is thrown.
            base.Copy(elementACopier, copyArgs);
            if (elementACopier is not BaseDeDonneeCDataBase baseDeDonnee)
            {
                throw new InterneException($"On ne peut pas copier un élément de type {elementACopier.GetType()}, le type {GetType()} est attendu");
            }
            TypeAuthentification = baseDeDonnee.TypeAuthentification;
            Login = baseDeDonnee.Login;
            PasswordCrypted = baseDeDonnee.PasswordCrypted;
            Verbosity = baseDeDonnee.Verbosity;
            Logfile = baseDeDonnee.Logfile;
            OAuthVersion = baseDeDonnee.OAuthVersion;
            InitiateOAuth = baseDeDonnee.InitiateOAuth;
            OAuthClientId = baseDeDonnee.OAuthClientId;
            OAuthClientSecret = baseDeDonnee.OAuthClientSecret;
            OAuthAccessTokenUrl = baseDeDonnee.OAuthAccessTokenUrl;
            OAuthRefreshTokenURL = baseDeDonnee.OAuthRefreshTokenURL;
            CallbackUrl = baseDeDonnee.CallbackUrl;
            OAuthAuthorizationURL = baseDeDonnee.OAuthAuthorizationURL;
            // The parameter lists are copied into the existing list instances through CopyList,
            // while RecurrenceHebdomadaire is replaced by a new list holding the same days, so
            // later edits to the source's day list do not reach this one.
            ParametreSupplementaireOAuthParams.CopyList(baseDeDonnee.ParametreSupplementaireOAuthParams, copyArgs);
            ParametreSupplementaireConnecString.CopyList(baseDeDonnee.ParametreSupplementaireConnecString, copyArgs);
            Recurrence = baseDeDonnee.Recurrence;
            RecurrenceHebdomadaire = new List<DayOfWeek>(baseDeDonnee.RecurrenceHebdomadaire);
            IdTokenOAuth = baseDeDonnee.IdTokenOAuth;
            TokenOAuth = baseDeDonnee.TokenOAuth;
            IsOAuth2AuthNavDefaut = baseDeDonnee.IsOAuth2AuthNavDefaut;
            OAuthSettingsLocation = baseDeDonnee.OAuthSettingsLocation;
        }

        /// <summary>
        /// Resets every property to the values also declared as defaults in the attributes,
        /// creating fresh empty lists and a new TokenCData so no list or token is carried over from
        /// the previous state.
        /// </summary>
        protected override void Initialiser()
        {
            base.Initialiser();
            TypeAuthentification = EnumTypeAuthentificationCData.Aucun;
            Login = string.Empty;
            PasswordCrypted = string.Empty;
            Verbosity = string.Empty;
            Logfile = string.Empty;
            OAuthVersion = AuthOAuthVersion.V20;
            InitiateOAuth = AuthInitiateOAuth.REFRESH;
            OAuthClientId = string.Empty;
            OAuthClientSecret = string.Empty;
            OAuthAccessTokenUrl = string.Empty;
            OAuthRefreshTokenURL = string.Empty;
            CallbackUrl = string.Empty;
            OAuthAuthorizationURL = string.Empty;
            ParametreSupplementaireOAuthParams = new List<ParametreSupplementaireCData>();
            ParametreSupplementaireConnecString = new List<ParametreSupplementaireCData>();
            Recurrence = 1;
            RecurrenceHebdomadaire = new List<DayOfWeek>();
            IdTokenOAuth = string.Empty;
            TokenOAuth = new TokenCData();
            IsOAuth2AuthNavDefaut = false;
            OAuthSettingsLocation = string.Empty;
        }

        /// <summary>
        /// Kept abstract, so this class cannot be instantiated and each concrete subclass must
        /// produce its own instance.
        /// </summary>
        public abstract override ICopyable CreerInstance();
    }

}
