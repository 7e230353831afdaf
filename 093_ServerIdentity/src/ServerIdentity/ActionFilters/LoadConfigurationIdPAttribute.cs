/*
 * Before an action runs, makes sure the request has a usable external sign-in scheme for the
 * account named in TempData, and sets a redirect result instead of running the action when it
 * cannot. If TempData holds no scheme name, a scheme is built from the account's Graph identity
 * provider configuration. If it holds a name the scheme provider does not know, the scheme is
 * rebuilt and must equal that name. On success the scheme name is written to TempData before the
 * action runs; failures and exceptions are logged and redirect to AccountController actions.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using MyException.FW;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentityProvider.Abstraction.Interface;
using MyTranslation.FW;
using ServerIdentity.CustomUsers;
using ServerIdentity.Helper;

namespace ServerIdentity.ActionFilters
{
    public sealed class LoadConfigurationIdPAttribute : ActionFilterAttribute
    {
        #region Private Member
        /// <summary>
        /// _schemes is cached on the attribute instance at first use and reused by later calls
        /// on that same instance; TempData is read from each request's context.
        /// </summary>
        private IAuthenticationSchemeProvider? _schemes;
        #endregion

        #region Private Static
        /// <summary>
        /// Returns null when no ITempDataDictionaryFactory is registered; the filter then redirects
        /// rather than running the action.
        /// </summary>
        private static ITempDataDictionary? GetTempDataFromContext(ActionContext context)
        {
            ITempDataDictionaryFactory? tempDataFactory = context.HttpContext.RequestServices.GetService<ITempDataDictionaryFactory>();

            return tempDataFactory?.GetTempData(context.HttpContext);
        }
        /// <summary>
        /// A null result is treated as a failure by both callers and leads to a redirect.
        /// </summary>
        private static IAuthenticationSchemeProvider? GetSchemesFromContext(ActionContext context)
        {
            return context.HttpContext.RequestServices.GetService<IAuthenticationSchemeProvider>();
        }
        #endregion

        #region Private
        /// <summary>
        /// Logs messageErreur, or the default authentication error text when it is null, then sets
        /// context.Result so the action is short-circuited. For an MVC Controller the message is
        /// also stored in TempData for the target page, and RedirectToAction receives the two names
        /// as given. Otherwise it redirects to the named account route and the two names are
        /// unused.
        /// </summary>
        private void Redirectioner(ActionExecutingContext context, string? controller, string? action, string? messageErreur)
        {
            string messageLog = messageErreur ?? Traduction.rs_ErreurLorsDeLAuthentification;

            // The log call's return value is discarded, and the message is passed as a delegate.
            _ = EnumLogHelper.Ecrire(EnumJournalDiagnostic.ErreurAvecSonch, () => messageLog);

            if (context.Controller is not Controller newController)
                context.Result = new RedirectToRouteResult(ConstantesHelper.nameAccount);
            else
            {
                ITempDataDictionary? tempData = GetTempDataFromContext(context);

                if (tempData != null)
                    tempData[ConstantesTempData.GetKeyForMessageErreurAuthentification()] = messageLog;

                context.Result = newController.RedirectToAction(controller!, action!);
            }
        }
        /// <summary>
        /// Returns true only when the account from tempData (the request's TempData, which the
        /// caller has already read) has a Graph provider configuration and the scheme it builds
        /// matches expectedScheme; a null expectedScheme accepts any scheme built.
        /// </summary>
        private async Task<bool> CheckIntegriteAsync(ActionExecutingContext context, ITempDataDictionary tempData, string? expectedScheme)
        {
            string? accountName = ConstantesTempData.GetAccountName(tempData, null);

            if (string.IsNullOrWhiteSpace(accountName))
            {
                // The name is wrapped in quotes for the message; a null name gives "''", an
                // all-blank name gives quotes around the blanks.
                Redirectioner(context, nameof(MyIdentity.Server.AccountController.RedirigerVersAdmin), nameof(MyIdentity.Server.AccountController.RedirigerAfterToFournisseurRefuserADC), string.Format(Traduction.rs_CompteIntrouvable0, "'" + accountName + "'"));
                return false;
            }

            // A missing repository and a failed lookup both end in the same account-not-found
            // redirect below.
            IUserRepository? repository = context.HttpContext.RequestServices.GetService<IUserRepository>();

            RetourAvecErreur<InfoCompteDTO>? rep = repository?.GetInfoCompte(accountName);

            if (rep is null || !rep.TryGetRetour(out InfoCompteDTO? infoCompte))
            {
                Redirectioner(context, nameof(MyIdentity.Server.AccountController.RedirigerVersAdmin), nameof(MyIdentity.Server.AccountController.RedirigerAfterToFournisseurRefuserADC), string.Format(Traduction.rs_CompteIntrouvable0, "'" + accountName + "'"));
                return false;
            }
            // Only Graph-type provider configurations pass; any other type, and null, fail the
            // pattern and redirect.
            if (infoCompte.ConfigurationIdentityProvider is not IConfigurationIdentityProviderGraph)
            {
                Redirectioner(context, nameof(MyIdentity.Server.AccountController.RedirigerToFournisseurIdentite), nameof(MyIdentity.Server.AccountController.RedirigerAfterToFournisseurRefuserADC), "Le compte '" + accountName + "' n'a pas la configuration attendue.");
                return false;
            }


            // Both services are handed to ProviderLinkHelper.BuildExternalRedirect; if either is
            // not registered, the check fails with the default message.
            var monitorCache = context.HttpContext.RequestServices.GetService<IOptionsMonitorCache<OpenIdConnectOptions>>();
            var monitor = context.HttpContext.RequestServices.GetService<OpenIdConnectPostConfigureOptions>();

            if (monitorCache is null || monitor is null)
            {
                Redirectioner(context, nameof(MyIdentity.Server.AccountController.RedirigerToFournisseurIdentite), nameof(MyIdentity.Server.AccountController.RedirigerAfterToFournisseurRefuserADC), null);
                return false;

            }

            // Same lazy cache as in OnActionExecutionAsync: the provider is resolved once per
            // attribute instance and then reused.
            if (_schemes is null)
                _schemes = GetSchemesFromContext(context);
            if (_schemes is null)
            {
                Redirectioner(context, nameof(MyIdentity.Server.AccountController.RedirigerToFournisseurIdentite), nameof(MyIdentity.Server.AccountController.RedirigerAfterToFournisseurRefuserADC), null);
                return false;
            }

            // On success the result carries the scheme name; an error result redirects with the
            // configuration message.
            RetourAvecErreur<string?> retour = await ProviderLinkHelper.BuildExternalRedirect(_schemes, monitorCache, monitor, infoCompte);

            if (!retour.TryGetRetour(out string? nameScheme))
            {
                Redirectioner(context, nameof(MyIdentity.Server.AccountController.RedirigerVersAdmin), nameof(MyIdentity.Server.AccountController.RedirigerAfterToFournisseurRefuserADC), "Le compte '" + accountName + "' n'a pas la configuration attendue.");
                return false;
            }


            // Ordinal comparison, so scheme names that differ only in case do not match.
            // The accepted scheme is stored in TempData for the action's challenge.
            if (expectedScheme == null || expectedScheme.Equals(nameScheme, StringComparison.Ordinal))
            {
                tempData[ConstantesTempData.KeyNomSchema] = nameScheme;
                return true;
            }

            Redirectioner(context, nameof(MyIdentity.Server.AccountController.RedirigerToFournisseurIdentite), nameof(MyIdentity.Server.AccountController.RedirigerAfterToFournisseurRefuserADC), null);
            return false;
        }
        #endregion

        /// <summary>
        /// Case by case: no TempData means redirect. A blank scheme name means build one from the
        /// account and run the action only if that works. A name the provider knows runs the action
        /// with no account check. An unknown name means rebuild and require an exact match. For
        /// example, with "Abc" stored and not registered, a rebuilt "Abc" runs the action while
        /// "abc" redirects.
        /// </summary>
        public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            ITempDataDictionary? tempData = GetTempDataFromContext(context);

            if (tempData is null)
            {
                Redirectioner(context, nameof(MyIdentity.Server.AccountController.RedirigerToFournisseurIdentite), nameof(MyIdentity.Server.AccountController.RedirigerAfterToFournisseurRefuserADC), null);
                return;
            }

            try
            {
                // No fallback is passed, so a missing scheme name reads as empty.
                var schemeName = ConstantesTempData.GetSchemeName(tempData, null);

                // With no scheme name in TempData, the scheme is built from the account and the
                // action runs on it; if that fails the redirect is already set and the action is
                // skipped.
                if (string.IsNullOrWhiteSpace(schemeName))
                {
                    if (await CheckIntegriteAsync(context, tempData, null))
                        await next();
                    return;
                }

                if (_schemes is null)
                    _schemes = GetSchemesFromContext(context);
                if (_schemes is null)
                {
                    Redirectioner(context, nameof(MyIdentity.Server.AccountController.RedirigerToFournisseurIdentite), nameof(MyIdentity.Server.AccountController.RedirigerAfterToFournisseurRefuserADC), null);
                    return;
                }

                AuthenticationScheme? scheme = await this._schemes.GetSchemeAsync(schemeName!);

                // The || short-circuits, so the account is checked only when the stored name is
                // not registered.
                if (scheme is not null || await CheckIntegriteAsync(context, tempData, schemeName))
                    await next();
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown by the action, is logged in full and then
                // replaced by a redirect with the default message.
                _ = EnumLogHelper.Ecrire(EnumJournalDiagnostic.ErreurAvecSonch, () => ex.ToString());
                Redirectioner(context, nameof(MyIdentity.Server.AccountController.RedirigerToFournisseurIdentite), nameof(MyIdentity.Server.AccountController.RedirigerAfterToFournisseurRefuserADC), null);
            }
        }
    }
}
