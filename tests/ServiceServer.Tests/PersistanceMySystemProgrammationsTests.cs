using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Helper;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Persistance;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The end of an extension's import announced, a served project's distribution folders saved, and its schedules saved, renamed and deleted, through the project persistence's client (065), each change announced to the project's other sessions.
/// </summary>
[Collection(nameof(FabriqueGrpcChannel))]
public class PersistanceMySystemProgrammationsTests
{
    [Fact]
    public async Task Une_programmation_enregistree_s_annonce_aux_autres_sessions_puis_se_renomme_et_se_supprime()
    {
        using var factory = ServeurDeTest.Creer();
        string cleAlice = PersistanceMySystemDashboardsTests.Ouvrir(factory, "ProjetProgrammations", "alice");
        string cleBob = PersistanceMySystemDashboardsTests.Ouvrir(factory, "ProjetProgrammations", "bob");
        using var fluxBob = new PersistanceMySystemService.PersistanceMySystemServiceClient(ServeurDeTest.CanalDeSession(factory, cleBob)).Abonner(new Empty());
        await Task.Delay(300);
        try
        {
            var jeton = new Jeton("ProjetProgrammations", "alice", EnumProduit.Data);
            var groupe = new GroupePersistantDico("Programmation").ToGroupePersistantBinaire();
            var alice = PersistanceMySystemDashboardsTests.Client(factory, cleAlice);

            var enregistre = alice.EnregistrerProgrammation("Nuit", "P1", groupe, EnumTypeStockageFichier.XML, true, jeton, 0);
            Assert.True(enregistre.IsOperationReussie, enregistre.MessageErreur + enregistre.DetailErreur);
            Assert.True(await fluxBob.ResponseStream.MoveNext(CancellationToken.None));
            Assert.Equal("Nuit", fluxBob.ResponseStream.Current.AjouterProgrammation.Nom);
            Assert.StartsWith("Nuit.", Assert.Single(alice.RecupererNomsProgrammations().Retour));

            Assert.True(alice.RenommerProgrammation("Nuit", "Matin", "P1").IsOperationReussie);
            Assert.StartsWith("Matin.", Assert.Single(alice.RecupererNomsProgrammations().Retour));

            Assert.True(alice.SupprimerProgrammation("Matin", "P1", jeton, 0).IsOperationReussie);
            Assert.True(await fluxBob.ResponseStream.MoveNext(CancellationToken.None));
            Assert.Equal("P1", fluxBob.ResponseStream.Current.SupprimerProgrammation.Identifiant);
            Assert.Empty(alice.RecupererNomsProgrammations().Retour);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public async Task Un_dossier_de_diffusion_enregistre_s_annonce_aux_autres_sessions()
    {
        using var factory = ServeurDeTest.Creer();
        string cleAlice = PersistanceMySystemDashboardsTests.Ouvrir(factory, "ProjetDossiersDiffusion", "alice");
        string cleBob = PersistanceMySystemDashboardsTests.Ouvrir(factory, "ProjetDossiersDiffusion", "bob");
        using var fluxBob = new PersistanceMySystemService.PersistanceMySystemServiceClient(ServeurDeTest.CanalDeSession(factory, cleBob)).Abonner(new Empty());
        await Task.Delay(300);
        try
        {
            var enregistre = PersistanceMySystemDashboardsTests.Client(factory, cleAlice).EnregistrerDossierDiffusion("Mensuels", string.Empty, new GroupePersistantDico("Dossier").ToGroupePersistantBinaire());

            Assert.True(enregistre.IsOperationReussie, enregistre.MessageErreur + enregistre.DetailErreur);
            Assert.True(await fluxBob.ResponseStream.MoveNext(CancellationToken.None));
            Assert.Equal("Mensuels", fluxBob.ResponseStream.Current.EnregistrerItem.IdItem);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public async Task La_fin_d_import_d_une_extension_s_annonce_aux_autres_sessions_du_projet()
    {
        using var factory = ServeurDeTest.Creer();
        string cleAlice = PersistanceMySystemDashboardsTests.Ouvrir(factory, "ProjetExtensionImportee", "alice");
        string cleBob = PersistanceMySystemDashboardsTests.Ouvrir(factory, "ProjetExtensionImportee", "bob");
        using var fluxBob = new PersistanceMySystemService.PersistanceMySystemServiceClient(ServeurDeTest.CanalDeSession(factory, cleBob)).Abonner(new Empty());
        await Task.Delay(300);
        try
        {
            var jeton = new Jeton("ProjetExtensionImportee", "alice", EnumProduit.Data);
            Assert.True(PersistanceMySystemDashboardsTests.Client(factory, cleAlice).DeclarerFinImportExtension("ProjetExtensionImportee", jeton).IsOperationReussie);

            Assert.True(await fluxBob.ResponseStream.MoveNext(CancellationToken.None));
            Assert.Equal(EnumProjetOrigineModificationProto.ImportExtension, fluxBob.ResponseStream.Current.ProjetModified.OrigineModification);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }
}
