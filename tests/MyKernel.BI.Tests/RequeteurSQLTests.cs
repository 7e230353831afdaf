using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using MyDatabase.Data.Config;
using MyDatabase.Interface.Classe;
using MyDatabase.Interface.MyEnum;
using MyDatabase.Interface.Struct;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Service.Requeteur;
using RequeteurSQL = MyKernel.BI.BI.Classe.RequeteurSQL;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// Une table source SQLite lue par le lecteur de requête SQL (BI.Classe.RequeteurSQL), et l'erreur que le
    /// requêteur client (RequeteurClientSQL) lit par son groupe persistant, ou rend en erreur d'une requête qui ne
    /// s'ouvre pas.
    /// </summary>
    public sealed class RequeteurSQLTests : IDisposable
    {
        private readonly string _dossier = Directory.CreateTempSubdirectory("requeteur-sql-").FullName;

        static RequeteurSQLTests()
        {
            // Les connecteurs de 043, comme le démarrage les inscrit.
            MyDatabase.Data.FabriqueConnecteurCoreInitialiseur.Initialiser(false);
        }

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            Directory.Delete(_dossier, true);
        }

        private (ConnexionBaseDeDonnee, BaseDeDonnee) Source()
        {
            string fichier = Path.Combine(_dossier, "ventes.db");
            using (var connexion = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fichier, Pooling = false }.ConnectionString))
            {
                connexion.Open();
                using var commande = connexion.CreateCommand();
                commande.CommandText = "CREATE TABLE Vente (Id INTEGER PRIMARY KEY, Client TEXT, Montant REAL);" +
                                       "INSERT INTO Vente VALUES (1, 'Durand', 120.5), (2, 'Martin', 80), (3, 'Petit', NULL);";
                commande.ExecuteNonQuery();
            }
            BaseDeDonnee baseDeDonnee = BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion("ventes", EnumConnexion.SQLite);
            baseDeDonnee.Parametre[Constantes.Fichier] = fichier;
            baseDeDonnee.Parametre[Constantes.Mdp] = string.Empty;
            var connexionBdd = new ConnexionBaseDeDonnee("Ventes", null) { ConnexionType = EnumConnexion.SQLite };
            connexionBdd.BaseDeDonnees.Add(baseDeDonnee);
            return (connexionBdd, baseDeDonnee);
        }

        [Fact]
        public void LeRequeteurClientLitLesLignesDeLaSource()
        {
            var (connexion, baseDeDonnee) = Source();
            using var requeteur = new RequeteurClientSQL(null!);

            var retour = requeteur.InitialiserRequete(new ParametreRequeteurSQL("SELECT Client, Montant FROM Vente ORDER BY Id", connexion, baseDeDonnee, new List<int>(), TimeSpan.Zero, false));

            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
            var lignes = requeteur.EnumererEnregistrement().ToList();
            Assert.All(lignes, l => Assert.True(l.IsOperationReussie));
            Assert.Equal(new object[] { "Durand", "Martin", "Petit" }, lignes.Select(l => l.Retour[0]));
            Assert.Equal(120.5, Convert.ToDouble(lignes[0].Retour[1]));
        }

        [Fact]
        public void UneColonneMasqueeResteNulleEtLesColonnesLuesPassentApres()
        {
            var (connexion, baseDeDonnee) = Source();
            using var requeteur = new RequeteurClientSQL(null!);
            Assert.True(requeteur.InitialiserRequete(new ParametreRequeteurSQL("SELECT Client, Montant FROM Vente ORDER BY Id", connexion, baseDeDonnee, new List<int> { 1 }, TimeSpan.Zero, false)).IsOperationReussie);

            var premiere = requeteur.EnumererEnregistrement().First().Retour;

            Assert.Equal("Durand", premiere[0]);
            Assert.Null(premiere[1]);
            Assert.Equal(120.5, Convert.ToDouble(premiere[2]));
        }

        [Fact]
        public void LeRequeteurCreeParLAideEstLuJusquALAnnulation()
        {
            var (connexion, baseDeDonnee) = Source();
            using var requeteur = RequeteurHelper.CreerRequeteur(null!, MyKernel.BI.BI.MyEnum.EnumTypeRequeteur.SQL);
            Assert.True(requeteur.InitialiserRequete(new ParametreRequeteurSQL("SELECT Client FROM Vente ORDER BY Id", connexion, baseDeDonnee, new List<int>(), TimeSpan.Zero, false)).IsOperationReussie);
            int lus = 0;

            var lignes = RequeteurHelper.EnumererRequeteur(requeteur, () => ++lus > 2).ToList();

            Assert.Equal(new object[] { "Durand", "Martin" }, lignes.Select(l => l.Retour[0]));
        }

        [Fact]
        public void UneRequeteSurUneTableAbsenteRenvoieLErreurAvecLaRequete()
        {
            var (connexion, baseDeDonnee) = Source();
            using var requeteur = new RequeteurClientSQL(null!);

            var retour = requeteur.InitialiserRequete(new ParametreRequeteurSQL("SELECT * FROM Absente", connexion, baseDeDonnee, new List<int>(), TimeSpan.Zero, false));

            Assert.False(retour.IsOperationReussie);
            Assert.Contains("SELECT * FROM Absente", retour.DetailErreur);
        }

        [Fact]
        public void LeTestDUneConnexionSQLiteLitSesTables()
        {
            var (_, baseDeDonnee) = Source();
            IConnecteurBase connecteur = FabriqueConnecteur.GetConnecteur(new ParametresConnexion(EnumConnexion.SQLite, TimeSpan.Zero), baseDeDonnee.ReadOnlyParametre, baseDeDonnee.Nom);
            Assert.True(MyKernel.BI.Service.Requeteur.RequeteurSQL.TesterConnexion(EnumConnexion.SQLite, connecteur).IsOperationReussie);

            baseDeDonnee.Parametre[Constantes.Fichier] = Path.Combine(_dossier, "absent", "ventes.db");
            IConnecteurBase connecteurAbsent = FabriqueConnecteur.GetConnecteur(new ParametresConnexion(EnumConnexion.SQLite, TimeSpan.Zero), baseDeDonnee.ReadOnlyParametre, baseDeDonnee.Nom);
            Assert.False(MyKernel.BI.Service.Requeteur.RequeteurSQL.TesterConnexion(EnumConnexion.SQLite, connecteurAbsent).IsOperationReussie);
        }
    }
}
