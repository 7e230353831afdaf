using System.ComponentModel.DataAnnotations;
using Duende.IdentityServer.Models;
using Microsoft.AspNetCore.Authentication;

namespace ServerIdentity.ViewModels.Account
{
    /// <summary>The sign-in form: the login and password posted, the user's names shown back.</summary>
    public class LoginViewModel
    {
        [Required]
        public string Username { get; set; }
        [Required]
        public string Password { get; set; }
        public bool RememberLogin { get; set; }
        public string Prenom { get; set; }
        public string Nom { get; set; }
    }

    /// <summary>The account choice form.</summary>
    public class SelectAccountViewModel
    {
        public string NomCompte { get; set; }
    }

    public class LogoutInputModel
    {
        public string LogoutId { get; set; }
    }

    public class LoggedOutViewModel
    {
        public string PostLogoutRedirectUri { get; set; }
        public string ClientName { get; set; }
        public string SignOutIframeUrl { get; set; }
        public bool AutomaticRedirectAfterSignOut { get; set; }
        public string LogoutId { get; set; }
        public bool IsAutoriserIframe { get; set; }
        public bool TriggerExternalSignout => ExternalAuthenticationScheme != null;
        public string ExternalAuthenticationScheme { get; set; }
    }

    /// <summary>The signed-in user shown on the page without licence.</summary>
    public class LoggedUserViewModel
    {
        public string Name { get; set; }
    }
}

namespace ServerIdentity.ViewModels.Home
{
    public class ErrorViewModel
    {
        public ErrorMessage Error { get; set; } = new();
    }
}

namespace ServerIdentity.ViewModels.Diagnostics
{
    /// <summary>The result of the cookie authentication and the clients that its principal names.</summary>
    public class DiagnosticsViewModel(AuthenticateResult result)
    {
        public AuthenticateResult AuthenticateResult { get; } = result;

        /// <summary>The clients named in the principal's client_id claims.</summary>
        public IEnumerable<string> Clients { get; } = result.Principal?.FindAll("client_id").Select(c => c.Value).ToList() ?? [];
    }
}

namespace ServerIdentity.ViewModels.Shared
{
    /// <summary>The address that the loading page sends the browser to.</summary>
    public class RedirectViewModel
    {
        public string RedirectUrl { get; set; }
    }
}
