// Stand-in for Duende IdentityServer's user, constants and sign-in extensions (not used here: paid licence); only the
// members that 093 calls. The sign-in issues the host's authentication cookie through ASP.NET Core.
using System.Security.Claims;
using IdentityModel;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;

namespace Duende.IdentityServer
{
    public static class IdentityServerConstants
    {
        public const string LocalIdentityProvider = "local";
    }

    public class IdentityServerUser(string subjectId)
    {
        public string SubjectId { get; } = subjectId;
        public string DisplayName { get; set; }
        public string IdentityProvider { get; set; }
        public ICollection<string> AuthenticationMethods { get; set; } = new HashSet<string>();
        public DateTime? AuthenticationTime { get; set; }
        public ICollection<Claim> AdditionalClaims { get; set; } = new HashSet<Claim>(new ClaimComparer());

        public ClaimsPrincipal CreatePrincipal()
        {
            var claims = new List<Claim> { new(JwtClaimTypes.Subject, SubjectId) };
            if (!string.IsNullOrWhiteSpace(DisplayName))
            {
                claims.Add(new Claim(JwtClaimTypes.Name, DisplayName));
            }
            claims.Add(new Claim(JwtClaimTypes.IdentityProvider, IdentityProvider ?? IdentityServerConstants.LocalIdentityProvider));
            claims.Add(new Claim(JwtClaimTypes.AuthenticationTime, new DateTimeOffset(AuthenticationTime ?? DateTime.UtcNow).ToUnixTimeSeconds().ToString(), ClaimValueTypes.Integer64));
            claims.AddRange(AuthenticationMethods.Select(m => new Claim(JwtClaimTypes.AuthenticationMethod, m)));
            claims.AddRange(AdditionalClaims);
            return new ClaimsPrincipal(new ClaimsIdentity(claims, "idsrv", JwtClaimTypes.Name, JwtClaimTypes.Role));
        }

        private sealed class ClaimComparer : IEqualityComparer<Claim>
        {
            public bool Equals(Claim x, Claim y) => x?.Type == y?.Type && x?.Value == y?.Value;
            public int GetHashCode(Claim obj) => HashCode.Combine(obj.Type, obj.Value);
        }
    }

    public static class AuthenticationManagerExtensions
    {
        /// <summary>Signs the user in with the default scheme (the host's cookie).</summary>
        public static Task SignInAsync(this HttpContext context, IdentityServerUser user, AuthenticationProperties properties)
            => context.SignInAsync(user.CreatePrincipal(), properties);
    }
}

namespace Duende.IdentityServer.Extensions
{
    public static class PrincipalExtensions
    {
        public static string GetSubjectId(this ClaimsPrincipal principal)
            => principal.FindFirst(JwtClaimTypes.Subject)?.Value ?? throw new InvalidOperationException("sub claim is missing");

        public static string GetDisplayName(this ClaimsPrincipal principal)
            => principal.FindFirst(JwtClaimTypes.Name)?.Value ?? principal.FindFirst(JwtClaimTypes.Subject)?.Value ?? string.Empty;

        public static bool IsAuthenticated(this ClaimsPrincipal principal)
            => principal?.Identity?.IsAuthenticated == true;
    }
}
