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
    public sealed class ProcessusReportingTests
    {
        [Fact]
        public void LesReportsDuClasseurSontLesCommentairesNonMarquesParUnModeleEtLePremierDeChaqueDetail()
        {
            var excel = new Excel.Application();
            excel.Workbooks.Add();
            MethodesNatives.CLSIDFromProgID("Excel.Application", out var clsid);
            MethodesNatives.RegisterActiveObject(excel, ref clsid);
            TableurXL.Initialiser(false);
            using var connexion = FabriqueTableur.SeConnecter(EnumTableur.Excel, EnumFiger.NeRienFaire, false, false);
            Assert.True(connexion.IsOperationReussie, connexion.MessageErreur);
            var tableur = connexion.Retour;
            var feuille = tableur.GetFeuilleActive().Nom;

            var persistance = new MyBuilder.BI.Persistance.Classe.PersistanceReport();
            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(MyBuilder.BI.BI.MyEnum.EnumCategorieReport.ReportBuilder, null, null);
            string Commentaire(bool? detail)
            {
                var groupe = new GroupePersistantDico(report.Cle);
                if (detail.HasValue)
                {
                    groupe.AjouterValeur(true, "TagTypeReportModele");
                    groupe.AjouterValeur(detail.Value, "IsDetail");
                }
                return persistance.GenererCommentaire(groupe);
            }

            tableur.GetRange(feuille, "B2").Commentaire = persistance.Enregistrer(new StructureTableau(), report);
            tableur.GetRange(feuille, "D2").Commentaire = Commentaire(false);
            tableur.GetRange(feuille, "F2").Commentaire = Commentaire(true);
            tableur.GetRange(feuille, "H2").Commentaire = Commentaire(true);

            var retour = ProcessusReporting.GetReportsClasseur(tableur, r => RetourAvecErreurHelper.Create(true));

            Assert.True(retour.IsOperationReussie, retour.MessageErreur);
            Assert.Equal(new[] { "$B$2", "$F$2" }, retour.Retour.Select(r => r.AdresseAbsolue.Split('!').Last()).OrderBy(a => a));
        }
    }
}
