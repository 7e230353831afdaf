using MyIdentity.BI.MyEnum;
using MyIdentity.Server.EntityFramework;
using MyIdentity.Server.ServicePersistanceLicence;
using TelbeZa.RPC;
using VelmeRex.RPC.Client;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// What the Center's API answers the Center's web server (082's CenterAPI): the projects of an account's user, the
/// server's external address while none is set, and a failure that carries no error code.
/// </summary>
public class CenterAPIReponsesTests
{
    [Fact]
    public void Les_projets_d_un_utilisateur_du_compte_se_listent_au_Center()
    {
        using var factory = ServeurDeTest.Creer();
        var canal = ServeurDeTest.CanalDeSession(factory);

        // Behind the licence-key check: the account and its user are written through the store's own context.
        using var contexte = new SerialContext();
        var compte = new CompteEF { CleLicence = "CLE-P", NomCompte = "Societe P", Edition = EnumEditionProduit.BusinessEvolution, Login = "societe.p" };
        contexte.Comptes.Add(compte);
        contexte.SaveChanges();
        var utilisateur = new UserEF { IdCompte = compte.Id, Login = "pmartin", IsActive = true };
        contexte.Users.Add(utilisateur);
        contexte.SaveChanges();
        try
        {
            ProjetParConsole.Ajouter(factory, "ProjetCompteCenter", compte.Id);

            var projets = new CenterAPIService.CenterAPIServiceClient(canal).GetProjects(new GetProjectsRequest { Login = "pmartin", IdCompte = compte.Id, IdUserLicence = utilisateur.Id });

            Assert.Null(projets.Erreur);
            Assert.Contains(projets.Valeur.Liste, p => p.EndsWith("~ProjetCompteCenter"));
        }
        finally
        {
            foreach (var projet in contexte.Projects.Where(p => p.IdCompte == compte.Id))
                projet.IdCompte = null;
            contexte.Users.Remove(utilisateur);
            contexte.Comptes.Remove(compte);
            contexte.SaveChanges();
        }
    }

    [Fact]
    public void Un_serveur_dont_l_adresse_externe_n_est_pas_definie_la_donne_vide_au_Center()
    {
        using var factory = ServeurDeTest.Creer();
        var client = new CenterAPIService.CenterAPIServiceClient(ServeurDeTest.CanalDeSession(factory));

        var reponse = client.GetConfigurationExterne(new Empty());

        Assert.Equal(ConfigurationExterneResponse.RetourOneofCase.Configuration, reponse.RetourCase);
        Assert.Equal(string.Empty, reponse.Configuration.Server);
        Assert.Equal(9089, reponse.Configuration.Port);
    }

    [Fact]
    public void Une_demande_qui_echoue_dans_le_service_sans_code_d_erreur_revient_dans_la_reponse_d_erreur()
    {
        using var factory = ServeurDeTest.Creer();
        var client = new CenterAPIService.CenterAPIServiceClient(ServeurDeTest.CanalDeSession(factory));

        // A computation asked without its dashboard's parameters fails inside the service, with no error code: the call
        // still ends normally and the reply carries the error.
        var reponse = client.GetCalcul(new GetCalculRequest());

        Assert.NotNull(reponse.Erreur);
        Assert.False(reponse.Erreur.Erreur.IsOperationReussie);
        Assert.Equal(string.Empty, reponse.Erreur.CodeErreur);
    }
}
