/*
 * Describes one user's licence in an error report: whether it is embedded, the user's names and
 * email, and the licence type, all fixed at construction.
 */
using MyCore.FW.Helper;
using MyIdentity.BI.MyEnum;
using System.Runtime.Serialization;

namespace MyIdentity.BI.DTO
{
    /// <summary>
    /// The wire name LicenseDTO differs from the class name, and the licence type goes out as
    /// UserRights while the property is named Type.
    /// </summary>
    [DataContract(Name = "LicenseDTO", Namespace = "TelbeZa.DataContract")]
    public sealed class LicenceProErreurDTO
    {
        [DataMember(Name = "IsEmbedded")]
        private readonly bool _isEmbedded;

        [DataMember(Name = "FirstNameUser")]
        private readonly string _firstNameUser;

        [DataMember(Name = "LastNameUser")]
        private readonly string _lastNameUser;

        [DataMember(Name = "EmailUser")]
        private readonly string _emailUser;

        [DataMember(Name = "UserRights")]
        private readonly EnumLicence _typeLicence;

        /// <summary>
        /// All values are stored as given, and no field can change afterwards.
        /// </summary>
        public LicenceProErreurDTO(bool isEmbedded, string firstNameUser, string lastNameUser, string emailUser, EnumLicence typeLicence)
        {
            _isEmbedded = isEmbedded;
            _firstNameUser = firstNameUser;
            _lastNameUser = lastNameUser;
            _emailUser = emailUser;
            _typeLicence = typeLicence;
        }

        public bool IsEmbedded => _isEmbedded;

        public string FirstNameUser => _firstNameUser;

        public string LastNameUser => _lastNameUser;

        public string EmailUser => _emailUser;

        public EnumLicence Type => _typeLicence;
    }
}
