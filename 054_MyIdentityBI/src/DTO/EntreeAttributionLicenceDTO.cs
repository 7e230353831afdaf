/*
 * Carries one request to assign a licence to a login: name, first name and email, the licence
 * type, whether it is a rental, and Inside publisher details. It is a mutable holder with get/set
 * over private fields. Each property travels under a snake_case wire name, so Nom goes out as
 * last_name and Prenom as first_name.
 */
using System.Runtime.Serialization;
using MyCore.FW.Helper;
using MyIdentity.BI.MyEnum;

namespace MyIdentity.BI.DTO
{
    /// <summary>
    /// The contract name and namespace form the wire identity; changing either stops existing
    /// payloads from matching this type.
    /// </summary>
    [DataContract(Name = "EntreeAttributionLicenceDTO", Namespace = "TelbeZa.DataContract")]
    public sealed class EntreeAttributionLicenceDTO
    {
        private string login;
        private string nom;
        private string prenom;
        private string email;
        private bool isLocatif;
        private EnumLicence type;
        private bool isInside;
        private string cleEditeurInside;

        public EntreeAttributionLicenceDTO() { }

        [DataMember(Name = "login")]
        public string Login { get => login; set => login = value; }

        [DataMember(Name = "last_name", IsRequired = false)]
        public string Nom { get => nom; set => nom = value; }

        [DataMember(Name = "first_name", IsRequired = false)]
        public string Prenom { get => prenom; set => prenom = value; }

        [DataMember(Name = "email", IsRequired = false)]
        public string Email { get => email; set => email = value; }

        [DataMember(Name = "is_locative")]
        public bool IsLocatif { get => isLocatif; set => isLocatif = value; }

        [DataMember(Name = "type")]
        public EnumLicence Type { get => type; set => type = value; }

        [DataMember(Name = "is_inside")]
        public bool IsInside { get => isInside; set => isInside = value; }

        /// <summary>
        /// Sent whatever IsInside holds; nothing here checks that the two agree.
        /// </summary>
        [DataMember(Name = "inside_editor_key")]
        public string CleEditeurInside { get => cleEditeurInside; set => cleEditeurInside = value; }
    }
}
