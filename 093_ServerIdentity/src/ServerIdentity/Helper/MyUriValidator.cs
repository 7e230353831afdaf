/*
 * Redirect URI validator that accepts a requested URI when any registered URI of the client is a
 * case-insensitive prefix of it ending on a path, query or fragment boundary.
 */
using Duende.IdentityServer.Models;
using Duende.IdentityServer.Validation;

namespace ServerIdentity.Helper
{
    public class MyUriValidator : IRedirectUriValidator
    {
        public bool IsUriValid(string requestedUri, ICollection<string> validUris)
        {
            // --- perfomance ---
            return validUris.Any(validUri => MatchesRegisteredUri(requestedUri, validUri));
        }

        private static bool MatchesRegisteredUri(string requestedUri, string validUri)
        {
            // Null or empty on either side never matches.
            if (string.IsNullOrEmpty(requestedUri) || string.IsNullOrEmpty(validUri))
            {
                return false;
            }
            if (!requestedUri.StartsWith(validUri, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (requestedUri.Length == validUri.Length || validUri.EndsWith('/'))
            {
                return true;
            }
            var next = requestedUri[validUri.Length];
            return next == '/' || next == '?' || next == '#';
        }

        public Task<bool> IsRedirectUriValidAsync(string requestedUri, Client client)
        {
            // --- perfomance ---
            return Task.Run(() => { return IsUriValid(requestedUri, client.RedirectUris); });
        }

        public Task<bool> IsPostLogoutRedirectUriValidAsync(string requestedUri, Client client)
        {
            // --- perfomance ---
            return Task.Run(() => { return IsUriValid(requestedUri, client.PostLogoutRedirectUris); });
        }
    }
}
