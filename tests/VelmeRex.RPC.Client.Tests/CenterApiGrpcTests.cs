using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using TelbeZa.RPC;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.DTO;
using VelmeRex.RPC.Client;
using VelmeRex.RPC.Client.Converters;
using Xunit;

namespace VelmeRex.RPC.Client.Tests;

[Collection("FabriqueGrpcChannel")]
public class CenterApiGrpcTests
{
    /// <summary>Service en mémoire : le rapport "K1" du calcul 7 donne un chiffre d'affaires de 120,5 ; tout autre rapport est inconnu.</summary>
    private sealed class ServiceEnMemoire : CenterAPIService.CenterAPIServiceBase
    {
        public override Task<GetValeurKPIResponse> GetValeurKPI(GetValeurKPIRequest request, ServerCallContext context)
        {
            if (request.CalculId != 7 || request.ReportId != "K1")
            {
                return Task.FromResult(new GetValeurKPIResponse { Erreur = new RetourAvecCodeErreur(false, "REPORT_INCONNU", "Rapport inconnu", request.ReportId).ToProto() });
            }
            var kpi = new ResultEngineKPIDTO(request.RequestId, "Chiffre d'affaires")
            {
                ValeurPrincipale = new ResultValueDTO { Valeur = 120.5m, Type = MyKernel.BI.BI.MyEnum.EnumChamp.Decimal, Masque = "# ##0.00" }
            };
            return Task.FromResult(new GetValeurKPIResponse { GetValeurKPI = (kpi, "région = Sud").ToProto() });
        }
    }

    private static async Task<(WebApplication app, ServiceCenterApiGrpc client)> Demarrer()
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        builder.Services.AddGrpc();
        WebApplication app = builder.Build();
        app.MapGrpcService<ServiceEnMemoire>();
        await app.StartAsync();
        FabriqueGrpcChannel.Initialiser(() => GrpcChannel.ForAddress("http://localhost", new GrpcChannelOptions { HttpHandler = app.GetTestServer().CreateHandler() }));
        return (app, InjecteurDependanceCenterApiGrpc.CreerServiceCenterApiGrpc(new ConfigurationServeur("127.0.0.1")));
    }

    [Fact]
    public async Task Le_KPI_calcule_d_un_tableau_de_bord_arrive_par_le_client_du_Center()
    {
        var (app, client) = await Demarrer();
        await using var _ = app;

        var retour = client.GetValeurKPI(7, "K1", false, "R1");

        Assert.True(retour.IsOperationReussie);
        Assert.Equal(("R1", "Chiffre d'affaires", "région = Sud"), (retour.Retour.result.RequestId, retour.Retour.result.Titre, retour.Retour.filterElements));
        Assert.Equal(120.5m, retour.Retour.result.ValeurPrincipale.Valeur);
    }

    [Fact]
    public async Task Un_rapport_inconnu_revient_avec_son_code_d_erreur()
    {
        var (app, client) = await Demarrer();
        await using var _ = app;

        var retour = client.GetValeurKPI(7, "K9", false, "R1");

        Assert.False(retour.IsOperationReussie);
        Assert.Equal("REPORT_INCONNU", retour.CodeErreur);
    }
}
