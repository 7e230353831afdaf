using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using MyDatabase.Interface.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.MyEnum;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// Un champ calculé en SQL écrit par le moteur SQL (sa formule traduite par InterpreteurSQL) et lu sur une table SQLite.
    /// </summary>
    public sealed class MoteurSQLTests : IDisposable
    {
        private readonly string _fichier = Path.Combine(Directory.CreateTempSubdirectory("moteur-sql-").FullName, "ventes.db");

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            Directory.Delete(Path.GetDirectoryName(_fichier)!, true);
        }

        [Fact]
        public void LaFormuleDUnChampCalculeEnSQLEstEcriteDansLaRequete()
        {
            using var sqlite = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = _fichier, Pooling = false }.ConnectionString);
            sqlite.Open();
            using var commande = sqlite.CreateCommand();
            commande.CommandText = "CREATE TABLE Vente (Id INTEGER PRIMARY KEY, Prix REAL, Quantite INTEGER); INSERT INTO Vente VALUES (1, 2.5, 4), (2, 1.5, 3);";
            commande.ExecuteNonQuery();
            var modele = new Modele();
            Table vente = modele.CreerTable(false, "Vente", modele.Identifiant, true, "Vente");
            var prix = new Champ("prix", "Prix", "Prix", null, vente) { Type = EnumChamp.Decimal };
            var quantite = new Champ("quantite", "Quantite", "Quantite", null, vente) { Type = EnumChamp.Entier };
            var total = new Champ("total", "Total", "Total", null, modele) { Type = EnumChamp.Decimal, Calcul = EnumCalcul.SQL };
            total.FormuleTelbeZa = new FormuleXParametre(EnumFormule.Multiplication, new FormuleChamp(prix), new FormuleChamp(quantite));
            var preparation = new PreparationMoteurSQL(false);
            preparation.AjouterTable(vente);
            preparation.AjouterChampDansSelect(total, total, EnumTypeExecution.Source);
            BaseDeDonnee baseDeDonnee = BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion("ventes", EnumConnexion.SQLite);
            var connexion = new ConnexionBaseDeDonnee("Ventes", null) { ConnexionType = EnumConnexion.SQLite };
            connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimTableG] = connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimChampG] = "\"";
            connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimTableD] = connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimChampD] = "\"";

            var sql = new MoteurSQL(preparation, connexion, baseDeDonnee, null, null, EnumTypeExecution.Source).GenererSQL(false, false, true);

            Assert.True(sql.IsOperationReussie, sql.MessageErreur + sql.DetailErreur);
            commande.CommandText = sql.Retour + " ORDER BY 1";
            using SqliteDataReader lecteur = commande.ExecuteReader();
            var totaux = new List<double>();
            while (lecteur.Read())
            {
                totaux.Add(lecteur.GetDouble(0));
            }
            Assert.Equal(new[] { 4.5, 10.0 }, totaux);
        }

        [Fact]
        public void UneDateHeureEstEcriteJourMoisAnneeAvecSesZeros()
        {
            var connexion = new ConnexionBaseDeDonnee("Ventes", null) { ConnexionType = EnumConnexion.SQLite };
            connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimDateG] = connexion.SyntaxeSQL[EnumSyntaxeSQL.DelimDateD] = "'";
            connexion.SyntaxeSQL[EnumSyntaxeSQL.FormatDate] = "JJ/MM/AAAA";
            connexion.SyntaxeSQL[EnumSyntaxeSQL.SeparateurDate] = "/";

            Assert.Equal("'07/03/2024 09:05:00'", InterpreteurSQL.FormatValue("2024-03-07 09:05:00", EnumChamp.DateHeure, connexion));
        }
    }
}
