using System.ComponentModel;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using ODataService;
using Xunit;

namespace System.Data.CData.OData.Tests;

// Item 8 of the issue: the OData driver against its stand-in (stubs/ODataService, loopback). The licence check stays in
// force: ODataCommand asks ODataConnection.ValidateLicense before a statement runs (bit 4 of its flags, as the other
// drivers' commands), and no key is made, so a SELECT through the command is refused; malformed SQL is refused by the
// parser before it, as the driver's exception.
public class ODataConnectionTests : IDisposable
{
    private readonly ODataStore magasin = new ODataStore();
    private readonly WebApplication service;

    public ODataConnectionTests()
    {
        magasin.Produits.Add(new Produit { Id = 1, Nom = "Pomme", Prix = 2.5m, CategorieId = 1 });
        magasin.Produits.Add(new Produit { Id = 2, Nom = "Poire", Prix = 1.5m, CategorieId = 1 });
        magasin.Produits.Add(new Produit { Id = 3, Nom = "Pain", Prix = 4m, CategorieId = 2 });
        service = ODataStandIn.StartAsync("http://127.0.0.1:0", magasin).GetAwaiter().GetResult();
    }

    public void Dispose()
    {
        service.StopAsync().GetAwaiter().GetResult();
    }

    private ODataConnection Ouvrir()
    {
        ODataConnection connexion = new ODataConnection("URL=" + service.Urls.First() + "/odata/");
        connexion.Open();
        return connexion;
    }

    [Fact]
    public void Un_select_est_refuse_sans_cle_de_licence()
    {
        using ODataConnection connexion = Ouvrir();
        using ODataCommand commande = new ODataCommand("SELECT Id FROM Produits", connexion);

        ODataException refus = Assert.Throws<ODataException>(() => commande.ExecuteReader());
        Assert.IsType<LicenseException>(refus.InnerException);
        Assert.Contains("No runtime license key (RTK) was given", refus.Message);
    }

    [Fact]
    public void Un_sql_mal_forme_finit_en_exception_du_pilote()
    {
        using ODataConnection connexion = Ouvrir();
        using ODataCommand commande = new ODataCommand("SELECT Id FROM WHERE", connexion);

        ODataException refus = Assert.Throws<ODataException>(() => commande.ExecuteReader());
        Assert.Contains("Expected table name but found 'WHERE'", refus.Message);
    }
}
