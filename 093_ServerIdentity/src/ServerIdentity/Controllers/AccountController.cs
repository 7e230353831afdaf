/*
 * Drives sign-in and sign-out for an IdentityServer host, carrying state between requests in
 * TempData keys that PreserveTempData keeps alive. A GET Login stores the return URL, decides
 * whether account selection is required, and either shows the selection view or resolves an
 * account through DeterminerNomcompte. That method stores the account name and provider type, then
 * sends the user to the local credential form or to an OpenID Connect scheme built for the
 * account's provider. The credential postback runs ManageLoginAsync, which checks account, user
 * and password through the repository, issues the session cookie and redirects to the return URL.
 * Logout signs out, revokes session tokens and may chain to an upstream provider's sign-out.
 */
using Duende.IdentityServer;
using Duende.IdentityServer.Events;
using Duende.IdentityServer.Extensions;
using Duende.IdentityServer.Models;
using Duende.IdentityServer.Services;
using IdentityModel;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using MyException.FW.Classe;
using MyIdentity.Server;
using MyIdentity.BI.DTO;
using MyIdentityProvider.Abstraction.Interface;
using MyTranslation.FW;
using ServerIdentity.ActionFilters;
using ServerIdentity.Configurations;
using ServerIdentity.CustomUsers;
using ServerIdentity.Helper;
using ServerIdentity.ViewModels.Account;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using ServerIdentity.Services;
using GalroVik.FW.Helper;


namespace ServerIdentity.Controllers;

/// <summary>
/// Implements the login/logout workflow for local and external accounts.
/// The interaction service provides a way for the UI to communicate with identityserver for validation and context retrieval
/// </summary>
[AllowAnonymous]
[SecurityHeaders]
[SuppressMessage("Style", "IDE1006:Styles d'affectation de noms", Justification = "<En attente>")]
public sealed class AccountController : Controller
{
    /// <summary>
    /// Each repository call returns a RetourAvecErreur read through TryGetRetour, so a failed
    /// lookup arrives as a false result with an optional MessageErreur, which the actions show
    /// through TempData.
    /// </summary>
    private readonly IUserRepository _users;

    /// <summary>
    /// Handed, with the post-configure options and the scheme provider, to
    /// ProviderLinkHelper.BuildExternalRedirect so that an OpenID Connect scheme can be prepared
    /// from an account's provider configuration.
    /// </summary>
    private readonly IOptionsMonitorCache<OpenIdConnectOptions> _openIdConnectOptionsCache;

    private readonly OpenIdConnectPostConfigureOptions _openIdConnectPostConfigureOptions;

    private readonly IIdentityServerInteractionService _interaction;
    private readonly IAuthenticationSchemeProvider _schemeProvider;
    private readonly IEventService _events;
    private readonly IMiscellaneousDataService _miscellaneousDataService;
    /// <summary>
    /// Separate injected interaction service, used only by the Logout postback to revoke the
    /// current session's tokens; every other IdentityServer lookup goes through _interaction.
    /// </summary>
    private readonly  IIdentityServerInteractionService interactionService;
    /// <summary>
    /// Decides in DeterminerNomcompte whether an external-provider account is sent to Authenticate
    /// or to the action resolved through StringLookup.
    /// </summary>
    private readonly bool AutoriserPageSelectAccount;
    /// <summary>
    /// Copied into every LoggedOutViewModel so the logged-out view knows whether iframes are
    /// allowed.
    /// </summary>
    public readonly bool IsAutoriserIframe;

    public AccountController(
        IIdentityServerInteractionService interaction,
        IAuthenticationSchemeProvider schemeProvider,
        IEventService events,
        IUserRepository users,
        IOptionsMonitorCache<OpenIdConnectOptions> openIdConnectOptionsCache,
        OpenIdConnectPostConfigureOptions openIdConnectPostConfigureOptions,
        IConfiguration configuration,
        IMiscellaneousDataService miscellaneousDataService,
        IIdentityServerInteractionService interactionService)

