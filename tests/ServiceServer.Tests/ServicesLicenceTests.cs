using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.RPC.Server;
using MyIdentity.Server.EntityFramework;
using MyIdentity.Server.ServicePersistanceLicence;
using MyIdentityProvider.Abstraction.Classe;
using MyKernel.RPC.Client;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The account and licence-user services (082) over the licence store that ServiceServer opens at its start.
/// </summary>
public class ServicesLicenceTests
{
    [Fact]
    public void Le_magasin_ouvert_au_demarrage_refuse_un_compte_a_cle_non_validee_et_ne_connait_aucun_utilisateur()
    {
        using var factory = ServeurDeTest.Creer();
        var canal = ServeurDeTest.Canal(factory);
        var comptes = new CompteService.CompteServiceClient(canal);

        // The store takes an account only once the licensing service has validated its key: none is reachable, so it is refused.
        var ajout = new PersistanceLicence().AjouterCompteAsync("CLE-NON-VALIDEE", "Societe A", EnumEditionProduit.BusinessEvolution, new ConfigurationIdentityProviderAucun(), false).Result;
        Assert.False(ajout.IsOperationReussie);

        // The account list comes back empty, not as an error.
        var liste = comptes.GetComptes(new Empty());
        Assert.Null(liste.Erreur);
        Assert.Empty(liste.Liste.InfoComptes);

        // A licence user that the store doesn't hold comes back through the reply's error case (065's client).
        var inconnu = new ServiceUtilisateurLicenceGRPC(canal).GetInformationUtilisateurFromLicence(4242);
        Assert.NotNull(inconnu);
        Assert.False(inconnu.IsOperationReussie);
        Assert.False(string.IsNullOrEmpty(inconnu.MessageErreur));
    }

    [Fact]
    public void La_liste_des_comptes_rend_les_comptes_du_magasin_par_leur_id_et_leur_nom()
    {
        using var factory = ServeurDeTest.Creer();
        var comptes = new CompteService.CompteServiceClient(ServeurDeTest.Canal(factory));

        // Behind the licence-key check: the account is written through the store's own context.
        using var contexte = new SerialContext();
        var compte = new CompteEF { CleLicence = "CLE-C", NomCompte = "Societe C", Edition = EnumEditionProduit.BusinessEvolution, Login = "societe.c" };
        contexte.Comptes.Add(compte);
        contexte.SaveChanges();
        try
        {
            var liste = comptes.GetComptes(new Empty());
            Assert.Null(liste.Erreur);
            var lu = Assert.Single(liste.Liste.InfoComptes.Select(c => c.ToObject()), c => c.Nom == "Societe C");
            Assert.Equal(compte.Id, lu.Id);
        }
        finally
        {
            contexte.Comptes.Remove(compte);
            contexte.SaveChanges();
        }
    }

    [Fact]
    public void Un_groupe_de_licences_pose_sur_un_utilisateur_par_le_client_se_relit_dans_le_magasin()
    {
        using var factory = ServeurDeTest.Creer();
        var client = new ServicePersistanceLicenceGRPC(ServeurDeTest.Canal(factory));
        Assert.True(client.Ping().IsOperationReussie);

        // Behind the licence-key check: the account is written through the store's own context, the user and group through its own code.
        using var contexte = new SerialContext();
        var compte = new CompteEF { CleLicence = "CLE-1", NomCompte = "Societe G", Edition = EnumEditionProduit.BusinessEvolution, Login = "societe.g" };
        contexte.Comptes.Add(compte);
        contexte.SaveChanges();
        try
        {
            var persistance = new PersistanceLicence();
            var idUser = persistance.AjouterUtilisateur(new UserDTO(compte.Id, "Dupont", "Jean", "jean@g.fr", "jdupont", null, false, false, null, true, [])).Retour!.Id;
            var idGroupe = persistance.AjouterGroupe("Ventes", "S-1-5-21-1", compte.Id).Retour;

            var pose = client.AjouterRetirerGroupeUtilisateur(idUser, idGroupe, true);
            Assert.True(pose.IsOperationReussie, pose.MessageErreur);
            Assert.Equal(idGroupe, Assert.Single(persistance.GetGroupsByUserId(idUser).Retour!).Id);
            var relu = Assert.Single(client.GetGroupsByUserId(idUser).Retour!);
            Assert.Equal((idGroupe, "Ventes"), (relu.Id, relu.Nom));

            // An unknown user: the store's error comes back through the reply, and nothing is linked.
            Assert.False(client.AjouterRetirerGroupeUtilisateur(4242, idGroupe, true).IsOperationReussie);
            var inconnu = client.GetGroupsByUserId(4242);
            Assert.False(inconnu.IsOperationReussie);
            Assert.False(string.IsNullOrEmpty(inconnu.MessageErreur));
        }
        finally
        {
            contexte.Comptes.Remove(compte);
            contexte.SaveChanges();
        }
    }

    [Fact]
    public void Sans_initialisation_la_serialisation_refuse_la_session_et_un_projet_inconnu_ne_se_rattache_pas()
    {
        using var factory = ServeurDeTest.Creer();
        var serialisation = new SerialisationService.SerialisationServiceClient(ServeurDeTest.CanalDeSession(factory));

        // A session that Initialiser didn't open gets the session error in the reply, not a failed call.
        var comptes = serialisation.GetComptes(new Empty());
        Assert.NotNull(comptes.Erreur);
        Assert.False(comptes.Erreur.IsOperationReussie);

        Assert.True(serialisation.Initialiser(new Empty()).IsOperationReussie);
        Assert.Null(serialisation.GetComptes(new Empty()).Erreur);

        // A project that the store doesn't hold is attached to no account: the store's error comes back in the reply.
        var rattachement = serialisation.SetIdCompteAProjet(new SetIdCompteAProjetRequest { IdCompte = 4242, NomProjet = "Inconnu" });
        Assert.NotNull(rattachement.Erreur);
    }
}
