/*
 * Describes, as an immutable value, a request to check a connector export. It holds the license
 * key, login, email address and product key of the requester, and the root of an EntreeItemExport
 * tree. The whole hierarchy is serialized nested under "tree". SortieCheckExtensionExport holds
 * the matching product key, connector name and error code.
 */
namespace MyIdentity.BI.Service
{
    using System.Runtime.Serialization;

    [DataContract(Name = "EntreeCheckConnectorExport", Namespace = "TelbeZa.DataContract")]
    public readonly struct EntreeCheckExtensionExport
    {
        [DataMember(Name = "license_key")]
        private readonly string m_CleLicence;

        [DataMember(Name = "login")]
        private readonly string m_Login;

        [DataMember(Name = "email_address")]
        private readonly string m_Email;

        [DataMember(Name = "product_key")]
        private readonly string m_CleProduit;

        /// <summary>
        /// A struct holding its own child list, so the root and every descendant are written in a
        /// single nested structure.
        /// </summary>
        [DataMember(Name = "tree")]
        private readonly EntreeItemExport m_Arborescence;

        /// <summary>
        /// Keeps the tree exactly as passed. Its child lists are shared with the caller, so later
        /// changes to them show up in this request.
        /// </summary>
        public EntreeCheckExtensionExport(
            string cleLicence,
            string login,
            string email,
            string cleProduit,
            EntreeItemExport arborescence)
        {
            this.m_CleLicence = cleLicence;
            this.m_Login = login;
            this.m_Email = email;
            this.m_CleProduit = cleProduit;
            this.m_Arborescence = arborescence;
        }

        public string CleLicence
        {
            get
            {
                return this.m_CleLicence;
            }
        }

        public string Login
        {
            get
            {
                return this.m_Login;
            }
        }

        public string Email
        {
            get
            {
                return this.m_Email;
            }
        }

        public string CleProduit
        {
            get
            {
                return this.m_CleProduit;
            }
        }

        public EntreeItemExport Arborescence
        {
            get
            {
                return this.m_Arborescence;
            }
        }
    }
}
