/*
 * Describes a request to activate connectors on a server, serialized as EntreeActivateConnectors.
 * It carries the version, the server serial number and name, the project name, and a list of
 * EntreeExtension entries that each pair a license key with a product key. All members are mutable
 * and marked optional, so the caller fills in only what the request needs.
 */
namespace MyIdentity.BI.Service
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract(Name = "EntreeActivateConnectors", Namespace = "TelbeZa.DataContract")]
    public sealed class EntreeActivateExtensions
    {
        [DataMember(Name = "version", IsRequired = false)]
        private string m_Version;

        [DataMember(Name = "server_serial_number", IsRequired = false)]
        private string m_NumeroSeriesServeur;

        [DataMember(Name = "server_name", IsRequired = false)]
        private string m_NomServeur;

        [DataMember(Name = "project_name", IsRequired = false)]
        private string m_NomProjet;

        [DataMember(Name = "connectors", IsRequired = false)]
        private List<EntreeExtension> m_Extensions;

        /// <summary>
        /// Code that builds the request starts with an empty list. DataContractSerializer does not
        /// run this constructor, so on a deserialized instance Extensions is null if "connectors"
        /// was absent.
        /// </summary>
        public EntreeActivateExtensions()
        {
            this.Extensions = new List<EntreeExtension>();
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

        /// <summary>
        /// The setter replaces the whole list and accepts null, so readers should not assume a
        /// non-null list.
        /// </summary>
        public List<EntreeExtension> Extensions
        {
            get
            {
                return m_Extensions;
            }
            set
            {
                m_Extensions = value;
            }
        }
    }
}
