using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.Server.EntityFramework;
using MyIdentity.Server.ServicePersistanceLicence;
using Xunit;

namespace MyIdentity.Server.Tests;

/// <summary>The licence store (SerialContext and SQLiteLicenceHelper) on a database file of a temporary folder.</summary>
public class SQLiteLicenceHelperTests : IDisposable
{
    private readonly string _dossier = Directory.CreateTempSubdirectory("licences-").FullName;

    private string Chemin => Path.Combine(_dossier, "Licences.db");

    public SQLiteLicenceHelperTests() => SQLiteLicenceHelper.VerifierEtatBase(Chemin);

    public void Dispose()
    {
        SerialContext.GetInstance()?.Dispose();
        SqliteConnection.ClearAllPools();
        Directory.Delete(_dossier, true);
    }

    private static int AjouterCompte()
    {
        var contexte = SerialContext.GetInstance();
        var compte = new CompteEF { CleLicence = "CLE-1", NomCompte = "Societe A", Edition = EnumEditionProduit.BusinessEvolution, Login = "societe.a" };
        contexte.Comptes.Add(compte);
        contexte.SaveChanges();
        return compte.Id;
    }

    private static int AjouterUtilisateur(int idCompte, string login)
    {
        var retour = new PersistanceLicence().AjouterUtilisateur(new UserDTO(idCompte, "Dupont", "Jean", "jean@a.fr", login, null, false, false, null, true, []));
        Assert.True(retour.IsOperationReussie, retour.MessageErreur);
        return retour.Retour!.Id;
    }

    private static void AjouterSession(int idUser, string projet, bool isNomProjetVerifie)
    {
        var contexte = SerialContext.GetInstance();
        contexte.Sessions.Add(new SessionEF
        {
            IdUser = idUser,
            Machine = "PC-1",
            Session = "S-" + Guid.NewGuid(),
            SessionId = Guid.NewGuid().ToString(),
            KeyValue = Guid.NewGuid().ToString(),
            EtatSession = "Active",
            NomProjet = projet,
            NoUpdate = MyCryptoHelper.EncryptData(bool.FalseString),
            NoUpdateProject = MyCryptoHelper.EncryptData(bool.FalseString),
            CorrectNomProjet = MyCryptoHelper.EncryptData(isNomProjetVerifie.ToString()),
        });
        contexte.SaveChanges();
    }

    [Fact]
    public void LaBaseSeCreeVideParSesMigrations()
    {
        Assert.True(File.Exists(Chemin));
        Assert.Empty(SerialContext.GetInstance().Database.GetPendingMigrations());
        var comptes = SQLiteLicenceHelper.ListComptes();
        Assert.True(comptes.IsOperationReussie, comptes.MessageErreur);
        Assert.Empty(comptes.Retour!);
    }

    [Fact]
    public void UneBaseDansUnDossierAbsentSeCreeAvecSonDossier()
    {
        var chemin = Path.Combine(_dossier, "nouveau", "Licences.db");

        SQLiteLicenceHelper.VerifierEtatBase(chemin);

        Assert.True(File.Exists(chemin));
    }

    [Fact]
    public void UnCompteAvecUnUtilisateurEtSesGroupesDeLicencesSeRelit()
    {
        var idCompte = AjouterCompte();
        var idUser = AjouterUtilisateur(idCompte, "jdupont");
        var synchro = SQLiteLicenceHelper.SyncCategoryLicences(idCompte, [new CategorieDTO(EnumLicence.Manager, false, EnumInside.Inside, "ed1", "Editeur 1")]);
        Assert.True(synchro.IsOperationReussie, synchro.MessageErreur);
        var groupes = SQLiteLicenceHelper.LoadCompteWithRelations(idCompte).Retour!.GroupesEF;
        var production = groupes.Single(g => g.Categories.Any(c => c.TypeLicence == EnumLicence.Production && !c.IsRent));
        Assert.Equal("Societe_A_ED1", production.Name);
        Assert.True(SQLiteLicenceHelper.SetUserGroupLink(idUser, production.Id, true).IsOperationReussie);

        SerialContext.Initialize(string.Empty);

        var compte = SQLiteLicenceHelper.LoadCompteWithRelations(idCompte);
        Assert.True(compte.IsOperationReussie, compte.MessageErreur);
        Assert.Equal("Societe A", compte.Retour!.NomCompte);
        Assert.Equal(8, compte.Retour.GroupesEF.Count);
        Assert.Equal("jdupont", Assert.Single(compte.Retour.UsersEF).Login);
        Assert.Equal(idUser, new PersistanceLicence().GetUserByCompteLogin("Societe A", "jdupont").Retour!.Id);
        var groupeDuUser = Assert.Single(SQLiteLicenceHelper.GetUserGroups(idUser).Retour!);
        Assert.Equal(production.Id, groupeDuUser.Id);
        var categorie = Assert.Single(groupeDuUser.Categories);
        Assert.Equal(("ed1", EnumInside.Inside), (categorie.CleEditeurInside, categorie.Inside));
    }

    [Fact]
    public async Task UneSessionDeTropDUnUtilisateurEstRefusee()
    {
        var idUser = AjouterUtilisateur(AjouterCompte(), "jdupont");
        var persistance = new PersistanceLicence();
        Assert.True((await persistance.AjouterSessionLicenceAsync(idUser, "Ventes", "PC-2", "S-2", false)).Retour);

        AjouterSession(idUser, "Ventes", true);

        var retour = await persistance.AjouterSessionLicenceAsync(idUser, "Ventes", "PC-2", "S-2", false);
        Assert.True(retour.IsOperationReussie, retour.MessageErreur);
        Assert.False(retour.Retour);
        Assert.Equal(EnumEtatSession.ClotureNbSessionExceder, (await SQLiteLicenceHelper.ValidateLicenceAsync(idUser, "Ventes", "PC-2", "S-2", false)).Retour);
    }

    [Fact]
    public async Task UneSessionDontLeProjetNAPasEteVerifieRendLaLicenceInactive()
    {
        var idUser = AjouterUtilisateur(AjouterCompte(), "jdupont");
        AjouterSession(idUser, "Ventes", false);

        Assert.Equal(EnumEtatSession.Inactif, (await SQLiteLicenceHelper.ValidateLicenceAsync(idUser, "Ventes", "PC-2", "ouverture", true)).Retour);
    }

    [Fact]
    public void SansSonFichierLeMagasinRendSonErreur()
    {
        SerialContext.GetInstance().Dispose();
        SqliteConnection.ClearAllPools();
        File.Delete(Chemin);

        var retour = SQLiteLicenceHelper.ListComptes();

        Assert.False(retour.IsOperationReussie);
        Assert.Equal(MyTranslation.FW.Traduction.rs_BDDLicencesIntrouvable, retour.MessageErreur);
    }
}
