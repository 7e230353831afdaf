using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.VueModele;

using Xunit;

/// <summary>
/// The workstation's project servers as the desktop programs read them (ManagerProjetClient on a data folder of
/// its own, AppDataHelper.DossierServeur), and the projects that a server lists to the running product.
/// </summary>
[Collection(nameof(ServeurProjetVMTests))]
public sealed class ServeurProjetVMTests : IDisposable
{
    private readonly string _dossier = Directory.CreateTempSubdirectory("desktop-servers-").FullName;

    public ServeurProjetVMTests() => AppDataHelper.DossierServeur = _dossier;

    public void Dispose()
    {
        AppDataHelper.DossierServeur = null;
        Directory.Delete(_dossier, true);
    }

    [Fact]
    public void A_saved_server_lists_its_projects_to_a_desktop_program_once_it_starts_again()
    {
        EditeurRUI.Produit = EnumProduit.Data;
        FabriqueSourceProjet.Initialiser(serveur => new SourceProjetClient(EnumProduit.Data, serveur), (serveur, nom) => new SourceProjetClient(EnumProduit.Data, serveur, nom));
        var manager = new ManagerProjetClient(false, EnumProduit.Data);
        var serveur = new ServeurProjet(new ConfigurationServeur("serveur-projets"));
        serveur.SourceProjets.Add(FabriqueSourceProjet.CreerAvecNomProjet(serveur, "Ventes"));
        manager.ServeursProjets.Add(serveur);
        Assert.True(manager.EnregistrerServeursProjets().IsOperationReussie);

        var relu = new ManagerProjetClient(true, EnumProduit.Data).ServeursProjets.Single();

        Assert.Equal("serveur-projets", relu.Nom);
        Assert.Equal("Ventes", Assert.Single(ServeurProjetVM.GetListeAutorised(relu.SourceProjets)).Nom);
        // An edition of another version keeps only its own kind of server.
        EditeurRUI.Produit = EnumProduit.MyWord;
        Assert.Empty(ServeurProjetVM.GetListeAutorised(relu.SourceProjets));
    }
}
