using System.Linq;

using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;

using Xunit;

public class RechercheUtilisateurBaseVMTests
{
    [Fact]
    public void A_search_among_the_project_members_returns_only_those_whose_login_or_name_matches()
    {
        var projet = new Projet(EnumProduit.Data);
        projet.GestionUtilisateurs.Utilisateurs.Add(new Utilisateur(projet, projet.GestionUtilisateurs, "pleroy") { Prenom = "Paul", NomUtilisateur = "Leroy" });
        projet.GestionUtilisateurs.Utilisateurs.Add(new Utilisateur(projet, projet.GestionUtilisateurs, "jmartin") { Prenom = "Jean", NomUtilisateur = "Martin" });

        var trouves = RechercheUtilisateurBaseVM.RechercherUtilisateursByNomPrenomOuLogin(projet.GestionUtilisateurs, null!, "Le", EnumModeRechercheUtilisateur.UtilisateursProjet, false);

        Assert.Equal(new[] { "pleroy" }, trouves.Select(u => u.Login));
    }
}
