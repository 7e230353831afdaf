/*
 * Describes, as an immutable value, the result of assigning a license to one login. It holds the
 * int license id, the rental flag, an optional end date, the EnumLicence type, and an inside flag
 * with its editor key. The members follow EntreeAttributionLicence, with the name and email
 * replaced by the assigned id and rent end date.
 */
namespace MyIdentity.BI.Service
{
    using System.Runtime.Serialization;
    using MyIdentity.BI.MyEnum;

    [DataContract(Name = "SortieAttributionLicence", Namespace = "TelbeZa.DataContract")]
    public readonly struct SortieAttributionLicence
    {
        [DataMember(Name = "login")]
        private readonly string m_Login;

        /// <summary>
        /// An int here, while EntreeGetEndRentDate and the deactivate and update requests use
        /// string license ids.
        /// </summary>
        [DataMember(Name = "license_id")]
        private readonly int m_LicenceId;

        [DataMember(Name = "is_locative")]
        private readonly bool m_IsLocatif;

        /// <summary>
        /// Kept as a string, not a date type, so its format is whatever the sender wrote.
        /// </summary>
        [DataMember(Name = "end_rent_date", IsRequired = false)]
        private readonly string m_DateFinLocation;

        [DataMember(Name = "type")]
        private readonly EnumLicence m_Type;

        [DataMember(Name = "is_inside")]
        private readonly bool m_IsInside;

        [DataMember(Name = "inside_editor_key")]
        private readonly string m_InsideEditorKey;

        /// <summary>
        /// Stores the seven values unchanged; no check links dateFinLocation to isLocatif.
        /// </summary>
        public SortieAttributionLicence(
            string login,
            int licenceId,
            bool isLocatif,
            string dateFinLocation,
            EnumLicence typeLicence,
            bool isInside,
            string insideEditorKey)
        {
            this.m_Login = login;
            this.m_LicenceId = licenceId;
            this.m_IsLocatif = isLocatif;
            this.m_DateFinLocation = dateFinLocation;
            this.m_Type = typeLicence;
            this.m_IsInside = isInside;
            this.m_InsideEditorKey = insideEditorKey;
        }

        public string Login
        {
            get
            {
                return this.m_Login;
            }
        }

        public int LicenceId
        {
            get
            {
                return this.m_LicenceId;
            }
        }

        public bool IsLocatif
        {
            get
            {
                return this.m_IsLocatif;
            }
        }

        public string DateFinLocation
        {
            get
            {
                return this.m_DateFinLocation;
            }
        }

        public EnumLicence Type
        {
            get
            {
                return this.m_Type;
            }
        }

        public bool IsInside
        {
            get
            {
                return this.m_IsInside;
            }
        }

        public string InsideEditorKey
        {
            get
            {
                return this.m_InsideEditorKey;
            }
        }
    }
}
