/*
 * Holds a fixed snapshot of an authenticated user: identity, directory flag, account, login,
 * email, the Sid string, and the user's licences as AuthLicenceDTO items. The constructor fixes
 * every value, and each one is exposed read-only. DataContractSerializer writes the private fields
 * under the names given and sets them directly when reading, skipping the constructor.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MyIdentity.BI.DTO
{
    [DataContract(Namespace = "TelbeZa.DataContract", Name = "AuthUserDTO")]
    public sealed class AuthUserDTO
    {
        [DataMember(Name = "Id")]
        private readonly int _Id;
        [DataMember(Name = "FirstName")]
        private readonly string _FirstName;
        [DataMember(Name = "LastName")]
        private readonly string _LastName;
        [DataMember(Name = "IsAd")]
        private readonly bool _IsAd;
        [DataMember(Name = "AccountId")]
        private readonly int _AccountId;
        [DataMember(Name = "Login")]
        private readonly string _Login;
        [DataMember(Name = "Email")]
        private readonly string _Email;
        [DataMember(Name = "Sid")]
        private readonly string _SidUser;
        /// <summary>
        /// readonly fixes only the reference. The list passed to the constructor is stored as it
        /// is, so items can still be added or removed through Licences, and a null argument stays
        /// null.
        /// </summary>
        [DataMember(Name = "Licences")]
        private readonly List<AuthLicenceDTO> _Licences;

        public AuthUserDTO(int id, string firstName, string lastName, bool isAd, int accountId
            , string login, string email, string sidUser, List<AuthLicenceDTO> licences)
        {
            this._Id = id;
            this._FirstName = firstName;
            this._LastName = lastName;
            this._IsAd = isAd;
            this._AccountId = accountId;
            this._Login = login;
            this._Email = email;
            this._SidUser = sidUser;
            this._Licences = licences;
        }

        public int Id { get { return _Id; } }
        public string FirstName { get { return _FirstName; } }
        public string LastName { get { return _LastName; } }
        public bool IsAd { get { return _IsAd; } }
        public int AccountId { get { return _AccountId; } }
        public string Login { get { return _Login; } }
        public string Email { get { return _Email; } }
        public string SidUser { get { return _SidUser; } }
        public List<AuthLicenceDTO> Licences { get { return _Licences; } }
    }
}
