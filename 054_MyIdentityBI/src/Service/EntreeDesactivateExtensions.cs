/*
 * Describes a request to deactivate connectors on a server, serialized as
 * EntreeDesactivateConnectors. It shares the version, server and project members of the activation
 * request. The connectors themselves are given only as a list of license id strings under the same
 * "connectors" key.
 */
namespace MyIdentity.BI.Service
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract(Name = "EntreeDesactivateConnectors", Namespace = "TelbeZa.DataContract")]
    public sealed class EntreeDesactivateExtensions
    {
        [DataMember(Name = "version", IsRequired = false)]
        private string m_Version;

        [DataMember(Name = "server_serial_number", IsRequired = false)]
        private string m_NumeroSeriesServeur;

        [DataMember(Name = "server_name", IsRequired = false)]
        private string m_NomServeur;

        [DataMember(Name = "project_name", IsRequired = false)]
        private string m_NomProjet;

        /// <summary>
        /// Unlike the activation request, which sends EntreeExtension objects under "connectors",
        /// this one sends only string identifiers.
        /// </summary>
        [DataMember(Name = "connectors", IsRequired = false)]
        private List<string> m_LicencesId;

        /// <summary>
        /// The only constructor needs the list up front. It stores the reference without copying it
        /// and accepts null.
        /// </summary>
        public EntreeDesactivateExtensions(List<string> licenseId)
        {
            this.LicencesId = licenseId;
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

        public string NomProjet
        {
            get
            {
                return m_NomProjet;
            }
            set
            {
                m_NomProjet = value;
            }
        }

        public List<string> LicencesId
        {
            get
            {
                return m_LicencesId;
            }
            set
            {
                m_LicencesId = value;
            }
        }
    }
}
