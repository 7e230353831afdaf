using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GalroVik.FW.Helper;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Helper;
using MyBuilder.BI.Persistance.Classe;
using MyBuilder.BI.Persistance.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.Interface;
using Xunit;

namespace MyBuilder.BI.Tests
{
    /// <summary>The "shadow" mode is a process-wide setting (Editeur reads it too): these tests run alone.</summary>
    [CollectionDefinition(nameof(ModeShadow), DisableParallelization = true)]
    public sealed class ModeShadow
    {
    }

    /// <summary>
    /// The batch edit of a workbook's reports (ModificationParLotHelper.Execute): each report's saved group in its cell
    /// comment, or the report loaded from it, pointed at another server's project, folder and model.
    /// </summary>
    [Collection(nameof(ModeShadow))]
    public sealed class ModificationParLotHelperTests : IDisposable
    {
        /// <summary>A sheet cell holding a comment.</summary>
        public class Cellule : DispatchProxy
        {
            private string _commentaire;

            protected override object Invoke(MethodInfo methode, object[] args) => methode.Name switch
            {
                "get_Commentaire" => _commentaire,
                "set_Commentaire" => _commentaire = (string)args[0],
                "get_NomFeuille" => "Feuil1",
                "get_Adresse" => "B2",
                _ => throw new NotSupportedException(methode.Name),
            };
        }

        private readonly string _dossierShadowPrecedent = TelbeZaShadowGlobalHelper.DossierShadow;
        private readonly string _dossier = Path.Combine(Path.GetTempPath(), "builder-lot-" + Guid.NewGuid().ToString("N"));
        private readonly PersistanceReport _persistance = new PersistanceReport();

        public ModificationParLotHelperTests()
        {
            Directory.CreateDirectory(_dossier);
            TelbeZaShadowGlobalHelper.VersionShadow ??= new Version(1, 0, 0);
            TelbeZaShadowGlobalHelper.DossierShadow = _dossier;
        }

        public void Dispose()
        {
            TelbeZaShadowGlobalHelper.DossierShadow = _dossierShadowPrecedent;
            Directory.Delete(_dossier, true);
        }

        private static IMyRange NouvelleCellule(string commentaire)
        {
            var cellule = DispatchProxy.Create<IMyRange, Cellule>();
            cellule.Commentaire = commentaire;
            return cellule;
        }

        /// <summary>
        /// Edited in their saved group, or, when asked to load them, after a load that fails (their source "Achats" is
        /// on no server): the group is edited all the same.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LesReportsPointentLeNouveauDossierEtModele(bool chargerReports)
        {
            var manager = new ManagerProjetBuilder(EnumProduit.MyRecordCli, false);
            var serveur = new ServeurProjet(new ConfigurationServeur("serveur-ventes"));
            serveur.Sources.Add(new SourceProjetClient(EnumProduit.MyRecordCli, serveur, "Ventes"));
            manager.ServeursProjets.Add(serveur);
            var groupe = new GroupePersistantDico("Report");
            groupe.AjouterValeur("Achats", "Source");
            groupe.AjouterValeur("Achats 2024", "Dossier");
            groupe.AjouterValeur("M1", "IdModele");
            groupe.AjouterValeur("Modele 1", "NomModele");
            var report = NouvelleCellule(_persistance.GenererCommentaire(groupe));
            var texte = NouvelleCellule("une note\nsur deux lignes");

            ModificationParLotHelper.Execute(
                [new ItemModificationParLot(false, report, null, "Rapport", "", "Achats", "Achats 2024", "M1", "Modele 1"),
                 new ItemModificationParLot(false, texte, null, "Note", "", "", "", "", "")],
                manager, "serveur-ventes", "Ventes", "Ventes 2025", "M2", "Modele 2", chargerReports);

            var relu = _persistance.CreerGroupeDicoDepuisCommentaire(report.Commentaire).Retour.Item1;
            Assert.Equal(("serveur-ventes", "Ventes", "Ventes 2025", "M2", "Modele 2"),
                (relu.GetPropriete("NomServeur"), relu.GetPropriete("Source"), relu.GetPropriete("Dossier"), relu.GetPropriete("IdModele"), relu.GetPropriete("NomModele")));
            Assert.Equal("une note\nsur deux lignes", texte.Commentaire);
        }

        /// <summary>
        /// Loaded, a multi-report saved by its own save: the sub-report the item names takes the new project, the other
        /// keeps its own. (No model: a sub-report's model loads with its project, and a project's models load back only
        /// through MyDES, hidden; so the new project offers no folder or model either.)
        /// </summary>
        [Fact]
        public void LeSousReportNommeDUnMultiReportChargePointeLeNouveauProjet()
        {
            var manager = new ManagerProjetBuilder(EnumProduit.MyRecordCli, false);
            var achats = new ServeurProjet(new ConfigurationServeur("serveur-achats"));
            var ventes = new ServeurProjet(new ConfigurationServeur("serveur-ventes"));
            var projetAchats = new SourceProjetBuilder(EnumProduit.MyRecordCli, achats, "Achats");
            achats.Sources.Add(projetAchats);
            ventes.Sources.Add(new SourceProjetBuilder(EnumProduit.MyRecordCli, ventes, "Ventes"));
            manager.ServeursProjets.AddRange([achats, ventes]);
            var multi = FabriqueReportAndCo.Fabriquer<ReportBuilder>(manager, null);
            multi.IsMultiReport = true;
            foreach (var nom in new[] { "Ventes", "Stocks" })
            {
                var sousReport = FabriqueReportAndCo.Fabriquer<ReportBuilder>(manager, null);
                sousReport.AffecterSource(projetAchats);
                sousReport.Nom = nom;
                multi.SousReportList.Add(sousReport);
            }
            var cellule = NouvelleCellule(PersistanceReportHelper.CommentaireReport(new StructureTableau(), multi));

            ModificationParLotHelper.Execute([new ItemModificationParLot(true, cellule, "Stocks", "", "serveur-achats", "Achats", "", "", "")],
                manager, "serveur-ventes", "Ventes", "", "", "");

            var relu = _persistance.CreerGroupeDicoDepuisCommentaire(cellule.Commentaire).Retour.Item1;
            Assert.Equal([("serveur-achats", "Achats"), ("serveur-ventes", "Ventes")], new[] { "Report0", "Report1" }
                .Select(cle => relu.GetDonnee<GroupePersistantDico>(cle)).Select(g => (g.GetPropriete("NomServeur"), g.GetPropriete("Source"))));
        }
    }
}
