using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyCore.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.MyEnum;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>
    /// A dashboard (Dashboard) and its tabs and blocks: a reader opens it only within its publication window, its owner
    /// (the administrators' group) always, and only the owner edits it; a block exports as its own setting says, by default as the dashboard does; its reports are those of the blocks that hold one, tab by tab,
    /// then its own conditions; a report's conditions are found through it, and a report without a model puts it in error; a tab saves its blocks with their place in the grid and their export setting and reads
    /// them back; a copy links its reports as the source's are linked.
    /// </summary>
    public class DashboardTests
    {
        private static Dashboard Creer()
        {
            ReportCenter.InitialiserFabriqueReportCenterEtDerivees();
            var palettes = new PalettesManager();
            return new Dashboard("Ventes", null, null, palettes, new ThemeProjet(palettes));
        }

        private static Bloc Bloc(ReportBase report, int ligne, int colonne) => new Bloc(null) { Report = report, Ligne = ligne, Colonne = colonne };

        [Fact]
        public void LesRapportsSontCeuxDesBlocsPuisLesConditions()
        {
            var dashboard = Creer();
            var rapport = FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, null, string.Empty);
            var kpi = FabriqueReportAndCo.Fabriquer<ReportKPI>(EnumCategorieReport.ReportKPI, null, string.Empty);
            var texte = FabriqueReportAndCo.Fabriquer<ReportTexte>(EnumCategorieReport.ReportTexte, null, string.Empty);
            var condition = FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, null, string.Empty);
            var onglet1 = new Onglet(null, dashboard);
            onglet1.Blocs.AddRange([Bloc(rapport, 0, 0), Bloc(null, 0, 1), Bloc(texte, 1, 0)]);
            var onglet2 = new Onglet(null, dashboard);
            onglet2.Blocs.Add(Bloc(kpi, 0, 0));
            dashboard.Onglets.AddRange([onglet1, onglet2]);
            dashboard.Conditions.Add(condition);

            Assert.Equal(new ReportCenter[] { rapport, kpi }, dashboard.EnumererReports().ToArray());
            Assert.Equal(new ReportCenter[] { rapport, kpi, condition }, dashboard.EnumererReportsEtConditions().ToArray());
            Assert.Equal(new[] { texte }, dashboard.EnumererReportsTexte().ToArray());
        }

        [Fact]
        public void LaCopieLieSesRapportsCommeLaSource()
        {
            var dashboard = Creer();
            var maitre = FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, null, string.Empty);
            var detail = FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, null, string.Empty);
            ((IIdentifiableModifiable)maitre).SetIdentifiant("REPORT_CENTER1");
            ((IIdentifiableModifiable)detail).SetIdentifiant("REPORT_CENTER2");
            dashboard.Conditions.AddRange([maitre, detail]);
            maitre.AjouterReportAssocie(detail);

            var copie = MyKernel.BI.BI.Helper.Cloneur.Cloner(dashboard);

            Assert.Equal([copie.Conditions[1]], copie.Conditions[0].GetReportsAssocies());
        }

        [Fact]
        public void LesConditionsDUnRapportSontTrouveesParLeTableauDeBord()
        {
            var dashboard = Creer();
            var rapport = FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, null, string.Empty);
            var condition = FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, null, string.Empty);
            var onglet = new Onglet(null, dashboard);
            onglet.Blocs.Add(Bloc(rapport, 0, 0));
            dashboard.Onglets.Add(onglet);
            dashboard.Conditions.Add(condition);
            condition.AjouterReportAssocie(rapport);
            condition.TypeReport = MyBuilder.Engine.MyEnum.EnumTypeReport.ListeDeroulante;

            Assert.Equal([(rapport, [condition])], dashboard.GetConditionsOfReport(rapport).Select(x => (x.Item1, x.Item2.ToArray())));
            Dashboard.RetirerReportAssocies(dashboard.GetConditionsOfReport(condition));
            Assert.Empty(condition.GetReportsAssocies());
            Assert.Empty(dashboard.GetConditionsOfReport(rapport));
            Assert.Empty(dashboard.GetConditionsOfReport((ReportBase)FabriqueReportAndCo.Fabriquer<ReportTexte>(EnumCategorieReport.ReportTexte, null, string.Empty)));
        }

        [Fact]
        public void UnRapportSansModeleMetLeTableauDeBordEnErreur()
        {
            var dashboard = Creer();
            var onglet = new Onglet(null, dashboard);
            onglet.Blocs.AddRange([Bloc(null, 0, 0), Bloc(FabriqueReportAndCo.Fabriquer<ReportTexte>(EnumCategorieReport.ReportTexte, null, string.Empty), 0, 1)]);
            dashboard.Onglets.Add(onglet);
            Assert.False(dashboard.IsEnErreurModele);
            var bloc = Bloc(FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, null, string.Empty), 1, 0);
            onglet.Blocs.Add(bloc);
            Assert.True(bloc.IsEnErreurModele);
            Assert.True(dashboard.IsEnErreurModele);
        }

        [Fact]
        public void OngletReluAvecLaPlaceDeSesBlocs()
        {
            var dashboard = Creer();
            var onglet = new Onglet(null, dashboard) { Nom = "Synthèse", Colonnes = 6 };
            var bloc = Bloc(null, 2, 3);
            bloc.LigneSpan = 2;
            bloc.AutorisationExport = EnumAutorisationExport.Interdit;
            onglet.Blocs.AddRange([Bloc(null, 0, 0), bloc]);
            var groupe = new GroupePersistantDico(onglet.Cle);

            onglet.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);

            var relu = new Onglet(null, dashboard);
            Assert.True(relu.Charger(groupe, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);
            Assert.Equal((onglet.Identifiant, "Synthèse", 6), (relu.Identifiant, relu.Nom, relu.Colonnes));
            Assert.Equal([(0, 0, 1), (2, 3, 2)], relu.Blocs.Select(b => (b.Ligne, b.Colonne, b.LigneSpan)));
            Assert.Equal(203, relu.Blocs[1].IndexMobileCalculed);
            Assert.Equal(EnumAutorisationExport.Interdit, relu.Blocs[1].AutorisationExport);
        }

        [Fact]
        public void UnLecteurNOuvreLeTableauDeBordQuePendantSaPublication()
        {
            var projet = new MyKernel.BI.BI.Classe.Projet(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Center);
            var gestion = projet.GestionUtilisateurs;
            var lecteur = new MyKernel.BI.Securite.Classe.Utilisateur(projet, gestion, "lecteur");
            gestion.AjouterUtilisateurAGestionEtGroupeBase(lecteur);
            var admin = new MyKernel.BI.Securite.Classe.Utilisateur(projet, gestion, "admin");
            gestion.AjouterUtilisateurAGestionEtGroupeBase(admin);
            var groupeAdmin = new MyKernel.BI.Securite.Classe.UtilisateurGroupe(projet, gestion, MyKernel.BI.Securite.Classe.UtilisateurGroupe.NomDuGroupeAdmin);
            gestion.Groupes.Add(groupeAdmin);
            groupeAdmin.Add(admin);
            var dashboard = Creer();
            dashboard.Droit.AccesPublic = MyKernel.BI.BI.MyEnum.EnumDroit.Lecture;

            Assert.True(dashboard.IsPubliable(gestion, lecteur));
            Assert.False(dashboard.IsModifiable(gestion, lecteur));
            dashboard.DebutPublication = System.DateTime.Today.AddDays(1);
            Assert.False(dashboard.IsPubliable(gestion, lecteur));
            Assert.True(dashboard.IsPubliable(gestion, admin));
            dashboard.DebutPublication = null;
            dashboard.FinPublication = System.DateTime.Today.AddDays(-1);
            Assert.False(dashboard.IsPubliable(gestion, lecteur));
            Assert.True(dashboard.IsModifiable(gestion, admin));
        }

        [Fact]
        public void UnBlocExporteSelonSonReglageOuCeluiDuTableauDeBord()
        {
            var dashboard = Creer();
            var bloc = new Bloc(null);

            Assert.Equal(EnumAutorisationExport.Defaut, bloc.AutorisationExport);
            Assert.False(bloc.AutorisationExport.IsExportAutorised(dashboard));
            dashboard.IsExportAutorised = true;
            Assert.True(bloc.AutorisationExport.IsExportAutorised(dashboard));
            Assert.False(EnumAutorisationExport.Interdit.IsExportAutorised(dashboard));
        }
    }
}
