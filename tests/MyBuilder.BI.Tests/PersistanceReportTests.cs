using MyBuilder.BI.BI.Classe;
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
        public void LaStructureEcriteDansUnCommentaireSeRelitDepuisCeCommentaire()
        {
            var persistance = FabriquePersistanceReport.Fabriquer();

            string commentaire = persistance.GenererCommentaire(Structure());
            var retour = FabriqueReport.CreerStructureTableauFromCommentaire(commentaire);

            Assert.True(retour.IsOperationReussie, retour.MessageErreur);
            Assert.True(PersistanceReport.IsCommentaireTelbeZa(commentaire));
            var structure = retour.Retour;
            Assert.Equal(5, structure.NombreColonne);
            Assert.Equal(10, structure.NombreLigne);
            Assert.Equal("Ventes", structure.NomZone);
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
