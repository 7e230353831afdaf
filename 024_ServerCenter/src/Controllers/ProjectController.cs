/*
 * Serves the authenticated caller's project list, the API server's connection settings, and
 * product or dashboard authorisations, reading the caller's identity only from token claims.
 * Project lists are read first from the cache server through UserProjetHelper. When the cached
 * list is empty, they are fetched from the API server through the injected ServiceCenterApiClient
 * and handed back to the cache. A refresh query flag clears the caller's cache entry before that
 * lookup. Every endpoint catches any exception, writes it to the journal and answers through
 * ControllerBaseHelper.GenererErreurInterne.
 */
using VelmeRex.BI.Classe.DTO;
using VelmeRex.BI.Service;
using VelmeRex.CacheAPI;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using ServerCenter.Classe;
using ServerCenter.DTO;
using ServerCenter.Helper;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;

namespace ServerCenter.Controllers
{
    /// <summary>
    /// Because of the Authorize attribute, every action here runs with an authenticated User whose
    /// claims the actions read.
    /// </summary>
    [Authorize]
    [ApiController]
    public sealed class ProjectController : ControllerBase
    {

        #region Membre
    
        /// <summary>
        /// Used for the project fetch when the cached list is empty, and for reading the external
        /// configuration.
        /// </summary>
        private readonly ServiceCenterApiClient centerApiClient;

        /// <summary>
        /// Answers the per-project and per-dashboard authorisation queries. It receives the
        /// caller's login, which may be null.
        /// </summary>
        private readonly ServiceVelmeRexAutorisationProjetClient autorisationProjetClient;
        
        #endregion
    
        #region Constructeur
    
        public ProjectController(ServiceCenterApiClient serviceCenterApiClient, ServiceVelmeRexAutorisationProjetClient serviceAutorisation)
        {
            centerApiClient = serviceCenterApiClient;
            autorisationProjetClient = serviceAutorisation;
        }
        
        #endregion
    
        #region Méthodes
    
        // /api/v1/projects
        [HttpGet]
        [Route("/api/v1/projects")]
        [EnableCors]//EnableCors
        public async Task<ActionResult<ProjectsDTO>> GetProjects([FromQuery] bool refresh = false)
        {
            // Any exception from the claim lookups, the cache clean-up or the project fetch lands
            // in the catch below and becomes an internal error response.
            try
            {
                // Récupérer les valeurs des HEADERS De token
                var userLoginClaim = User.Claims.FirstOrDefault(c => c.Type == "login");
                // The name, tenant_id and client_id claims are not checked here.
                // GetProjectsOriginal turns any missing one into a single error entry instead of
                // failing.
                var userNameClaim = User.Claims.FirstOrDefault(c => c.Type == "name");
                var tenantId = User.Claims.FirstOrDefault(c => c.Type == "tenant_id");
                var clientId = User.Claims.FirstOrDefault(c => c.Type == "client_id");

                // Administrateur
                if (User.Claims.FirstOrDefault(c => c.Type == "sysadmin") != null)
                {
                    // A caller holding a sysadmin claim, whatever its value, gets an empty project
                    // list before the login claim is even checked.
                    return new ActionResult<ProjectsDTO>(new ProjectsDTO([]));
                }

                if (userLoginClaim == null)
                {
                    // Without a login claim there is no key for the cache or the API server, so
                    // the call answers 404.
                    return NotFound("Utilisateur non trouvé");
                }
                
                // Rafraichir le cache
                if (refresh)
                {
                    // The clean-up is awaited, so the lookup below reads the cache only after the
                    // caller's entry has been cleared.
                    await UserProjetHelper.NettoyerUserProjetAsync(userLoginClaim.Value);
                }

                // Récupérer la liste des projets à partir du serveur de cache
                var projetsString = GetProjectsOriginal(userLoginClaim, userNameClaim, tenantId, clientId);
                
                // Each string becomes one ProjectDTO, including the error strings
                // GetProjectsOriginal returns. A failed lookup therefore still answers 200, with
                // one entry carrying the message.
                var projetsDTO = new ProjectsDTO(projetsString.Select(p => new ProjectDTO(p)).ToList());
                
                return projetsDTO;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return ControllerBaseHelper.GenererErreurInterne(ex, this);
            }
        }

