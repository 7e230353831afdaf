/*
 * Describes a request to update the version of licenses on a server. It holds the version, the
 * server serial number and name, and a list of license id strings. All members are settable and
 * optional on the wire.
 */
namespace MyIdentity.BI.Service
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract(Name = "EntreeUpdateLicensesVersion", Namespace = "TelbeZa.DataContract")]
    public sealed class EntreeUpdateLicensesVersion
    {
        [DataMember(Name = "version", IsRequired = false)]
        private string m_Version;

        [DataMember(Name = "server_serial_number", IsRequired = false)]
        private string m_NumeroSeriesServeur;

        [DataMember(Name = "server_name", IsRequired = false)]
        private string m_NomServeur;

        /// <summary>
        /// Serialized as "licenses_ids" and exposed through the property LicensesId; the three
        /// names differ slightly, and renaming the key changes the wire format.
        /// </summary>
        [DataMember(Name = "licenses_ids", IsRequired = false)]
        private List<string> m_LicenseIds;

        /// <summary>
        /// No list is created here, so LicensesId stays null until it is set or deserialized.
        /// </summary>
        public EntreeUpdateLicensesVersion()
        {
        }

        public string Version
        {
            get
            {
                return m_Version;
            }
            set
            {
                m_Version = value;
            }
        }

        public string NumeroSeriesServeur
        {
            get
            {
                return m_NumeroSeriesServeur;
            }
            set
            {
                m_NumeroSeriesServeur = value;
            }
        }

        public string NomServeur
        {
            get
            {
                return m_NomServeur;
            }
            set
            {
                m_NomServeur = value;
            }
        }

        public List<string> LicensesId
        {
            get
            {
                return m_LicenseIds;
            }
            set
            {
                m_LicenseIds = value;
            }
        }
    }
}
