// Stand-in for Duende IdentityServer's models (not used here: paid licence); only the members that 093 calls.
using System.Security.Claims;

namespace Duende.IdentityServer.Models
{
    public class Client
    {
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public ICollection<string> RedirectUris { get; set; } = new HashSet<string>();
        public ICollection<string> PostLogoutRedirectUris { get; set; } = new HashSet<string>();
    }

    public class AuthorizationRequest
    {
        public Client Client { get; set; }
        public string RedirectUri { get; set; }
        public string LoginHint { get; set; }
    }

    public class LogoutRequest
    {
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public string SubjectId { get; set; }
        public string PostLogoutRedirectUri { get; set; }
        public string SignOutIFrameUrl { get; set; }
    }

    public class ErrorMessage
    {
        public string Error { get; set; }
        public string ErrorDescription { get; set; }
    }

    public class PersistedGrant
    {
        public string Key { get; set; }
        public string Type { get; set; }
        public string SubjectId { get; set; }
        public string SessionId { get; set; }
        public string ClientId { get; set; }
        public string Description { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime? Expiration { get; set; }
        public DateTime? ConsumedTime { get; set; }
        public string Data { get; set; }
    }

    public class SerializedKey
    {
        public string Id { get; set; }
        public DateTime Created { get; set; }
        public string Algorithm { get; set; }
        public string Data { get; set; }
    }

    public enum TokenRequestErrors
    {
        InvalidRequest,
        InvalidClient,
        InvalidGrant,
        UnauthorizedClient,
        UnsupportedGrantType,
        InvalidScope,
    }

    public class ProfileDataRequestContext
    {
        public ClaimsPrincipal Subject { get; set; }
        public Client Client { get; set; }
        public string Caller { get; set; }
        public List<Claim> IssuedClaims { get; set; } = new();
    }

    public class IsActiveContext(ClaimsPrincipal subject, Client client, string caller)
    {
        public ClaimsPrincipal Subject { get; set; } = subject;
        public Client Client { get; set; } = client;
        public string Caller { get; set; } = caller;
        public bool IsActive { get; set; } = true;
    }
}
