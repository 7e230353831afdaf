using System.Reflection;
using Microsoft.Data.Sqlite;
using MyDatabase.Data.Config;
using MyDatabase.Interface.MyEnum;
using MyETL.Engine.Processus;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Service.Interface;
using Xunit;

namespace MyETL.Engine.Tests;

/// <summary>
/// An ETL program (ETL): its models prepared, then run into the project's warehouse, as the ETL service drives it once
/// its sign-in has passed (the project that InitialiserETL makes stands in its place).
/// </summary>
[Collection("Connecteurs")]
public class ETLTests : IDisposable
{
    private readonly string _Dossier = Directory.CreateTempSubdirectory("etl-programme-").FullName;

    static ETLTests()
    {
        MyDatabase.Data.FabriqueConnecteurCoreInitialiseur.Initialiser(false);
    }

    public void Dispose()
    {
        SqliteConnection.ClearAllPools();
        Directory.Delete(_Dossier, true);
    }

    /// <summary>What the ETL tells its caller: the end state of the run and of each model.</summary>
    private sealed class Ecouteur : IServiceETLCallBack
    {
        internal EnumEtatProgression? EtatETL;
        internal readonly List<EnumEtatProgression> EtatsModeles = new();

        public void CallBack_EtatETL(int idETL, string programId, string idModele, EnumEtatProgression etat, int nbModeleTotal, int nbModeleFini, int nbModeleEnCours, Jeton jeton, string idProgrammation, LogDetailErreur? logDetailErreur) { }
        public void CallBack_MettreAJourNombreLigne(int idETL, string programId, string idModele, MessageRessource message, int nbAjouted, int nbModified, int nbSupprimed, int nbtErreur, int nbWarning, string idProgrammation, Jeton jeton) { }
        public void CallBack_LancerETL(int idETL, string programId, Jeton jeton, string idProgrammation, DateTime lancement, string nomETL) { }
        public void CallBack_ETLTermined(int idETL, string programId, Jeton jeton, string idProgrammation, EnumEtatProgression etatProgressionEtl) => EtatETL = etatProgressionEtl;
        public void CallBack_LancerModele(int idETL, string programId, string idModele, DateTime lancement, string idProgrammation, string nomModele, Jeton jeton) { }
        public void CallBack_ModeleTermined(int idETL, string programId, string idModele, EnumEtatProgression etat, string idProgrammation, Jeton jeton) => EtatsModeles.Add(etat);
        public void CallBack_LancerMiseAJourIndex(int idETL, string programId, string idModele, string idProgrammation) { }
        public void CallBack_MiseAJourIndexTermined(int idETL, string programId, string idModele, EnumEtatProgression etat, string idProgrammation, string message, string detail) { }
    }

