/*
 * Runs sign-in through an external identity provider in two steps. ChallengeIdP reads the return
 * URL and scheme name from TempData and rejects a return URL that is neither local nor accepted by
 * the IdentityServer interaction service. It then issues a challenge whose properties carry both
 * values and redirect to Callback. Callback first renders only a loading page. When called with
 * isFirstCall false, it reads the result of the temporary cookie scheme, builds extra local
 * claims, signs the user in through IdentityServer, deletes the temporary cookie and sends the
 * browser to the return URL. SetExternalData copies one claim and one token from the external
 * result into the local claims and sign-in properties.
 */
using Duende.IdentityServer;
using Duende.IdentityServer.Extensions;
using Duende.IdentityServer.Models;
using Duende.IdentityServer.Services;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using ServerIdentity.ActionFilters;
using ServerIdentity.Helper;
using ServerIdentity.Services;
using ServerIdentity.ViewModels.Account;
using System.Security.Claims;

namespace ServerIdentity.Controllers;

[AllowAnonymous, SecurityHeaders]
public sealed class ExternalController : Controller
{
    private readonly IIdentityServerInteractionService _interaction;
    private readonly IMiscellaneousDataService _miscellaneousDataService;
    private readonly ILogger<ExternalController> _logger;

    public ExternalController (
        IIdentityServerInteractionService interaction,
        ILogger<ExternalController> logger,
        IMiscellaneousDataService miscellaneousDataService)
    {
        _interaction = interaction;
        _logger = logger;
        _miscellaneousDataService = miscellaneousDataService;
    }

    /// <summary>
    /// initiate roundtrip to external IdP
    /// </summary>
    /// <returns></returns>
    [HttpGet, PreserveTempData ("returnUrl", "isMulticompte", "nomCompte", "nomSchema",
        "typeIdentityProvider"),
        LoadConfigurationIdP
    ]
    public async Task<IActionResult> ChallengeIdP ()
    {
        IActionResult resultat;

        string returnedUrl =
            ConstantesTempData.GetReturnUrl (TempData, ConstantesUrls.URL_HOME_ACCOUNT);

        string schemeName =
            ConstantesTempData.GetSchemeName (TempData);

        // Valider la requête
        if (!Url.IsLocalUrl (returnedUrl) &&
            !_interaction.IsValidReturnUrl (returnedUrl))
        {
            // The request fails only when both checks reject the URL; a local URL is accepted
            // without asking the interaction service.
            throw new Exception (StringLookup.ResolveString (722782320));
        }

        // Appeler le challenge
        AuthenticationProperties authProps = new ()
        {
            RedirectUri = Url.Action (nameof (Callback)),

            // Adding parameters to Items to return them in the Callback method
            Items =
            {
                    { ConstantesUrls.KEY_RETURN_URL, returnedUrl },
                    { ConstantesUrls.KEY_SCHEME, schemeName },
            }
        };

        // The Items set above come back in externalResult.Properties in Callback, which reads
        // KEY_SCHEME and KEY_RETURN_URL from there.
        resultat = Challenge (authProps, schemeName);

        return resultat;
    }

