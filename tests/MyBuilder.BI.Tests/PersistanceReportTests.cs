using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyBuilder.BI.Persistance.Classe;
using MyBuilder.BI.Persistance.Fabrique;
using MyBuilder.BI.Persistance.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;
using Xunit;

namespace MyBuilder.BI.Tests
{
    /// <summary>
    /// The persistence of a report's table structure in a sheet comment (PersistanceReport, read by CommentaireReader).
    /// </summary>
    // The report factory is registered once per process: the classes that register it do not run in parallel.
    [Collection("FabriqueReport")]
    public class PersistanceReportTests
    {
        private static GroupePersistantDico Structure()
        {
            var groupe = new GroupePersistantDico("Structure");
            groupe.AjouterValeur(5, "NbColumn");
            groupe.AjouterValeur(10, "NbRow");
            groupe.AjouterValeur("Ventes", "reportTitle");
            return groupe;
        }

        [Fact]
        public void UnReportEtSaStructureEcritsDansLeCommentaireDUneFeuilleSeRelisent()
        {
            ReportBuilder.InitialiserFabrique();
            var manager = new ManagerProjetRemote(new List<Modele>(), null);
            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(manager, null);
            var structure = new StructureTableau { NombreColonne = 3, NombreLigne = 7 };

            string commentaire = PersistanceReportHelper.CommentaireReport(structure, report);
            var retour = FabriqueReport.CreerReportEtStructureTableauFromCommentaire(commentaire, manager, null);

            // The report's own properties are written by the generated persistence (not in the snapshot); the table
            // structure's are read back, and the report is built for the manager's category.
            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
            Assert.True(PersistanceReport.IsCommentaireTelbeZa(commentaire));
            Assert.IsType<ReportBuilder>(retour.Retour.Item2);
            Assert.Equal(3, retour.Retour.Item1.NombreColonne);
            Assert.Equal(7, retour.Retour.Item1.NombreLigne);
        }

        [Fact]
        public void UnCommentaireVideNEstPasUneErreurEtUnCommentaireEtrangerNeSeLitPas()
        {
            var vide = PersistanceReport.CreerGroupeDicoDepuisCommentaireStatic(string.Empty, false);
            Assert.True(vide.IsOperationReussie);
            Assert.Empty(vide.Retour.Item1);
            Assert.False(vide.Retour.Item2);

            var etranger = FabriqueReport.CreerStructureTableauFromCommentaire("Note de l'auteur\nà relire");
            Assert.False(etranger.IsOperationReussie);
            Assert.Null(etranger.Retour);
            Assert.Equal(Traduction.rs_LeProduitNePeutPasLireLeCommentaire, etranger.MessageErreur);
            Assert.False(PersistanceReport.IsCommentaireTelbeZa("Note de l'auteur\nà relire"));
        }

        [Fact]
        public void DeuxCommentairesSontIdentiquesQuandIlsDecriventLeMemeGroupe()
        {
            var persistance = FabriquePersistanceReport.Fabriquer();
            string commentaire = persistance.GenererCommentaire(Structure());
            var autre = Structure();
            autre.Remove("NbRow");
            autre.AjouterValeur(11, "NbRow");

            Assert.True(PersistanceReportHelper.IsCommentaireIdentique(commentaire, persistance.GenererCommentaire(Structure())));
            Assert.False(PersistanceReportHelper.IsCommentaireIdentique(commentaire, persistance.GenererCommentaire(autre)));
            // A comment that does not read is never identical, not even to itself.
            Assert.False(PersistanceReportHelper.IsCommentaireIdentique("Note\nx", "Note\nx"));
        }

        [Fact]
        public void LeLecteurDeCommentairesRegroupeLesAdressesEnErreurUneFoisChacune()
        {
            var lecteur = new CommentaireReader();
            Assert.True(lecteur.GetAggregatedError().IsOperationReussie);

            lecteur.AddError("$A$1");
            lecteur.AddError("$B$2");
            lecteur.AddError("$A$1");
            var erreur = lecteur.GetAggregatedError();

            Assert.False(erreur.IsOperationReussie);
            Assert.Equal("$A$1" + Environment.NewLine + "$B$2", erreur.DetailErreur);
        }
    }
}
