/*
 * Describes, as an immutable value, a request for account information, made of a version string
 * and a license key, both optional on the wire.
 */
namespace MyIdentity.BI.Service
{
    using System.Runtime.Serialization;

    [DataContract(Name = "EntreeGetAccountInfo", Namespace = "TelbeZa.DataContract")]
    public readonly struct EntreeGetAccountInfo
    {
        [DataMember(Name = "version", IsRequired = false)]
        private readonly string m_Version;

        [DataMember(Name = "license_key", IsRequired = false)]
        private readonly string m_CleLicence;

        /// <summary>
        /// Both arguments are stored unchanged; null is allowed for either.
        /// </summary>
        public EntreeGetAccountInfo(string version, string cleLicence)
        {
            this.m_Version = version;
            this.m_CleLicence = cleLicence;
        }

        public string Version
        {
            get
            {
                return m_Version;
            }
        }

        public string CleLicence
        {
            get
            {
                return m_CleLicence;
            }
        }
    }
}
