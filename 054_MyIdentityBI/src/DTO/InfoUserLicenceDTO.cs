/*
 * Snapshot of one licence user as an immutable struct: id, names, login, email, Sid, and flags for
 * project creator, IsAD, active and locked. The constructor sets every field once, and the
 * serializer writes the fields under their DataMember names.
 */
using System.Runtime.Serialization;

namespace MyIdentity.BI.DTO
{
    [DataContract(Name = "InfoUserLicenceDTO", Namespace = "TelbeZa.DataContract")]
    public readonly struct InfoUserLicenceDTO
    {
        /// <summary>
        /// The id travels as IdUserLicence while the property is named IdUtilisateurLicence.
        /// </summary>
        [DataMember(Name = "IdUserLicence")]
        private readonly int _idUtilisateurLicence;

        [DataMember(Name = "LastName")]
        private readonly string _nom;

        [DataMember(Name = "FirstName")]
        private readonly string _prenom;

        [DataMember(Name = "IsProjectCreator")]
        private readonly bool _isProjectCreator;

        [DataMember(Name = "IsAD")]
        private readonly bool _isAD;

        [DataMember(Name = "Sid")]
        private readonly string _sid;

        [DataMember(Name = "Login")]
        private readonly string _login;

        [DataMember(Name = "Email")]
        private readonly string _email;

        /// <summary>
        /// IsActive and IsLocked are separate flags, so a user can be both active and locked.
        /// </summary>
        [DataMember(Name = "IsActive")]
        private readonly bool _isActive;

        [DataMember(Name = "IsLocked")]
        private readonly bool _isLocked;

        /// <summary>
        /// The parameters are positional and many share a type. Swapping nom and prenom, or
        /// isActive and isLocked, still compiles and silently stores the wrong value.
        /// </summary>
        public InfoUserLicenceDTO(int idUtilisateurLicence, string nom, string prenom, bool isProjectCreator, bool isAD, string sid, string login, string email, bool isActive, bool isLocked)
        {
            _idUtilisateurLicence = idUtilisateurLicence;
            _nom = nom;
            _prenom = prenom;
            _isProjectCreator = isProjectCreator;
            _isAD = isAD;
            _sid = sid;
            _login = login;
            _email = email;
            _isActive = isActive;
            _isLocked = isLocked;
        }

        public int IdUtilisateurLicence => _idUtilisateurLicence;

        public string Nom => _nom;

        public string Prenom => _prenom;

        public bool IsProjectCreator => _isProjectCreator;

        public bool IsAD => _isAD;

        public string Sid => _sid;

        public string Login => _login;

        public string Email => _email;

        public bool IsActive => _isActive;

        public bool IsLocked => _isLocked;
    }
}
