using ClosedXML.Excel;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyIdentity.Service.Helper;
using MyServer.Service;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// A diffusion's alert test through the project persistence's client (065): the workbook is looked for in the diffusion's
/// folder of the project's Messenger data, and its selection must hold a report.
/// </summary>
[Collection(nameof(FabriqueGrpcChannel))]
public class PersistanceMySystemAlertesTests
{
    [Fact]
    public async Task Une_alerte_sur_un_classeur_absent_du_dossier_de_la_diffusion_est_refusee()
    {
        using var factory = ServeurDeTest.Creer();
        string cle = PersistanceMySystemDashboardsTests.Ouvrir(factory, "ProjetAlerteAbsente", "alice");
        try
        {
            var retour = await PersistanceMySystemDashboardsTests.Client(factory, cle)
                .TesterAlerteAsync("Relances", "Ventes.xlsx", "Ventes", "B2", new GroupePersistantDico("Identifiant").ToGroupePersistantBinaire());

            Assert.False(retour.IsOperationReussie);
            Assert.Equal(string.Format(MyTranslation.FW.Traduction.rs_FichierNexistePas, "Ventes.xlsx"), retour.MessageErreur);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public async Task Une_alerte_sur_une_selection_sans_report_est_refusee()
    {
        using var factory = ServeurDeTest.Creer();
        string cle = PersistanceMySystemDashboardsTests.Ouvrir(factory, "ProjetAlerteSansReport", "alice");
        var configuration = ServiceProjetsServeur.Singleton.Configurations.GetByNomProjet("ProjetAlerteSansReport");
        string dossier = Directory.CreateDirectory(Path.Combine(configuration.CheminDossierDonneeMessenger(), "Relances")).FullName;
        using (var classeur = new XLWorkbook())
        {
            classeur.AddWorksheet("Ventes").Cell(2, 2).Value = 120.5;
            classeur.SaveAs(Path.Combine(dossier, "Ventes.xlsx"));
        }
        try
        {
            var retour = await PersistanceMySystemDashboardsTests.Client(factory, cle)
                .TesterAlerteAsync("Relances", "Ventes.xlsx", "Ventes", "B2", new GroupePersistantDico("Identifiant").ToGroupePersistantBinaire());

            Assert.False(retour.IsOperationReussie);
            Assert.Equal(MyTranslation.FW.Traduction.rs_AucunReportDansSelection, retour.MessageErreur);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }
}
