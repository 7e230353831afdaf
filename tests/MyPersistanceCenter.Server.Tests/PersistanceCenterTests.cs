using Microsoft.Data.Sqlite;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyPersistanceCenter.Interface;
using MyPersistanceCenter.Interface.Classes.DTO;
using MyPersistanceCenter.Server;
using Xunit;

namespace MyPersistanceCenter.Server.Tests;

public class PersistanceCenterTests : IDisposable
{
    private readonly string _dossier = Directory.CreateTempSubdirectory("center-").FullName;

    public void Dispose()
    {
        SqliteConnection.ClearAllPools();
        Directory.Delete(_dossier, true);
    }

    private PersistanceCenter Creer(string dossier = null)
        => new PersistanceCenter(new ConfigurationMySystemLocal(dossier ?? _dossier, "Projet", EnumProduit.Erreur));

    private static DistributionDTO Distribution(string version, params string[] destinataires)
    {
        var distribution = new DistributionDTO("Ventes", "Mensuel", "d1");
        var execution = new ExecutionDTO(0, 0, new DateTime(2024, 1, 2), Guid.NewGuid(), "createur", false);
        var fichier = new FileDTO(0, 0, "guid-" + version, "ventes.xlsx", "Ventes", "v" + version, version);
        foreach (var destinataire in destinataires)
        {
            fichier.RecipientFiles.Add(new RecipientFileDTO(0, 0, destinataire, destinataire.ToUpperInvariant(), true));
        }

        execution.Files.Add(fichier);
        distribution.Executions.Add(execution);
        return distribution;
    }

    [Fact]
    public void UneDistributionEnregistreeSeRelitParSesDestinataires()
    {
        FabriquePersistanceCenter.InitialiserServeur(configuration => new PersistanceCenter(configuration));
        var center = FabriquePersistanceCenter.Fabriquer(new ConfigurationMySystemLocal(_dossier, "Projet", EnumProduit.Erreur), "Projet");

        Assert.True(center.EnregistrerDiffusionCenter(Distribution("1", "alice", "bob")).IsOperationReussie);

        var relue = center.GetDiffusionCenterById("d1").Retour;
        Assert.Equal("Ventes", relue.Name);
        Assert.Equal(new[] { "alice", "bob" }, relue.Executions.Single().Files.Single().RecipientFiles.Select(r => r.UserId).OrderBy(x => x));

        var deAlice = center.GetDistributionsByUserLogin("alice", "lic").Retour.Single();
        Assert.Equal("d1", deAlice.Id);
        Assert.True(deAlice.FileExecutionsDTO.Single().IsNew);
        Assert.Empty(center.GetDistributionsByUserLogin("carole", "lic").Retour);

        Assert.True(center.PasserDiffusionAsRead("d1", "alice").IsOperationReussie);
        Assert.False(center.GetDistributionsByUserLogin("alice", "lic").Retour.Single().FileExecutionsDTO.Single().IsNew);
        Assert.True(center.GetDistributionsByUserLogin("bob", "lic").Retour.Single().FileExecutionsDTO.Single().IsNew);
    }

    [Fact]
    public void LaBaseVideEstCreeeParSesMigrations()
    {
        Assert.True(Creer().VerifierEtatBase().IsOperationReussie);

        using var connexion = new SqliteConnection($"Data Source={Path.Combine(_dossier, "PersistanceCenter.db")}");
        connexion.Open();
        using var commande = connexion.CreateCommand();
        commande.CommandText = "SELECT name FROM pragma_table_info('Distribution')";
        using var lecteur = commande.ExecuteReader();
        var colonnes = new List<string>();
        while (lecteur.Read()) colonnes.Add(lecteur.GetString(0));
        Assert.Contains("Creator", colonnes);
    }

    [Fact]
    public void UnDossierMySystemAbsentDonneUneErreur()
    {
        var center = Creer(Path.Combine(_dossier, "absent"));

        Assert.False(center.VerifierEtatBase().IsOperationReussie);
        Assert.False(center.GetDiffusionCenterById("d1").IsOperationReussie);
        Assert.Empty(center.GetFavoris("alice", "lic"));
    }

    [Fact]
    public void UneDistributionInconnueDonneUneErreur()
    {
        Assert.False(Creer().GetDiffusionCenterById("inconnue").IsOperationReussie);
        Assert.False(Creer().GetFichierATelecharger("inconnue", "alice", 1).IsOperationReussie);
    }

    [Fact]
    public void SupprimerUneVersionRetireSesFichiersEtSonHistorique()
    {
        var center = Creer();
        center.EnregistrerDiffusionCenter(Distribution("1", "alice"));
        var distribution = center.GetDiffusionCenterById("d1").Retour;
        distribution.Executions.AddRange(Distribution("2", "alice").Executions);
        center.EnregistrerDiffusionCenter(distribution);
        var dossierFichiers = center.GetCheminDistributionCenterBe().Retour;
        Directory.CreateDirectory(dossierFichiers);
        File.WriteAllText(Path.Combine(dossierFichiers, "guid-1"), "x");
        Assert.Equal(new[] { "1", "2" }, center.GetHistoriqueVersionsCenter("d1").Retour.Select(v => v.Version));

        Assert.True(center.SupprimerVersionCenter("d1", false, "1", null).IsOperationReussie);

        Assert.False(File.Exists(Path.Combine(dossierFichiers, "guid-1")));
        Assert.Equal(new[] { "2" }, center.GetHistoriqueVersionsCenter("d1").Retour.Select(v => v.Version));
    }

    [Fact]
    public void UnFichierSeTelechargeParSonDestinataireSeulement()
    {
        var center = Creer();
        center.EnregistrerDiffusionCenter(Distribution("1", "alice"));
        var executionId = center.GetDiffusionCenterById("d1").Retour.Executions.Single().Id;

        var fichier = center.GetFichierATelecharger("d1", "alice", executionId).Retour;
        Assert.Equal("ventes.xlsx", fichier.Nom);
        Assert.EndsWith("guid-1", fichier.Chemin);
        Assert.Single(center.GetDiffusionCenterById("d1").Retour.Executions.Single().Files.Single().RecipientFiles.Single().Downloads);
        Assert.False(center.GetFichierATelecharger("d1", "bob", executionId).IsOperationReussie);
    }

    [Fact]
    public void LesFavorisSontParUtilisateurEtLicence()
    {
        var center = Creer();
        center.AjouterFavori("d1", "alice", "lic");
        center.AjouterFavori("d1", "alice", "lic");

        Assert.Equal(new[] { "d1" }, center.GetFavoris("alice", "lic"));
        Assert.Empty(center.GetFavoris("alice", "autre"));

        center.SupprimerFavori("d1", "alice", "lic");
        Assert.Empty(center.GetFavoris("alice", "lic"));
    }
}