    {
        // Negation of the configuration flag, so with the key absent (default false) this is true.
        AutoriserPageSelectAccount = !configuration.GetValue(Constante.AUTORISER_MODE_DEBUG_LICENCE_CENTER, false);

        _users = users;

        _openIdConnectOptionsCache = openIdConnectOptionsCache;

        _openIdConnectPostConfigureOptions = openIdConnectPostConfigureOptions;

        _interaction = interaction;
        this._schemeProvider = schemeProvider;
        this._events = events;
        _miscellaneousDataService = miscellaneousDataService;
        this.interactionService = interactionService;
        var resultat = _users.GetIsAutoriserIframeCenter();
        // True only when the repository call succeeded and its value is true; a failed call counts
        // as not allowed.
        IsAutoriserIframe = resultat.IsOperationReussie && resultat.Retour;
    }


    /// <summary>
    /// Entry point into the login workflow
    /// </summary>
    [HttpGet]
    [EnableCors]
    [IncludeWire]
    [PreserveTempData("returnUrl", "isMulticompte", "nomCompte", "typeIdentityProvider", "nomSchema")]
    public async Task<IActionResult> Login(string? returnUrl)
    {
        // A blank return URL does not overwrite one already kept in TempData from an earlier
        // request.
        if (!string.IsNullOrWhiteSpace(returnUrl))
        {
            TempData[ConstantesTempData.KeyReturnUrl] = returnUrl;
        }

        // An account chosen on an earlier request may already sit in TempData.
        string? accountName = TempData.GetAccountName();

        RetourAvecErreur<bool> multiCompteRetour = _users.IsMultiCompte();

        // True when the multi-account query fails or returns true; false only when it succeeds
        // with false. For example, a failed query sets the selection-only flag to true.
        TempData[Constante.LOGIN_SELECTION_SEULEMENT] = !multiCompteRetour.TryGetRetour(out bool multiCompteValeur) || multiCompteValeur;

        // Without a stored account, ResolveAccountViewAsync chooses the page; with one, the name
        // is validated again so that provider type and scheme name in TempData are refreshed.
        var resultat = string.IsNullOrWhiteSpace(accountName) ? await ResolveAccountViewAsync() : await DeterminerNomcompte(accountName);
        return resultat;

    }

    /// <summary>
    /// Entry point into the login to root site workflow
    /// </summary>
    [HttpGet]
    [EnableCors]
    [IncludeWire]
    [PreserveTempData("returnUrl", "isMulticompte", "nomCompte", "typeIdentityProvider", "nomSchema")]
    public async Task<IActionResult> Authenticate()
    {
        // The login hint of the pending authorization request prefills the username; with no
        // context, Username stays null.
        var context = await _interaction.GetAuthorizationContextAsync(TempData.GetReturnUrl(Constante.INDEX));

        var resultat = View(nameof(Authenticate), new LoginViewModel
        {
            Username = context?.LoginHint
        });

        return resultat;
    }

    /// <summary>
    /// Handle postback from username/password login
    /// </summary>
    [HttpPost]
    [EnableCors]
    [ValidateAntiForgeryToken]
    [IncludeWire]
    [PreserveTempData("returnUrl", "isMulticompte", "nomCompte", "typeIdentityProvider", "nomSchema")]
    public async Task<IActionResult> Authenticate(LoginViewModel model, string? button = null)
    {
        // "cancel" goes to Logout and "changeMulticompte" back to account selection; any other
        // value, including null, attempts the credential login.
        var resultat = button switch
        {
            "cancel" => RedirectToAction(nameof(Logout)),
            "changeMulticompte" => RedirectToAction(nameof(SelectAccount)),
            _ => await ManageLoginAsync(model)
        };

        return resultat;
    }

