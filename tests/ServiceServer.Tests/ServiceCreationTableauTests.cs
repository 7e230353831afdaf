using GalroVik.FW.Classe;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.Service;
using MyBuilder.RPC.Client;
using MyDatabase.Data.Config;
using MyDatabase.Interface.MyEnum;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The table creation (082's CreationTableau service) mapped by ServiceServer, through 033's client as the builder's
/// factory makes it: the session subscribes, initialises its creation on the server, which answers its calls.
/// </summary>
public class ServiceCreationTableauTests
{
    private sealed class Progression : IServiceCreationTableauCallBack
    {
        public void CallBack_CreerTableau(ProgressionExecution progressionExecution) { }
        public void CallBack_AnnulationCreation(Jeton jeton) { }
    }

    private static GroupePersistantBinaire Groupe(string cle, Action<GroupePersistantDico> enregistrer)
    {
        var groupe = new GroupePersistantDico(cle);
        enregistrer(groupe);
        return groupe.ToGroupePersistantBinaire();
    }

    [Fact]
    public async Task Une_session_initialisee_recoit_sa_connexion_et_refuse_un_report_sans_son_modele_une_autre_n_a_pas_de_creation()
    {
        using var factory = ServeurDeTest.Creer();
        // The server's start registers the builder's report factory.
        _ = factory.Server;
        string cle = CleSession.Creer().Cle;
        FabriqueGrpcChannel.Initialiser(() => ServeurDeTest.CanalDeSession(factory, cle));
        InjecteurDependanceMyBuilderRpc.Initialiser();

        // A SQLite connection and, on it, a listing report whose model the session is not sent.
        string fichier = Path.Combine(Directory.CreateTempSubdirectory("creation-tableau-").FullName, "ventes.db");
        using (var sqlite = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fichier, Pooling = false }.ConnectionString))
        {
            sqlite.Open();
            using var commande = sqlite.CreateCommand();
            commande.CommandText = "CREATE TABLE Vente (Region TEXT); INSERT INTO Vente VALUES ('Nord');";
            commande.ExecuteNonQuery();
        }
        BaseDeDonnee baseDeDonnee = BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion("ventes", EnumConnexion.SQLite);
        baseDeDonnee.Parametre[Constantes.Fichier] = fichier;
        var connexion = new ConnexionBaseDeDonnee("Ventes", null) { ConnexionType = EnumConnexion.SQLite };
        connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimDateG] = connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimDateD] = "'";
        connexion.BaseDeDonnees.Add(baseDeDonnee);
        var modele = new Modele { Parent = connexion };
        var region = new Champ("region", "Region", "Region", null, modele.CreerTable(false, "Vente", modele.Identifiant, true, "VENTE")) { Type = EnumChamp.Texte };
        var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(EnumCategorieReport.ReportBuilder, null, null);
        report.TypeReport = EnumTypeReport.Listing;
        report.Modele = modele;
        report.ChampListings.Add(report.CreerChampReport(region, EnumFonction.Listing));

        ICreationTableauSimple creation = FabriqueCreationTableauSimple.Fabriquer(new ConfigurationServeur("localhost"), new Progression());
        creation.Initialiser(new Jeton("Ventes", "durand", EnumProduit.Server), new Audit(EnumExecutionTypeAudit.BuilderCreation));

        Assert.Equal("The Engine says hello to durand", await creation.HelloAsync("durand"));
        Assert.True((await creation.AjouterConnexionAsync(Groupe(connexion.Cle, g => connexion.Enregistrer(g)))).IsOperationReussie);
        var retour = await creation.CreerSousTableauAsync(Groupe(report.Cle, g => report.Enregistrer(g, EnumEnregistrerArgs.AvecDependantRecursif)), false, new RecuperateurValeurs(), false, null);
        Assert.False(retour.IsOperationReussie);
        creation.Fermer();

        // Another session that initialised nothing: the service has no creation for it and answers the error case.
        FabriqueGrpcChannel.Initialiser(() => ServeurDeTest.CanalDeSession(factory, CleSession.Creer().Cle));
        var autre = new MyBuilder.RPC.Client.Client.ServiceCreationTableauGRPC(new ConfigurationServeur("localhost"));
        Assert.False((await autre.AjouterConnexionAsync(Groupe(connexion.Cle, g => connexion.Enregistrer(g)))).IsOperationReussie);
    }
}
