using Microsoft.Data.Sqlite;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using MyIdentity.Server.EntityFramework;
using MyIdentity.Server.ServicePersistanceLicence;
using MyIdentityProvider.Server.Classe;
using MyIdentityProvider.Service.Fabrique;
using MyKernel.BI.Classe;
using Xunit;

namespace MyIdentity.Server.Tests;

/// <summary>Sign-in through Authentification on the licence store of a temporary folder.</summary>
public class AuthentificationTests : IDisposable
{
    private const string Compte = "Societe A";
    private const string Login = "jean.dupont";
    private readonly string _dossier = Directory.CreateTempSubdirectory("licences-").FullName;
    private readonly Authentification _authentification = new();

    public AuthentificationTests()
    {
        SQLiteLicenceHelper.VerifierEtatBase(Path.Combine(_dossier, "Licences.db"));
        FabriquePersistanceLicence.Initialiser(() => new PersistanceLicence());
        FabriqueServiceIdentityProvider.Initialiser((_, _, rechargement) => new ServiceIdentityProviderProxy(rechargement));
        Assert.True(_authentification.Initialiser().IsOperationReussie);

        var contexte = SerialContext.GetInstance();
        var compte = new CompteEF { CleLicence = "CLE-1", NomCompte = Compte, Edition = EnumEditionProduit.BusinessEvolution, Login = "societe.a" };
        contexte.Comptes.Add(compte);
        contexte.SaveChanges();
        var persistance = new PersistanceLicence();
        var ajout = persistance.AjouterUtilisateur(new UserDTO(compte.Id, "Dupont", "Jean", "jean@a.fr", Login, null, false, false, null, true, []));
        Assert.True(ajout.IsOperationReussie, ajout.MessageErreur);
        Assert.True(_authentification.ModifierMotDePasse(compte.Id, Login, "secret").IsOperationReussie);
    }

    public void Dispose()
    {
        SerialContext.GetInstance()?.Dispose();
        SqliteConnection.ClearAllPools();
        Directory.Delete(_dossier, true);
    }

    // MyDES hides its cipher (its calls give no value here), so a password can't be checked in this build.
    private Tuple<EnumErreurLicence, AuthUserDTO?> Authentifier(string compte, string login)
        => _authentification.Authentifier(compte, login, "mot-de-passe", false, new Jeton("Projet", EnumProduit.Creoview), true, false, false, false).Retour;

    [Fact]
    public void UnLoginOuUnCompteInconnuEstRefuse()
    {
        var loginInconnu = Authentifier(Compte, "inconnu");
        var compteInconnu = Authentifier("Societe B", Login);

        Assert.Equal(EnumErreurLicence.CompteIncorrect, loginInconnu.Item1);
        Assert.Null(loginInconnu.Item2);
        Assert.Equal(EnumErreurLicence.CompteIncorrect, compteInconnu.Item1);
    }
}
