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
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Securite.Classe;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.Engine.Moteur;
using Xunit;

namespace VelmeRex.Engine.Tests
{
    /// <summary>
    /// A dashboard computed by its engine (MoteurDashboard) over a small SQLite source: a KPI tile's value is the sum of
    /// the sales, a list condition's values are the regions, a report the user's licences don't allow is refused, an unknown tile is reported as not found.
    /// </summary>
    // The report and alert factories are static registries filled by both classes: their tests don't run side by side.
    [Collection("Fabriques")]
    public sealed class MoteurDashboardTests : IDisposable
    {
        private readonly string _dossier = Directory.CreateTempSubdirectory("dashboard-").FullName;

        static MoteurDashboardTests()
        {
            // What the server's start registers: the connectors, then the builder's and the Center's reports.
            MyDatabase.Data.FabriqueConnecteurCoreInitialiseur.Initialiser(false);
            ReportBuilder.InitialiserFabrique();
            ReportCenter.InitialiserFabriqueReportCenterEtDerivees();
        }

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            Directory.Delete(_dossier, true);
        }

        /// <summary>A table Vente (Region, Montant) in a SQLite file, and its model.</summary>
        private (Modele, Champ region, Champ montant) Source()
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
            return (modele, ChampDuModele(modele, vente, "region", "Region", EnumChamp.Texte), ChampDuModele(modele, vente, "montant", "Montant", EnumChamp.Decimal));
        }

        /// <summary>The model's field on a column of its table, as the requester makes it: the one the reports take.</summary>
        private static Champ ChampDuModele(Modele modele, Table table, string identifiant, string nom, EnumChamp type)
        {
            var colonne = new Champ(identifiant, nom, nom, null, table) { Type = type };
            table.Champs.Add(colonne);
            Champ champ = MyKernel.BI.Service.Requeteur.RequeteurClientBase.GenererChampDestination(colonne, modele, [], MyTranslation.FW.MyEnum.EnumLangue.Sql);
            modele.ChampDestinations.Add(champ);
            return champ;
        }

        /// <summary>A dashboard whose one tab holds a KPI tile: the sum of the sales.</summary>
        private Dashboard Tableau(out ReportKPI kpi)
        {
            var (modele, _, montant) = Source();
            var palettes = new PalettesManager();
            var dashboard = new Dashboard("Ventes", null, null, palettes, new ThemeProjet(palettes));
            var manager = new ManagerProjetBuilderPourCenter(null);
            kpi = FabriqueReportAndCo.Fabriquer<ReportKPI>(EnumCategorieReport.ReportKPI, manager, string.Empty);
            kpi.TypeReport = EnumTypeReport.KPI;
            kpi.ReportPrincipal.Modele = modele;
            ChampReport indicateur = FabriqueChampReport.Fabriquer<ChampReport>(montant, kpi.ReportPrincipal);
            indicateur.Agregation = EnumAgregation.Somme;
            kpi.ReportPrincipal.ChampIndicateurs.Add(indicateur);
            var onglet = new Onglet(null, dashboard);
            onglet.Blocs.Add(new Bloc(manager) { Report = kpi });
            dashboard.Onglets.Add(onglet);
            return dashboard;
        }

        /// <summary>A report field on a model field, as the designer adds it.</summary>
        private static ChampReport ChampSur(ReportCenter report, Champ champ, EnumFonction fonction) => report.CreerChampReport(champ, fonction);

        /// <summary>A dashboard whose one tab holds a cross table: the sales summed by region (or the regions alone).</summary>
        private Dashboard TableauCroise(out ReportCenter croise, bool avecIndicateur = true)
        {
            var (modele, region, montant) = Source();
            var palettes = new PalettesManager();
            var dashboard = new Dashboard("Ventes", null, null, palettes, new ThemeProjet(palettes));
            var manager = new ManagerProjetBuilderPourCenter(null);
            croise = FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, manager, string.Empty);
            croise.TypeReport = EnumTypeReport.TableauCroise;
            croise.Modele = modele;
            croise.ChampLignes.Add(ChampSur(croise, region, EnumFonction.Ligne));
            ChampReport indicateur = ChampSur(croise, montant, EnumFonction.Indicateur);
            indicateur.Agregation = EnumAgregation.Somme;
            if (avecIndicateur)
                croise.ChampIndicateurs.Add(indicateur);
            var onglet = new Onglet(null, dashboard);
            onglet.Blocs.Add(new Bloc(manager) { Report = croise });
            dashboard.Onglets.Add(onglet);
            return dashboard;
        }

        private static MoteurDashboard Moteur(Dashboard dashboard, params IAuthLicencePermissions[] licences)
        {
            var projet = new Projet(EnumProduit.Center);
            var utilisateur = new Utilisateur(projet, projet.GestionUtilisateurs, "jdupont");
            return new MoteurDashboard(dashboard, projet.GestionUtilisateurs, utilisateur, false, null, licences, -1);
        }

        private static AuthLicenceDTO Licence(EnumErreurLicenceLocatives etat)
            => new(1, "L1", DateTime.Today, false, null, null, null, EnumLicence.Viewer, EnumInside.Non, string.Empty, string.Empty) { EtatLicence = etat };

        [Fact]
        public void LeKpiDuTableauDeBordSommeLesVentes()
        {
            var dashboard = Tableau(out ReportKPI kpi);

            var retour = Moteur(dashboard, Licence(EnumErreurLicenceLocatives.Ok)).GetValeurKPI(kpi.Identifiant, false);

            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
            Assert.Equal(175m, Convert.ToDecimal(retour.Retour.Item1.ValeurPrincipale.Valeur));
        }

        [Fact]
        public void LeTableauCroiseDuTableauDeBordDonneLesVentesParRegion()
        {
            var dashboard = TableauCroise(out ReportCenter croise);

            var retour = Moteur(dashboard, Licence(EnumErreurLicenceLocatives.Ok)).GetValeurTableauCroise(croise.Identifiant, false);

            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
            var donnees = retour.Retour.Item1.ResultChart[^1];
            int r = donnees.Champs.FindIndex(c => c.Type == EnumChamp.Texte), m = donnees.Champs.FindIndex(c => c.Type == EnumChamp.Decimal);
            Assert.Equal(new[] { ("Nord", 135m), ("Sud", 40m) }, donnees.Enregistrements.Where(e => e[r] is string).Select(e => ((string)e[r], Convert.ToDecimal(e[m]))).OrderBy(x => x.Item1));
        }

        [Fact]
        public void UnTableauCroiseSansIndicateurDonneSesRegions()
        {
            var dashboard = TableauCroise(out ReportCenter croise, avecIndicateur: false);

            var retour = Moteur(dashboard, Licence(EnumErreurLicenceLocatives.Ok)).GetValeurTableauCroise(croise.Identifiant, false);

            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
            var donnees = retour.Retour.Item1.ResultChart[^1];
            int r = donnees.Champs.FindIndex(c => c.Type == EnumChamp.Texte);
            Assert.Equal(new[] { "Nord", "Sud" }, donnees.Enregistrements.Select(e => e[r]).OfType<string>().OrderBy(x => x));
        }

        [Fact]
        public void UneConditionListeDonneLesRegionsDeLaSource()
        {
            var (modele, region, _) = Source();
            var palettes = new PalettesManager();
            var dashboard = new Dashboard("Ventes", null, null, palettes, new ThemeProjet(palettes));
            var condition = FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, new ManagerProjetBuilderPourCenter(null), string.Empty);
            condition.TypeReport = EnumTypeReport.Liste;
            condition.Modele = modele;
            condition.ChampLignes.Add(ChampSur(condition, region, EnumFonction.Ligne));
            dashboard.Conditions.Add(condition);

            var retour = Moteur(dashboard, Licence(EnumErreurLicenceLocatives.Ok)).GetValeurCondition(condition.Identifiant, null);

            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
            Assert.Equal(new[] { "Nord", "Sud" }, retour.Retour.Item2.Select(e => e[0]).OfType<string>().Distinct().OrderBy(x => x));
        }

        [Fact]
        public void UneConditionListeDecroissanteSauteLesEnregistrementsNuls()
        {
            var (modele, region, _) = Source();
            var condition = FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, new ManagerProjetBuilderPourCenter(null), string.Empty);
            condition.TypeReport = EnumTypeReport.Liste;
            condition.Modele = modele;
            condition.ChampLignes.Add(ChampSur(condition, region, EnumFonction.Ligne));

            var dto = VelmeRex.Engine.Helper.EngineToDTOHelper.ToConditionDTO(condition, [new Enregistrement(["Nord"]), null, new Enregistrement(["Sud"])], "r", true, VelmeRex.BI.Classe.DTO.Enum.EnumSorter.Desc, null, null);

            Assert.Equal(new object[] { "Sud", "Nord" }, dto.Valeurs);
        }

        [Fact]
        public void UnKpiQueLaLicenceNePermetPasEstRefuse()
        {
            var dashboard = Tableau(out ReportKPI kpi);

            var retour = Moteur(dashboard, Licence(EnumErreurLicenceLocatives.LocationTermined)).GetValeurKPI(kpi.Identifiant, false);

            Assert.False(retour.IsOperationReussie);
            Assert.Equal((false, true), (retour.Retour.Item2, retour.Retour.Item3));
        }

        [Fact]
        public void UneTuileInconnueNEstPasTrouvee()
        {
            var retour = Moteur(Tableau(out _), Licence(EnumErreurLicenceLocatives.Ok)).GetValeurKPI("inconnu", false);

            Assert.False(retour.IsOperationReussie);
            Assert.True(retour.Retour.Item2);
        }
    }
}
