/*
 * Carries one request to release a licence, naming it by login, rental flag, licence type and
 * licence id. Like the assignment request, it is a mutable holder whose properties travel under
 * snake_case wire names.
 */
using System.Runtime.Serialization;
using MyCore.FW.Helper;
using MyIdentity.BI.MyEnum;

namespace MyIdentity.BI.DTO
{
    [DataContract(Name = "EntreeLiberationLicenceDTO", Namespace = "TelbeZa.DataContract")]
    public sealed class EntreeLiberationLicenceDTO
    {
        private string login;
        private bool isLocatif;
        private EnumLicence type;
        private string idLicence;

        public EntreeLiberationLicenceDTO() { }

        [DataMember(Name = "login")]
        public string Login { get => login; set => login = value; }

        [DataMember(Name = "is_locative")]
        public bool IsLocatif { get => isLocatif; set => isLocatif = value; }

        [DataMember(Name = "type")]
        public EnumLicence Type { get => type; set => type = value; }

        /// <summary>
        /// Travels as id_licence and stays a string; nothing here parses it.
        /// </summary>
        [DataMember(Name = "id_licence")]
        public string IdLicence { get => idLicence; set => idLicence = value; }
    }
}
