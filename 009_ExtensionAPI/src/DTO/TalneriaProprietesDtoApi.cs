using Extension.API.Controllers.Interfaces;

namespace Extension.API.DTO
{
    /// <summary>
    /// Data of the properties of a client
    /// </summary>
    public sealed record TalneriaProprietesDtoApi : IDomainModel
    {
        /// <summary>
        /// Parameters share the property names, so "this." is required; without it each assignment
        /// writes the parameter back to itself and the property stays null.
        /// </summary>
        public TalneriaProprietesDtoApi(string Url, string Login, string Password)
        {
            this.Url = Url;
            this.Login = Login;
            this.Password = Password;
        }
        
        /// <summary>
        /// url our client
        /// </summary>
        public string Url { get; init; }
        
        /// <summary>
        /// login of the client
        /// </summary>
        public string Login { get; init; }
        
        /// <summary>
        /// Password of the client
        /// </summary>
        public string Password { get; init; }

        /// <summary>
        /// Gives the url read by talneria
        /// </summary>
        public static string Mapper(string url)
    => url switch
        {
            "wwwcte" => "wwwcte",
            "test.talneria-integration test" => "test.talneria-integration test",
            "test.talneria-integration.com" => "test.talneria-integration.com",
            _ => url
        };

        /// <summary>
        /// Out order matches the constructor; all three are strings, so a swap still compiles.
        /// </summary>
        public void Deconstruct(out string Url, out string Login, out string Password)
        {
            Url = this.Url;
            Login = this.Login;
            Password = this.Password;
        }
    }
}
