/*
 * Serves authenticated HTTP endpoints for a project's dashboards, distributions and favorites.
 * Each action reads the caller's identity from claims and forwards the request to the injected
 * ServiceCenterApiClient. Single-dashboard reads, including the embedded route, go through
 * GetDashboardInterne, which resolves a token from the claims, fetches the dashboard and stamps it
 * with its current revision. The dashboard list is built by the private GetRootIndex overload
 * under a static lock. Client failures are logged through Journal and turned into HTTP status
 * codes, except in the favorite actions, which only log.
 */
using GalroVik.FW.Helper;

using System.Security.Claims;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;

using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.DTO;
using VelmeRex.BI.Service;

using MyException.FW.Classe;

using MyIdentity.BI.DTO.Project;

using ServerCenter.Classe;
using ServerCenter.DTO;
using ServerCenter.DTO.DashboardIndex;

namespace ServerCenter.Controllers
{
	[ApiController]
	[Authorize]
	public sealed class DashboardController : ControllerBase
	{
		/// <summary>
		/// Every remote call goes through this client, which is supplied by dependency injection.
		/// </summary>
		private readonly ServiceCenterApiClient _centerApiClient;

		/// <summary>
		/// Static, so one lock is shared by all controller instances and requests rather than by
		/// each instance.
		/// </summary>
		private static readonly object _rootIndexLock = new object();

		public DashboardController(ServiceCenterApiClient centerApiClient)
		{
			_centerApiClient = centerApiClient;
		}

		[HttpGet]
		[Route("/api/v1/projects/{projectName}/dashboards/{dashboardId}")]
		[EnableCors()]
		public ActionResult<DashboardDTO> GetDashboard(string projectName, string dashboardId)
		{
			// Passes embedded as false, so FetchAuthClaim receives the route values.
			return GetDashboardInterne(projectName, dashboardId);
		}

		[HttpGet]
		[Route("/api/v1/embedded")]
		[EnableCors()]
		public ActionResult<DashboardDTO> GetDashboard()
		{
			// With empty project and dashboard ids and embedded set to true, FetchAuthClaim works
			// from the claims alone.
			return GetDashboardInterne(string.Empty, string.Empty, true);
		}

		[HttpGet]
		[Route("/api/v1/projects/{projectName}/dashboards/{dashboardId}/autorisationBuilder")]
		[EnableCors()]
		public ActionResult<string> GetAutorisationDashboardBuilder(string projectName, string dashboardId)
		{
			// Both claims must be present; if either is missing, the request gets a 400 before any
			// remote call.
			var userName = User.Claims.FirstOrDefault(Claim => Claim.Type == ConstantesServerCenter.UserName)?.Value;
			var versionName = User.Claims.FirstOrDefault(Claim => Claim.Type == ConstantesServerCenter.VersionName)?.Value;

			if (userName is null || versionName is null)
			{
				return BadRequest();
			}

			var repAutorisationDashboardBuilder = _centerApiClient.GetReportsAutorisedDashboardForUser(projectName, dashboardId, userName, versionName);
			if (!repAutorisationDashboardBuilder.IsOperationReussie)
			{
				Journal.EcrireErreur(repAutorisationDashboardBuilder.MessageErreur);
				// The client's error code is parsed into the HTTP status, so a code of "404"
				// reaches the caller as 404 with the error message as the body.
				return StatusCode(int.Parse(repAutorisationDashboardBuilder?.CodeErreur), repAutorisationDashboardBuilder.MessageErreur);
			}

			return Ok(repAutorisationDashboardBuilder.Retour);
		}