    /// <summary>
    /// Post processing of external authentication
    /// </summary>
    /// <returns></returns>
    [HttpGet, PreserveTempData ("returnUrl", "isMulticompte", "nomCompte", "nomSchema",
        "typeIdentityProvider"), IncludeWire]
    public async Task<IActionResult> Callback (bool isFirstCall = true)
    {
        IActionResult resultat;

        // The processing below runs only when the request sets isFirstCall to false; the default
        // call just shows PAGE_LOADING aimed at URL_RESULTS_WIRE.
        if (isFirstCall)
        {
            resultat = this.LoadingPage (ConstantesPages.PAGE_LOADING,
                ConstantesUrls.URL_RESULTS_WIRE);

            // On a terminé
            goto etAlors;
        }

        // Accéder à la réponse d'authentification externe
        AuthenticateResult externalResult =
            await HttpContext.AuthenticateAsync (ConstantesUrls.SCHEME_COOKIES_TEMP);
        // With no successful result or no principal in the temporary cookie, the user is sent back
        // to Account/Login.
        if (externalResult?.Succeeded != true ||
            externalResult.Principal == null)
        {
            resultat = RedirectToAction (nameof (AccountController.Login), "Account");

            goto etAlors;
        }

        if (_logger.IsEnabled (LogLevel.Debug))
        {
            // Each claim is logged as "type: value", and only when Debug logging is enabled.
            IEnumerable<string>? externalClaims = externalResult.Principal?.Claims.Select (
                c =>
                    $"{c.Type}: {c.Value}");
            _logger.LogDebug ("External claims: {@Claims}", externalClaims);
        }

        // lookup our user and external provider info
        List<Claim> additionalClaims = new ();

        // track external identity provider used for sign-in
        AuthenticationProperties authenticationProperties = new ();
        // Fills additionalClaims and authenticationProperties, which are both handed to
        // SignInAsync below.
        SetExternalData (externalResult, additionalClaims, authenticationProperties);

        // The Items indexer throws KeyNotFoundException if the challenge did not store KEY_SCHEME.
        string provider = externalResult.Properties?.Items[
            ConstantesUrls.KEY_SCHEME]!;
        string providerUserId = externalResult.Principal.GetDisplayName ()!;

        // find external user
        Claim? externalSubjectIdClaim = externalResult.Principal.FindFirst (JwtClaimTypes
                .Subject)
                ?? externalResult.Principal.FindFirst (ClaimTypes.NameIdentifier);

        // The email claim is copied only when the external principal has one.
        if (externalResult.Principal.HasClaim (c => c.Type == ClaimTypes.Email))
        {
            additionalClaims.Add (externalResult.Principal.FindFirst (ClaimTypes.Email)!);
        }

        // The AccountName claim is added only when TempData holds a non-blank account name.
        string accountName = ConstantesTempData.GetAccountName (TempData);
        if (!string.IsNullOrWhiteSpace (accountName))
        {
            additionalClaims.Add (new Claim (
                        Constants.ClaimTypes.AccountName, accountName));
        }

        // Retrouver le user claims principal et ajouter les donnees diverses
        if (User.Identity is ClaimsIdentity principal)
        {
            // User here is the current request's principal before the sign-in below, not the
            // external one. The MiscData claim holds the string SetMiscData builds from it and a
            // new UserMiscellaneousData.
            string stringMiscData = MiscellaneousDataServiceHelper.SetMiscData(
                _miscellaneousDataService, principal,
                new UserMiscellaneousData ());

            additionalClaims.Add (new Claim (
                Constants.ClaimTypes.MiscData, stringMiscData));
        }

        // The subject comes from JwtClaimTypes.Subject, or else from NameIdentifier; with neither,
        // sign-in cannot proceed.
        if (externalSubjectIdClaim == null)
        {
            throw new Exception ("Unknown userid");
        }

        // sign-in the user
        IdentityServerUser isUser = new (externalSubjectIdClaim.Value)
        {
            DisplayName = providerUserId,
            IdentityProvider = provider,
            AdditionalClaims = additionalClaims
        };

        // The local session uses the external subject as its id, the display name as DisplayName,
        // and the challenged scheme as IdentityProvider.
        await HttpContext.SignInAsync (isUser, authenticationProperties);

        // delete temporary cookie used during external authentication
        await HttpContext.SignOutAsync (ConstantesUrls.SCHEME_COOKIES_TEMP);

        // check if external login is in the context of an OIDC request
        string? returnUrl =
            externalResult.Properties!.Items[ConstantesUrls.KEY_RETURN_URL];
        // A null stored value falls back to TempData. A missing KEY_RETURN_URL key would already
        // have thrown in the indexer above.
        if (returnUrl == null)
        {
            returnUrl =
                ConstantesTempData.GetReturnUrl (TempData, ConstantesUrls.URL_HOME_ACCOUNT);
        }

        AuthorizationRequest? context =
            await _interaction.GetAuthorizationContextAsync (returnUrl);

        // For native clients, the return URL is passed to the PAGE_REDIRECT_LOGIN loading page
        // instead of an HTTP redirect.
        if (context != null &&
            context.IsNativeClient ())
        {
            resultat = this.LoadingPage (ConstantesPages.PAGE_REDIRECT_LOGIN,
                    returnUrl);

            // On a terminé
            goto etAlors;
        }

        resultat = Redirect (returnUrl);

    etAlors:
        return resultat;
    }

    /// <summary>
    /// Reporter les claims et jetons de l'authentification externe
    /// </summary>
    private void SetExternalData (AuthenticateResult externalResult,
        List<Claim> localClaims, AuthenticationProperties localSignInProps)
    {
        // Reprendre le claim de l'authentification externe
        Claim? externalClaim = externalResult.Principal!.Claims.FirstOrDefault (
            c => c.Type == StringLookup.ResolveString (722781730));
        // The same StringLookup value is used to find the claim and to name the copy, so the local
        // claim keeps the external claim's type.
        if (externalClaim != null)
        {
            localClaims.Add (new Claim (
                StringLookup.ResolveString (722781730), externalClaim.Value));
        }

        // Conserver le jeton pour la déconnexion
        string? tokenValue = externalResult.Properties!.GetTokenValue (
            StringLookup.ResolveString (722782142));
        // The token is stored only if the external properties hold it, under the same name it was
        // read with.
        if (tokenValue != null)
        {
            localSignInProps.StoreTokens (new[]
            {
                new AuthenticationToken
                {
                    Name = StringLookup.ResolveString (722782142),
                    Value = tokenValue
                }
            });
        }
    }
}
