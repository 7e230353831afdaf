namespace MyIdentityProvider.Abstraction.Interface
{
    /// <summary>
    /// Configuration d'identity provider de type graph
    /// </summary>
    public interface IConfigurationIdentityProviderGraph : IConfigurationIdentityProvider
    {
        /// <summary>
        /// Nom du TenantName (correspond uniquement au suffixe)
        /// </summary>
        public string TenantName { get; }

        /// <summary>
        /// Id du Tenant
        /// </summary>
        public string TenantId { get; }
        
        /// <summary>
        /// Id de l'application
        /// </summary>
        public string ClientId { get; }
        
        /// <summary>
        /// Secret de l'application
        /// </summary>
        public string ClientSecret { get; }

        /// <summary>
        /// Url d'authentification Graph
        /// </summary>
        public string Authority { get; }
    }
}