		private ActionResult<DashboardDTO> GetDashboardInterne(string projectName, string dashboardId, bool embedded = false)
		{
			// Every value sent to the client below comes from this token, so the route values
			// matter only through what FetchAuthClaim does with them.
			var retJeton = ConstantesServerCenter.FetchAuthClaim(User.Claims.ToList(), projectName, dashboardId, embedded);

			if (!retJeton.TryGetRetour(out var retourJeton))
			{
				Journal.EcrireErreur(retJeton.MessageErreur);
				return retJeton.ToStatusCode(this);
			}

			// Rest.Item1 is forwarded as the last argument along with the other token fields.
			var repDashboard = _centerApiClient.GetDashboardById(retourJeton.ProjectIdName, retourJeton.Id, retourJeton.UserName, retourJeton.VersionName, retourJeton.Membership, retourJeton.IsRoot, retourJeton.EnumIdApplicationsGarreZo, retourJeton.Rest.Item1);

			if (!repDashboard.TryGetRetour(out var dashboardDTO))
			{
				Journal.EcrireErreur(repDashboard.MessageErreur);
				return repDashboard.ToStatusCodeCenter(this);
			}

			// The revision is looked up from the returned project name and id rather than the
			// route values, which are empty on the embedded route.
			dashboardDTO.Revision = Revision.GetRevisionCode(dashboardDTO.NomProjet, dashboardDTO.Id).Revision;
			return dashboardDTO;
		}

		[HttpGet]
		[Route("/api/v1/projects/{projectName}/dashboards/{dashboardId}/revision")]
		[EnableCors()]
		public ActionResult<RevisionDTO> GetRevisionDashboard(string projectName, string dashboardId)
		{
			// Returns the revision with no claim check beyond the class-level Authorize.
			return Revision.GetRevisionCode(projectName, dashboardId);
		}

		[HttpGet]
		[Route("/api/v1/projects/{projectName}/dashboards")]
		[EnableCors()]
		public ActionResult<RootIndexDTO> GetRootIndex(string projectName)
		{
			// The PrimarySid claim is required, while the Name claim is optional and is passed as
			// null when it is absent.
			var userSub = User.Claims.FirstOrDefault(Claim => Claim.Type == ClaimTypes.PrimarySid);
			var username = User.Claims.FirstOrDefault(Claim => Claim.Type == ClaimTypes.Name);

			if (userSub is null)
			{
				return NotFound(ConstantesGlobales.ScOPEAPI1);
			}

			RetourAvecErreurStatusCode<RootIndexDTO> retRacine;
			// The lock is held for the whole remote fetch, so concurrent list requests wait on
			// each other.
			lock (_rootIndexLock)
			{
				retRacine = GetRootIndex(projectName, userSub.Value, username?.Value);
			}

			if (retRacine.IsOperationReussie)
			{
				return retRacine.Retour;
			}

			return retRacine.ToStatusCode(this);
		}

		[HttpGet]
		[Route("/api/v1/projects/{projectName}/dashboards/revision")]
		[EnableCors()]
		public ActionResult<RevisionDTO> GetRevisionDashbaords(string projectName)
		{
			// Returns the project-level revision, the same value that seeds RootIndexDTO in
			// GetRootIndex.
			return Revision.GetRevisionCode(projectName);
		}

		/// <summary>
		/// The public action passes the Name claim value in as membership.
		/// </summary>
		private RetourAvecErreurStatusCode<RootIndexDTO> GetRootIndex(string projectName, string userName, string membership)
		{
			// The revision is read before the remote fetch, so the list carries the revision as it
			// stood when the build started.
			var ret = new RootIndexDTO(Revision.GetRevisionCode(projectName));

			var retJeton = _centerApiClient.GetDashboardsEtDiffusions(projectName, userName, membership);

			if (!retJeton.TryGetRetour(out var retDocumentCenter))
			{
				Journal.EcrireErreur(retJeton.MessageErreur);
				// Wraps the client failure with its error code mapped to a status code, which the
				// public action then turns into a response.
				return new RetourAvecErreurStatusCode<RootIndexDTO>(retJeton, retJeton.CodeErreur.ToEnumStatusCode());
			}

			ret.Remplir(retDocumentCenter);
			return ret;
		}

