/*
 * Describes the response to a connector activation request. It echoes the server serial number and
 * name and the project name, and adds a list of SortieExtension results and an integer error code.
 * All members are settable and optional on read.
 */
namespace MyIdentity.BI.Service
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract(Name = "SortieActivateConnectors", Namespace = "TelbeZa.DataContract")]
    public sealed class SortieActivateExtensions
    {
        [DataMember(Name = "server_serial_number", IsRequired = false)]
        private string m_NumeroSeriesServeur;

        [DataMember(Name = "server_name", IsRequired = false)]
        private string m_NomServeur;

        [DataMember(Name = "project_name", IsRequired = false)]
        private string m_NomProjet;

        /// <summary>
        /// Null until set or deserialized; the constructor creates no list.
        /// </summary>
        [DataMember(Name = "connectors", IsRequired = false)]
        private List<SortieExtension> m_Extensions;

        /// <summary>
        /// An int field, so a response without "error" reads as 0.
        /// </summary>
        [DataMember(Name = "error", IsRequired = false)]
        private int m_Erreur;

        public SortieActivateExtensions()
        {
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

        public List<SortieExtension> Extensions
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

        public int Erreur
        {
            get
            {
                return m_Erreur;
            }
            set
            {
                m_Erreur = value;
            }
        }
    }
}
