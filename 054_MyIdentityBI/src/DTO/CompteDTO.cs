/*
 * Holds an account record: id, licence key, account name, product edition, identity-provider
 * configuration and the automatic synchronization flag. Because it is a readonly struct, every
 * field is fixed once constructed, and each assignment or argument pass copies the whole value.
 */
using MyIdentity.BI.MyEnum;
using MyIdentityProvider.Abstraction.Interface;
using System.Runtime.Serialization;

namespace MyIdentity.BI.DTO
{
    [DataContract(Namespace = "TelbeZa.DataContract", Name = "Account")]
    public readonly struct CompteDTO
    {
        [DataMember(Name = "Id")]
        private readonly int _Id;
        [DataMember(Name = "LicenseKey")]
        private readonly string _CleLicence;
        [DataMember(Name = "AccountName")]
        private readonly string _NomCompte;
        [DataMember(Name = "Edition")]
        private readonly EnumEditionProduit _Edition;
        /// <summary>
        /// This field is typed as an interface, so it holds whatever implementation the caller
        /// passed, and copies of the struct share that same object.
        /// </summary>
        [DataMember(Name = "ConfigurationIdentityProvider")]
        private readonly IConfigurationIdentityProvider _ConfigurationIdentityProvider;
        [DataMember(Name = "IsSynchroAuto")]
        private readonly bool _IsSynchroAuto;

        /// <summary>
        /// A default(CompteDTO), built without this constructor, has Id 0, null strings, the zero
        /// edition and a null configuration.
        /// </summary>
        public CompteDTO(int id, string cleLicence, string nomCompte, EnumEditionProduit edition
            , IConfigurationIdentityProvider configurationIdentityProvider, bool isSynchroAuto)
        {
            this._Id = id;
            this._CleLicence = cleLicence;
            this._NomCompte = nomCompte;
            this._Edition = edition;
            this._ConfigurationIdentityProvider = configurationIdentityProvider;
            this._IsSynchroAuto = isSynchroAuto;
        }

        public int Id { get { return this._Id; } }
        public string CleLicence { get { return this._CleLicence; } }
        public string NomCompte { get { return this._NomCompte; } }
        public EnumEditionProduit Edition { get { return this._Edition; } }
        public IConfigurationIdentityProvider ConfigurationIdentityProvider { get { return this._ConfigurationIdentityProvider; } }
        public bool IsSynchroAuto { get { return this._IsSynchroAuto; } }
    }
}
