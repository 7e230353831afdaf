/*
 * Serves a diagnostics view to authenticated users only when the caller's remote address matches
 * an entry in PlagesIPAutorisees; any other caller gets a 404. The list is completed on each
 * request with the server's own local address, and the view model is built from authenticating the
 * current request with the default scheme.
 */
using Duende.IdentityServer;
using Duende.IdentityServer.Extensions;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using ServerIdentity.ActionFilters;
using ServerIdentity.ViewModels.Diagnostics;
using System.Linq;

namespace ServerIdentity.Controllers;

[Authorize]
[SecurityHeaders]
public class DiagnosticsController : Controller
{
    private readonly string[] PlagesIPAutorisees =
    {
        "10.0.0.0/8"
    ,   "172.17.0.0/16"
    ,   string.Empty
    };

    public DiagnosticsController () { }

    [EnableCors]
    public async Task<IActionResult> Index ()
    {
        // The last slot receives the local address, so the check below passes when a request comes
        // from the server's own address.
        PlagesIPAutorisees [2] =
            HttpContext.Connection.LocalIpAddress?.ToString () ?? string.Empty;

        // Tester l'accés uniquement en local et dans le résau local
        if (HttpContext.Connection.RemoteIpAddress == null ||
            !PlagesIPAutorisees.Contains (
                        HttpContext.Connection.RemoteIpAddress.ToString ()))
        {
            // On renvoie une 404 pour ne pas révéler l'endpoint à l'extérieur
            return NotFound ();
        }

        // Effectuer l'autentification
        AuthenticateResult localResult = await HttpContext.AuthenticateAsync ();

        // Instancier le modèle
        var vm = new DiagnosticsViewModel (localResult);

        return View (vm);
    }
}
