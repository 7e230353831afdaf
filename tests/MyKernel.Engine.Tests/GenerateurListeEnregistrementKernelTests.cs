using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using MyDatabase.Data.Config;
using MyDatabase.Interface.MyEnum;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.Engine.Moteur;
using Xunit;

namespace MyKernel.Engine.Tests
{
    /// <summary>
    /// Les enregistrements d'une requête SQL lus par le générateur d'enregistrements (une source SQLite) : valeurs
    /// converties dans le type de leur champ.
    /// </summary>
    [Collection("Connecteurs")]
    public sealed class GenerateurListeEnregistrementKernelTests : IDisposable
    {
        private readonly string _dossier = Directory.CreateTempSubdirectory("generateur-enregistrements-").FullName;

        static GenerateurListeEnregistrementKernelTests()
        {
            // Les connecteurs de 043, comme le démarrage les inscrit.
            MyDatabase.Data.FabriqueConnecteurCoreInitialiseur.Initialiser(false);
        }

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            Directory.Delete(_dossier, true);
        }

        private (ConnexionBaseDeDonnee, BaseDeDonnee) Source(string sql)
        {
            string fichier = Path.Combine(_dossier, "ventes.db");
            using (var connexion = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fichier, Pooling = false }.ConnectionString))
            {
                connexion.Open();
                using var commande = connexion.CreateCommand();
                commande.CommandText = sql;
                commande.ExecuteNonQuery();
            }
            BaseDeDonnee baseDeDonnee = BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion("ventes", EnumConnexion.SQLite);
            baseDeDonnee.Parametre[Constantes.Fichier] = fichier;
            baseDeDonnee.Parametre[Constantes.Mdp] = string.Empty;
            var connexionBdd = new ConnexionBaseDeDonnee("Ventes", null) { ConnexionType = EnumConnexion.SQLite };
            connexionBdd.BaseDeDonnees.Add(baseDeDonnee);
            return (connexionBdd, baseDeDonnee);
        }

        /// <summary>The query reads Client then Montant, the fields it uses, which are the destination fields in the same order.</summary>
        private static (PreparationMoteurSQL, List<IFormuleExecutionBI<Champ>>) Preparation(EnumChamp typeMontant)
        {
            var modele = new Modele();
            Table vente = modele.CreerTable(false, "Vente", modele.Identifiant, true, "VENTE");
            var client = new Champ("client", "Client", "Client", null, vente) { Type = EnumChamp.Texte };
            var montant = new Champ("montant", "Montant", "Montant", null, vente) { Type = typeMontant };
            var preparation = new PreparationMoteurSQL(false);
            var champs = new List<IFormuleExecutionBI<Champ>>();
            foreach (Champ champ in new[] { client, montant })
            {
                var execution = new ChampFormuleExecutionBI<Champ>(champ, champ.FormuleTelbeZa, champ.Agregation, champ.Calcul);
                champs.Add(execution);
                preparation.AjouterChampUtilise(execution);
                preparation.AddIndexChampDestDansRequete(champs.Count - 1);
                preparation.AjouterChampDansSelect(champ, champ, EnumTypeExecution.Source);
            }
            return (preparation, champs);
        }

        private static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> Lire(PreparationMoteurSQL preparation, List<IFormuleExecutionBI<Champ>> champs, ConnexionBaseDeDonnee connexion, BaseDeDonnee baseDeDonnee)
        {
            return GenerateurListeEnregistrementKernel.GenererListeEnregistrementUneRequete(preparation, "SELECT Client, Montant FROM Vente ORDER BY Id", connexion, baseDeDonnee,
                champs, new List<IFormuleExecutionBI<Champ>>(), null!, null!, null!, false, false, false, () => false, TimeSpan.Zero, false);
        }

        [Fact]
        public void LesValeursLuesSontConvertiesDansLeTypeDeLeurChamp()
        {
            var (connexion, baseDeDonnee) = Source("CREATE TABLE Vente (Id INTEGER PRIMARY KEY, Client TEXT, Montant REAL);" +
                                                   "INSERT INTO Vente VALUES (1, 'Durand', 120.5), (2, 'Martin', NULL);");
            var (preparation, champs) = Preparation(EnumChamp.Decimal);

            var retour = Lire(preparation, champs, connexion, baseDeDonnee);

            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
            List<RetourAvecListErreur<Enregistrement>> lignes = retour.Retour!.ToList();
            Assert.All(lignes, l => Assert.True(l.IsOperationReussie));
            Assert.Equal("Durand", lignes[0].Retour[0]);
            Assert.Equal(120.5m, lignes[0].Retour[1]);
            Assert.Equal("Martin", lignes[1].Retour[0]);
            Assert.Null(lignes[1].Retour[1]);
        }

        [Fact]
        public void UneValeurQuiNeSeConvertitPasDansLeTypeDeSonChampMetLEnregistrementEnErreur()
        {
            var (connexion, baseDeDonnee) = Source("CREATE TABLE Vente (Id INTEGER PRIMARY KEY, Client TEXT, Montant TEXT);" +
                                                   "INSERT INTO Vente VALUES (1, 'Durand', 'beaucoup');");
            var (preparation, champs) = Preparation(EnumChamp.Entier);

            RetourAvecListErreur<Enregistrement> ligne = Assert.Single(Lire(preparation, champs, connexion, baseDeDonnee).Retour!);

            Assert.False(ligne.IsOperationReussie);
            Assert.Equal("Durand", ligne.Retour[0]);
            Assert.Null(ligne.Retour[1]);
        }

        [Fact]
        public void UneConnexionNonConfigureeEstRefusee()
        {
            var (preparation, champs) = Preparation(EnumChamp.Decimal);
            var connexion = new ConnexionBaseDeDonnee("Ventes", null);

            var retour = Lire(preparation, champs, connexion, null!);

            Assert.False(retour.IsOperationReussie);
        }
    }
}
