/*
 * Holds a changeable embedded-licence entry for one account. It pairs a standard flag and licence
 * id with a rental flag and licence id, and links the licence group the entry belongs to.
 * DataMember sits on the properties, so serialization goes through the setters. Of the two
 * constructors, one leaves all values at their defaults and the other sets all seven through those
 * setters.
 */
using System.Runtime.Serialization;

namespace MyIdentity.BI.DTO
{
    [DataContract(Namespace = "TelbeZa.DataContract", Name = "EmbeddedLicence")]
    public sealed class EmbeddedLicenceDTO
    {
        private int _Id;
        private int _AccountId;
        private bool _IsEmbedded;
        private bool _IsEmbeddedRent;
        private string _IdLicenceEmbedded;
        private string _IdLicenceEmbeddedRent;
        private GroupeLicenceDTO _Groupe;

        public EmbeddedLicenceDTO() { }

        public EmbeddedLicenceDTO(int id, int accountId, bool isEmbedded, bool isEmbeddedRent, string idLicenceEmbedded, string idLicenceEmbeddedRent, GroupeLicenceDTO groupe)
        {
            this.Id = id;
            this.AccountId = accountId;
            this.IsEmbedded = isEmbedded;
            this.IsEmbeddedRent = isEmbeddedRent;
            this.IdLicenceEmbedded = idLicenceEmbedded;
            this.IdLicenceEmbeddedRent = idLicenceEmbeddedRent;
            this.Groupe = groupe;
        }

        /// <summary>
        /// This is serialized under lowercase id, unlike the Id name used by the other DTOs here.
        /// </summary>
        [DataMember(Name = "id")]
        public int Id { get { return this._Id; } set { this._Id = value; } }
        [DataMember(Name = "AccountId")]
        public int AccountId { get { return this._AccountId; } set { this._AccountId = value; } }
        [DataMember(Name = "IsEmbedded")]
        public bool IsEmbedded { get { return this._IsEmbedded; } set { this._IsEmbedded = value; } }
        [DataMember(Name = "IsEmbeddedRent")]
        public bool IsEmbeddedRent { get { return this._IsEmbeddedRent; } set { this._IsEmbeddedRent = value; } }
        [DataMember(Name = "IdLicenceEmbedded")]
        public string IdLicenceEmbedded { get { return _IdLicenceEmbedded; } set { _IdLicenceEmbedded = value; } }
        [DataMember(Name = "IdLicenceEmbeddedRent")]
        public string IdLicenceEmbeddedRent { get { return _IdLicenceEmbeddedRent; } set { _IdLicenceEmbeddedRent = value; } }
        /// <summary>
        /// This is serialized under the name Group. It stays null when the parameterless
        /// constructor is used and nothing is assigned.
        /// </summary>
        [DataMember(Name = "Group")]
        public GroupeLicenceDTO Groupe { get { return _Groupe; } set { _Groupe = value; } }
    }
}
