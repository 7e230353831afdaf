using System.Net;
using System.Net.Http.Headers;
using GalroVik.FW.Classe;
using MyIdentity.Service.Helper;
using Newtonsoft.Json.Linq;
using ServiceServer.Tests;
using VelmeRex.BI.Classe;
using Xunit;

namespace ServerCenter.Tests;

/// <summary>
/// The calculation routes (EngineController) against the back end (ServiceServer's Program in memory, which the Center's
/// gRPC client reaches through FabriqueGrpcChannel): a project added through the server's console, its dashboard's KPI
/// summing a SQLite table, a Center user signed in with a Viewer licence.
/// </summary>
[Collection(nameof(ServerCenterTests))]
public sealed class EngineControllerTests
{
    [Fact]
    public async Task Un_calcul_demarre_sur_un_tableau_de_bord_servi_donne_ses_valeurs_puis_se_supprime()
    {
        using var backEnd = ServeurDeTest.Creer();
        var cle = CleSession.Creer().Cle;
        FabriqueGrpcChannel.Initialiser(() => ServeurDeTest.CanalDeSession(backEnd, cle));
        try
        {
            TableauDeBordServi.ProjetAvecTableauDeBord(backEnd, "ProjetCalcul", "jdupont", out Dashboard dashboard);
            using var center = new ServerCenterTests.Serveur();
            var client = center.CreateClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", "dupont");

            var demarre = await client.PostAsync($"/api/v1/calculate/?calculId=0&reportId={dashboard.Identifiant}&runCondition=true&projectName=ProjetCalcul", null);
            var round = JObject.Parse(await demarre.Content.ReadAsStringAsync());
            Assert.True(round["error"].Type == JTokenType.Null, (string)round["error"]);
            long calculId = (long)round["calculId"];
            var valeur = Assert.Single((JArray)round["roundOutputs"]);
            Assert.Equal(("kpi", 175m), ((string)valeur["controlValue"], decimal.Parse((string)valeur["value"], System.Globalization.CultureInfo.InvariantCulture)));
            Assert.True((bool)round["calculationFinished"]);
            Assert.Equal("true", await (await client.PatchAsync($"/api/v1/calculate/{calculId}/round/?roundId=Ventes", null)).Content.ReadAsStringAsync());
            Assert.Equal("false", await (await client.PatchAsync($"/api/v1/calculate/{calculId}/round/?roundId=Achats", null)).Content.ReadAsStringAsync());

            (await client.DeleteAsync($"/api/v1/calculate/{calculId}")).EnsureSuccessStatusCode();

            Assert.Equal("false", await (await client.PatchAsync($"/api/v1/calculate/{calculId}/round/?roundId=Ventes", null)).Content.ReadAsStringAsync());
            var commentaire = await client.GetAsync($"/api/v1/calculate/{calculId}/comment-for-builder/?reportId=kpi");
            Assert.Equal(HttpStatusCode.InternalServerError, commentaire.StatusCode);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }
}
