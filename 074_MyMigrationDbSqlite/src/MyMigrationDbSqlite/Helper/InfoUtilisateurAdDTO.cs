/*
 * Immutable serializable struct that carries a user's login, last and first name, SID, e-mail,
 * active flag and group SIDs. The DataMember names map the private French-named fields to English
 * wire names, so the serialized form does not depend on the property names.
 */
#nullable disable

using System.Linq;
using System.Runtime.Serialization;

namespace MyMigrationDbSqlite.Helper
{
  [DataContract(Name = "InfoAdUserDTO", Namespace = "TelbeZa.DataContract")]
  public readonly struct InfoUtilisateurAdDTO
    {
        [DataMember(Name = "Login")] private readonly string _login;
        [DataMember(Name = "LastName")] private readonly string _nom;
        [DataMember(Name = "FirstName")] private readonly string _prenom;
        [DataMember(Name = "Sid")] private readonly string _sid;
        [DataMember(Name = "Email")] private readonly string _email;
        [DataMember(Name = "IsActive")] private readonly bool _isActif;
        /// <summary>
        /// Being readonly fixes only the list reference; it does not fix the list's contents.
        /// </summary>
        [DataMember(Name = "GroupsSids")] private readonly System.Collections.Generic.List<string> _SidGroupes;

     
   
        public InfoUtilisateurAdDTO(string login, string nom, string prenom, string sid, string email, bool isActif, System.Collections.Generic.IEnumerable<string> groupes)
        {
            _login = login;
            _nom = nom;
            _prenom = prenom;
            _sid = sid;
            _email = email;
            _isActif = isActif;
            // ToList copies the sequence, so later changes to the caller's collection do not
            // appear here. A null groups argument throws ArgumentNullException.
            _SidGroupes = groupes.ToList();
        }

        // Properties "Expose"
        public string Login { get { return this._login; } }
        public string Nom { get { return this._nom; } }
        public string Prenom { get { return this._prenom; } }
        public string Sid { get { return this._sid; } }
        public string Email { get { return this._email; } }
        public bool IsActif { get { return this._isActif; } }
        /// <summary>
        /// Returns the stored list typed as read-only. On a default instance this returns null,
        /// because no constructor ran to set the field.
        /// </summary>
        public System.Collections.Generic.IReadOnlyCollection<string> SidGroupes { get { return this._SidGroupes; } } 
    }
}
