/*
 * A view model that edits an identity-provider configuration. It keeps one field for each editable
 * setting across the Active Directory, Azure AD and Azure B2C kinds. Whenever a setter runs, it
 * rebuilds a fresh configuration object from those fields. It then flags whether the rebuilt
 * object differs from a baseline. The constructor fills the fields from the incoming
 * configuration's runtime type, and ActualiserConfigurationInitiale turns the current object into
 * the new baseline.
 */
#nullable enable

using System.Linq;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Abstraction.MyEnum;
using MyKernel.RUI.VueModele;

namespace MyAdministrator.RUI.VueModele
{
    public sealed class ConfigurationIdentityProviderVM : VueModeleBase
    {
        #region Fields

        private IConfigurationIdentityProvider? _configurationIdentityProviderInitiale;
        private bool _isModified;
        /// <summary>
        /// Each static name is computed once from its property expression and passed to
        /// OnPropertyChanged. This keeps the notification name tied to the property it selects.
        /// </summary>
        private static readonly string _IsModifiedPropertyName = ReflexionHelper<ConfigurationIdentityProviderVM>.GetNomMembreAvecAjout(c => c.IsModified);
        private IConfigurationIdentityProvider _configurationIdentityProvider;
        private static readonly string _ConfigurationIdentityProviderPropertyName = ReflexionHelper<ConfigurationIdentityProviderVM>.GetNomMembreAvecAjout(c => c.ConfigurationIdentityProvider);
        /// <summary>
        /// Created lazily by the IdentityProviderTypes getter, which the constructor triggers on
        /// first use.
        /// </summary>
        private MyObservableNommableValeurCollection<EnumIdentityProviderType>? _identityProviderTypes;
        private NommableValeurVM<EnumIdentityProviderType> _identityProviderType;
        private static readonly string _IdentityProviderTypePropertyName = ReflexionHelper<ConfigurationIdentityProviderVM>.GetNomMembreAvecAjout(c => c.IdentityProviderType);
        /// <summary>
        /// These per-kind fields are never cleared when the selected type changes. A user can
        /// switch away and back without losing typed values;
        /// ActualiserConfigurationIdentityProvider reads only the fields that belong to the
        /// selected type.
        /// </summary>
        private string? _domaineActiveDirectory;
        private static readonly string _DomaineActiveDirectoryPropertyName = ReflexionHelper<ConfigurationIdentityProviderVM>.GetNomMembreAvecAjout(c => c.DomaineActiveDirectory);
        private string? _identifiantActiveDirectory;
        private static readonly string _IdentifiantActiveDirectoryPropertyName = ReflexionHelper<ConfigurationIdentityProviderVM>.GetNomMembreAvecAjout(c => c.IdentifiantActiveDirectory);
        private string? _motDePasseActiveDirectory;
        private static readonly string _MotDePasseActiveDirectoryPropertyName = ReflexionHelper<ConfigurationIdentityProviderVM>.GetNomMembreAvecAjout(c => c.MotDePasseActiveDirectory);
        private bool _isOnlyFirstLevelAD;
        private static readonly string _IsOnlyFirstLevelADPropertyName = ReflexionHelper<ConfigurationIdentityProviderVM>.GetNomMembreAvecAjout(c => c.IsOnlyFirstLevelAD);
        private string? _tenantName;
        private static readonly string _TenantNamePropertyName = ReflexionHelper<ConfigurationIdentityProviderVM>.GetNomMembreAvecAjout(c => c.TenantName);
        /// <summary>
        /// Authority has no backing field, so its notification is raised by the BaseAuthority and
        /// TenantId setters, the two values it is built from.
        /// </summary>
        private static readonly string _AuthorityPropertyName = ReflexionHelper<ConfigurationIdentityProviderVM>.GetNomMembreAvecAjout(c => c.Authority);
        /// <summary>
        /// Starts from a constant set in the constructor rather than from the incoming
        /// configuration. None of the configuration constructors receives it.
        /// </summary>
        private string _baseAuthority;
        private static readonly string _BaseAuthorityPropertyName = ReflexionHelper<ConfigurationIdentityProviderVM>.GetNomMembreAvecAjout(c => c.BaseAuthority);
        private string? _tenantId;
        private static readonly string _TenantIdPropertyName = ReflexionHelper<ConfigurationIdentityProviderVM>.GetNomMembreAvecAjout(c => c.TenantId);
        private string? _clientId;
        private static readonly string _ClientIdPropertyName = ReflexionHelper<ConfigurationIdentityProviderVM>.GetNomMembreAvecAjout(c => c.ClientId);
        private string? _clientSecret;
        private static readonly string _ClientSecretPropertyName = ReflexionHelper<ConfigurationIdentityProviderVM>.GetNomMembreAvecAjout(c => c.ClientSecret);
        private string? _domainName;
        private static readonly string _DomainNamePropertyName = ReflexionHelper<ConfigurationIdentityProviderVM>.GetNomMembreAvecAjout(c => c.DomainName);
        private string? _loginPolicy;
        private static readonly string _LoginPolicyPropertyName = ReflexionHelper<ConfigurationIdentityProviderVM>.GetNomMembreAvecAjout(c => c.LoginPolicy);
        private string? _ropcPolicy;
        private static readonly string _RopcPolicyPropertyName = ReflexionHelper<ConfigurationIdentityProviderVM>.GetNomMembreAvecAjout(c => c.RopcPolicy);

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Fields are assigned directly instead of through the setters. This raises no
        /// notifications and skips the rebuild, so IsModified starts false and the current
        /// configuration is the incoming object itself. A null argument is replaced by a "none"
        /// configuration, while the baseline stays null.
        /// </summary>
        internal ConfigurationIdentityProviderVM(IConfigurationIdentityProvider? configurationIdentityProviderInitiale)
        {
            ConfigurationIdentityProviderInitiale = configurationIdentityProviderInitiale;
            _configurationIdentityProvider = configurationIdentityProviderInitiale ?? new ConfigurationIdentityProviderAucun();
            _baseAuthority = "https://login.microsoftonline.com/";
            // First throws InvalidOperationException if no listed type has a Valeur equal to the
            // configuration's Type.
            _identityProviderType = IdentityProviderTypes.First(type => type.Valeur == _configurationIdentityProvider.Type);

            // Fields are chosen by runtime type. Any other configuration type, including the
            // "none" one, leaves the string fields null and IsOnlyFirstLevelAD false.
            switch (_configurationIdentityProvider)
            {
                case ConfigurationIdPActiveDirectory idPActiveDirectory:
                    _domaineActiveDirectory = idPActiveDirectory.Domaine;
                    _identifiantActiveDirectory = idPActiveDirectory.Identifiant;
                    _motDePasseActiveDirectory = idPActiveDirectory.MotDePasse;
                    _isOnlyFirstLevelAD = idPActiveDirectory.IsOnlyFirstLevel;
                    break;
                case ConfigurationAzureActiveDirectory azureActiveDirectory:
                    _tenantName = azureActiveDirectory.TenantName;
                    _tenantId = azureActiveDirectory.TenantId;
                    _clientId = azureActiveDirectory.ClientId;
                    _clientSecret = azureActiveDirectory.ClientSecret;
                    break;
                case ConfigurationAzureB2C azureB2C:
                    _tenantName = azureB2C.TenantName;
                    _tenantId = azureB2C.TenantId;
                    _clientId = azureB2C.ClientId;
                    _clientSecret = azureB2C.ClientSecret;
                    _domainName = azureB2C.DomainName;
                    _loginPolicy = azureB2C.LoginPolicy;
                    _ropcPolicy = azureB2C.RopcPolicy;
                    break;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The getter exposes a field that can hold null (the constructor stores a null argument
        /// unchanged) through a non-nullable type.
        /// </summary>
        private IConfigurationIdentityProvider ConfigurationIdentityProviderInitiale
        {
            get => _configurationIdentityProviderInitiale;
            set => _configurationIdentityProviderInitiale = value;
        }

        /// <summary>
        /// The setter is private, so only the two Actualiser methods change this flag. Each
        /// assignment raises a notification, even when the value is unchanged.
        /// </summary>
        public bool IsModified
        {
            get => _isModified;
            private set
            {
                _isModified = value;
                OnPropertyChanged(_IsModifiedPropertyName);
            }
        }

        public IConfigurationIdentityProvider ConfigurationIdentityProvider => _configurationIdentityProvider;

        /// <summary>
        /// Display names come from the enum's ToString. The list is materialised once and cached in
        /// the field for every later call.
        /// </summary>
        public MyObservableNommableValeurCollection<EnumIdentityProviderType> IdentityProviderTypes => _identityProviderTypes ??= new MyObservableNommableValeurCollection<EnumIdentityProviderType>(EnumIdentityProviderTypeHelper.GetTypes().ToList(), type => type.ToString(), null);

        /// <summary>
        /// Changing the selection rebuilds a configuration of a different concrete type from the
        /// fields already held.
        /// </summary>
        public NommableValeurVM<EnumIdentityProviderType> IdentityProviderType
        {
            get => _identityProviderType;
            set
            {
                _identityProviderType = value;
                OnPropertyChanged(_IdentityProviderTypePropertyName);

                ActualiserConfigurationIdentityProvider();
            }
        }

        #region ActiveDirectory

        public string? DomaineActiveDirectory
        {
            get => _domaineActiveDirectory;
            set
            {
                _domaineActiveDirectory = value;
                OnPropertyChanged(_DomaineActiveDirectoryPropertyName);

                ActualiserConfigurationIdentityProvider();
            }
        }

        /// <summary>
        /// The getter turns null into an empty string for binding. The field itself stays null
        /// until assigned, and the rebuild passes that raw field as Identifiant.
        /// </summary>
        public string IdentifiantActiveDirectory
        {
            get => _identifiantActiveDirectory ?? string.Empty;
            set
            {
                _identifiantActiveDirectory = value;
                OnPropertyChanged(_IdentifiantActiveDirectoryPropertyName);

                ActualiserConfigurationIdentityProvider();
            }
        }

        public string MotDePasseActiveDirectory
        {
            get => _motDePasseActiveDirectory ?? string.Empty;
            set
            {
                _motDePasseActiveDirectory = value;
                OnPropertyChanged(_MotDePasseActiveDirectoryPropertyName);

                ActualiserConfigurationIdentityProvider();
            }
        }

        public bool IsOnlyFirstLevelAD
        {
            get => _isOnlyFirstLevelAD;
            set
            {
                _isOnlyFirstLevelAD = value;
                OnPropertyChanged(_IsOnlyFirstLevelADPropertyName);

                ActualiserConfigurationIdentityProvider();
            }
        }

        #endregion

        #region AzureActiveDirectory & AzureB2C

        public string? TenantName
        {
            get => _tenantName;
            set
            {
                _tenantName = value;
                OnPropertyChanged(_TenantNamePropertyName);

                ActualiserConfigurationIdentityProvider();
            }
        }

        /// <summary>
        /// Plain concatenation: a BaseAuthority of "B/" and a TenantId of "t1" give "B/t1". A null
        /// TenantId concatenates as empty, so Authority is BaseAuthority alone.
        /// </summary>
        public string Authority => BaseAuthority + TenantId;

        /// <summary>
        /// Notifies Authority as well, because Authority is derived from this value. The rebuild
        /// still runs, although the rebuilt configuration does not take this value.
        /// </summary>
        public string BaseAuthority
        {
            get => _baseAuthority;
            set
            {
                _baseAuthority = value;
                OnPropertyChanged(_BaseAuthorityPropertyName);
                OnPropertyChanged(_AuthorityPropertyName);

                ActualiserConfigurationIdentityProvider();
            }
        }

        /// <summary>
        /// Also notifies Authority, which appends this value to BaseAuthority.
        /// </summary>
        public string? TenantId
        {
            get => _tenantId;
            set
            {
                _tenantId = value;
                OnPropertyChanged(_TenantIdPropertyName);
                OnPropertyChanged(_AuthorityPropertyName);

                ActualiserConfigurationIdentityProvider();
            }
        }

        /// <summary>
        /// Null is read as empty here. The rebuild tests the raw field with IsNullOrWhiteSpace to
        /// decide whether the secret is kept.
        /// </summary>
        public string ClientId
        {
            get => _clientId ?? string.Empty;
            set
            {
                _clientId = value;
                OnPropertyChanged(_ClientIdPropertyName);

                ActualiserConfigurationIdentityProvider();
            }
        }

        public string ClientSecret
        {
            get => _clientSecret ?? string.Empty;
            set
            {
                _clientSecret = value;
                OnPropertyChanged(_ClientSecretPropertyName);

                ActualiserConfigurationIdentityProvider();
            }
        }

        #endregion

        #region AzureB2C

        public string? DomainName
        {
            get => _domainName;
            set
            {
                _domainName = value;
                OnPropertyChanged(_DomainNamePropertyName);

                ActualiserConfigurationIdentityProvider();
            }
        }

        public string? LoginPolicy
        {
            get => _loginPolicy;
            set
            {
                _loginPolicy = value;
                OnPropertyChanged(_LoginPolicyPropertyName);

                ActualiserConfigurationIdentityProvider();
            }
        }

        public string? RopcPolicy
        {
            get => _ropcPolicy;
            set
            {
                _ropcPolicy = value;
                OnPropertyChanged(_RopcPolicyPropertyName);

                ActualiserConfigurationIdentityProvider();
            }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Always builds a new object rather than mutating the current one, so the baseline
        /// reference held from ActualiserConfigurationInitiale is never altered. A password or
        /// secret is replaced by an empty string when the matching identifier or client id is null
        /// or whitespace. For example, a client id of "  " with secret "s" yields secret "". A null
        /// domain, tenant name or tenant id becomes empty. An unlisted type value falls back to the
        /// "none" configuration.
        /// </summary>
        private void ActualiserConfigurationIdentityProvider()
        {
            _configurationIdentityProvider = _identityProviderType.Valeur switch
            {
                EnumIdentityProviderType.ActiveDirectory => new ConfigurationIdPActiveDirectory()
                {
                    Domaine = _domaineActiveDirectory ?? string.Empty,
                    Identifiant = _identifiantActiveDirectory,
                    MotDePasse = string.IsNullOrWhiteSpace(_identifiantActiveDirectory) ? string.Empty : _motDePasseActiveDirectory,
                    IsOnlyFirstLevel = _isOnlyFirstLevelAD
                },
                EnumIdentityProviderType.AzureActiveDirectory => new ConfigurationAzureActiveDirectory(_tenantName ?? string.Empty, _tenantId ?? string.Empty, _clientId, string.IsNullOrWhiteSpace(_clientId) ? string.Empty : _clientSecret),
                EnumIdentityProviderType.AzureB2C => new ConfigurationAzureB2C(_tenantName ?? string.Empty, _tenantId ?? string.Empty, _clientId, string.IsNullOrWhiteSpace(_clientId) ? string.Empty : _clientSecret, _domainName, _loginPolicy, _ropcPolicy),
                _ => new ConfigurationIdentityProviderAucun()
            };

            // Raised before IsModified so that listeners of IsModified can already read the
            // rebuilt configuration.
            OnPropertyChanged(_ConfigurationIdentityProviderPropertyName);

            // The comparison uses the configuration types' own Equals against the baseline.
            // IsModified is therefore only as precise as that equality; with a null baseline, the
            // result depends on how those types handle null.
            IsModified = !_configurationIdentityProvider.Equals(ConfigurationIdentityProviderInitiale);
        }

        /// <summary>
        /// Makes the current object the baseline by reference and clears IsModified without
        /// rebuilding. Later edits produce new objects and compare against this one.
        /// </summary>
        public void ActualiserConfigurationInitiale()
        {
            ConfigurationIdentityProviderInitiale = ConfigurationIdentityProvider;
            IsModified = false;
        }

        #endregion
    }
}
