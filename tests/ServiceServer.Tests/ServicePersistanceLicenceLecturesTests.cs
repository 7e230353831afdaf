using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.RPC.Server;
using MyIdentity.Server.EntityFramework;
using MyIdentity.Server.ServicePersistanceLicence;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// What 056's licence client reads from the store through the server: the administration password, the OpenId and the users to release.
/// </summary>
public class ServicePersistanceLicenceLecturesTests
{
    [Fact]
    public void Le_client_relit_le_mot_de_passe_d_administration_l_openid_et_les_utilisateurs_d_une_licence()
    {
        using var factory = ServeurDeTest.Creer();
        var client = new ServicePersistanceLicenceGRPC(ServeurDeTest.Canal(factory));
        Assert.True(client.Ping().IsOperationReussie);
        var persistance = new PersistanceLicence();

        Assert.True(persistance.SetPasswordAdministrationServeur("MDP-CRYPTE").IsOperationReussie);
        var mdp = client.GetPasswordAdministrationServeur();
        Assert.True(mdp.IsOperationReussie, mdp.MessageErreur);
        Assert.Equal("MDP-CRYPTE", mdp.Retour);

        // No account signs in through Entra ID: the empty OpenId, not an error.
        var openId = client.GetOpenId();
        Assert.True(openId.IsOperationReussie, openId.MessageErreur);
        Assert.Equal((string.Empty, string.Empty), (openId.Retour.TenantId, openId.Retour.ClientId));

        using var contexte = new SerialContext();
        var compte = new CompteEF { CleLicence = "CLE-R", NomCompte = "Societe R", Edition = EnumEditionProduit.BusinessEvolution, Login = "societe.r" };
        contexte.Comptes.Add(compte);
        contexte.SaveChanges();
        try
        {
            var idUser = persistance.AjouterUtilisateur(new UserDTO(compte.Id, "Martin", "Paul", "paul@r.fr", "pmartin", "MDP-P", false, false, null, true, [])).Retour!.Id;
            var categorie = new CategoryEF { IdCompte = compte.Id, TypeLicence = EnumLicence.Viewer, CleEditeurInside = "", NomEditeurInside = "" };
            contexte.Categories.Add(categorie);
            contexte.Licences.Add(new LicenceEF { IdUser = idUser, IdLicence = "L-1", DateActivation = DateTime.Today, Category = categorie });
            contexte.SaveChanges();

            // The licence type travels as the client sends it: the viewer's user (a local one, with no Sid), and none for a manager licence.
            var viewers = client.GetUsersToReleaseByAccountLicenseType(compte.Id, EnumLicence.Viewer);
            Assert.True(viewers.IsOperationReussie, viewers.MessageErreur);
            Assert.Equal(idUser, Assert.Single(viewers.Retour!).Id);
            Assert.Empty(client.GetUsersToReleaseByAccountLicenseType(compte.Id, EnumLicence.Manager).Retour!);
        }
        finally
        {
            contexte.Comptes.Remove(compte);
            contexte.SaveChanges();
        }
    }
}