    private static ConnexionBaseDeDonnee Connexion(string nom, Dossier parent, string fichier)
    {
        BaseDeDonnee baseDeDonnee = BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion("base", EnumConnexion.SQLite);
        baseDeDonnee.Parametre[Constantes.Fichier] = fichier;
        baseDeDonnee.Parametre[Constantes.Mdp] = string.Empty;
        var connexion = new ConnexionBaseDeDonnee(nom, parent) { ConnexionType = EnumConnexion.SQLite };
        connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimTableG] = connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimChampG] = "\"";
        connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimTableD] = connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimChampD] = "\"";
        connexion.BaseDeDonnees.Add(baseDeDonnee);
        parent.Liste.Add(connexion);
        return connexion;
    }

    /// <summary>
    /// A project with its warehouse (a SQLite file) and a model over the SQLite table Client, loaded by the ETL into the
    /// warehouse table Client.
    /// </summary>
    private (ETL etl, Modele modele, Ecouteur ecouteur, string entrepot) Programme(string lignes)
    {
        string source = Path.Combine(_Dossier, "source.db");
        Executer(source, lignes == null ? "CREATE TABLE Autre (Id)" : "CREATE TABLE Client (Id, Nom TEXT); INSERT INTO Client VALUES " + lignes);
        string entrepot = Path.Combine(_Dossier, "entrepot.db");

        var projet = new Projet(EnumProduit.Data);
        Connexion(ConnexionBaseDeDonnee.NOM_BASE_DEFAUT, projet, entrepot);
        ConnexionBaseDeDonnee connexion = Connexion("Source", projet, source);
        var modele = new Modele("Clients", connexion, false);
        connexion.Liste.Add(modele);
        Table client = modele.CreerTable(false, "Client", modele.Identifiant, true, "Client");
        foreach ((string nom, EnumChamp type) in new[] { ("Id", EnumChamp.Entier), ("Nom", EnumChamp.Texte) })
        {
            client.Champs.Add(new Champ("t" + nom, nom, nom, null, client) { Type = type });
            var destination = new Champ(nom, nom, nom, null, modele) { Type = type, Calcul = EnumCalcul.SQL };
            destination.TexteFormule.SetTexteOrigine("[t" + nom + "]", MyTranslation.FW.MyEnum.EnumLangue.Sql);
            modele.ChampDestinations.Add(destination);
        }
        modele.ConfigurationETL.CreerDestinationETL(EnumDestinationType.DW);
        modele.ConfigurationETL.SetNomTableSQL(new ValeurHeritable<string?>("Client"));

        var ecouteur = new Ecouteur();
        var etl = new ETL(ecouteur, 1);
        etl.Initialiser(new Jeton("Projet", EnumProduit.Data));
        typeof(ETL).GetField("_projet", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(etl, projet);
        typeof(ETL).GetField("_configuration", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(etl, new ConfigurationMySystemLocal(string.Empty, EnumProduit.Data));
        return (etl, modele, ecouteur, entrepot);
    }

    private static List<string> Executer(string fichier, string requete)
    {
        using var connexion = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fichier, Pooling = false }.ConnectionString);
        connexion.Open();
        using var commande = connexion.CreateCommand();
        commande.CommandText = requete;
        using var reader = commande.ExecuteReader();
        var lignes = new List<string>();
        while (reader.Read())
        {
            lignes.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? "null" : reader.GetValue(i).ToString())));
        }
        return lignes;
    }

    [Fact]
    public void UnProgrammeETLChargeSaSourceSQLiteDansLEntrepot()
    {
        var (etl, modele, ecouteur, entrepot) = Programme("(1, 'Durand'), (2, 'Martin')");

        etl.PreparerETL(new[] { modele.Identifiant });
        var retour = etl.LancerETLAsync(1).GetAwaiter().GetResult();

        Assert.True(retour.IsOperationReussie, retour.MessageErreur);
        Assert.Equal(EnumEtatProgression.Termine, ecouteur.EtatETL);
        Assert.Equal(new[] { EnumEtatProgression.Termine }, ecouteur.EtatsModeles);
        Assert.Equal(new[] { "1|Durand", "2|Martin" }, Executer(entrepot, "SELECT Id, Nom FROM Client ORDER BY Id"));
    }

    [Fact]
    public void UnModeleEnErreurTermineLeProgrammeEnErreurSansToucherLEntrepot()
    {
        // The source holds no table Client: the model's reading fails.
        var (etl, modele, ecouteur, entrepot) = Programme(null);
        Executer(entrepot, "CREATE TABLE Client (Id INTEGER, Nom TEXT); INSERT INTO Client VALUES (9, 'Ancien')");

        etl.PreparerETL(new[] { modele.Identifiant });
        etl.LancerETLAsync(1).GetAwaiter().GetResult();

        Assert.Equal(new[] { EnumEtatProgression.TermineAvecErreur }, ecouteur.EtatsModeles);
        Assert.Equal(EnumEtatProgression.TermineAvecErreur, ecouteur.EtatETL);
        Assert.Equal(new[] { "9|Ancien" }, Executer(entrepot, "SELECT Id, Nom FROM Client"));
    }

    [Fact]
    public void UnProgrammeAnnuleAvantSonLancementNeChargeRien()
    {
        var (etl, modele, ecouteur, entrepot) = Programme("(1, 'Durand')");
        etl.PreparerETL(new[] { modele.Identifiant });

        etl.AnnulerETL(1).GetAwaiter().GetResult();
        etl.LancerETLAsync(1).GetAwaiter().GetResult();

        Assert.Equal(new[] { EnumEtatProgression.Annule }, ecouteur.EtatsModeles);
        Assert.Equal(EnumEtatProgression.Annule, ecouteur.EtatETL);
        Assert.False(File.Exists(entrepot));
    }
}
