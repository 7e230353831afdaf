using System.Net;
using System.Text;
using Microsoft.AspNetCore.Mvc.Testing;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RPC.Client.Converters;
using MyKernel.RPC.Client.Converters.Requeteurs;
using MyPersistance.FW.Persistance.Interface;
using TelbeZa.RPC;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The web-service query service (RequeteurWebService, 082) mapped by ServiceServer: a session reads a JSON web
/// service that the test serves on this machine.
/// </summary>
public class ServiceRequeteurWebServiceTests
{
    private const string Json = "[{\"Client\":\"Durand\",\"Montant\":120.5},{\"Client\":\"Martin\",\"Montant\":80}]";

    private static RequeteurWebServiceService.RequeteurWebServiceServiceClient Client(WebApplicationFactory<Program> factory)
        => new(ServeurDeTest.CanalDeSession(factory));

    /// <summary>A web service on a free port of this machine: /ventes answers the JSON, any other path 404.</summary>
    private static (HttpListener, string) WebService()
    {
        var port = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        port.Start();
        int numero = ((IPEndPoint)port.LocalEndpoint).Port;
        port.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://localhost:{numero}/");
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext contexte;
                try { contexte = await listener.GetContextAsync(); } catch { return; }
                bool trouve = contexte.Request.Url!.AbsolutePath == "/ventes";
                contexte.Response.StatusCode = trouve ? 200 : 404;
                contexte.Response.ContentType = "application/json";
                byte[] corps = Encoding.UTF8.GetBytes(trouve ? Json : "{}");
                await contexte.Response.OutputStream.WriteAsync(corps);
                contexte.Response.Close();
            }
        });
        return (listener, $"http://localhost:{numero}");
    }

    private static InitialiserRequeteWebServiceRequest Requete(string url)
    {
        var modele = new ModeleFichier("Ventes", null, new ConfigurationFichier(EnumStructure.XmlJson, EnumAcces.WebService), EnumTypeModele.WebService, false);
        // As in the Excel query's test: the hidden-string keys of the model can't be read back.
        var gpModele = modele.Enregistrer(EnumEnregistrerArgs.ExecutionTCPIP).ToGroupePersistantDico();
        gpModele.Remove("ExtensionManagerService");
        gpModele.Remove(string.Empty);
        var connexion = new ConnexionWebService("Ventes", null);
        connexion.BaseURLDonnees.URL = url;
        return new InitialiserRequeteWebServiceRequest
        {
            GpModele = gpModele.ToGroupePersistantBinaire().ToProto(),
            GpConnexion = connexion.Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance).ToProto(),
        };
    }

    [Fact]
    public void Une_session_teste_la_connexion_et_lit_le_texte_de_retour_du_web_service()
    {
        var (listener, adresse) = WebService();
        using var _ = listener;
        using var factory = ServeurDeTest.Creer();
        var client = Client(factory);

        var ouverture = client.InitialiserRequeteWebServicePourConfiguration(Requete(adresse + "/ventes")).ToRetour();
        Assert.True(ouverture.IsOperationReussie, ouverture.MessageErreur + ouverture.DetailErreur);
        var test = client.TesterConnexion(new Empty()).ToRetour();
        Assert.True(test.IsOperationReussie, test.MessageErreur + test.DetailErreur);

        var texte = client.GetTexteRetour(new Empty()).ToRetour();
        Assert.True(texte.IsOperationReussie, texte.MessageErreur + texte.DetailErreur);
        Assert.Equal(Json, texte.Retour.Item1);
        Assert.True(texte.Retour.Item2);

        // The source fields are the response's columns, under the key the client reads (Table.Champs).
        var modele = new ModeleFichier("Ventes", null, new ConfigurationFichier(EnumStructure.XmlJson, EnumAcces.WebService), EnumTypeModele.WebService, false);
        var table = modele.CreerTable(false, "Ventes", modele.Identifiant, true, "VENTES").Enregistrer(EnumEnregistrerArgs.CopieNormale);
        var champs = client.CreerChampsSource(new CreerChampsSourceRequest { GTable = table.ToProto() }).ToRetour();
        Assert.True(champs.IsOperationReussie, champs.MessageErreur + champs.DetailErreur);
        Assert.Equal(2, champs.Retour.ToGroupePersistantDico().GetGroupeListAndRemove(nameof(Table.Champs))?.Count);
    }

    [Fact]
    public void Une_adresse_que_le_web_service_ne_sert_pas_revient_en_erreur()
    {
        var (listener, adresse) = WebService();
        using var _ = listener;
        using var factory = ServeurDeTest.Creer();
        var client = Client(factory);
        Assert.True(client.InitialiserRequeteWebServicePourConfiguration(Requete(adresse + "/absent")).ToRetour().IsOperationReussie);

        var test = client.TesterConnexion(new Empty()).ToRetour();
        Assert.False(test.IsOperationReussie);
        Assert.StartsWith("404", test.MessageErreur);
        Assert.False(client.GetTexteRetour(new Empty()).ToRetour().IsOperationReussie);
    }

    [Fact]
    public void Sans_requete_initialisee_la_session_revient_en_erreur()
    {
        using var factory = ServeurDeTest.Creer();
        var texte = Client(factory).GetTexteRetour(new Empty()).ToRetour();
        Assert.False(texte.IsOperationReussie);
        Assert.Equal(TelbeZa.RPC.RS.TRADUCTION_RPC.rF_SessionReportNonTrouvee, texte.DetailErreur);
    }
}
