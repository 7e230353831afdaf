using GalroVik.FW.Classe;
using Microsoft.AspNetCore.Mvc.Testing;
using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Server.ServicePersistanceLicence;
using MyIdentity.Service.Converters;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.Server;
using MyPersistance.FW.Persistance.Classe;
using MyServer.RPC;
using MyServer.RPC.ServiceConsole;
using TelbeZa.RPC;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The administration console (Console, 082) through 083's client: a server setting changed by the console is saved in the
/// server's preferences; a session that opened no console is refused; a served project removed, or moved to another folder,
/// by its name as the command line and the server manager hand it.
/// </summary>
[Collection(nameof(FabriqueGrpcChannel))]
public class ServiceConsoleTests
{
    private sealed class Ecouteur : IServiceConsoleCallBack
    {
        public void CallBack_Journaliser(string message) { }
        public void CallBack_AjoutProjet(GroupePersistantBinaire groupe, string nomProjet, string nomFichierPersistance) { }
        public void CallBack_SupprimerProjet(string nomProjet) { }
        public void CallBack_EtatServeurSecondaire(GroupePersistantBinaire serveurSecondaire, EnumEtatConnexion etatConnexion) { }
    }

    [Fact]
    public void Les_threads_ETL_changes_par_la_console_sont_enregistres_et_une_session_sans_console_est_refusee()
    {
        using var factory = ServeurDeTest.Creer();
        var cle = CleSession.Creer().Cle;
        FabriqueGrpcChannel.Initialiser(() => ServeurDeTest.CanalDeSession(factory, cle));
        try
        {
            var console = new ServiceConsoleClient(new ConfigurationServeur("localhost"), new Ecouteur());
            int avant = new ManagerProjetServer(EnumProduit.Server).ConfigurationServer.NbThreadsPourETL;

            // Before Initialiser the session holds no console: the setting is refused and nothing is saved.
            Assert.False(console.SetNbThreadsPourETL(avant + 3).IsOperationReussie);
            Assert.Equal(avant, new ManagerProjetServer(EnumProduit.Server).ConfigurationServer.NbThreadsPourETL);

            console.Initialiser();
            Assert.True(console.SetNbThreadsPourETL(avant + 3).IsOperationReussie);
            Assert.Equal(avant + 3, new ManagerProjetServer(EnumProduit.Server).ConfigurationServer.NbThreadsPourETL);

            // Deconnecter closes the session's console: its settings are refused again.
            console.Deconnecter();
            Assert.False(console.SetNbThreadsPourETL(avant + 5).IsOperationReussie);
            Assert.Equal(avant + 3, new ManagerProjetServer(EnumProduit.Server).ConfigurationServer.NbThreadsPourETL);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    private static ServiceConsoleClient Console(WebApplicationFactory<Program> factory)
    {
        var cle = CleSession.Creer().Cle;
        FabriqueGrpcChannel.Initialiser(() => ServeurDeTest.CanalDeSession(factory, cle));
        var console = new ServiceConsoleClient(new ConfigurationServeur("localhost"), new Ecouteur());
        console.Initialiser();
        return console;
    }

    /// <summary>A project session opened as a client opens one (the project persistence's Initialiser).</summary>
    private static RetourAvecErreur OuvrirSession(WebApplicationFactory<Program> factory, string projet) =>
        new PersistanceMySystemService.PersistanceMySystemServiceClient(ServeurDeTest.CanalDeSession(factory))
            .InitialiserPersistanceMySystem(new InitialiserPersistanceMySystemRequest { Jeton = new Jeton(projet, "alice", EnumProduit.Data).ToProto() }).ToRetour();

    [Fact]
    public void Un_projet_retire_par_son_nom_n_est_plus_liste_ni_servi_et_un_nom_inconnu_est_refuse()
    {
        using var factory = ServeurDeTest.Creer();
        ProjetParConsole.Ajouter(factory, "ProjetRetire");
        var console = Console(factory);
        try
        {
            Assert.False(console.SupprimerProjet("Inconnu").IsOperationReussie);
            var retrait = console.SupprimerProjet("ProjetRetire");
            Assert.True(retrait.IsOperationReussie, retrait.MessageErreur);

            using IPersistanceLicenceSimple licence = FabriquePersistanceLicence.Fabriquer();
            Assert.DoesNotContain(licence.GetProjects().Retour, p => p.Nom == "ProjetRetire");
            Assert.False(ProjectServerCache.GetProjet("ProjetRetire").IsOperationReussie);
            Assert.False(OuvrirSession(factory, "ProjetRetire").IsOperationReussie);
        }
        finally
        {
            console.Deconnecter();
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public void Un_projet_change_de_dossier_par_son_nom_est_servi_depuis_le_nouveau()
    {
        using var factory = ServeurDeTest.Creer();
        string ancien = ProjetParConsole.Ajouter(factory, "ProjetDeplace").SourceProjet.Configuration.CheminMySystem;
        // The project's files copied to the new folder first, as the server manager's project dialog does.
        string nouveau = Path.Combine(ServeurDeTest.DossierDonnees, "Deplace", "ProjetDeplace");
        foreach (string fichier in Directory.EnumerateFiles(ancien, "*", SearchOption.AllDirectories))
        {
            string copie = Path.Combine(nouveau, Path.GetRelativePath(ancien, fichier));
            Directory.CreateDirectory(Path.GetDirectoryName(copie)!);
            File.Copy(fichier, copie);
        }

        var console = Console(factory);
        try
        {
            var modification = console.ModifierProjet("ProjetDeplace", nouveau);
            Assert.True(modification.IsOperationReussie, modification.MessageErreur);

            Assert.Equal(new ConfigurationMySystemLocal(nouveau, EnumProduit.Server).CheminMySystem, ProjectServerCache.GetProjet("ProjetDeplace").Retour.SourceProjet.Configuration.CheminMySystem);
            Assert.Single(MyServer.Service.ServiceProjetsServeur.Singleton.Configurations, c => c.NomProjet == "ProjetDeplace");
            Assert.True(OuvrirSession(factory, "ProjetDeplace").IsOperationReussie);
        }
        finally
        {
            console.Deconnecter();
            FabriqueGrpcChannel.Initialiser(null);
        }
    }
}