		[HttpPatch]
		[Route("/api/v1/projects/{projectName}/distributions/{distributionId}")]
		[EnableCors()]
		public ActionResult DefineDistributionAVu(string projectName, string distributionId)
		{
			var userSub = User.Claims.FirstOrDefault(Claim => Claim.Type == ClaimTypes.PrimarySid);
			var username = User.Claims.FirstOrDefault(Claim => Claim.Type == ClaimTypes.Name);

			if (userSub is null)
			{
				return NotFound(ConstantesGlobales.ScOPEAPI1);
			}

			// Failures are logged and converted with ErreurInterne passed as the status code
			// argument.
			var ret = _centerApiClient.PasserDiffusionAsRead(projectName, userSub.Value, username?.Value, distributionId);
			if (!ret.IsOperationReussie)
			{
				Journal.EcrireErreur(ret.MessageErreur);
				return ret.ToStatusCode(this, EnumStatusCode.ErreurInterne);
			}

			// Success returns an empty 200 response.
			return new OkResult();
		}

		[HttpGet]
		[Route("/api/v1/projects/{projectName}/distributions/{distributionId}/update/{executionId}")]
		[EnableCors()]
		public async Task<ActionResult> TelechargerFichierDistribution(string projectName, string distributionId, int executionId)
		{
			var userSub = User.Claims.FirstOrDefault(Claim => Claim.Type == ClaimTypes.PrimarySid);
			var username = User.Claims.FirstOrDefault(Claim => Claim.Type == ClaimTypes.Name);

			if (userSub is null)
			{
				return NotFound(ConstantesGlobales.ScOPEAPI1);
			}

			try
			{
				// executionId selects which execution's file of the distribution is fetched.
				var ret = await _centerApiClient.GetDistributionFile(projectName, userSub.Value, username?.Value, executionId, distributionId);
				if (!ret.TryGetRetour(out var fileBytes))
				{
					Journal.EcrireErreur(ret.MessageErreur);
					return ret.ToStatusCode(this, EnumStatusCode.ErreurInterne);
				}

				//Correction du Nom de fichier en Ascii pour eviter les Ex
				Response.Headers.Add("Filename", Uri.EscapeUriString(fileBytes.Item3));
				// Exposing this header lets cross-origin browser scripts read Filename, because
				// CORS hides non-simple response headers by default.
				Response.Headers.Add("Access-Control-Expose-Headers", "Filename");

				// Item1 holds the bytes, Item2 the content type and Item3 the download name, in
				// the order File takes them.
				return File(fileBytes.Item1, fileBytes.Item2, fileBytes.Item3);
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				return ex.ToStatusCode(this);
			}

		}

		[HttpGet]
		[Route("/api/v1/projects/{projectName}/favorites/add/{elementId}")]
		[EnableCors()]
		public void AjouterFavori(string projectName, string elementId)
		{
			var userSub = User.Claims.FirstOrDefault(Claim => Claim.Type == ClaimTypes.PrimarySid);
			var username = User.Claims.FirstOrDefault(Claim => Claim.Type == ClaimTypes.Name);

			try
			{
				// Exceptions are caught and only logged, so this void action answers with a plain
				// success response either way.
				_centerApiClient.AjouterFavori(projectName, userSub.Value, username?.Value, elementId);
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
			}
		}

		[HttpGet]
		[Route("/api/v1/projects/{projectName}/favorites/delete/{elementId}")]
		[EnableCors()]
		public void SupprimerFavori(string projectName, string elementId)
		{
			var userSub = User.Claims.FirstOrDefault(Claim => Claim.Type == ClaimTypes.PrimarySid);
			var username = User.Claims.FirstOrDefault(Claim => Claim.Type == ClaimTypes.Name);

			try
			{
				// Error handling matches AjouterFavori: errors are logged and never returned to
				// the caller.
				_centerApiClient.SupprimerFavori(projectName, userSub.Value, username?.Value, elementId);
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
			}
		}
	}
}
