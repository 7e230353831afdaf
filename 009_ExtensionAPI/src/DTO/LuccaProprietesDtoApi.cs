using Extension.API.Controllers.Interfaces;

namespace Extension.API.DTO
{
    /// <summary>
    /// Data of the properties of a client
    /// </summary>
    public sealed record LuccaProprietesDtoApi : IDomainModel
    {
        /// <summary>
        /// Domaine is stored as given. Mapper turns it into the API host only when called, e.g.
        /// "modalv2" gives "api.lucca.fr" and any unlisted value passes through unchanged.
        /// </summary>
        public LuccaProprietesDtoApi(string Domaine, string AccessTokenEncrypted)
        {
            this.Domaine = Domaine;
            this.AccessTokenEncrypted = AccessTokenEncrypted;
        }

        /// <summary>
        /// Domain of the client
        /// </summary>
        public string Domaine { get; init; }

        /// <summary>
        /// Encrypted access token of the client
        /// </summary>
        public string AccessTokenEncrypted { get; init; }

        /// <summary>
        /// Transforms the domain name into the url read by the Lucca API client if domainName == modalv2 then the url = api.lucca.fr
        /// Else if domainName == modalv2.test then api.ilucca.net
        /// Else return domainName
        /// </summary> 
        public static string Mapper(string domainName)
    => domainName switch
        {
            "modalv2" => "api.lucca.fr",
            "modalv2.test" => "api.ilucca.net",
            _ => domainName
        };

        /// <summary>
        /// Same order as the constructor: domain, then encrypted token.
        /// </summary>
        public void Deconstruct(out string Domaine, out string AccessTokenEncrypted)
        {
            Domaine = this.Domaine;
            AccessTokenEncrypted = this.AccessTokenEncrypted;
        }
    }
}
