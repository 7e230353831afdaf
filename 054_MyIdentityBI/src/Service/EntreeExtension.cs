/*
 * Names one connector to activate: a license key and a product key, both optional and settable,
 * serialized as EntreeConnector inside EntreeActivateExtensions.
 */
namespace MyIdentity.BI.Service
{
    using System.Runtime.Serialization;

    [DataContract(Name = "EntreeConnector", Namespace = "TelbeZa.DataContract")]
    public sealed class EntreeExtension
    {
        /// <summary>
        /// Left null until set; when absent on read, it stays null after deserialization.
        /// </summary>
        [DataMember(Name = "license_key", IsRequired = false)]
        private string m_CleLicence;

        [DataMember(Name = "product_key", IsRequired = false)]
        private string m_CleProduit;

        public EntreeExtension()
        {
        }

        public string CleLicence
        {
            get
            {
                return m_CleLicence;
            }
            set
            {
                m_CleLicence = value;
            }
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
