/*
 * Holds account information as an immutable struct: name, id, licence key, product edition,
 * identity provider configuration and whether synchronisation is automatic. The account type comes
 * only from the wire. The DataMember attributes sit on the private fields, which the serializer
 * fills directly.
 */
using System.Runtime.Serialization;
using MyIdentity.BI.MyEnum;
using MyIdentityProvider.Abstraction.Interface;

namespace MyIdentity.BI.DTO
{
    [DataContract(Name = "AccountInformations", Namespace = "TelbeZa.DataContract")]
    public readonly struct InfoCompteDTO
    {
        [DataMember(Name = "Name")]
        private readonly string _nom;

        [DataMember(Name = "Id")]
        private readonly int _id;

        [DataMember(Name = "LicenseKey")]
        private readonly string _cleLicence;

        [DataMember(Name = "Edition")]
        private readonly EnumEditionProduit _edition;

        /// <summary>
        /// Typed as an interface, so the serializer needs the concrete implementation declared as a
        /// known type to write or read it.
        /// </summary>
        [DataMember(Name = "ConfigurationIdentityProvider")]
        private readonly IConfigurationIdentityProvider _configurationIdentityProvider;

        [DataMember(Name = "IsSynchroAuto")]
        private readonly bool _isSynchroAuto;

        [DataMember(Name = "Type")]
        private readonly EnumType _type;

        /// <summary>
        /// The constructor does not set _type, which stays at its default value; only
        /// deserialization fills Type.
        /// </summary>
        public InfoCompteDTO(string nom, int id, string cleLicence, EnumEditionProduit edition, IConfigurationIdentityProvider configurationIdentityProvider, bool isSynchroAuto)
        {
            _nom = nom;
            _id = id;
            _cleLicence = cleLicence;
            _edition = edition;
            _configurationIdentityProvider = configurationIdentityProvider;
            _isSynchroAuto = isSynchroAuto;
        }

        public string Nom => _nom;

        public int Id => _id;

        public string CleLicence => _cleLicence;

        public EnumEditionProduit Edition => _edition;

        public IConfigurationIdentityProvider ConfigurationIdentityProvider => _configurationIdentityProvider;

        public bool IsSynchroAuto => _isSynchroAuto;

        /// <summary>Type du compte (lu par le serveur d'identité)</summary>
        public EnumType Type => _type;
    }
}
