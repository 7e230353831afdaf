/*
 * Serves the anonymous home and error pages of the identity server, with SecurityHeaders applied
 * to both actions. Index renders only in the Development environment; elsewhere it logs a
 * translated notice and answers 404. Error asks IdentityServer's interaction service for the error
 * context stored under errorId and puts it in the view model. Outside Development it blanks the
 * description before rendering the shared Error view.
 */
using Duende.IdentityServer.Services;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;

using ServerIdentity.ActionFilters;
using ServerIdentity.ViewModels.Home;

namespace ServerIdentity.Controllers
{
    [SecurityHeaders]
    [AllowAnonymous]
    public class HomeController : Controller
    {
        private readonly IIdentityServerInteractionService _interaction;
        private readonly IWebHostEnvironment _environment;
        private readonly ILogger _logger;

        public HomeController(IIdentityServerInteractionService interaction, IWebHostEnvironment environment, ILogger<HomeController> logger)
        {
            _interaction = interaction;
            _environment = environment;
            _logger = logger;
        }

        public IActionResult Index()
        {
            if (_environment.IsDevelopment())
            {
                return View();
            }

            _logger.LogInformation(MyTranslation.FW.Traduction.rs_FonctionnaliteNonActiveHorsDeveloppement);
            return NotFound();
        }

        public async Task<IActionResult> Error(string errorId)
        {
            var vm = new ErrorViewModel();

            // An unknown or expired errorId yields null, in which case the view model keeps the
            // Error it was constructed with.
            var errorMessage = await _interaction.GetErrorContextAsync(errorId);
            if (errorMessage != null)
            {
                vm.Error = errorMessage;
            }

            if (!_environment.IsDevelopment())
            {
                vm.Error.ErrorDescription = null;
            }

            return View("Error", vm);
        }
    }
}
