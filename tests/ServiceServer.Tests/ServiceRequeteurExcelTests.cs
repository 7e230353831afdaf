using ClosedXML.Excel;
using Microsoft.AspNetCore.Mvc.Testing;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RPC.Client.Converters;
using MyKernel.RPC.Client.Converters.Requeteurs;
using MyPersistance.FW.Persistance.Interface;
using TelbeZa.RPC;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The Excel query service (RequeteurExcel, 082) mapped by ServiceServer: a session reads a workbook made by the test,
/// its columns and then its rows through the cursor.
/// </summary>
public class ServiceRequeteurExcelTests
{
    private static RequeteurExcelService.RequeteurExcelServiceClient Client(WebApplicationFactory<Program> factory)
        => new(ServeurDeTest.CanalDeSession(factory));

    private static InitialiserRequeteExcelRequest Requete(string fichier)
    {
        var configuration = new ConfigurationFichier(EnumStructure.Excel, EnumAcces.Fichier);
        ((AccesLocal)configuration.AccesFichier).CheminFichier.StringToPath(fichier);
        var modele = new ModeleFichier("Ventes", null, configuration, EnumTypeModele.Excel, false);
        var gestionnaire = GestionnaireFichierSource.Creer(null, modele).Retour;
        // The model's extension licence flag (MyDES) and its ETL settings (StringCatalog keys) are written through hidden
        // strings and can't be read back: the group goes without them, as a model of no extension and no ETL.
        var gpModele = modele.Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance).ToGroupePersistantDico();
        gpModele.Remove("ExtensionManagerService");
        gpModele.Remove(string.Empty);
        var requete = new InitialiserRequeteExcelRequest
        {
            GpGestionnaireFichier = gestionnaire.Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance).ToProto(),
            GpModele = gpModele.ToGroupePersistantBinaire().ToProto(),
            GpIdentifiantConnexion = MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire.Empty.ToProto(),
        };
        requete.ChampsDestination.Add(new Champ("CLIENT", "Client", "Client", null, modele) { Type = EnumChamp.Texte }.Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance).ToProto());
        return requete;
    }

    private static string Classeur()
    {
        string fichier = Path.Combine(Directory.CreateTempSubdirectory("requeteur-excel-").FullName, "ventes.xlsx");
        using var classeur = new XLWorkbook();
        var feuille = classeur.AddWorksheet("Ventes");
        feuille.Cell(1, 1).Value = "Client";
        feuille.Cell(1, 2).Value = "Montant";
        feuille.Cell(2, 1).Value = "Durand";
        feuille.Cell(2, 2).Value = 120.5;
        feuille.Cell(3, 1).Value = "Martin";
        feuille.Cell(3, 2).Value = 80;
        classeur.SaveAs(fichier);
        return fichier;
    }

    [Fact]
    public void Une_session_lit_les_colonnes_puis_les_lignes_d_un_classeur_par_le_curseur()
    {
        using var factory = ServeurDeTest.Creer();
        var client = Client(factory);
        Assert.True(client.InitialiserSession(new Empty()).ToRetour().IsOperationReussie);

        var ouverture = client.InitialiserRequeteExcel(Requete(Classeur())).ToRetour();
        Assert.True(ouverture.IsOperationReussie, ouverture.MessageErreur + ouverture.DetailErreur);
        Assert.Equal(new[] { "Client", "Montant" }, client.Colonnes(new Empty()).ToRetourListeString().Retour);

        var clients = new List<object>();
        while (client.MoveNext(new Empty()).ToRetour().Retour)
        {
            clients.AddRange(client.Current(new Empty()).ToRetour().Retour.Select(e => e.Retour[0]));
        }
        Assert.Equal(new object[] { "Durand", "Martin" }, clients);
    }

    [Fact]
    public void Les_champs_sources_reviennent_sous_la_cle_que_le_client_lit()
    {
        using var factory = ServeurDeTest.Creer();
        var client = Client(factory);
        Assert.True(client.InitialiserSession(new Empty()).ToRetour().IsOperationReussie);
        Assert.True(client.InitialiserRequeteExcel(Requete(Classeur())).ToRetour().IsOperationReussie);

        var modele = new ModeleFichier("Ventes", null, new ConfigurationFichier(EnumStructure.Excel, EnumAcces.Fichier), EnumTypeModele.Excel, false);
        var table = modele.CreerTable(false, "Ventes", modele.Identifiant, true, "VENTES").Enregistrer(EnumEnregistrerArgs.CopieNormale);
        var retour = client.CreerChampsSource(new CreerChampsSourceRequest { GTable = table.ToProto() }).ToRetour();
        Assert.True(retour.IsOperationReussie, retour.MessageErreur);
        // RequeteurClientBase reads the source fields under Table.Champs.
        Assert.Equal(2, retour.Retour.ToGroupePersistantDico().GetGroupeListAndRemove(nameof(Table.Champs))?.Count);
    }

    [Fact]
    public void Un_classeur_absent_revient_en_erreur()
    {
        using var factory = ServeurDeTest.Creer();
        var client = Client(factory);
        client.InitialiserSession(new Empty());

        string absent = Path.Combine(Directory.CreateTempSubdirectory("requeteur-excel-").FullName, "absent.xlsx");
        Assert.False(client.InitialiserRequeteExcel(Requete(absent)).ToRetour().IsOperationReussie);
    }
}
