using System.Linq;
using GalroVik.FW.Win;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Processus;
using MyExcel.FW.FW.Classe;
using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace MyBuilder.Engine.Moteur.Tests
{
    /// <summary>
    /// La première étape d'une exécution de classeur (ProcessusReporting) : les cellules de reports trouvées par leurs
    /// commentaires dans le classeur Excel ouvert.
    /// </summary>
    [Collection("Excel")]
    public sealed class ProcessusReportingTests
    {
        /// <summary>Le classeur ouvert dans l'Excel en cours, et le nom de sa feuille active.</summary>
        private static (TableurBase, string) Classeur()
        {
            var excel = new Excel.Application();
            excel.Workbooks.Add();
            MethodesNatives.CLSIDFromProgID("Excel.Application", out var clsid);
            MethodesNatives.RegisterActiveObject(excel, ref clsid);
            TableurXL.Initialiser(false);
            var connexion = FabriqueTableur.SeConnecter(EnumTableur.Excel, EnumFiger.NeRienFaire, false, false);
            Assert.True(connexion.IsOperationReussie, connexion.MessageErreur);
            return (connexion.Retour, connexion.Retour.GetFeuilleActive().Nom);
        }

        private static string CommentaireDeReport()
        {
            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(MyBuilder.BI.BI.MyEnum.EnumCategorieReport.ReportBuilder, null, null);
            return new MyBuilder.BI.Persistance.Classe.PersistanceReport().Enregistrer(new StructureTableau(), report);
        }

        [Fact]
        public void LesReportsDuClasseurSontLesCommentairesNonMarquesParUnModeleEtLePremierDeChaqueDetail()
        {
            var (tableur, feuille) = Classeur();
            var persistance = new MyBuilder.BI.Persistance.Classe.PersistanceReport();
            string Commentaire(bool? detail)
            {
                var groupe = new GroupePersistantDico("Report");
                if (detail.HasValue)
                {
                    groupe.AjouterValeur(true, "TagTypeReportModele");
                    groupe.AjouterValeur(detail.Value, "IsDetail");
                }
                return persistance.GenererCommentaire(groupe);
            }

            tableur.GetRange(feuille, "B2").Commentaire = CommentaireDeReport();
            tableur.GetRange(feuille, "D2").Commentaire = Commentaire(false);
            tableur.GetRange(feuille, "F2").Commentaire = Commentaire(true);
            tableur.GetRange(feuille, "H2").Commentaire = Commentaire(true);

            var retour = ProcessusReporting.GetReportsClasseur(tableur, r => RetourAvecErreurHelper.Create(true));

            Assert.True(retour.IsOperationReussie, retour.MessageErreur);
            Assert.Equal(new[] { "$B$2", "$F$2" }, retour.Retour.Select(r => r.AdresseAbsolue.Split('!').Last()).OrderBy(a => a));
        }

        /// <summary>Une cellule que la vérification refuse laisse son erreur ; les autres sont encore examinées.</summary>
        [Fact]
        public void UneCelluleEnErreurNArretePasLaRechercheDesAutres()
        {
            var (tableur, feuille) = Classeur();
            tableur.GetRange(feuille, "B2").Commentaire = CommentaireDeReport();
            tableur.GetRange(feuille, "B5").Commentaire = CommentaireDeReport();

            var retour = ProcessusReporting.GetReportsClasseur(tableur,
                r => r.AdresseAbsolue.EndsWith("$B$2") ? RetourAvecErreurHelper.CreateAvecErreur(false, "refus") : RetourAvecErreurHelper.Create(true));

            Assert.False(retour.IsOperationReussie);
            Assert.Equal("refus", Assert.Single(retour.Erreurs).MessageErreur);
            Assert.EndsWith("$B$5", Assert.Single(retour.Retour).AdresseAbsolue);
        }

        /// <summary>
        /// La mise à jour des reports (AppHelper.ChargerReportsAsync) garde chaque cellule dont le commentaire se lit
        /// comme la structure d'un report (GetCommentaireDonneesCache).
        /// </summary>
        [Fact]
        public void LaMiseAJourGardeLesCellulesDontLeCommentaireEstUnReport()
        {
            var (tableur, feuille) = Classeur();
            tableur.GetRange(feuille, "B2").Commentaire = CommentaireDeReport();
            tableur.GetRange(feuille, "D2").Commentaire = "note";

            var retour = ProcessusReporting.GetReportsClasseur(tableur, r => r.GetCommentaireDonneesCache());

            Assert.True(retour.IsOperationReussie, retour.MessageErreur);
            Assert.EndsWith("$B$2", Assert.Single(retour.Retour).AdresseAbsolue);
        }
    }
}
