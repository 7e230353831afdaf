using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Securite.Enum;
using Xunit;

namespace MyKernel.BI.Tests
{
    public class GestionUtilisateursTests
    {
        private static (Projet projet, GestionUtilisateurs gestion, Utilisateur utilisateur) CreerProjetAvecUtilisateur(string login)
        {
            var projet = new Projet(EnumProduit.Data);
            var gestion = projet.GestionUtilisateurs;
            var utilisateur = new Utilisateur(projet, gestion, login);
            gestion.AjouterUtilisateurAGestionEtGroupeBase(utilisateur);
            return (projet, gestion, utilisateur);
        }

        [Fact]
        public void MembreDuGroupeAdminEstProprietaire()
        {
            var (projet, gestion, utilisateur) = CreerProjetAvecUtilisateur("jdupont");
            var groupeAdmin = new UtilisateurGroupe(projet, gestion, UtilisateurGroupe.NomDuGroupeAdmin);
            gestion.Groupes.Add(groupeAdmin);
            groupeAdmin.Add(utilisateur);

            Assert.True(gestion.IsUtilisateurAdmin(utilisateur));
            Assert.Same(groupeAdmin, gestion.GroupeAdmin);
            Assert.Equal(EnumDroit.Proprietaire, new Droit().GetDroitUtilisateur(gestion, utilisateur));
        }

        [Fact]
        public void HorsGroupeAdminLeDroitEstLAccesPublic()
        {
            var (_, gestion, utilisateur) = CreerProjetAvecUtilisateur("mmartin");

            Assert.False(gestion.IsUtilisateurAdmin(utilisateur));
            Assert.Equal(EnumDroit.Aucun, new Droit().GetDroitUtilisateur(gestion, utilisateur));
            Assert.Equal(EnumDroit.Lecture, new Droit { AccesPublic = EnumDroit.Lecture }.GetDroitUtilisateur(gestion, utilisateur));
        }

        [Fact]
        public void UtilisateurInconnuIntrouvable()
        {
            var (_, gestion, utilisateur) = CreerProjetAvecUtilisateur("jdupont");

            Assert.Same(utilisateur, gestion.GetUtilisateurByLogin("JDUPONT", false));
            Assert.Null(gestion.GetUtilisateurByLogin("jdupont", true));
            Assert.Null(gestion.GetUtilisateurByIdentifiant("inconnu"));
        }

        [Fact]
        public void DroitSurUnModeleVenantDesGroupes()
        {
            var (projet, gestion, utilisateur) = CreerProjetAvecUtilisateur("lbernard");
            var modele = new Modele("Ventes", projet, false);
            projet.Liste.Add(modele);
            var groupe = new UtilisateurGroupe(projet, gestion, "Commerciaux");
            gestion.Groupes.Add(groupe);
            groupe.Add(utilisateur);

            Assert.Equal(EnumAutorisation.Interdit, gestion.CanUtilisateurUtiliserModele(modele, utilisateur));

            groupe.Autorisations.Add(new Autorisation<Modele>(modele, EnumAutorisation.AutorisedConsommation));
            Assert.Equal(EnumAutorisation.AutorisedConsommation, gestion.CanUtilisateurUtiliserModele(modele, utilisateur));

            utilisateur.Autorisations.Add(new Autorisation<Modele>(modele, EnumAutorisation.Interdit));
            Assert.Equal(EnumAutorisation.Interdit, gestion.CanUtilisateurUtiliserModele(modele, utilisateur));
        }

        [Fact]
        public void UnUtilisateurCloneSaitSIlEstAdmin()
        {
            var (_, _, utilisateur) = CreerProjetAvecUtilisateur("jdupont");

            Assert.False(utilisateur.Cloner().IsUtilisateurAdmin);
        }

        [Fact]
        public void LesAttributsDUnUtilisateurCloneSontLesSiens()
        {
            var (_, _, utilisateur) = CreerProjetAvecUtilisateur("jdupont");
            var region = new MyKernel.BI.BI.Classe.Attribut("Region");
            utilisateur.Attributs[region] = [new ValeurAttribut("Nord")];

            var copie = utilisateur.Cloner();
            copie.Attributs[region].Add(new ValeurAttribut("Sud"));
            copie.Attributs[new MyKernel.BI.BI.Classe.Attribut("Pays")] = [new ValeurAttribut("France")];

            Assert.Single(utilisateur.Attributs);
            Assert.Single(utilisateur.Attributs[region]);
        }
    }
}
