using Duende.IdentityServer;
using Duende.IdentityServer.Models;
using Duende.IdentityServer.Stores;
using Duende.IdentityServer.Validation;
using Microsoft.AspNetCore.Mvc;
using MyIdentity.Server;
using MyIdentity.Server.Appli;
using ServerIdentity.CustomUsers;
using ServerIdentity.MyConfig;
using ServerIdentity.Repository;
using ServerIdentity.Services;
using ServerIdentity.ViewModels.Shared;
using System.Net;
using System.Security.Claims;

namespace ServerIdentity.Helper
{
    public static class Extensions
    {
        /// <summary>
        /// Any redirect URI that does not begin with "http" (which also covers "https") counts as
        /// native, so custom schemes such as "myapp:" return true. The https check adds nothing
        /// because "https" already starts with "http".
        /// </summary>
        public static bool IsNativeClient(this AuthorizationRequest context) => !context.RedirectUri.StartsWith("https", StringComparison.Ordinal) && !context.RedirectUri.StartsWith("http", StringComparison.Ordinal);

        /// <summary>
        /// Redirection vers l'url du client avec un layout vide
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="viewName"></param>
        /// <param name="redirectUri"></param>
        /// <returns></returns>
        public static IActionResult LoadingPage(this Controller controller, string viewName, string redirectUri)
        {
            var model = new RedirectViewModel { RedirectUrl = redirectUri };
            return controller.LoadingPage(viewName, model);
        }

        /// <summary>
        /// Redirection vers l'url du client avec un layout vide
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="viewName"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public static IActionResult LoadingPage(this Controller controller, string viewName, RedirectViewModel model)
        {
            // Forces a 200 and blanks the Location header so the browser renders the view instead
            // of following a redirect; the view's script then navigates to RedirectUrl.
            controller.HttpContext.Response.StatusCode = 200;
            controller.HttpContext.Response.Headers[HttpResponseHeader.Location.ToString()] = "";// para javascript cannot redirect automatically

            return controller.View(viewName, model);
        }
    }
}
