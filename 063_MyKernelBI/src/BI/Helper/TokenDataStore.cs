/*
 * In-memory IDataStore holding a single OAuth token for the Google API client. Keys are ignored:
 * every store, read or delete acts on the same token.
 */
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Util.Store;
using System.Threading.Tasks;

namespace MyKernel.BI.BI.Helper;

internal sealed class TokenDataStore : IDataStore
{
    private TokenResponse _Token;

    public TokenDataStore(TokenResponse token)
    {
        _Token = token;
    }

    public Task StoreAsync<T>(string key, T value)
    {
        // Values that are not a TokenResponse are ignored, and the current token is kept.
        var token = value as TokenResponse;
        if (token != null)
        {
            _Token = token;
        }
        return Task.Delay(0);
    }

    public Task DeleteAsync<T>(string key)
    {
        _Token = null;
        return Task.Delay(0);
    }

    public Task<T> GetAsync<T>(string key)
    {
        var tcs = new TaskCompletionSource<T>();
        // Returns the held token as an already completed task, whatever the key.
        tcs.SetResult((T)(object)_Token);
        return tcs.Task;
    }

    public Task ClearAsync()
    {
        _Token = null;
        return Task.Delay(0);
    }
}