    /// <summary>
    /// Each failing step puts a message under KeyMessageErrorLogin and redisplays the Authenticate
    /// view with the posted model, so the user keeps what was typed.
    /// </summary>
    private async Task<IActionResult> ManageLoginAsync(LoginViewModel model)
    {
        if (string.IsNullOrWhiteSpace(model.Username))
        {
            TempData[ConstantesTempData.KeyMessageErrorLogin] = Traduction.rs_NoEmptyLogin;

            var resultat = View(nameof(Authenticate), model);
            return resultat;
        }

        string? accountName = TempData.GetAccountName();

        // Credentials are validated per account, so without an account name the user is sent back
        // to choose one.
        if (string.IsNullOrWhiteSpace(accountName))
        {
            return RedirectToAction(nameof(SelectAccount));
        }

        RetourAvecErreur<InfoCompteDTO> retourInfoCompte = _users.GetInfoCompte(accountName!);

        if (!retourInfoCompte.TryGetRetour(out InfoCompteDTO infoCompte))
        {
            // The repository's message is preferred; the formatted not-found text is only a
            // fallback.
            TempData[ConstantesTempData.KeyMessageErrorLogin] = retourInfoCompte.MessageErreur ?? string.Format(Traduction.rs_CompteIntrouvable0, accountName);

            var resultat = View(nameof(Authenticate), model);
            return resultat;
        }

        // Gives the redisplayed view the account's provider configuration.
        ViewData["IdentityProvider"] = infoCompte.ConfigurationIdentityProvider;

        RetourAvecErreur<InfoUserLicenceDTO> retourInfoUser = _users.GetInfoUser(accountName!, model.Username);

        if (!retourInfoUser.TryGetRetour(out InfoUserLicenceDTO infoUser))
        {
            TempData[ConstantesTempData.KeyMessageErrorLogin] = retourInfoUser.MessageErreur ?? string.Format(Traduction.rs_ProblemeChargementUtilisateurX, model.Username);

            var resultat = View(nameof(Authenticate), model);
            return resultat;
        }

        // The user lookup runs before the ModelState check so that the first and last names are
        // shown even when validation then fails.
        model.Prenom = infoUser.Prenom;
        model.Nom = infoUser.Nom;

        if (!ModelState.IsValid)
        {
            // Any invalid model field is reported as an invalid password.
            TempData[ConstantesTempData.KeyMessageErrorLogin] = Traduction.rs_MotdePasseInvalide;
            var resultat = View(nameof(Authenticate), model);
            return resultat;
        }

        string? returnUrl = TempData.GetReturnUrl(Constante.INDEX);

        // The marker is searched case-insensitively in the return URL, and the result is passed on
        // to ValiderCredentials.
        bool isDelai = returnUrl.Contains(Constante.CARACTERE_PROGRESSIF_DOUBLE, StringComparison.OrdinalIgnoreCase);

        RetourAvecErreur<AuthentificationLicenceCenter> retourAuthentification = _users.ValiderCredentials(
            accountName!, model.Username, model.Password, isDelai);

        if (!retourAuthentification.TryGetRetour(out AuthentificationLicenceCenter? authentificationLicenceCenter))
        {
            TempData[ConstantesTempData.KeyMessageErrorLogin] = retourAuthentification.MessageErreur ?? Traduction.rs_MotdePasseInvalide;

            var resultat = View(nameof(Authenticate), model);
            return resultat;
        }

        // Raised after credentials pass and before the cookie is issued; Login serves as both
        // username and display name.
        await _events.RaiseAsync(new UserLoginSuccessEvent(authentificationLicenceCenter.Login,
            authentificationLicenceCenter.IdUser, authentificationLicenceCenter.Login));

        if (User.Identity is ClaimsIdentity claimsIdentity)
        {
            // Clears extra data attached to the identity already on the request, so data read
            // later by AfterAuthenticateAsync does not come from a previous session.
            _miscellaneousDataService.RemoveMiscData(claimsIdentity);
        }

        // only set explicit expiration here if user chooses "remember me". 
        // otherwise we rely upon expiration configured in cookie middleware.
        AuthenticationProperties? authenticationProperties = null;

        if (AccountOptions.AllowRememberLogin && model.RememberLogin)
        {
            // With both flags set, the cookie is persistent and expires RememberMeLoginDuration
            // from now; otherwise the properties stay null and the cookie middleware's expiry
            // applies.
            authenticationProperties = new AuthenticationProperties
            {
                IsPersistent = true,
                ExpiresUtc = DateTimeOffset.UtcNow.Add(AccountOptions.RememberMeLoginDuration)
            };
        }

        //issue authentication cookie with subject ID and username
        var isuser = new IdentityServerUser(authentificationLicenceCenter.IdUser)
        {
            DisplayName = authentificationLicenceCenter.Login
        };

        // The subject ID becomes IdUser and the display name the login.
        await HttpContext.SignInAsync(isuser, authenticationProperties);

        // Looked up after sign-in; the context is non-null only when the return URL is a valid
        // authorization request.
        AuthorizationRequest? context = await _interaction.GetAuthorizationContextAsync(returnUrl);

        IActionResult actionResult;
        // make sure the returnUrl is still valid, and if so redirect back to authorize endpoint or a local page
        // the IsNativeClient check is so we can display an information message on the error page
        if (context != null)
        {
            // Native clients get a loading page that carries the return URL instead of a direct
            // redirect.
            if (context.IsNativeClient())
            {
                // The client is native, so this change in how to
                // return the response is for better UX for the end user.
                actionResult = this.LoadingPage(Constante.PARAMETRE_HEADER_PAGE_LOAD, returnUrl);
            }
            else
            {
                actionResult = Redirect(returnUrl);
            }
        }

        // since we don't have a valid context, then we just go back to the home page
        else if (Url.IsLocalUrl(returnUrl))
        {
            // Without an authorization context, only a local URL is followed.
            actionResult = Redirect(returnUrl);
        }
        else if (string.IsNullOrWhiteSpace(returnUrl))
        {
            // A blank return URL falls back to the index page.
            actionResult = Redirect(Constante.INDEX);
        }
        else
        {
            // user might have clicked on a malicious link
            throw new Exception(Traduction.rs_ReturnUrlInvalide);
        }

        return actionResult;
    }

