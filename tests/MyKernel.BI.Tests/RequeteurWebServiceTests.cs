using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Service.Requeteur;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// Le requêteur web service lisant un JSON que le test sert sur cette machine.
    /// </summary>
    public sealed class RequeteurWebServiceTests
    {
        [Fact]
        public void LesColonnesDuRequeteurSontCellesDeLaReponse()
        {
            var port = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            port.Start();
            int numero = ((IPEndPoint)port.LocalEndpoint).Port;
            port.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://localhost:{numero}/");
            listener.Start();
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext contexte;
                    try { contexte = await listener.GetContextAsync(); } catch { return; }
                    contexte.Response.ContentType = "application/json";
                    await contexte.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes("[{\"Client\":\"Durand\",\"Montant\":120.5}]"));
                    contexte.Response.Close();
                }
            });
            var modele = new ModeleFichier("Ventes", null, new ConfigurationFichier(EnumStructure.XmlJson, EnumAcces.WebService), EnumTypeModele.WebService, false);
            // As in the Excel query's test: the hidden-string keys of the model can't be read back.
            var gpModele = modele.Enregistrer(EnumEnregistrerArgs.ExecutionTCPIP).ToGroupePersistantDico();
            gpModele.Remove("ExtensionManagerService");
            gpModele.Remove(string.Empty);
            var connexion = new ConnexionWebService("Ventes", null);
            connexion.BaseURLDonnees.URL = $"http://localhost:{numero}/ventes";
            var requeteur = new RequeteurWebService();

            var ouverture = requeteur.InitialiserRequetePourConfiguration(gpModele.ToGroupePersistantBinaire(),
                connexion.Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance), new List<GroupePersistantBinaire>());

            Assert.True(ouverture.IsOperationReussie, ouverture.MessageErreur + ouverture.DetailErreur);
            Assert.Equal(new[] { "Client", "Montant" }, requeteur.Colonnes().Retour);
            requeteur.FermerConnexion();
        }
    }
}
