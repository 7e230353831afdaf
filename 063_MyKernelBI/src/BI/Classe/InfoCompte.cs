/*
 * Account settings: name, id, license key, edition, identity provider configuration for Active
 * Directory or Azure AD OAuth2, and an auto-sync flag. Charger first resets the basic fields with
 * Initialiser, then rewrites an identity provider type stored as a boolean into the enum, then
 * reads each value from a GroupePersistantDico and removes it from the group. Enregistrer writes
 * the same keys with the same defaults. In both methods the identity provider and sync values are
 * handled only when args is ExecutionTCPIP, and the license key and edition are never persisted.
 * Copy transfers every field from another InfoCompte. GetConfigurationIdentityProvider passes the
 * current provider values to a factory.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyIdentity.BI.MyEnum;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Abstraction.MyEnum;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// The ProprieteAutomatized attributes below repeat, for each property, the default, the
    /// ExecutionTCPIP condition and whether Initialiser resets it, and Charger, Enregistrer and
    /// Initialiser apply the same rules in code. Keep the two in step when adding or changing a
    /// property.
    /// </summary>
    [ClasseAutomatized(Cle = "AccountInfo"
                          ,HasPreCharger = true)]
    public sealed class InfoCompte : IEnregistrable, ICopyable
    {
        private String _nom;
        private int    _id;
        private String _cleLicence;
        private EnumEditionProduit _edition;
        /// <summary>
        /// None of the identity provider fields from here to _ropcPolicy is reset by Initialiser. A
        /// Charger call with args other than ExecutionTCPIP therefore leaves them holding whatever
        /// this instance had before.
        /// </summary>
        private EnumIdentityProviderType _identityProviderType;
        private String _domaineActiveDirectory;
        private String _identifiantActiveDirectory;
        private String _motDePasseActiveDirectory;
        private Boolean _isOnlyFirstLevelActiveDirectory;

        #region ACTIVE DIRECTORY

        // Nouvelles propriétés pour Azure AD OAuth2
        private String _tenantName;
        private String _tenantId;
        private String _clientId;
        private String _clientSecret;
        private String _domainName;
        private String _loginPolicy;
        private String _ropcPolicy;

        #endregion

        #region SYNCHRONISATION

        /// <summary>
        /// Unlike the provider fields, this one is reset to false by Initialiser, so a load without
        /// ExecutionTCPIP always leaves it false.
        /// </summary>
        private Boolean _isSynchroAuto;

        #endregion SYNCHRONISATION

        #region CONSTRUCTEUR


        /// <summary>
        /// After construction, name, id, license, edition and sync hold their Initialiser defaults,
        /// while the provider fields hold their type defaults, which is null for the strings.
        /// </summary>
        public InfoCompte()
        {
            this.Initialiser();
        }

        #endregion

        #region PROPRIETES

        [ProprieteAutomatized(Cle     = "AccountName"
                             ,ValeurParDefaut = "")]
        public String Nom
        {
            get => this._nom;

            set => this._nom = value;
        }

        [ProprieteAutomatized(Cle     = "Id"
                             ,ValeurParDefaut = 0)]
        public Int32 Id
        {
            get => this._id;

            set => this._id = value;
        }

        /// <summary>
        /// IsPersistant = false matches the code: Enregistrer never writes this and Charger never
        /// reads it. It changes only through the setter, Copy, or the reset to empty at the start
        /// of each Charger.
        /// </summary>
        [ProprieteAutomatized(Cle            = "LicenseKey"
                             ,ValeurParDefaut = ""
                             ,IsPersistant = false)]
        public String CleLicence
        {
            get => this._cleLicence;

            set => this._cleLicence = value;
        }

        /// <summary>
        /// Not persisted either. Each Charger call resets it to BusinessEvolution, so a value set
        /// before loading is lost.
        /// </summary>
        [ProprieteAutomatized(Cle            = "Edition"
                             ,ValeurParDefaut   = EnumEditionProduit.BusinessEvolution
                             ,IsPersistant = false)]
        public EnumEditionProduit Edition
        {
            get => this._edition;

            set => this._edition = value;
        }


        /// <summary>
        /// IsInitialiser = false matches Initialiser, which does not touch this value. It is loaded
        /// and saved only under ExecutionTCPIP.
        /// </summary>
        [ProprieteAutomatized(Cle                  = "IdentityProviderType"
                             ,ValeurParDefaut      = EnumIdentityProviderType.ActiveDirectory
                             ,ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,ConditionCharger     = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,IsInitialiser        = false)]
        public EnumIdentityProviderType IdentityProviderType
        {
            get => _identityProviderType;

            set => _identityProviderType = value;
        }


        [ProprieteAutomatized(Cle                  = "ActiveDirectory"
                             ,ValeurParDefaut        = ""
                             ,ConditionEnregistrer   = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,ConditionCharger       = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,IsInitialiser          = false)]
        public String DomaineActiveDirectory
        {
            get => this._domaineActiveDirectory;

            set => this._domaineActiveDirectory = value;
        }

        [ProprieteAutomatized(Cle                  = "IdentifiantActiveDirectory"
                             ,ValeurParDefaut      = ""
                             ,ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,ConditionCharger     = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,IsInitialiser        = false)]
        public String IdentifiantActiveDirectory
        {
            get => this._identifiantActiveDirectory;

            set => this._identifiantActiveDirectory = value;
        }

        [ProprieteAutomatized(Cle                  = "MotDePasseActiveDirectory"
                             ,ValeurParDefaut      = ""
                             ,ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,ConditionCharger     = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,IsInitialiser        = false)]
        public String MotDePasseActiveDirectory
        {
            get => this._motDePasseActiveDirectory;

            set => this._motDePasseActiveDirectory = value;
        }

        [ProprieteAutomatized(Cle                  = "IsOnlyFirstLevelActiveDirectory"
                             ,ValeurParDefaut      = false
                             ,ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,ConditionCharger     = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,IsInitialiser        = false)]
        public Boolean IsOnlyFirstLevelActiveDirectory
        {
            get => this._isOnlyFirstLevelActiveDirectory;

            set => this._isOnlyFirstLevelActiveDirectory = value;
        }

        // Nouvelles propriétés pour Azure AD OAuth2
        [ProprieteAutomatized(Cle                  = "TenantName"
                             ,ValeurParDefaut      = ""
                             ,ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,ConditionCharger     = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,IsInitialiser        = false)]
        public String TenantName
        {
            get => this._tenantName;

            set => this._tenantName = value;
        }

        [ProprieteAutomatized(Cle                  = "TenantId"
                             ,ValeurParDefaut      = ""
                             ,ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,ConditionCharger     = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,IsInitialiser        = false)]
        public String TenantId
        {
            get => this._tenantId;

            set => this._tenantId = value;
        }

        [ProprieteAutomatized(Cle                  = "ClientId"
                             ,ValeurParDefaut      = ""
                             ,ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,ConditionCharger     = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,IsInitialiser        = false)]
        public String ClientId
        {
            get => this._clientId;

            set => this._clientId = value;
        }

        [ProprieteAutomatized(Cle                  = "ClientSecret"
                             ,ValeurParDefaut      = ""
                             ,ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,ConditionCharger     = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,IsInitialiser        = false)]
        public String ClientSecret
        {
            get => this._clientSecret;

            set => this._clientSecret = value;
        }

        [ProprieteAutomatized(Cle                  = "DomainName"
                             ,ValeurParDefaut      = ""
                             ,ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,ConditionCharger     = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,IsInitialiser        = false)]
        public String DomainName
        {
            get => this._domainName;

            set => this._domainName = value;
        }

        [ProprieteAutomatized(Cle                  = "LoginPolicy"
                             ,ValeurParDefaut      = ""
                             ,ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,ConditionCharger     = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,IsInitialiser        = false)]
        public String LoginPolicy
        {
            get => this._loginPolicy;

            set => this._loginPolicy = value;
        }

        [ProprieteAutomatized(Cle                  = "RopcPolicy"
                             ,ValeurParDefaut      = ""
                             ,ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,ConditionCharger     = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,IsInitialiser        = false)]
        public String RopcPolicy
        {
            get => this._ropcPolicy;

            set => this._ropcPolicy = value;
        }



        /// <summary>
        /// This is the only ExecutionTCPIP-conditioned property here without IsInitialiser = false,
        /// which matches Initialiser setting it to false.
        /// </summary>
        [ProprieteAutomatized(Cle                  = "SynchroAuto"
                             ,ValeurParDefaut      = false
                             ,ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP"
                             ,ConditionCharger     = "args == EnumEnregistrerArgs.ExecutionTCPIP")]
        public Boolean IsSynchroAuto
        {
            get => this._isSynchroAuto;

            set => this._isSynchroAuto = value;
        }

        #endregion PROPRIETES

        /// <summary>
        /// Passes the current values to the factory by position. Most are strings, so swapping two
        /// arguments still compiles. After a load without ExecutionTCPIP the values are the ones
        /// held before that load, or null on a fresh instance.
        /// </summary>
        public IConfigurationIdentityProvider GetConfigurationIdentityProvider()
        {
            return FabriqueConfigurationIdentityProvider.Fabriquer(this.IdentityProviderType,
                                                        this.DomaineActiveDirectory,
                                                        this.IdentifiantActiveDirectory,
                                                        this.MotDePasseActiveDirectory,
                                                        this.IsOnlyFirstLevelActiveDirectory,
                                                        this.TenantName,
                                                        this.TenantId,
                                                        this.ClientId,
                                                        this.ClientSecret,
                                                        this.DomainName,
                                                        this.LoginPolicy,
                                                        this.RopcPolicy);
        }

        // Permet de corriger un bug sur le type d'identity provider des anciennes versions

        private RetourAvecErreur CorrigerIdentityProviderType(GroupePersistantDico pGroupe, EnumEnregistrerArgs pArgs, bool isChargerDepuisGray)
        {
            // When the group holds the identity provider type key, its value is read as a boolean
            // and written back under the same key as the enum, with true becoming LDAP and false
            // becoming ActiveDirectory. For example, a stored true is reloaded as LDAP. This runs
            // before Charger reads the key as EnumIdentityProviderType.
            if (pGroupe.Contains(EWLABDTAttributIdentityProvider.IDENTITY_PROVIDER_TYPE))
            {
                pGroupe.AjouterValeur(
                                          pGroupe
                                                 .GetPropriete<bool>(
                                                                     EWLABDTAttributIdentityProvider
                                                                        .IDENTITY_PROVIDER_TYPE)
                                              ? EnumIdentityProviderType.LDAP
                                              : EnumIdentityProviderType.ActiveDirectory,
                                          EWLABDTAttributIdentityProvider.IDENTITY_PROVIDER_TYPE,
                                          EnumIdentityProviderType.ActiveDirectory);
            }
            // Returns success in every case, including when the key is absent.
            return RetourAvecErreur.OperationReussie;
        }

        #region MEMBRES DE ICopyable

        /// <summary>
        /// Returns a new instance that carries only the constructor's defaults and no values from
        /// this one.
        /// </summary>
        public ICopyable CreerInstance()
        {
            return new InfoCompte();
        }

        #endregion MEMBRES DE ICopyable

        #region MEMBRES DE IEnregistrable

        /// <summary>
        /// Fills this instance from the group. Each key is read with GetProprieteAndRemove and a
        /// default value, so a missing key yields that default. The result list is empty on
        /// success. If the identity provider correction fails, its error is returned and no value
        /// is read.
        /// </summary>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args,
                                            bool isChargerDepuisGray)
        {
            // The reset comes first, so fields that are never read here, the license key and
            // edition, and IsSynchroAuto on a load without ExecutionTCPIP, end up with their
            // defaults and not with earlier values.
            this.Initialiser();

            RetourAvecListErreur aRetour = new RetourAvecListErreur();
            // This must run before the read of the identity provider type below, so that an older
            // boolean value has already become the enum by then.
            RetourAvecErreur     aFixRetour = this.CorrigerIdentityProviderType(groupe, args, isChargerDepuisGray);
            if (!aFixRetour.IsOperationReussie)
            {
                aRetour.Add(aFixRetour);
                return aRetour;
            }

            // A missing name gives String.Empty and a missing id gives 0, the same defaults
            // Enregistrer writes with.
            Nom = groupe.GetProprieteAndRemove<String>(EWLABDTAttributCompte.NOM, null, String.Empty);
            Id = groupe.GetProprieteAndRemove<Int32>(EWLABDTAttributCompte.ID, null, 0);

            // This and each ExecutionTCPIP block below read one provider value only in that mode.
            // Otherwise the property keeps its previous value. Example: a TCPIP load sets
            // TenantId, and a later load with other args leaves that TenantId in place.
            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                IdentityProviderType = groupe.GetProprieteAndRemove<EnumIdentityProviderType>(EWLABDTAttributIdentityProvider.IDENTITY_PROVIDER_TYPE, null, EnumIdentityProviderType.ActiveDirectory);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                DomaineActiveDirectory =
                    groupe.GetProprieteAndRemove<String>(EWLABDTAttributIdentityProvider.DOMAINE_ACTIVE_DIRECTORY, null, String.Empty);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                IdentifiantActiveDirectory =
                    groupe.GetProprieteAndRemove<String>(EWLABDTAttributIdentityProvider.IDENTIFIANT_ACTIVE_DIRECTORY, null, String.Empty);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                MotDePasseActiveDirectory =
                    groupe.GetProprieteAndRemove<String>(EWLABDTAttributIdentityProvider
                                                             .MOT_DE_PASSE_ACTIVE_DIRECTORY, null, String.Empty);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                IsOnlyFirstLevelActiveDirectory = 
                    groupe.GetProprieteAndRemove<Boolean>(EWLABDTAttributIdentityProvider.ISONLYFIRSTLEVEL, null, false);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                TenantName =                 groupe.GetProprieteAndRemove<String>(EWLABDTAttributIdentityProvider.TENANT_NAME, null, String.Empty);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                TenantId = groupe.GetProprieteAndRemove<String>(EWLABDTAttributIdentityProvider
                                                                            .AZUREAD_TENANT_ID, null, String.Empty);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                ClientId =groupe.GetProprieteAndRemove<String>(EWLABDTAttributIdentityProvider.AZUREAD_CLIENT_ID, null, String.Empty);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                ClientSecret = groupe.GetProprieteAndRemove<String>(EWLABDTAttributIdentityProvider
                                                                                .AZUREAD_CLIENT_SECRET, null, String.Empty);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                DomainName = groupe.GetProprieteAndRemove<String>(EWLABDTAttributIdentityProvider
                                                                                .AZUREAD_DOMAIN_NAME, null, String.Empty);
            }
            
            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                LoginPolicy = groupe.GetProprieteAndRemove<String>(EWLABDTAttributIdentityProvider
                                                                                .AZUREAD_LOGIN_POLICY, null, String.Empty);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                RopcPolicy = groupe.GetProprieteAndRemove<String>(EWLABDTAttributIdentityProvider
                                                                                .AZUREAD_ROPC_POLICY, null, String.Empty);
            }

            // With any other args, IsSynchroAuto stays false from Initialiser and does not keep
            // its previous value.
            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                IsSynchroAuto = groupe.GetProprieteAndRemove<Boolean>(EWLABDTAttributSynchro.SYNCHROAUTO, null, false);
            }

            return aRetour;
        }

        /// <summary>
        /// Writes name and id in every mode, passing the same defaults Charger uses. The identity
        /// provider and sync values are written only under ExecutionTCPIP, so a save in another
        /// mode leaves them out of the group. The license key and edition are never written.
        /// </summary>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(Nom, EWLABDTAttributCompte.NOM, String.Empty);
            groupe.AjouterValeur(Id, EWLABDTAttributCompte.ID, 0);

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                // Stored as the enum, which is the form CorrigerIdentityProviderType converts
                // older boolean values into on the next load.
                groupe.AjouterValeur(IdentityProviderType, EWLABDTAttributIdentityProvider.IDENTITY_PROVIDER_TYPE, EnumIdentityProviderType.ActiveDirectory);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                groupe.AjouterValeur(DomaineActiveDirectory,  EWLABDTAttributIdentityProvider.DOMAINE_ACTIVE_DIRECTORY,  String.Empty);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                groupe.AjouterValeur(IdentifiantActiveDirectory, EWLABDTAttributIdentityProvider.IDENTIFIANT_ACTIVE_DIRECTORY, String.Empty);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                groupe.AjouterValeur(MotDePasseActiveDirectory,  EWLABDTAttributIdentityProvider.MOT_DE_PASSE_ACTIVE_DIRECTORY, String.Empty);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                groupe.AjouterValeur(IsOnlyFirstLevelActiveDirectory,  EWLABDTAttributIdentityProvider.ISONLYFIRSTLEVEL, false);
            }

          
            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                groupe.AjouterValeur(TenantName, EWLABDTAttributIdentityProvider.TENANT_NAME, String.Empty);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                groupe.AjouterValeur(TenantId, EWLABDTAttributIdentityProvider.AZUREAD_TENANT_ID, String.Empty);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                groupe.AjouterValeur(ClientId, EWLABDTAttributIdentityProvider.AZUREAD_CLIENT_ID, String.Empty);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                groupe.AjouterValeur(ClientSecret, EWLABDTAttributIdentityProvider.AZUREAD_CLIENT_SECRET, String.Empty);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                groupe.AjouterValeur(DomainName, EWLABDTAttributIdentityProvider.AZUREAD_DOMAIN_NAME, String.Empty);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                groupe.AjouterValeur(LoginPolicy, EWLABDTAttributIdentityProvider.AZUREAD_LOGIN_POLICY, String.Empty);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                groupe.AjouterValeur(RopcPolicy, EWLABDTAttributIdentityProvider.AZUREAD_ROPC_POLICY, String.Empty);
            }

            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                // Written last, under a different attribute group from the identity provider keys,
                // and read back by Charger only under ExecutionTCPIP.
                groupe.AjouterValeur(IsSynchroAuto, EWLABDTAttributSynchro.SYNCHROAUTO, false);
            }
        }

        #endregion IEnregistrable

        /// <summary>
        /// Copies every property from another InfoCompte whatever the mode, including the license
        /// key and edition that persistence skips. A source of any other type throws
        /// InterneException naming both types. A null source also fails the type test, and then
        /// elementACopier.GetType() throws NullReferenceException before that message is built.
        /// </summary>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier is InfoCompte aElementCompte == false)
            {
                throw new InterneException(
                                           String.Concat( "Impossible de copier le type ", elementACopier.GetType(), " vers ",
                                                         this.GetType()));
            }
            this.Nom           = aElementCompte.Nom;
            this.Id            = aElementCompte.Id;
            this.CleLicence    = aElementCompte.CleLicence;
            this.Edition       = aElementCompte.Edition;

            // Provider values are copied with no ExecutionTCPIP test, unlike Charger and
            // Enregistrer.
            this.IdentityProviderType               = aElementCompte.IdentityProviderType;
            this.DomaineActiveDirectory             = aElementCompte.DomaineActiveDirectory;
            this.IdentifiantActiveDirectory         = aElementCompte.IdentifiantActiveDirectory;
            this.MotDePasseActiveDirectory          = aElementCompte.MotDePasseActiveDirectory;
            this.IsOnlyFirstLevelActiveDirectory    = aElementCompte.IsOnlyFirstLevelActiveDirectory;

            
            this.TenantName = aElementCompte.TenantName;
            this.TenantId   = aElementCompte.TenantId;
            this.ClientId = aElementCompte.ClientId;
            this.ClientSecret = aElementCompte.ClientSecret;
            this.DomainName = aElementCompte.DomainName;
            this.LoginPolicy = aElementCompte.LoginPolicy;
            this.RopcPolicy = aElementCompte.RopcPolicy;

            this.IsSynchroAuto = aElementCompte.IsSynchroAuto;
        }

        /// <summary>
        /// Resets only name, id, license key, edition and sync, which are the properties whose
        /// attributes do not set IsInitialiser = false. The provider fields are left as they are.
        /// </summary>
        private void Initialiser()
        {
            this.Nom = String.Empty;
            this.Id = 0;
            this.CleLicence = String.Empty;
            this.Edition = EnumEditionProduit.BusinessEvolution;

            this.IsSynchroAuto = false;
        }

        #region MEMBRES DE IEnregistrable

        /// <summary>
        /// The group key under which Charger and Enregistrer read and write this object's values.
        /// </summary>
        public String Cle => EWLABDTAttributCompte.CompteGroupe;

        #endregion MEMBRES DE IEnregistrable
    }
}
