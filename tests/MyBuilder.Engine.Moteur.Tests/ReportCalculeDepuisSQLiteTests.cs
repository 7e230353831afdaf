using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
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
using MyTableur.FW.FW.Classe;
using Xunit;

namespace MyBuilder.Engine.Moteur.Tests
{
    /// <summary>
    /// Un report calculé par le moteur du builder depuis une petite source SQLite : les ventes lues par le lecteur SQL du
    /// noyau, le tableau croisé de leur groupe de rupture (GroupRecords), et la lecture d'un report par la couche de
    /// requête (RequeteHelper) avec ses refus.
    /// </summary>
    public sealed class ReportCalculeDepuisSQLiteTests : IDisposable
    {
        private readonly string _dossier = Directory.CreateTempSubdirectory("report-sqlite-").FullName;

        static ReportCalculeDepuisSQLiteTests()
        {
            // Les connecteurs de 043, comme le démarrage les inscrit.
            MyDatabase.Data.FabriqueConnecteurCoreInitialiseur.Initialiser(false);
        }

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            Directory.Delete(_dossier, true);
        }

        /// <summary>Une table Vente (Region, Client, Montant) dans un fichier SQLite, sa connexion et son modèle.</summary>
        private (ConnexionBaseDeDonnee, Modele, Champ region, Champ client, Champ montant) Source()
        {
            string fichier = Path.Combine(_dossier, "ventes.db");
            using (var connexion = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fichier, Pooling = false }.ConnectionString))
            {
                connexion.Open();
                using var commande = connexion.CreateCommand();
                commande.CommandText = "CREATE TABLE Vente (Id INTEGER PRIMARY KEY, Region TEXT, Client TEXT, Montant REAL);" +
                                       "INSERT INTO Vente VALUES (1, 'Nord', 'Durand', 100), (2, 'Sud', 'Martin', 40), (3, 'Nord', 'Petit', 20.5), (4, 'Sud', 'Martin', 10);";
                commande.ExecuteNonQuery();
            }
            BaseDeDonnee baseDeDonnee = BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion("ventes", EnumConnexion.SQLite);
            baseDeDonnee.Parametre[Constantes.Fichier] = fichier;
            baseDeDonnee.Parametre[Constantes.Mdp] = string.Empty;
            var connexionBdd = new ConnexionBaseDeDonnee("Ventes", null) { ConnexionType = EnumConnexion.SQLite };
            connexionBdd.BaseDeDonnees.Add(baseDeDonnee);

            var modele = new Modele { Parent = connexionBdd };
            Table vente = modele.CreerTable(false, "Vente", modele.Identifiant, true, "VENTE");
            var region = new Champ("region", "Region", "Region", null, vente) { Type = EnumChamp.Texte };
            var client = new Champ("client", "Client", "Client", null, vente) { Type = EnumChamp.Texte };
            var montant = new Champ("montant", "Montant", "Montant", null, vente) { Type = EnumChamp.Decimal };
            vente.Champs.AddRange(new[] { region, client, montant });
            return (connexionBdd, modele, region, client, montant);
        }

        /// <summary>Un champ du report sur un champ du modèle : sa formule nomme le champ par son identifiant.</summary>
        private static ChampReport ChampSur(ReportBuilder report, Champ champ, EnumFonction fonction)
        {
            ChampReport champReport = report.CreerChampReport(champ, fonction);
            champReport.TexteFormule.SetTexteOrigine("[" + champ.Identifiant + "]", MyTranslation.FW.MyEnum.EnumLangue.Sql);
            return champReport;
        }

        private static ReportBuilder Report(Modele modele, EnumTypeReport type)
        {
            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(EnumCategorieReport.ReportBuilder, null, null);
            report.TypeReport = type;
            report.Modele = modele;
            return report;
        }

        [Fact]
        public void UnTableauCroiseSommeSesMontantsParRegionEtParClient()
        {
            var (connexion, modele, region, client, montant) = Source();
            var report = Report(modele, EnumTypeReport.TableauCroise);
            report.ChampLignes.Add(ChampSur(report, region, EnumFonction.Ligne));
            report.ChampColonnes.Add(ChampSur(report, client, EnumFonction.Colonne));
            ChampReport indicateur = ChampSur(report, montant, EnumFonction.Indicateur);
            indicateur.Agregation = EnumAgregation.Somme;
            report.ChampIndicateurs.Add(indicateur);
            // Les ventes dans l'ordre des champs du report (lignes, colonnes, indicateurs), lues et typées par le lecteur SQL
            // du noyau (l'écriture du SQL d'un modèle, MoteurSQL, n'est pas dans l'instantané).
            var preparation = new PreparationMoteurSQL(false);
            var champs = new List<IFormuleExecutionBI<Champ>>();
            foreach (Champ champ in new[] { region, client, montant })
            {
                var execution = new ChampFormuleExecutionBI<Champ>(champ, champ.FormuleTelbeZa, champ.Agregation, champ.Calcul);
                champs.Add(execution);
                preparation.AjouterChampUtilise(execution);
                preparation.AddIndexChampDestDansRequete(champs.Count - 1);
                preparation.AjouterChampDansSelect(champ, champ, EnumTypeExecution.Source);
            }
            var lecture = GenerateurListeEnregistrementKernel.GenererListeEnregistrementUneRequete(preparation, "SELECT Region, Client, Montant FROM Vente ORDER BY Id",
                connexion, connexion.BaseDeDonnees[0], champs, new List<IFormuleExecutionBI<Champ>>(), null!, null!, null!, false, false, false, () => false, TimeSpan.Zero, false);
            var groupe = new RuptureGroup(lecture.Retour!.Select(l => l.Retour).ToList(), ValeurRupture.Create(), true);
            foreach (ChampReport champ in report.GetChampsReport(true, true, true))
                Assert.True(RequeteHelper.GenererFormule(champ, report, modele, false, false).IsOperationReussie);

            var (lignes, colonnes) = GroupRecords.GetGroupe(report, groupe.EnregistrementsPourPresentation, false, () => false).Retour;
            Tableau tableau = GroupRecords.GetTableauTableur(lignes, colonnes, report, groupe, () => false, false, null).Retour;

            Assert.Equal(170.5m, tableau.CelluleTotale.GetValeur(2));
            Cellule nord = tableau.CelluleTotale.CelluleLigne[0], sud = tableau.CelluleTotale.CelluleLigne[1];
            Assert.Equal(new object[] { "Nord", 120.5m }, new[] { nord.GetValeur(0), nord.GetValeur(2) });
            Assert.Equal(new object[] { "Sud", 50m }, new[] { sud.GetValeur(0), sud.GetValeur(2) });
            // Les clients en colonne, dans l'ordre où ils paraissent ; Sud n'a de ventes qu'à Martin : ses deux ventes, la même
            // cellule par la ligne Sud et par la colonne Martin.
            Assert.Equal(new object[] { "Durand", "Martin", "Petit" }, tableau.CelluleTotale.CelluleColonne.Select(c => c.GetValeur(1)));
            Cellule sudMartin = Assert.Single(sud.CelluleColonne);
            Assert.Same(sudMartin, Assert.Single(tableau.CelluleTotale.CelluleColonne[1].CelluleLigne));
            Assert.Equal(50m, sudMartin.GetValeur(2));
            Assert.Equal(2, sudMartin.Enregistrements.Count());
            Assert.Equal(4, tableau.GetTousLesEnregistrements().Count());
        }

        [Fact]
        public void UnListingGardeSesEnregistrements_UnReportVideNenGardeAucun()
        {
            var report = Report(new Modele(), EnumTypeReport.Listing);
            var groupe = new RuptureGroup(new List<Enregistrement> { new(new object[] { "Nord", 100m }), new(new object[] { "Sud", 40m }) }, ValeurRupture.Create(), true);

            Tableau tableau = GroupRecords.GetTableauTableur(report, groupe, false, () => false, false, null).Retour;
            Tableau vide = GroupRecords.GetTableauTableur(report, groupe, true, () => false, false, null).Retour;

            Assert.Equal(new object[] { "Nord", "Sud" }, tableau.GetTousLesEnregistrements().Select(e => e[0]));
            Assert.Empty(vide.GetTousLesEnregistrements());
        }

        [Fact]
        public void UnReportSansConnexionOuDontUnChampNeSeTrouvePasNEstPasLu()
        {
            var (_, modele, region, _, _) = Source();
            var sansConnexion = Report(new Modele(), EnumTypeReport.Listing);
            var champInconnu = Report(modele, EnumTypeReport.Listing);
            ChampReport champ = ChampSur(champInconnu, region, EnumFonction.Listing);
            champ.TexteFormule.SetTexteOrigine("[inconnu]", MyTranslation.FW.MyEnum.EnumLangue.Sql);
            champInconnu.ChampListings.Add(champ);

            RetourAvecErreur<IReadOnlyList<RuptureGroup>> Lire(ReportBuilder report) => RequeteHelper.EffectuerRequetes(report,
                FiltreDelegates.GetFiltreWherePourExecution(report, null, null), FiltreDelegates.GetFiltreWherePourExecution(report), null, null, null, null, () => false, -1, false, null, null, false);

            Assert.False(Lire(sansConnexion).IsOperationReussie);
            Assert.False(Lire(champInconnu).IsOperationReussie);
        }

        [Fact]
        public void UnTableauCroiseVideNAQueSaCelluleTotale()
        {
            var (_, modele, region, client, _) = Source();
            var report = Report(modele, EnumTypeReport.TableauCroise);
            report.ChampLignes.Add(ChampSur(report, region, EnumFonction.Ligne));
            report.ChampColonnes.Add(ChampSur(report, client, EnumFonction.Colonne));
            // Le report vidé : un seul enregistrement vide, comme ProcessusTableau le construit.
            var groupe = new RuptureGroup(new List<Enregistrement> { new(2) }, ValeurRupture.Create(new object[0]), true);

            var (lignes, colonnes) = GroupRecords.GetGroupe(report, groupe.EnregistrementsPourPresentation, true, () => false).Retour;
            Tableau tableau = GroupRecords.GetTableauTableur(lignes, colonnes, report, groupe, () => false, false, null).Retour;

            Assert.Empty(lignes);
            Assert.Empty(colonnes);
            Assert.Null(tableau.CelluleTotale.CelluleLigne);
            Assert.Null(tableau.CelluleTotale.CelluleColonne);
        }

        [Fact]
        public void UnCalculAnnuleNeDonnePasDeTableau()
        {
            var report = Report(new Modele(), EnumTypeReport.TableauCroise);
            var groupe = new RuptureGroup(new List<Enregistrement> { new(new object[] { "Nord" }) }, ValeurRupture.Create(), true);

            var retour = GroupRecords.GetTableauTableur(null, null, report, groupe, () => true, false, null);

            Assert.True(retour.IsAnnuled);
            Assert.Null(retour.Retour);
        }
    }
}
