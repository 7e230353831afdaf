using System;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyDatabase.Data.Config;
using MyDatabase.Interface.MyEnum;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.Engine.Moteur.Classe;
using GalroVik.FW.Win;
using MyExcel.FW.FW.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using Excel = Microsoft.Office.Interop.Excel;
using Xunit;

namespace MyBuilder.Engine.Moteur.Tests
{
    /// <summary>
    /// La liste des valeurs d'un champ d'un report, comme la liste d'un filtre du builder la demande (ChampVM) : le
    /// champ lu dans la source SQLite du modèle du report, chaque valeur une fois.
    /// </summary>
    [Collection("Excel")]
    public sealed class GenerateurRafraichirValeurChampBuilderTests : IDisposable
    {
        private readonly string _dossier = Directory.CreateTempSubdirectory("valeurs-report-").FullName;

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            Directory.Delete(_dossier, true);
        }

        [Fact]
        public void LesValeursDuChampDuReportSontRenduesUneFois()
        {
            string fichier = Path.Combine(_dossier, "ventes.db");
            using (var connexion = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fichier, Pooling = false }.ConnectionString))
            {
                connexion.Open();
                using var commande = connexion.CreateCommand();
                commande.CommandText = "CREATE TABLE Vente (Id INTEGER PRIMARY KEY, Region TEXT, Montant REAL);" +
                                       "INSERT INTO Vente VALUES (1, 'Nord', 100), (2, 'Sud', 40), (3, 'Nord', 35);";
                commande.ExecuteNonQuery();
            }
            BaseDeDonnee baseDeDonnee = BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion("ventes", EnumConnexion.SQLite);
            baseDeDonnee.Parametre[Constantes.Fichier] = fichier;
            baseDeDonnee.Parametre[Constantes.Mdp] = string.Empty;
            var connexionBdd = new ConnexionBaseDeDonnee("Ventes", null) { ConnexionType = EnumConnexion.SQLite };
            connexionBdd.SyntaxeSQL[EnumSyntaxeSQL.DelimTableG] = connexionBdd.SyntaxeSQL[EnumSyntaxeSQL.DelimChampG] = "\"";
            connexionBdd.SyntaxeSQL[EnumSyntaxeSQL.DelimTableD] = connexionBdd.SyntaxeSQL[EnumSyntaxeSQL.DelimChampD] = "\"";
            connexionBdd.BaseDeDonnees.Add(baseDeDonnee);
            var modele = new Modele { Parent = connexionBdd };
            Table vente = modele.CreerTable(false, "Vente", modele.Identifiant, true, "VENTE");
            var colonne = new Champ("COL_REGION", "Region", "Region", null, vente) { Type = EnumChamp.Texte };
            vente.Champs.Add(colonne);
            // Le champ du modèle sur la colonne, celui que le report prend.
            var region = new Champ("REGION", "Region", "Region", null, modele) { Type = EnumChamp.Texte, ChampSource = colonne, Calcul = EnumCalcul.NonCalcule };
            modele.ChampDestinations.Add(region);

            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(EnumCategorieReport.ReportBuilder, null, null);
            report.TypeReport = EnumTypeReport.Listing;
            report.Modele = modele;
            report.AffecterSource(new SourceProjetClient(EnumProduit.MyRecordCli, new ServeurProjet(new ConfigurationServeur("serveur-ventes")), "Ventes"));
            ChampReport champ = report.CreerChampReport(region, EnumFonction.Listing);
            report.ChampListings.Add(champ);

            // Le tableur du programme : l'Excel en cours, que le builder ouvre à son démarrage.
            var excel = new Excel.Application();
            excel.Workbooks.Add();
            MethodesNatives.CLSIDFromProgID("Excel.Application", out var clsid);
            MethodesNatives.RegisterActiveObject(excel, ref clsid);
            TableurXL.Initialiser(false);
            TableurApplication.Tableur = EnumTableur.Excel;

            var retour = GenerateurRafraichirValeurChampBuilder.RafraichirValeursChamp(new RecuperateurValeurs(), report, champ, new FiltreGroupe(), false, null, null, null, -1);

            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
            var valeurs = retour.Retour.Select(r => { Assert.True(r.IsOperationReussie, r.MessageErreur); return Convert.ToString(r.Retour[0]); });
            Assert.Equal(new[] { "Nord", "Sud" }, valeurs.OrderBy(s => s));
        }
    }
}
