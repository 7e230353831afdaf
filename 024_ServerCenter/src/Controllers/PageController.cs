using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using GalroVik.FW.Diagnostics;
using System.ComponentModel.DataAnnotations;

namespace ServerCenter.Controllers;

#region Class

/// <summary>
/// All cache endpoints require an authenticated caller.
/// </summary>
[Authorize]
[ApiController]
public sealed class PageController : ControllerBase {
	#region Constructors

	public PageController() {
	}

	#endregion

	#region public methods

	/// <summary>
	/// Supprime un projet du cache
	/// </summary>
	/// <param name="projectName">Nom du projet</param>
	/// <returns>OK</returns>
	[HttpDelete("/api/v1/projects/{projectName}/dashboards/cache")]
	[EnableCors]
	public ActionResult ClearCache([FromRoute, Required] string projectName) {
		ConsoleHelper.WriteLine("Supression de " + projectName);
		PageService.SupprimerCacheProjet(projectName);
		return this.Ok();
	}

	/// <summary>
	/// Met à jour une page
	/// </summary>
	/// <param name="projectName">Nom du projet</param>
	/// <param name="dashboardId">Id de la page à désactiver du cache</param>
	/// <returns>OK</returns>
	[HttpPatch("/api/v1/projects/{projectName}/dashboards/{dashboardId}/cache")]
	[EnableCors]
	public ActionResult UpdateCache([FromRoute, Required] string projectName, [FromRoute, Required] string dashboardId) {
		ConsoleHelper.WriteLine("Mise à jour de " + projectName + " : " + dashboardId);
		// The overload taking a dashboard id is used, so only that page's entry is targeted.
		PageService.SupprimerCacheProjet(projectName, dashboardId);
		return this.Ok();
	}

	/// <summary>
	/// Supprime une page du cache
	/// </summary>
	/// <param name="projectName">Nom du projet</param>
	/// <param name="dashboardId">Id de la page</param>
	/// <returns>OK</returns>
	[HttpDelete("/api/v1/projects/{projectName}/dashboards/{dashboardId}/cache")]
	[EnableCors]
	public ActionResult DeleteCache([FromRoute, Required] string projectName, [FromRoute, Required] string dashboardId) {
		ConsoleHelper.WriteLine("Supression de " + projectName + " : " + dashboardId);
		// The project-wide overload is called here, so the entire project cache is cleared, not
		// only dashboardId. The result is the same as ClearCache.
		PageService.SupprimerCacheProjet(projectName);
		return this.Ok();
	}

	#endregion
}

#endregion
