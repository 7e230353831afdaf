using IxteTroExpressDS.FW.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyMessenger.BI.BI.Classe;
using MyMessenger.Engine.Processus;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using Xunit;

namespace MyMessenger.Engine.Tests;

/// <summary>
/// The server's expedition scans a diffused workbook of a served project (ScanneurClasseur through Expedition, as 082's
/// Expedition service calls it).
/// </summary>
public class ExpeditionAnalyseTests
{
    private static Task<MyException.FW.Classe.RetourAvecListErreur<ScanInfoClasseur>> Analyser(string dossier, GroupePersistantBinaire configuration, string source) =>
        new Expedition(null).LancerAnalyseContenuFichier(dossier, new FichierDiffused { Source = source }.Enregistrer(), "fr", false,
            configuration, new Jeton("Projet", EnumProduit.Messenger), default, true, CancellationToken.None);

    [Fact]
    public async Task Un_classeur_du_dossier_de_diffusion_est_ouvert_et_analyse()
    {
        string dossier = Directory.CreateTempSubdirectory().FullName;
        var configuration = new ConfigurationMySystemLocal(dossier, "Projet", EnumProduit.Server).Enregistrer(EnumEnregistrerArgs.Complet);
        TableurDEDS.Initialiser(true, EnumTableur.DevExpress_Spreadsheet);
        using (var classeur = FabriqueTableur.SeConnecter(EnumTableur.DevExpress_Spreadsheet, EnumFiger.NeRienFaire, false, false).Retour)
            classeur.EnregistrerSous(Path.Combine(dossier, "Ventes.xlsx"), EnumFormat.xlWorkbookDefault, null);

        var retour = await Analyser(dossier, configuration, "Ventes.xlsx");

        Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
        Assert.Equal(0, retour.Retour.NombreElementsObsoletes);
        Assert.Empty(retour.Retour.ModelesEtChampsUtilised);
        Assert.False(retour.Retour.HasInside);
    }

    [Fact]
    public async Task Un_classeur_absent_ou_un_projet_non_servi_font_echouer_l_analyse()
    {
        string dossier = Directory.CreateTempSubdirectory().FullName;
        var configuration = new ConfigurationMySystemLocal(dossier, "Projet", EnumProduit.Server).Enregistrer(EnumEnregistrerArgs.Complet);

        var absent = await Analyser(dossier, configuration, "Ventes.xlsx");
        var nonServi = await Analyser(dossier, default, "Ventes.xlsx");

        // The workbook is looked for in the diffusion folder (its message text is a hidden resource).
        Assert.False(absent.IsOperationReussie);
        Assert.DoesNotContain("project", absent.MessageErreur);
        Assert.False(nonServi.IsOperationReussie);
        Assert.Contains("no served project", nonServi.MessageErreur);
    }
}
