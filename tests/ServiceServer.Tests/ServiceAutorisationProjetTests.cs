using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The Center's product rights on a served project (CenterAutorisationProjet, 082): the project's administrators may
/// launch every product, another user only what the project's rights give, and an unknown login nothing.
/// </summary>
public class ServiceAutorisationProjetTests
{
    [Fact]
    public void Les_produits_du_Center_sont_ouverts_a_l_administrateur_du_projet_et_refuses_aux_autres()
    {
        using var factory = ServeurDeTest.Creer();
        const string nom = "ProjetAutorisations";
        var projet = ProjetParConsole.Ajouter(factory, nom);
        var gestion = projet.GestionUtilisateurs;
        var alice = new Utilisateur(projet, gestion, "alice");
        gestion.AjouterUtilisateurAGestionEtGroupeBase(alice);
        gestion.AjouterUtilisateurAGestionEtGroupeBase(new Utilisateur(projet, gestion, "bob"));
        var admins = new UtilisateurGroupe(projet, gestion, UtilisateurGroupe.NomDuGroupeAdmin);
        gestion.Groupes.Add(admins);
        admins.Add(alice);
        var client = new CenterAutorisationProjetService.CenterAutorisationProjetServiceClient(ServeurDeTest.Canal(factory));

        var pourAlice = client.GetAutorisationProduit(new GetAutorisationProduitRequest { ProjectID = nom, Login = "alice" }).Autorisations;
        var pourBob = client.GetAutorisationProduit(new GetAutorisationProduitRequest { ProjectID = nom, Login = "bob" }).Autorisations;

        Assert.NotEmpty(pourAlice);
        Assert.All(pourAlice, a => Assert.True(a.IsAutorise));
        Assert.Equal(pourAlice.Select(a => a.Produit), pourBob.Select(a => a.Produit));
        Assert.All(pourBob, a => Assert.False(a.IsAutorise));
        Assert.Empty(client.GetAutorisationProduit(new GetAutorisationProduitRequest { ProjectID = nom, Login = "eve" }).Autorisations);
    }
}
