using Extension.API.Controllers.Interfaces;

namespace Extension.API.DTO;

/// <summary>
/// Data of the properties of a client
/// </summary>
public sealed record XRPFlexProprietesDtoApi : IDomainModel
{
    /// <summary>
    /// Parameters share the property names, so "this." is required; otherwise each assignment
    /// targets the parameter and the property stays null.
    /// </summary>
    public XRPFlexProprietesDtoApi(string Url, string Login, string Password)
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
    /// Gives the url read by XRPFlex
    /// </summary>
    public static string Mapper(string url)
        => url switch
        {
            "wwwcte" => "wwwcte",
            "test.XRPFlex-integration test" => "test.XRPFlex-integration test",
            "test.XRPFlex-integration.com" => "test.XRPFlex-integration.com",
            _ => url
        };

    /// <summary>
    /// Out order matches the constructor; the three strings can be swapped without any compile
    /// error.
    /// </summary>
    public void Deconstruct(out string Url, out string Login, out string Password)
    {
        Url = this.Url;
        Login = this.Login;
        Password = this.Password;
    }
}