    [HttpGet]
    [EnableCors]
    [IncludeWire]
    [PreserveTempData("returnUrl", "isMulticompte", "nomCompte", "typeIdentityProvider", "nomSchema")]
    public async Task<IActionResult> SelectAccount()
    {
        // Always renders an empty selection model; the method awaits nothing.
        var resultat = View(nameof(SelectAccount), new SelectAccountViewModel());

        return resultat;
    }

    [HttpPost]
    [EnableCors]
    [IncludeWire]
    [PreserveTempData("returnUrl", "isMulticompte", "nomCompte", "typeIdentityProvider", "nomSchema")]
    public async Task<IActionResult> ValidateAccount(SelectAccountViewModel model)
    {
        // The posted name takes the same validation path as a name found in TempData.
        var resultat = await DeterminerNomcompte(model.NomCompte);
        return resultat;
    }

    private async Task<IActionResult> ResolveAccountViewAsync()
    {
        // A true result shows the selection page without consulting the repository.
        if (TempData.GetIsMulticompte(true))
        {
            return await SelectAccount();
        }

        // When no single account name can be found, the flag forces selection-only mode.
        RetourAvecErreur<string> retourNomCompte = _users.GetNomCompte();

        if (!retourNomCompte.TryGetRetour(out string? nomCompte))
        {
            TempData[Constante.LOGIN_SELECTION_SEULEMENT] = true;

            return await SelectAccount();
        }

        // A known account name switches selection-only mode off before that name is resolved.
        TempData[Constante.LOGIN_SELECTION_SEULEMENT] = false;

        return await DeterminerNomcompte(nomCompte);
    }

