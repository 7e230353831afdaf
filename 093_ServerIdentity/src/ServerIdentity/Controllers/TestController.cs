/*
 * Exposes two CORS-enabled probes for monitoring tools. /health reports whether the license
 * persistence store answers, with a translated message naming the configured server and port.
 * /informations returns build and product metadata plus the client URL taken from the injected
 * configuration. ParametersLog is a separate data contract whose properties serialize under
 * camelCase names.
 */
using System.Runtime.Serialization;

using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using MyEditeur = MyIdentity.BI.MyEditeur.Editeur;

using MyIdentity.BI.DTO;
using MyIdentity.Server;

using MyKernel.BI.BI.Classe;

using ServerIdentity.Configurations;
using ServerIdentity.DTO;

namespace ServerIdentity.Controllers
{
    [DataContract]
    public sealed class ParametersLog
    {
        [DataMember(Name = "accessToken")]
        public string? AccessToken { get; set; }

        [DataMember(Name = "dashboardName")]
        public string? DashboardName { get; set; }

        [DataMember(Name = "isSuccess")]
        public bool IsSuccess { get; set; }

        [DataMember(Name = "errorMessage")]
        public string? ErrorMessage { get; set; }
    }

    [ApiController]
    public sealed class TestController : ControllerBase
    {
        public TestController()
        {
        }

        [Route("/health")]
        [HttpGet]
        [EnableCors]
        public ActionResult<TestConnexionDTO> GetTestConnexion()
        {
            var config = ApplicationServeurDedieIdentity.GetConfiguration();
            // Falls back to localhost:9089 when no configuration is loaded or a value is missing;
            // the pair only feeds the message text, not the probe itself.
            string serveur = config?.Serveur ?? "localhost";
            int port = config?.Port ?? 9089;

            try
            {
                // The factory-built service is disposed after the single GetIsNFR call. Its
                // success flag alone decides the DTO's status and the OK or error label; for
                // example, a failed call gives false, the Erreur label and an empty detail.
                using (var service = ServicePersistanceLicence.FabriquePersistanceLicence.Fabriquer())
                {
                    var retour = service.GetIsNFR();
                    return new TestConnexionDTO(retour.IsOperationReussie, string.Format(MyTranslation.FW.Traduction.rs_AccesServeurXYZ, serveur, port, retour.IsOperationReussie ? MyTranslation.FW.Traduction.rs_OK : MyTranslation.FW.Traduction.rs_Erreur), string.Empty);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the factory, becomes a failed status with the
                // exception text as the third field instead of propagating.
                return new TestConnexionDTO(false, string.Format(MyTranslation.FW.Traduction.rs_AccesServeurXYZ, serveur, port, MyTranslation.FW.Traduction.rs_Erreur), ex.Message);
            }
        }

        [Route("/informations")]
        [HttpGet]
        [EnableCors]
        public ActionResult<InformationsServeurIdentityDTO> GetInformations([FromServices] ConfigurationIdentityServer configuration)
        {
            return new InformationsServeurIdentityDTO()
            {
                Version = MyEditeur.Version.ToString(3),
                LongVersion = MyEditeur.VersionComplete,
                Revision = MyEditeur.GitRevision,
                Compilation = MyEditeur.GetDateCompilation(),
                Editor = MyEditeur.Company,
                ProductName = MyKernel.BI.Constantes.NameProduitAdministrationSantePoint,
                AdresseClient = configuration.UrlClient
            };
        }
    }
}
