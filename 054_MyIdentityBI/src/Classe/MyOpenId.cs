/*
 * Immutable pair of tenant id and client id, with a ready-made empty value.
 */
namespace MyIdentity.BI.Classe
{
    public readonly struct MyOpenId
    {
        private readonly string _tenantId;
        private readonly string _clientId;

        public MyOpenId(string tenantId, string clientId)
        {
            _tenantId = tenantId;
            _clientId = clientId;
        }

        public string TenantId => _tenantId;

        public string ClientId => _clientId;

        /// <summary>
        /// Builds a new instance on each read with empty strings, unlike default(MyOpenId), whose
        /// fields are null.
        /// </summary>
        public static MyOpenId Empty => new MyOpenId(string.Empty, string.Empty);
    }
}