    /// <summary>
    /// Validates an account name and routes by provider type. A blank or unknown name and a scheme
    /// that cannot be built all end in the selection view with a message; local providers go to
    /// Authenticate; external ones store the scheme name first.
    /// </summary>
    private async Task<IActionResult> DeterminerNomcompte(string? accountName)
    {
        if (string.IsNullOrWhiteSpace(accountName))
        {
            return await DefaultLoginAsync(accountName, Traduction.rs_LeNomNePeutPasEtreVide, null);
        }

        // Trimming follows the blank check, so "  abc " is looked up and stored as "abc".
        accountName = accountName?.Trim();

        RetourAvecErreur<InfoCompteDTO> retourInfoCompte = _users.GetInfoCompte(accountName);

        if (!retourInfoCompte.TryGetRetour(out InfoCompteDTO infoCompte))
        {

            return await DefaultLoginAsync(accountName, retourInfoCompte.MessageErreur, string.Format(Traduction.rs_CompteIntrouvable0, $"\"{accountName}\""));
        }
        else
        {
            // Later requests, including ManageLoginAsync, read the account name and provider type
            // from these keys.
            TempData[ConstantesTempData.KeyNomCompte] = accountName;
            TempData[ConstantesTempData.KeyTypeIdentityProvider] = infoCompte.ConfigurationIdentityProvider.Type;

            // Only providers implementing the Graph configuration interface take the external
            // route.
            if (infoCompte.ConfigurationIdentityProvider is not IConfigurationIdentityProviderGraph)
            {
                return RedirectToAction(nameof(Authenticate));
            }

            // On success, returns the scheme name that the later external challenge uses.
            RetourAvecErreur<string> retourSchema = await ProviderLinkHelper.BuildExternalRedirect(_schemeProvider, _openIdConnectOptionsCache, _openIdConnectPostConfigureOptions, infoCompte);

            if (!retourSchema.TryGetRetour(out string? nomSchema))
            {
                return await DefaultLoginAsync(accountName, retourSchema.MessageErreur, string.Format(Traduction.rs_CompteIntrouvable0, $"\"{accountName}\""));
            }

            TempData[ConstantesTempData.KeyNomSchema] = nomSchema;

            // An already signed-in user reaching this point is not asked to sign in again;
            // AfterAuthenticateAsync renders the revoked-licence view.
            if (User.IsAuthenticated())
            {
                return await AfterAuthenticateAsync();
            }

            // The second route's action and controller names come from StringLookup.
            return AutoriserPageSelectAccount
                ? RedirectToAction(nameof(Authenticate))
                : RedirectToAction(StringLookup.ResolveString(722773366), StringLookup.ResolveString(722773351));
        }

        // Logs messageErreur as a warning, as an empty string when null, and displays
        // messageDefaut when it is non-blank. For an unknown account, the repository's message is
        // logged while the formatted not-found text is shown; for a blank name, messageDefaut is
        // null, so the error message itself is shown.
        async Task<IActionResult> DefaultLoginAsync(string? accountName, string? messageErreur, string? messageDefaut)
        {
            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Warning, () => messageErreur ?? string.Empty);

            TempData[ConstantesTempData.KeyMessageErrorLogin] = !string.IsNullOrWhiteSpace(messageDefaut) ? messageDefaut : messageErreur ?? string.Empty;

            var resultat = View(nameof(SelectAccount), new SelectAccountViewModel
            {
                NomCompte = accountName
            });

            return resultat;
        }
    }



    /// <summary>
    /// Show logout page
    /// </summary>
    [HttpGet]
    [EnableCors]
    [PreserveTempData("returnUrl", "isMulticompte", "nomCompte", "typeIdentityProvider", "nomSchema")]
    public async Task<IActionResult> Logout(string? logoutId)
    {
        // build a model so the logout page knows what to display
        IActionResult resultat = await Logout(new LogoutInputModel { LogoutId = logoutId });

        // The GET delegates to the postback handler with just the logout ID.
        return resultat;
    }

    /// <summary>
    /// Handle logout page postback
    /// </summary>
    [HttpPost]
    [EnableCors]
    [ValidateAntiForgeryToken]
    [PreserveTempData("returnUrl", "isMulticompte", "nomCompte", "typeIdentityProvider", "nomSchema")]
    public async Task<IActionResult> Logout(LogoutInputModel model)
    {
        // Extra identity data is cleared whether or not the user is authenticated.
        if (User.Identity is ClaimsIdentity claimsIdentity)
        {
            _miscellaneousDataService.RemoveMiscData(claimsIdentity);
        }

        // build a model so the logged out page knows what to display
        LoggedOutViewModel vm = await BuildLoggedOutViewModelAsync(model.LogoutId);

        // Delete cookie, revoke tokens, raise event: User still holds the request's principal
        // after SignOutAsync, so the subject ID and display name are still readable for the event.
        if (User.Identity?.IsAuthenticated ?? false)
        {
            // delete local authentication cookie
            await HttpContext.SignOutAsync();

            // revoke the users grants
            await interactionService.RevokeTokensForCurrentSessionAsync();

            // raise the logout event
            await _events.RaiseAsync(new UserLogoutSuccessEvent(User.GetSubjectId(), User.GetDisplayName()));
        }

        // check if we need to trigger sign-out at an upstream identity provider
        if (vm.TriggerExternalSignout)
        {
            // build a return URL so the upstream provider will redirect back
            // to us after the user has logged out. this allows us to then
            // complete our single sign-out processing.
            string? url = Url.Action(nameof(Logout), new { logoutId = vm.LogoutId });

            // this triggers a redirect to the external provider for sign-out
            IActionResult resultat = SignOut(new AuthenticationProperties { RedirectUri = url }, vm.ExternalAuthenticationScheme!);

            // The upstream provider redirects back to the Logout GET with the same logout ID,
            // which completes the single sign-out.
            return resultat;
        }

        // Reached when no upstream sign-out is needed, including for anonymous users.
        IActionResult resultatFinal = View("LoggedOut", vm);
        return resultatFinal;
    }

    /// <summary>
    /// Missing values in the logout context fall back: PostLogoutRedirectUri to the stored return
    /// URL, ClientName to ClientId.
    /// </summary>
    private async Task<LoggedOutViewModel> BuildLoggedOutViewModelAsync(string? logoutId)
    {
        LogoutRequest? logoutRequest = await _interaction.GetLogoutContextAsync(logoutId);

        var vm = new LoggedOutViewModel
        {
            AutomaticRedirectAfterSignOut = AccountOptions.AutomaticRedirectAfterSignOut,
            PostLogoutRedirectUri = logoutRequest?.PostLogoutRedirectUri ?? TempData.GetReturnUrl(Constante.INDEX),
            ClientName = !string.IsNullOrEmpty(logoutRequest?.ClientName) ? logoutRequest?.ClientName : logoutRequest?.ClientId,
            SignOutIframeUrl = logoutRequest?.SignOutIFrameUrl,
            LogoutId = logoutId,
            IsAutoriserIframe = IsAutoriserIframe
        };

        // An external scheme is recorded only for an authenticated user whose identity-provider
        // claim names a non-local scheme with a sign-out capable handler.
        if (User.Identity?.IsAuthenticated ?? false)
        {
            string? externalProvider = User.FindFirst(JwtClaimTypes.IdentityProvider)?.Value;

            if (externalProvider != null && externalProvider != IdentityServerConstants.LocalIdentityProvider
                && await IsSignOutCapableAsync(HttpContext, externalProvider))
            {
                // a logout context is needed to come back after the upstream sign-out
                vm.LogoutId ??= await _interaction.CreateLogoutContextAsync();

                // A logout ID is ensured just before, so the return from upstream sign-out can
                // resume this logout.
                vm.ExternalAuthenticationScheme = externalProvider;
            }
        }

        return vm;
    }

    /// <summary>
    /// Always renders LoginLicenceRevokeOut and only chooses the message and name. Extra identity
    /// data, when present, supplies both; otherwise the default no-licence message is used with the
    /// name from the repository.
    /// </summary>
    private async Task<IActionResult> AfterAuthenticateAsync()
    {
        if (User.Identity is ClaimsIdentity claimsIdentity &&
            _miscellaneousDataService.TryGetMiscData(claimsIdentity, out UserMiscellaneousData userMiscellaneousData))
        {
            // The stored error message wins; the no-licence text applies when it is null.
            TempData[ConstantesTempData.KeyMessageErrorLogin] = userMiscellaneousData.MessageErreur ??
                Traduction.rs_AucuneLicenceAttribuee;

            var resultatMiscellaneousData = View("LoginLicenceRevokeOut", new LoggedUserViewModel
            {
                Name = userMiscellaneousData.NomComplet
            });

            return resultatMiscellaneousData;
        }

        // Set before the user lookup, so the message is shown whether or not the lookup succeeds.
        TempData[ConstantesTempData.KeyMessageErrorLogin] = Traduction.rs_AucuneLicenceAttribuee;

        var userId = User.GetSubjectId();

        // A blank subject ID skips the repository call and ends with an empty name.
        if (!string.IsNullOrWhiteSpace(userId) &&
        _users.FindBySubjectId(userId, true).TryGetRetour(out UserLicenceDTO? infoUser))
        {
            // The name is first name, separator constant, last name.
            var resultat = View("LoginLicenceRevokeOut", new LoggedUserViewModel
            {
                Name = infoUser.Prenom + Constante.ESPACE + infoUser.Nom
            });

            return resultat;
        }
        else
        {
            // A failed lookup still renders the page, with an empty name.
            var resultat = View("LoginLicenceRevokeOut", new LoggedUserViewModel
            {
                Name = string.Empty
            });

            return resultat;
        }
    }

    /// <summary>
    /// False when the scheme has no handler, because null is not IAuthenticationSignOutHandler;
    /// GetRequiredService throws if no handler provider is registered.
    /// </summary>
    private static async Task<bool> IsSignOutCapableAsync(HttpContext httpContext, string schemeName)
    {
        IAuthenticationHandlerProvider authenticationHandlerProvider = httpContext.RequestServices.GetRequiredService<IAuthenticationHandlerProvider>();

        IAuthenticationHandler? handler = await authenticationHandlerProvider.GetHandlerAsync(httpContext, schemeName);

        return handler is IAuthenticationSignOutHandler;
    }
}
