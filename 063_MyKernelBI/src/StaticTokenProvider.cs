using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions.Authentication;

internal sealed partial class StaticTokenProvider : IAccessTokenProvider
{
    private string token;

    /// <summary>
    /// The token is stored through SetToken once, when the object is built.
    /// </summary>
    public StaticTokenProvider(string accessToken)
    {
        SetToken(accessToken);
    }

    /// <summary>
    /// The uri, context and cancellation token are ignored; every request gets the same stored
    /// token, with no refresh.
    /// </summary>
    public Task<string> GetAuthorizationTokenAsync(Uri uri, Dictionary<string, object> additionalAuthenticationContext = null, CancellationToken cancellationToken = default)
    {
        return Task.FromResult(GetToken());
    }
}
