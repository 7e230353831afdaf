using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.Processus;
using MyDatabase.Data.Config;
using MyDatabase.Interface.MyEnum;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using Xunit;

namespace MyBuilder.Engine.Moteur.Tests
{
    /// <summary>
    /// Le calcul d'un report par son processus (ProcessusTableau.CreerSousTableau) sur le modèle d'une petite source
    /// SQLite : les ventes lues par le SQL du modèle (MoteurSQL) et sommées dans le tableau croisé, le report vidé
    /// (tableau croisé et listing), le plafond de cellules, l'annulation et le refus d'un champ introuvable.
    /// </summary>
    public sealed class ReportCalculeDepuisSQLiteTests : IDisposable
    {
        private readonly string _dossier = Directory.CreateTempSubdirectory("report-sqlite-").FullName;

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            Directory.Delete(_dossier, true);
        }

        /// <summary>Une table Vente (Region, Client, Montant) dans un fichier SQLite, son modèle et ses champs.</summary>
        private (Modele, Champ region, Champ client, Champ montant) Source()
        {
            string fichier = Path.Combine(_dossier, "ventes.db");
            using (var connexion = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fichier, Pooling = false }.ConnectionString))
            {
                connexion.Open();
                using var commande = connexion.CreateCommand();
                commande.CommandText = "CREATE TABLE Vente (Id INTEGER PRIMARY KEY, Region TEXT, Client TEXT, Montant REAL);" +
                                       "INSERT INTO Vente VALUES (1, 'Nord', 'Durand', 100), (2, 'Sud', 'Martin', 40), (3, 'Nord', 'Martin', 35);";
                commande.ExecuteNonQuery();
            }
            BaseDeDonnee baseDeDonnee = BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion("ventes", EnumConnexion.SQLite);
            baseDeDonnee.Parametre[Constantes.Fichier] = fichier;
            baseDeDonnee.Parametre[Constantes.Mdp] = string.Empty;
            var connexionBdd = new ConnexionBaseDeDonnee("Ventes", null) { ConnexionType = EnumConnexion.SQLite };
            // La syntaxe SQL de la connexion, comme son chargement la renseigne.
            connexionBdd.SyntaxeSQL[EnumSyntaxeSQL.DelimTableG] = connexionBdd.SyntaxeSQL[EnumSyntaxeSQL.DelimChampG] = "\"";
            connexionBdd.SyntaxeSQL[EnumSyntaxeSQL.DelimTableD] = connexionBdd.SyntaxeSQL[EnumSyntaxeSQL.DelimChampD] = "\"";
            connexionBdd.BaseDeDonnees.Add(baseDeDonnee);

            var modele = new Modele { Parent = connexionBdd };
            Table vente = modele.CreerTable(false, "Vente", modele.Identifiant, true, "VENTE");
            return (modele, ChampDuModele(modele, vente, "region", "Region", EnumChamp.Texte), ChampDuModele(modele, vente, "client", "Client", EnumChamp.Texte), ChampDuModele(modele, vente, "montant", "Montant", EnumChamp.Decimal));
        }

        /// <summary>Le champ du modèle sur une colonne de sa table, tel que le requêteur le crée, celui que le report prend.</summary>
        internal static Champ ChampDuModele(Modele modele, Table table, string identifiant, string nom, EnumChamp type)
        {
            var colonne = new Champ(identifiant, nom, nom, null, table) { Type = type };
            table.Champs.Add(colonne);
            Champ champ = MyKernel.BI.Service.Requeteur.RequeteurClientBase.GenererChampDestination(colonne, modele, [], MyTranslation.FW.MyEnum.EnumLangue.Sql);
            modele.ChampDestinations.Add(champ);
            return champ;
        }

        /// <summary>Un champ du report sur un champ du modèle, tel que le builder l'ajoute.</summary>
        private static ChampReport ChampSur(ReportBuilder report, Champ champ, EnumFonction fonction) => report.CreerChampReport(champ, fonction);

        internal static ReportBuilder Report(Modele modele, EnumTypeReport type)
        {
            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(EnumCategorieReport.ReportBuilder, null, null);
            report.TypeReport = type;
            report.Modele = modele;
            return report;
        }

        /// <summary>Les ventes par région et par client, leur montant sommé.</summary>
        private ReportBuilder TableauCroise()
        {
            var (modele, region, client, montant) = Source();
            var report = Report(modele, EnumTypeReport.TableauCroise);
            report.ChampLignes.Add(ChampSur(report, region, EnumFonction.Ligne));
            report.ChampColonnes.Add(ChampSur(report, client, EnumFonction.Colonne));
            ChampReport indicateur = ChampSur(report, montant, EnumFonction.Indicateur);
            indicateur.Agregation = EnumAgregation.Somme;
            report.ChampIndicateurs.Add(indicateur);
            return report;
        }

        private static RetourAvecErreur<List<Tableau>> Calculer(ReportBuilder report, bool isViderReport, int maxAllowedMemory = -1, ProcessusTableau processus = null)
            => (processus ?? new ProcessusTableau(report, null, null, null, maxAllowedMemory, null, null)).CreerSousTableau(isViderReport, null, false, false, false);

        [Fact]
        public void UnTableauCroiseSommeLesVentesDeLaSource()
        {
            ReportBuilder report = TableauCroise();
            int montant = report.GetChampsReport(true, true, true).IndexOf(report.ChampIndicateurs[0]);

            RetourAvecErreur<List<Tableau>> retour = Calculer(report, false);

            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
            Cellule totale = Assert.Single(retour.Retour).CelluleTotale;
            Assert.Equal(175m, Convert.ToDecimal(totale.Enregistrement[montant]));
            Assert.Equal(new[] { 135m, 40m }, totale.CelluleLigne.Select(x => Convert.ToDecimal(x.Enregistrement[montant])));
            Assert.Equal(new[] { 100m, 75m }, totale.CelluleColonne.Select(x => Convert.ToDecimal(x.Enregistrement[montant])));
        }

        [Fact]
        public void LesVentesSontSommeesParLaRegionDUneTableJointeEnExterne()
        {
            // Une table Zone (Client, Region) jointe aux ventes par le client, jointure externe qui garde les ventes
            // (Droite) : la région vient de la table jointe, une vente sans zone reste, sans région.
            var (modele, _, client, montant) = Source();
            using (var connexion = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Path.Combine(_dossier, "ventes.db"), Pooling = false }.ConnectionString))
            {
                connexion.Open();
                using var commande = connexion.CreateCommand();
                commande.CommandText = "CREATE TABLE Zone (Client TEXT, Region TEXT); INSERT INTO Zone VALUES ('Durand', 'Est'), ('Martin', 'Ouest');" +
                                      "INSERT INTO Vente VALUES (4, 'Sud', 'Petit', 30);";
                commande.ExecuteNonQuery();
            }
            Table zone = modele.CreerTable(false, "Zone", modele.Identifiant, true, "ZONE");
            ChampDuModele(modele, zone, "clientZone", "Client", EnumChamp.Texte);
            Champ regionZone = ChampDuModele(modele, zone, "regionZone", "Region", EnumChamp.Texte);
            modele.Jointures.Add(new Jointure(modele.GetChampByIdentifiant<Champ>("client"), modele.GetChampByIdentifiant<Champ>("clientZone")) { Type = EnumJointure.Droite });
            var report = Report(modele, EnumTypeReport.TableauCroise);
            report.ChampLignes.Add(ChampSur(report, regionZone, EnumFonction.Ligne));
            ChampReport indicateur = ChampSur(report, montant, EnumFonction.Indicateur);
            indicateur.Agregation = EnumAgregation.Somme;
            report.ChampIndicateurs.Add(indicateur);
            int index = report.GetChampsReport(true, true, true).IndexOf(indicateur);

            RetourAvecErreur<List<Tableau>> retour = Calculer(report, false);

            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
            Assert.Equal(new[] { 30m, 75m, 100m }, Assert.Single(retour.Retour).CelluleTotale.CelluleLigne.Select(x => Convert.ToDecimal(x.Enregistrement[index])).Order());
        }

        [Fact]
        public void UnTableauCroiseVideNAQueSaCelluleTotale()
        {
            RetourAvecErreur<List<Tableau>> retour = Calculer(TableauCroise(), true);

            Assert.True(retour.IsOperationReussie);
            Tableau tableau = Assert.Single(retour.Retour);
            Assert.Null(tableau.CelluleTotale.CelluleLigne);
            Assert.Null(tableau.CelluleTotale.CelluleColonne);
        }

        [Fact]
        public void UnListingVideNAAucunEnregistrement()
        {
            var (modele, region, _, _) = Source();
            var report = Report(modele, EnumTypeReport.Listing);
            report.ChampListings.Add(ChampSur(report, region, EnumFonction.Listing));

            RetourAvecErreur<List<Tableau>> retour = Calculer(report, true);

            Assert.True(retour.IsOperationReussie);
            Assert.Empty(Assert.Single(retour.Retour).GetTousLesEnregistrements());
        }

        [Fact]
        public void UnTableauPlusGrandQueLaMemoireAutoriseeEstRefuse()
        {
            // La mémoire autorisée compte en millions de cellules : zéro n'en permet aucune.
            RetourAvecErreur<List<Tableau>> retour = Calculer(TableauCroise(), true, 0);

            Assert.False(retour.IsOperationReussie);
            Assert.False(retour.IsAnnuled);
            Assert.Null(retour.Retour);
        }

        [Fact]
        public void UnCalculAnnuleNeDonnePasDeTableau()
        {
            ReportBuilder report = TableauCroise();
            var processus = new ProcessusTableau(report, null, null, null, -1, null, null);
            Jeton annule = null;
            processus.AnnulationEvent += (_, jeton) => annule = jeton;
            var jeton = new Jeton("ventes", MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Builder);

            processus.SetCancelled(true, jeton);
            RetourAvecErreur<List<Tableau>> retour = Calculer(report, true, processus: processus);

            Assert.Same(jeton, annule);
            Assert.True(retour.IsAnnuled);
            Assert.Null(retour.Retour);
        }

        [Fact]
        public void UnReportDontUnChampNeSeTrouvePasNEstPasCalcule()
        {
            var (modele, region, _, _) = Source();
            var champInconnu = Report(modele, EnumTypeReport.Listing);
            ChampReport champ = ChampSur(champInconnu, region, EnumFonction.Listing);
            champ.TexteFormule.SetTexteOrigine("[inconnu]", MyTranslation.FW.MyEnum.EnumLangue.Sql);
            champInconnu.ChampListings.Add(champ);

            Assert.False(Calculer(champInconnu, false).IsOperationReussie);
        }
    }
}
