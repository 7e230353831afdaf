using ClosedXML.Excel;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyIdentity.Service.Helper;
using MyServer.Service;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// A diffusion's alert test and alert search through the project persistence's client (065): the workbooks are looked for
/// in the diffusion's folder of the project's Messenger data, never outside it. (The workbook engine that opens them is a
/// stand-in that opens none, so these stop before a workbook is read.)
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
            Assert.True(string.IsNullOrEmpty(retour.DetailErreur));
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    /// <summary>A workbook without reports, Ventes.xlsx, in the folder given from the project's Messenger data folder.</summary>
    private static void Classeur(string projet, string dossierRelatif)
    {
        var configuration = ServiceProjetsServeur.Singleton.Configurations.GetByNomProjet(projet);
        string dossier = Directory.CreateDirectory(Path.Combine(configuration.CheminDossierDonneeMessenger(), dossierRelatif)).FullName;
        using var classeur = new XLWorkbook();
        classeur.AddWorksheet("Ventes").Cell(2, 2).Value = 120.5;
        classeur.SaveAs(Path.Combine(dossier, "Ventes.xlsx"));
    }

    [Fact]
    public async Task La_recherche_des_alertes_refuse_un_classeur_hors_du_dossier_Messenger_du_projet()
    {
        using var factory = ServeurDeTest.Creer();
        string cle = PersistanceMySystemDashboardsTests.Ouvrir(factory, "ProjetAlertesHors", "alice");
        Classeur("ProjetAlertesHors", "..");
        try
        {
            IPersistanceMySystemSimple client = PersistanceMySystemDashboardsTests.Client(factory, cle);
            var retour = await client.RetrouverAlertesAsync("Relances", ["../../Ventes.xlsx"], new GroupePersistantDico("Identifiant").ToGroupePersistantBinaire());

            Assert.False(retour.IsOperationReussie);
            Assert.True(string.IsNullOrEmpty(retour.DetailErreur));
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }
}
