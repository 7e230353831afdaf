using Extension.Domain.Abstraction;
using Extension.Domain.Commun;
using Extension.Domain.ExtensionLucca;
using Extension.Domain.ExtensionTalneria;
using Microsoft.Extensions.Logging.Abstractions;
using MyException.FW.Classe;
using Xunit;

namespace Extension.Domain.Tests;

public class LuccaServiceTests
{
    /// <summary>The back end's side as LuccaService reaches it: what it was asked to write, test and launch.</summary>
    private sealed class BackEnd(bool canConnect) : IExtensionRepository, IExtensionLucca
    {
        public List<object> Ecrits { get; } = new();
        public List<string> Lancees { get; } = new();

        public Task<RetourAvecErreur> SetLuccaUrlAsync(IExtensionFilter filter, LuccaProprieteURL url, CancellationToken token) { Ecrits.Add(url); return Task.FromResult(RetourAvecErreur.OperationReussie); }
        public Task<RetourAvecErreur> SetLuccaAccessTokenAsync(IExtensionFilter filter, LuccaProprieteAccessToken accessToken, CancellationToken token) { Ecrits.Add(accessToken); return Task.FromResult(RetourAvecErreur.OperationReussie); }
        public Task<RetourAvecErreur<TestExtensionResult>> TestConnectionAsync(IExtensionFilter filter, string option, CancellationToken token) => Task.FromResult<RetourAvecErreur<TestExtensionResult>>(new TestExtensionResult(canConnect, canConnect ? string.Empty : "refus"));
        public Task<RetourAvecErreur> LaunchProgrammationByNameAsync(IExtensionFilter filter, string nameProgrammation, CancellationToken token) { Lancees.Add(nameProgrammation); return Task.FromResult(RetourAvecErreur.OperationReussie); }

        public Task<RetourAvecErreur<LuccaProprieteURL>> GetLuccaUrlAsync(IExtensionFilter filter, CancellationToken token) => throw new NotSupportedException();
        public Task<RetourAvecErreur<LuccaProprieteAccessToken>> GetLuccaAccessTokenAsync(IExtensionFilter filter, CancellationToken token) => throw new NotSupportedException();
        public Task<bool> CheckHealthAsync(CancellationToken token) => throw new NotSupportedException();
        public Task<RetourAvecErreur<string>> GetIdConnectionByIdExtension(IExtensionFilter filter, CancellationToken token) => throw new NotSupportedException();
        public Task<RetourAvecErreur<IEnumerable<ExtensionInfoEntity>>> GetExtensionsAsync(string idProject, CancellationToken token) => throw new NotSupportedException();
        public Task<RetourAvecErreur<ExtensionInfoEntity>> GetInfoExtensionByIdAsync(IExtensionFilter filter, CancellationToken token) => throw new NotSupportedException();
        public Task<RetourAvecErreur<bool>> CheckProjectExistAsync(string idProject, CancellationToken token) => throw new NotSupportedException();
        public Task<RetourAvecErreur<bool>> CheckExtensionExistAsync(IExtensionFilter filter, CancellationToken token) => throw new NotSupportedException();
        public Task<bool> CheckEditRightAsync(string idProject, string idUserLicense, CancellationToken token) => throw new NotSupportedException();
        public Task<RetourAvecErreur<TalneriaProprieteURL>> GetConnectionUrlAsync(IExtensionFilter filter, CancellationToken token) => throw new NotSupportedException();
        public Task<RetourAvecErreur> SetConnectionUrlAsync(IExtensionFilter filter, TalneriaProprieteURL url, CancellationToken token) => throw new NotSupportedException();
    }

    private static readonly LuccaProprietes.Factory Fabrique = new(new LuccaProprietesDTOValidator());
    private static readonly ExtensionFilter Filtre = new("P1", "E1");

    private static ExtensionLucca.ExtensionLucca Extension(LuccaProprietes proprietes) => new(new ExtensionId("LUCCA", "1"),
        new ExtensionProprietes { IdExtension = "E1", Nom = "Lucca", CleProduit = "LUCCA", Version = "1", InitProgrammation = "Init", Description = string.Empty },
        proprietes);

    [Fact]
    public async Task Un_test_refuse_remet_les_anciens_reglages_sans_lancer_la_programmation()
    {
        var backEnd = new BackEnd(canConnect: false);
        var service = new LuccaService(backEnd, backEnd, Fabrique, NullLogger<LuccaService>.Instance);
        var ancien = Fabrique.Creer("https://ancien.example.fr", "ancien");
        var nouveau = Fabrique.Creer("https://nouveau.example.fr", "nouveau");

        var retour = await service.TryUpdateConnectionAsync(Filtre, Extension(ancien), nouveau, CancellationToken.None);

        Assert.True(retour.IsOperationReussie);
        Assert.False(retour.Retour.CanConnect);
        Assert.Equal("refus", retour.Retour.ErrorMessage);
        Assert.Equal(new object[] { nouveau.Url, nouveau.AccessToken, ancien.Url, ancien.AccessToken }, backEnd.Ecrits);
        Assert.Empty(backEnd.Lancees);
    }

    [Fact]
    public async Task De_nouveaux_reglages_qui_se_connectent_lancent_la_premiere_programmation()
    {
        var backEnd = new BackEnd(canConnect: true);
        var service = new LuccaService(backEnd, backEnd, Fabrique, NullLogger<LuccaService>.Instance);
        var nouveau = Fabrique.Creer("https://nouveau.example.fr", "nouveau");

        var retour = await service.TryUpdateConnectionAsync(Filtre, Extension(Fabrique.Creer("https://ancien.example.fr", "ancien")), nouveau, CancellationToken.None);

        Assert.True(retour.Retour.CanConnect);
        Assert.Equal(new object[] { nouveau.Url, nouveau.AccessToken }, backEnd.Ecrits);
        Assert.Equal(["Init"], backEnd.Lancees);
    }

    [Fact]
    public void Un_domaine_Lucca_est_accepte_par_la_fabrique()
    {
        var retour = Fabrique.ValiderEtCreer("exemple.ilucca.net", "jeton");

        Assert.True(retour.IsOperationReussie, string.Join(", ", retour.Erreurs.Select(e => e.ToString())));
        Assert.Equal("https://exemple.ilucca.net/", retour.Retour.Url.Url);
    }

    [Fact]
    public async Task La_fabrique_confie_l_extension_au_service_de_son_type()
    {
        var lucca = Extension(Fabrique.Creer("https://lucca.example.fr", "jeton"));
        var fabrique = new ExtensionFactory(new Details("Lucca"), [new Service("XRPFlex", null), new Service("Lucca", lucca)], null, null, null);

        var retour = await fabrique.CreerExtension(new ExtensionInfoEntity { IdProject = "P1", IdExtension = "E1", ProductKey = "LUCCA", Version = "1" }, CancellationToken.None);

        Assert.Same(lucca, retour.Retour);
    }

    private sealed class Details(string type) : IDetailExtensionProvider
    {
        public Task<RetourAvecErreur<DetailExtension>> GetDetailExtensionAsync(string productKey, string version, CancellationToken token) => Task.FromResult<RetourAvecErreur<DetailExtension>>(new DetailExtension(type, "Init"));
    }

    private sealed class Service(string type, ExtensionBase extension) : IExtensionService
    {
        public Task<RetourAvecErreur<ExtensionBase>> GetExtensionDetails(ExtensionInfoEntity infoEntity, DetailExtension detail, CancellationToken token) => Task.FromResult(new RetourAvecErreur<ExtensionBase>(extension));
        public string GetExtensionType() => type;
    }
}
