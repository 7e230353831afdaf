// Stand-in for Duende IdentityServer's interaction and profile services (not used here: paid licence); only the members
// that 093 calls. The interaction service reads the client, redirect URI and login hint from the query of a return URL
// that points at the authorize endpoint, and keeps logout contexts in memory.
using System.Collections.Concurrent;
using Duende.IdentityServer.Extensions;
using Duende.IdentityServer.Models;
using Duende.IdentityServer.Stores;
using Duende.IdentityServer.Validation;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;

namespace Duende.IdentityServer.Services
{
    public interface IProfileService
    {
        Task GetProfileDataAsync(ProfileDataRequestContext context);
        Task IsActiveAsync(IsActiveContext context);
    }

    public interface IIdentityServerInteractionService
    {
        Task<AuthorizationRequest> GetAuthorizationContextAsync(string returnUrl);
        bool IsValidReturnUrl(string returnUrl);
        Task<LogoutRequest> GetLogoutContextAsync(string logoutId);
        Task<string> CreateLogoutContextAsync();
        Task<ErrorMessage> GetErrorContextAsync(string errorId);
        Task RevokeTokensForCurrentSessionAsync();
    }

    public class DefaultIdentityServerInteractionService(IClientStore clients, IRedirectUriValidator redirectUriValidator,
        IPersistedGrantStore grants, IHttpContextAccessor httpContextAccessor) : IIdentityServerInteractionService
    {
        public const string AuthorizePath = "/connect/authorize";

        private static readonly ConcurrentDictionary<string, LogoutRequest> LogoutContexts = new();

        public async Task<AuthorizationRequest> GetAuthorizationContextAsync(string returnUrl)
        {
            if (string.IsNullOrWhiteSpace(returnUrl))
            {
                return null;
            }
            int separateur = returnUrl.IndexOf('?');
            string chemin = separateur < 0 ? returnUrl : returnUrl[..separateur];
            if (!chemin.EndsWith(AuthorizePath, StringComparison.OrdinalIgnoreCase) || separateur < 0)
            {
                return null;
            }
            var query = QueryHelpers.ParseQuery(returnUrl[separateur..]);
            var client = await clients.FindClientByIdAsync(query["client_id"].ToString());
            string redirectUri = query.GetValueOrDefault("redirect_uri").ToString();
            if (client == null || !await redirectUriValidator.IsRedirectUriValidAsync(redirectUri, client))
            {
                return null;
            }
            return new AuthorizationRequest { Client = client, RedirectUri = redirectUri, LoginHint = query.TryGetValue("login_hint", out var loginHint) ? loginHint.ToString() : null };
        }

        public bool IsValidReturnUrl(string returnUrl)
        {
            if (string.IsNullOrEmpty(returnUrl))
            {
                return false;
            }
            bool isLocal = returnUrl.StartsWith('/') && !returnUrl.StartsWith("//") && !returnUrl.StartsWith("/\\");
            return isLocal || GetAuthorizationContextAsync(returnUrl).GetAwaiter().GetResult() != null;
        }

        public Task<LogoutRequest> GetLogoutContextAsync(string logoutId)
        {
            LogoutRequest retour = logoutId != null && LogoutContexts.TryRemove(logoutId, out var stocke) ? stocke : new LogoutRequest();
            return Task.FromResult(retour);
        }

        public Task<string> CreateLogoutContextAsync()
        {
            var user = httpContextAccessor.HttpContext?.User;
            string id = Guid.NewGuid().ToString("N");
            LogoutContexts[id] = new LogoutRequest { SubjectId = user.IsAuthenticated() ? user.GetSubjectId() : null };
            return Task.FromResult(id);
        }

        /// <summary>Error contexts come from protocol endpoints, which this stand-in does not have: there is none to read.</summary>
        public Task<ErrorMessage> GetErrorContextAsync(string errorId) => Task.FromResult<ErrorMessage>(null);

        public async Task RevokeTokensForCurrentSessionAsync()
        {
            var user = httpContextAccessor.HttpContext?.User;
            if (user.IsAuthenticated())
            {
                await grants.RemoveAllAsync(new PersistedGrantFilter { SubjectId = user.GetSubjectId() });
            }
        }
    }
}
