/*
 * Holds an account record like CompteDTO, extended with the account's users, licence groups and
 * embedded licences. The constructor takes only the account fields and starts each of the three
 * lists empty. Callers then fill them through Users, Groups and Embeddeds, since the struct is
 * readonly but its lists are not.
 */
using System.Collections.Generic;
using MyIdentity.BI.MyEnum;
using MyIdentityProvider.Abstraction.Interface;
using System.Runtime.Serialization;

namespace MyIdentity.BI.DTO
{
    [DataContract(Namespace = "TelbeZa.DataContract", Name = "AccountSystem")]
    public readonly struct CompteSystemeDTO
    {
        [DataMember(Name = "Id")]
        private readonly int _Id;
        [DataMember(Name = "LicenseKey")]
        private readonly string _CleLicence;
        [DataMember(Name = "AccountName")]
        private readonly string _NomCompte;
        [DataMember(Name = "Edition")]
        private readonly EnumEditionProduit _Edition;
        [DataMember(Name = "ConfigurationIdentityProvider")]
        private readonly IConfigurationIdentityProvider _ConfigurationIdentityProvider;
        [DataMember(Name = "IsSynchroAuto")]
        private readonly bool _IsSynchroAuto;
        [DataMember(Name = "Users")]
        private readonly List<UserLicenceDTO> _Users;
        [DataMember(Name = "Groups")]
        private readonly List<GroupeLicenceDTO> _Groups;
        [DataMember(Name = "Embeddeds")]
        private readonly List<EmbeddedLicenceDTO> _Embeddeds;

        public CompteSystemeDTO(int id, string cleLicence, string nomCompte, EnumEditionProduit edition
            , IConfigurationIdentityProvider configurationIdentityProvider, bool isSynchroAuto)
        {
            this._Id = id;
            this._CleLicence = cleLicence;
            this._NomCompte = nomCompte;
            this._Edition = edition;
            this._ConfigurationIdentityProvider = configurationIdentityProvider;
            this._IsSynchroAuto = isSynchroAuto;

            // The lists exist only when this constructor runs. A default(CompteSystemeDTO) has all
            // three set to null. DataContractSerializer does not call constructors either, so it
            // leaves a list null when that member is missing from the data.
            this._Users = new List<UserLicenceDTO>();
            this._Groups = new List<GroupeLicenceDTO>();
            this._Embeddeds = new List<EmbeddedLicenceDTO>();
        }

        public int Id { get { return this._Id; } }
        public string CleLicence { get { return _CleLicence; } }
        public string NomCompte { get { return _NomCompte; } }
        public EnumEditionProduit Edition { get { return this._Edition; } }
        public IConfigurationIdentityProvider ConfigurationIdentityProvider { get { return this._ConfigurationIdentityProvider; } }
        public bool IsSynchroAuto { get { return this._IsSynchroAuto; } }

        /// <summary>
        /// Copying the struct copies only the list references, so every copy adds to and reads from
        /// the same three lists.
        /// </summary>
        public List<UserLicenceDTO> Users { get { return this._Users; } }
        public List<GroupeLicenceDTO> Groups { get { return this._Groups; } }
        public List<EmbeddedLicenceDTO> Embeddeds { get { return this._Embeddeds; } }
    }
}
