/*
 * Describes, as an immutable value, the state of a license returned by the service. It holds
 * rental and NFR flags, the total and used counts, the EnumLicence type, an EnumInside value, and
 * an inside editor key and name. Every member is optional on read, so absent values come back as
 * false, 0, the enum's zero value or null.
 */
namespace MyIdentity.BI.Service
{
    using System.Runtime.Serialization;
    using MyIdentity.BI.MyEnum;

    [DataContract(Name = "LicenceInfo", Namespace = "TelbeZa.DataContract")]
    public readonly struct LicenceInfo
    {
        [DataMember(Name = "is_locative", IsRequired = false)]
        private readonly bool m_IsRent;

        [DataMember(Name = "is_nfr", IsRequired = false)]
        private readonly bool m_IsNFR;

        /// <summary>
        /// Nothing here checks that used stays at or below total; with total 5 and used 7, both are
        /// kept as given.
        /// </summary>
        [DataMember(Name = "total", IsRequired = false)]
        private readonly int m_Total;

        [DataMember(Name = "used", IsRequired = false)]
        private readonly int m_Used;

        [DataMember(Name = "type", IsRequired = false)]
        private readonly EnumLicence m_Type;

        /// <summary>
        /// Typed as EnumInside here, while the assignment messages use a plain bool is_inside.
        /// </summary>
        [DataMember(Name = "inside", IsRequired = false)]
        private readonly EnumInside m_Inside;

        [DataMember(Name = "inside_editor_key", IsRequired = false)]
        private readonly string m_InsideEditorKey;

        /// <summary>
        /// Serialized under the generic key "name" but exposed as InsideEditorName.
        /// </summary>
        [DataMember(Name = "name", IsRequired = false)]
        private readonly string m_InsideEditorName;

        /// <summary>
        /// All eight values are stored unchanged, with no checks.
        /// </summary>
        public LicenceInfo(
            bool isRent, 
            bool isNFR, 
            int total, 
            int used, 
            EnumLicence typeLicence, 
            EnumInside inside, 
            string insideEditorKey,
            string insideEditorName)
        {
            this.m_IsRent = isRent;
            this.m_IsNFR = isNFR;
            this.m_Total = total;
            this.m_Used = used;
            this.m_Type = typeLicence;
            this.m_Inside = inside;
            this.m_InsideEditorKey = insideEditorKey;
            this.m_InsideEditorName = insideEditorName;
        }

        public bool IsRent
        {
            get
            {
                return this.m_IsRent;
            }
        }

        public bool IsNFR
        {
            get
            {
                return this.m_IsNFR;
            }
        }

        public int Total
        {
            get
            {
                return this.m_Total;
            }
        }

        public int Used
        {
            get
            {
                return this.m_Used;
            }
        }

        public EnumLicence Type
        {
            get
            {
                return this.m_Type;
            }
        }

        public EnumInside Inside
        {
            get
            {
                return this.m_Inside;
            }
        }

        public string InsideEditorKey
        {
            get
            {
                return m_InsideEditorKey;
            }
        }

        public string InsideEditorName
        {
            get
            {
                return m_InsideEditorName;
            }
        }
    }
}
