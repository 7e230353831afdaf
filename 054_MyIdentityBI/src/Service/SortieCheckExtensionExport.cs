/*
 * Describes, as an immutable value, the result of a connector export check: the product key, the
 * connector name and an integer error code.
 */
namespace MyIdentity.BI.Service
{
    using System.Runtime.Serialization;

    [DataContract(Name = "SortieCheckConnectorExport", Namespace = "TelbeZa.DataContract")]
    public readonly struct SortieCheckExtensionExport
    {
        [DataMember(Name = "product_key")]
        private readonly string m_CleProduit;

        [DataMember(Name = "connector_name")]
        private readonly string m_NomExtension;

        /// <summary>
        /// An int code; it is always written, because it has no IsRequired or EmitDefaultValue
        /// setting that would drop it.
        /// </summary>
        [DataMember(Name = "error")]
        private readonly int m_Erreur;

        public SortieCheckExtensionExport(string cleProduit, string nomExtension, int erreur)
        {
            this.m_CleProduit = cleProduit;
            this.m_NomExtension = nomExtension;
            this.m_Erreur = erreur;
        }

        public string CleProduit
        {
            get
            {
                return this.m_CleProduit;
            }
        }

        public string NomExtension
        {
            get
            {
                return this.m_NomExtension;
            }
        }

        public int Erreur
        {
            get
            {
                return this.m_Erreur;
            }
        }
    }
}
