using System.Collections.Generic;

namespace Dialogs;

/// <summary>
/// The client credentials with which the dashboard preview asks the authentication server for its
/// access token, and the report options sent beside them in the request's body.
/// </summary>
internal sealed class ApiCredentials
{
    private readonly string _clientId;
    private readonly string _clientSecret;
    private readonly string _grantType;
    private readonly string _scope;
    private readonly IEnumerable<KeyValuePair<string, string>> _parametresOptionsRapport;

    internal ApiCredentials(string clientId, string clientSecret, string grantType, string scope, IEnumerable<KeyValuePair<string, string>> parametresOptionsRapport)
    {
        _clientId = clientId;
        _clientSecret = clientSecret;
        _grantType = grantType;
        _scope = scope;
        _parametresOptionsRapport = parametresOptionsRapport;
    }

    internal string GetClientId() => _clientId;

    internal string GetClientSecret() => _clientSecret;

    internal string GetGrantType() => _grantType;

    internal string GetScope() => _scope;

    internal IEnumerable<KeyValuePair<string, string>> GetListeParametreOptionsRapport() => _parametresOptionsRapport;
}
