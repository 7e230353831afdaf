/*
 * Exposes diagnostic endpoints: version and product information, a greeting echo, and a connection
 * test to the API server. Unlike ProjectController, the class carries no Authorize attribute. Only
 * the health check uses the injected ServiceCenterApiClient. It reads the local server
 * configuration first, so both its success and failure messages can name the server and port.
 */
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using VelmeRex.BI.Service;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;
using ServerCenter.Helper;
using ServerCenter.DTO;

namespace ServerCenter.Controllers
{
    [ApiController]
    public sealed class TestController : ControllerBase
    {
        #region Membre
    
        /// <summary>
        /// Used only by the health check.
        /// </summary>
        private readonly ServiceCenterApiClient centerApiClient;
        
        #endregion
    
        #region Constructeur
    
        public TestController(ServiceCenterApiClient serviceCenterAPI)
        {
            centerApiClient = serviceCenterAPI;
        }
        
        #endregion
    
        #region Méthodes
    
        [HttpGet]
        [Route("/api/v1/informations")]
        [EnableCors]
        public ActionResult<InformationsServeurCenterDTO> GetInformations()
        {
            var retour = new InformationsServeurCenterDTO
            {
                Version = Editeur.Version.ToString(3),
                LongVersion = Editeur.VersionComplete,
                Revision = Editeur.GitRevision,
                Compilation = Editeur.GetDateCompilation(),
                Editor = Editeur.Company,
                ProductName = Editeur.GetNomProduit(EnumProduit.Center, true),
                AdresseAuthentification = ApplicationDefinition.GetURLServeurIdentification(),
            };
            
            return retour;
        }
        
        /// <summary>
        /// Produces a things greeting given a first and last name.
        /// </summary>
        /// <param name="firstName"></param>
        /// <param name="lastName"></param>
        /// <returns>Returns a greeting.</returns>
        /// <response code="200">Greeting was produced successfully.</response>
        [HttpGet]
        [Route("/api/v1/hello-world/{firstName}/{lastName}")]
        [EnableCors]
        public ActionResult<string> HelloWorld(string firstName,
            string lastName)
        {
            // Concatenates the two route segments with single spaces, with no checks on them.
            return "Hello " + firstName + " " + lastName;
        }

        /// <summary>
        /// Tester la connexion à l'API du serveur VelmeRex
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("/api/v1/health")]
        [EnableCors]
        public ActionResult<TestConnexionDTO> GetTestConnexion()
        {
            // Read before the try so the catch can still put the configured server and port in its
            // message. An exception thrown here is not caught.
            var configuration = ApplicationServeurDedieCenter.GetConfiguration();
            try
            {
                // A reply reporting failure is not an exception. It gives a DTO with false, the
                // formatted message showing the error word, and an empty detail.
                var retour = centerApiClient.TestConnexionServeurApi();

                return new TestConnexionDTO(retour.IsOperationReussie,
                    string.Format(Traduction.rs_AccesServeurXYZ, configuration.Serveur, configuration.Port,
                        retour.IsOperationReussie ? Traduction.rs_OK : Traduction.rs_Erreur), string.Empty);
            }
            catch (Exception ex)
            {
                //Ce n'est volontairement pas une additionConsole, car nous ne connaissons pas la réponse du serveur ApiCenter
                Journal.EcrireErreur(ex.Message);
                // On an exception the same message is built with the error word, and the exception
                // text goes into the detail field.
                return new TestConnexionDTO(false,
                    string.Format(Traduction.rs_AccesServeurXYZ, configuration.Serveur, configuration.Port, Traduction.rs_Erreur), ex.Message);
            }
        }


        #endregion
    }
}
