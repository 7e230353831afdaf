using System.Linq;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Securite.Classe;
using MyMessenger.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyMessenger.BI.Tests
{
    public class DiffusionDestinatairesTests
    {
        private static Utilisateur CreerUtilisateur(Projet projet, string login, int idLicence)
        {
            var utilisateur = new Utilisateur(projet, projet.GestionUtilisateurs, login) { IdUtilisateurLicence = idLicence };
            projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeBase(utilisateur);
            return utilisateur;
        }

        [Fact]
        public void DiffusionPrepareePourSesDestinataires()
        {
            var projet = new Projet(EnumProduit.Data);
            var direction = CreerUtilisateur(projet, "jdupont", 12);
            var commercial = CreerUtilisateur(projet, "mmartin", 13);
            var stagiaire = CreerUtilisateur(projet, "lbernard", -1);
            var groupe = new UtilisateurGroupe(projet, projet.GestionUtilisateurs, "Commerciaux");
            projet.GestionUtilisateurs.Groupes.Add(groupe);
            groupe.Add(commercial);
            groupe.Add(stagiaire);
            groupe.Add(direction);

            var diffusion = new DiffusionLocal("Ventes du mois", null);
            diffusion.AjouterDestinataire(new UtilisateurBaseHeritage(direction));
            diffusion.AjouterDestinataire(new UtilisateurBaseHeritage(groupe));

            // Le groupe est éclaté en ses utilisateurs ; seuls ceux qui ont une licence reçoivent, une fois chacun.
            Assert.Equal(new[] { direction, commercial }, diffusion.GetDestinataires().OrderBy(u => u.IdUtilisateurLicence));
            Assert.Equal(new[] { stagiaire }, diffusion.GetDestinatairesInactifs());
            Assert.Equal(new[] { groupe }, diffusion.GetDestinataireGroupes());
            var idLicence = Assert.IsType<IdDestinataireLicence>(Assert.Single(diffusion.IdDestinatairesUtilisateurs));
            Assert.Equal(12, idLicence.IdUserLicence);
            Assert.Equal(groupe.Identifiant, Assert.Single(diffusion.IdDestinatairesGroupes).IdGroupe);

            diffusion.RetirerDestinataire(new UtilisateurBaseHeritage(direction));
            Assert.Empty(diffusion.IdDestinatairesUtilisateurs);
        }

        [Fact]
        public void DiffusionSansFichierNEstPasValide()
        {
            var diffusion = new DiffusionLocal("Ventes du mois", null);

            Assert.False(diffusion.IsValide().IsOperationReussie);

            diffusion.ListeFichierDiffused.Add(new FichierDiffused());
            Assert.True(diffusion.IsValide().IsOperationReussie);
        }

        [Fact]
        public void DiffusionFTPSansServeurNEstPasValide()
        {
            var diffusion = (DiffusionFTP)FabriqueDiffusion.Creer(MyKernel.BI.BI.MyEnum.EnumTypeDiffusion.ServeurFTP, "Ventes du mois", null);
            diffusion.ListeFichierDiffused.Add(new FichierDiffused());

            // Le fichier est là, mais aucun serveur FTP n'est désigné : la diffusion est refusée.
            Assert.False(diffusion.IsValide().IsOperationReussie);
        }

        [Fact]
        public void DestinatairesEnregistresPuisRecharges()
        {
            var projet = new Projet(EnumProduit.Data);
            var diffusion = new DiffusionLocal("Ventes du mois", null) { IsDiffusionPublic = true };
            var groupe = new UtilisateurGroupe(projet, projet.GestionUtilisateurs, "Commerciaux");
            diffusion.AjouterDestinataire(new UtilisateurBaseHeritage(CreerUtilisateur(projet, "jdupont", 12)));
            diffusion.AjouterDestinataire(new UtilisateurBaseHeritage(CreerUtilisateur(projet, "ad", -1)));
            diffusion.AjouterDestinataire(new UtilisateurBaseHeritage(groupe));

            var dico = new GroupePersistantDico(diffusion.Cle);
            diffusion.Enregistrer(dico, EnumEnregistrerArgs.Defaut);
            var rechargee = (DiffusionLocal)diffusion.CreerInstance();
            Assert.True(rechargee.Charger(dico, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);

            Assert.Equal(diffusion.Identifiant, rechargee.Identifiant);
            Assert.True(rechargee.IsDiffusionPublic);
            Assert.Equal(12, Assert.IsType<IdDestinataireLicence>(rechargee.IdDestinatairesUtilisateurs[0]).IdUserLicence);
            Assert.IsType<IdDestinataireProjet>(rechargee.IdDestinatairesUtilisateurs[1]);
            Assert.Equal(groupe.Identifiant, Assert.Single(rechargee.IdDestinatairesGroupes).IdGroupe);
        }

        [Fact]
        public void LaCopieGardeLIdentifiantDeLExpediteurNonResolu()
        {
            // Un expéditeur connu par son seul identifiant (l'utilisateur n'est pas résolu).
            var diffusion = new DiffusionLocal("Ventes du mois", null) { IdExpediteur = new IdDestinataireProjet { Id = "u-12" } };

            var copie = diffusion.Cloner();

            Assert.Equal("u-12", Assert.IsType<IdDestinataireProjet>(copie.IdExpediteur).Id);
            Assert.Null(copie.IdCreateur);
        }

        [Fact]
        public void LeLienDriveEntreDoublesAccoladesEstRamenéAuLienSimple()
        {
            var diffusion = (DiffusionDrive)FabriqueDiffusion.Creer(MyKernel.BI.BI.MyEnum.EnumTypeDiffusion.Cloud, "Ventes du mois", null);
            diffusion.ListeFichierDiffused.Add(new FichierDiffused());
            diffusion.IdentifiantDrive = "drive-1";
            diffusion.Corps = "Voir {{VAR_DRIVE_LINK}}";

            Assert.True(diffusion.IsValide().IsOperationReussie);
            Assert.Equal("Voir {VAR_DRIVE_LINK}", diffusion.Corps);
        }

        [Fact]
        public void UnIdentifiantDeDestinataireSeResoutEnUtilisateurOuEnGroupeDuProjet()
        {
            var projet = new Projet(EnumProduit.Data);
            // Les utilisateurs du projet sont chargés : la résolution ne passe pas par la persistance.
            Assert.True(projet.GestionUtilisateurs.Charger(new GroupePersistantDico("Utilisateurs"), EnumEnregistrerArgs.Defaut, false).IsOperationReussie);
            var direction = CreerUtilisateur(projet, "jdupont", 12);
            var groupe = new UtilisateurGroupe(projet, projet.GestionUtilisateurs, "Commerciaux");
            projet.GestionUtilisateurs.Groupes.Add(groupe);

            Assert.Same(direction, DiffusionLocal.GetUtilisateurByIdDestinateireBase(new IdDestinataireProjet { Id = direction.Identifiant }, projet, null!));
            Assert.Same(groupe, DiffusionLocal.GetUtilisateurById(groupe.Identifiant, projet, null!));
            Assert.Null(DiffusionLocal.GetUtilisateurById("inconnu", null!, null!));
        }
    }
}