        /// <summary>
        /// The second parameter receives the "name" claim, which is only checked for null; the
        /// third receives the "tenant_id" claim and the fourth the "client_id" claim.
        /// </summary>
        private IEnumerable<string> GetProjectsOriginal(Claim login, Claim password, Claim tenant,
            Claim client)
        {
            // A missing claim yields a one-element list holding "0-" followed by the localised
            // message, rather than an exception.
            if (login == null || password == null || tenant == null || client == null)
            {
                return ["0-" + rsa.Rs_Retour_Erreur_param_connexion];
            }

            // The tuple holds the cached list, a flag telling whether the cache read succeeded,
            // and an error code and message that are used only when that flag is false.
            var (listeProjet, json, erreur, messageErreur) = UserProjetHelper.GetProjetsByUser(login.Value);
            if (json)
            {
                // Enregistrement OK
                if (listeProjet != null && listeProjet.Any())
                {
                    // A non-empty cached list is returned as is, without contacting the API
                    // server.
                    return listeProjet; // Les projets ont déjà été récupérés
                }
                else
                {
                    // Liste vide, on cherche les projets sur le serveur d'API
                    var retour =
                        centerApiClient.GetProjects(login.Value, int.Parse(tenant.Value), int.Parse(client.Value));
                    // The tenant_id and client_id values parsed just above must be integers.
                    // int.Parse throws otherwise, and GetProjects reports that as an internal
                    // error.
                    if(retour.TryGetRetour(out var liste))
                    {
                        // Ajouter au serveur de cache
                        UserProjetHelper.AjouterUserProjetAsync(login.Value, liste);
                        // The freshly fetched list is handed to the cache and returned without
                        // awaiting that call.
                        return liste;
                    }
                    
                    // An API failure is journaled and returned as a single entry that joins login,
                    // message and detail with spaces.
                    Journal.EcrireErreur(retour.MessageErreur);
                    return
                    [
                        login.Value + " " + retour.MessageErreur + " " + retour.DetailErreur,
                    ];
                }
            }
            
            // Reached only when the cache read flag is false. The same three-part text is both
            // journaled and returned as the only list entry.
            Journal.EcrireErreur(login.Value + " " + erreur + " " + messageErreur);
            return [login.Value + " " + erreur + " " + messageErreur];
        }

        /// <summary>
        /// Reports the API server address, port and SSL flag, the product version, and the caller's
        /// login and name. It also says whether the address came from the external configuration
        /// and whether the setup installed the server.
        /// </summary>
        [HttpGet]
        [Route("/api/v1/serverProjects")]
        [EnableCors]
        public async Task<ActionResult<ServeurProjetDTO>> GetCurrentServer()
        {
            try
            {
                // Récupérer les valeurs des HEADERS De token
                var userLoginClaim = User.Claims.FirstOrDefault(c => c.Type is "login" or ClaimTypes.Name);
                // The login is taken from whichever comes first among the login and
                // ClaimTypes.Name claims. Missing claims become empty strings in the reply rather
                // than errors.
                var userNameClaim = User.Claims.FirstOrDefault(c => c.Type == "name");

                var retourConfig = await centerApiClient.GetConfigurationExterneAsync();
                if (!retourConfig.TryGetRetour(out var config))
                {
                    // A failed configuration read answers with the helper's internal-error status
                    // instead of throwing.
                    return ControllerBaseHelper.GenererErreur(retourConfig, this, EnumStatusCode.ErreurInterne);
                }

                // An empty or whitespace URL in the external configuration counts as not
                // configured.
                bool isServeurApiConfigurated = !string.IsNullOrWhiteSpace(config.url);
                bool isInstalectedBySetup = RegistryHelper.IsInstalledBySetup();
                if (!isServeurApiConfigurated)
                {
                    // The locally stored server, port and SSL setting then replace the whole
                    // config tuple, while IsServeurConfigured in the reply stays false.
                    var keyValue = ApplicationServeurDedieCenter.GetConfiguration();
                    config = (keyValue.Serveur, keyValue.Port, keyValue.IsSSL);
                }

                var token = new ServeurProjetDTO
                {
                    URL = config.url,
                    Version = Editeur.VersionComplete,
                    UserLogin = userLoginClaim?.Value ?? string.Empty,
                    Port = config.port.ToString(),
                    IsSSL = config.isSSL,
                    Account = userNameClaim?.Value ?? string.Empty, // Username
                    IsServeurConfigured = isServeurApiConfigurated,
                    IsInstalledFromSetup = isInstalectedBySetup
                };
                 
                return token;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return ControllerBaseHelper.GenererErreurInterne(ex, this);
            }
        }

        /// <summary>
        /// Returns one project's product authorisations for the caller. When neither login claim is
        /// present, the null login is passed straight to the client.
        /// </summary>
        [HttpGet]
        [Route("/api/v1/autorisationProduits")]
        [EnableCors]
        public async Task<ActionResult<AutorisationsProduitDTO>> GetAutorisationProduitsParProjetID([FromQuery] string projectId)
        {
            try
            {
                var userLoginClaim = User.Claims.FirstOrDefault(c => c.Type is "login" or ClaimTypes.Name);
                
                // Récupérer les autorisations
                var autorisations = autorisationProjetClient.GetAutorisationProduitsParProjetID(projectId, userLoginClaim?.Value);

                return new AutorisationsProduitDTO(autorisations);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return ControllerBaseHelper.GenererErreurInterne(ex, this);
            }
        }
        
        /// <summary>
        /// Follows the same steps as the product authorisations, narrowed to one dashboard of the
        /// project.
        /// </summary>
        [HttpGet]
        [Route("/api/v1/autorisationModificationDashboard")]
        [EnableCors]
        public async Task<ActionResult<AutorisationsProduitDashboardDTO>> GetAutorisationModificationParDashboardID([FromQuery] string projectId, [FromQuery] string dashboardId)
        {
            try
            {
                var userLoginClaim = User.Claims.FirstOrDefault(c => c.Type is "login" or ClaimTypes.Name);
                
                // Récupérer les autorisations
                var autorisations = autorisationProjetClient.GetAutorisationModificationParDashboardID(projectId, dashboardId, userLoginClaim?.Value);

                return new AutorisationsProduitDashboardDTO(autorisations);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return ControllerBaseHelper.GenererErreurInterne(ex, this);
            }
        }
        #endregion
    }
}
