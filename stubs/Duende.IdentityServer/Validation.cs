// Stand-in for Duende IdentityServer's validation contracts (not used here: paid licence); only the members that 093 calls.
using System.Collections.Specialized;
using System.Security.Claims;
using Duende.IdentityServer.Models;

namespace Duende.IdentityServer.Validation
{
    public interface IRedirectUriValidator
    {
        Task<bool> IsRedirectUriValidAsync(string requestedUri, Client client);
        Task<bool> IsPostLogoutRedirectUriValidAsync(string requestedUri, Client client);
    }

    public class ValidatedTokenRequest
    {
        public NameValueCollection Raw { get; set; } = new();
        public Client Client { get; set; }
        public string ClientId { get; set; }
        public string GrantType { get; set; }
        public ClaimsPrincipal Subject { get; set; }
        public ICollection<Claim> ClientClaims { get; set; } = new HashSet<Claim>();
    }

    public class GrantValidationResult
    {
        public GrantValidationResult(TokenRequestErrors error, string errorDescription = null)
        {
            IsError = true;
            Error = error.ToString();
            ErrorDescription = errorDescription;
        }

        public GrantValidationResult(string subject, string authenticationMethod, IEnumerable<Claim> claims = null, string identityProvider = "local", Dictionary<string, object> customResponse = null)
        {
            var identite = new ClaimsIdentity(authenticationMethod);
            identite.AddClaim(new Claim(IdentityModel.JwtClaimTypes.Subject, subject));
            identite.AddClaim(new Claim(IdentityModel.JwtClaimTypes.AuthenticationMethod, authenticationMethod));
            identite.AddClaim(new Claim(IdentityModel.JwtClaimTypes.IdentityProvider, identityProvider));
            identite.AddClaims(claims ?? []);
            Subject = new ClaimsPrincipal(identite);
            CustomResponse = customResponse;
        }

        public bool IsError { get; }
        public string Error { get; }
        public string ErrorDescription { get; }
        public ClaimsPrincipal Subject { get; }
        public Dictionary<string, object> CustomResponse { get; set; }
    }

    public class ResourceOwnerPasswordValidationContext
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public ValidatedTokenRequest Request { get; set; } = new();
        public GrantValidationResult Result { get; set; } = new(TokenRequestErrors.InvalidGrant);
    }

    public interface IResourceOwnerPasswordValidator
    {
        Task ValidateAsync(ResourceOwnerPasswordValidationContext context);
    }

    public class TokenRequestValidationResult(ValidatedTokenRequest validatedRequest)
    {
        public ValidatedTokenRequest ValidatedRequest { get; } = validatedRequest;
        public bool IsError { get; set; }
        public string Error { get; set; }
        public string ErrorDescription { get; set; }
        public Dictionary<string, object> CustomResponse { get; set; }
    }

    public class CustomTokenRequestValidationContext
    {
        public TokenRequestValidationResult Result { get; set; }
    }

    public interface ICustomTokenRequestValidator
    {
        Task ValidateAsync(CustomTokenRequestValidationContext context);
    }
}
