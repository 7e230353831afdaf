/*
 * Carries one product key to verify, serialized under the contract name EntreeConnector.
 */
namespace MyIdentity.BI.Service
{
    using System.Runtime.Serialization;

    [DataContract(Name = "EntreeConnector", Namespace = "TelbeZa.DataContract")]
    public sealed class EntreeVerifCleProduitExtension
    {
        /// <summary>
        /// Marked required: DataContractSerializer throws when "product_key" is missing from the
        /// input.
        /// </summary>
        [DataMember(Name = "product_key", IsRequired = true)]
        private string m_CleProduit;

        public EntreeVerifCleProduitExtension()
        {
        }

        public string CleProduit
        {
            get
            {
                return m_CleProduit;
            }
            set
            {
                m_CleProduit = value;
            }
        }
    }
}
