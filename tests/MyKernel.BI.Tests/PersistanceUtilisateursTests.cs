using System;
using System.IO;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Helper;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Securite.Enum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// Les utilisateurs d'un projet (et leurs autorisations sur les modèles) enregistrés dans un fichier du projet
    /// puis rechargés.
    /// </summary>
    public sealed class PersistanceUtilisateursTests : IDisposable
    {
        private readonly string _dossier = Path.Combine(Path.GetTempPath(), "kernel-persistance-" + Guid.NewGuid().ToString("N"));

        public PersistanceUtilisateursTests() => Directory.CreateDirectory(_dossier);

        public void Dispose() => Directory.Delete(_dossier, true);

        private static (Projet projet, Modele modele, Utilisateur utilisateur) CreerProjet()
        {
            var projet = new Projet(EnumProduit.Data);
            var modele = new Modele("Ventes", projet, false);
            ((IGenerateurIdentifiant<Modele>)projet).GenererEtModifierId(modele, true, string.Empty);
            projet.Liste.Add(modele);
            var utilisateur = new Utilisateur(projet, projet.GestionUtilisateurs, "jdupont")
            {
                NomUtilisateur = "Dupont",
                Prenom = "Jean",
                Email = "jean.dupont@example.org",
                IsActif = false
            };
            utilisateur.Autorisations.Add(new Autorisation<Modele>(modele, EnumAutorisation.AutorisedConsommation));
            return (projet, modele, utilisateur);
        }

        private string EnregistrerDansFichier(Utilisateur utilisateur)
        {
            var groupe = new GroupePersistantDico(utilisateur.Cle);
            utilisateur.Enregistrer(groupe, EnumEnregistrerArgs.Complet);
            string chemin = Path.Combine(_dossier, "utilisateur.xml");
            File.WriteAllText(chemin, ConvertisseurToXML.ToXML(groupe));
            return chemin;
        }

        private static (Utilisateur utilisateur, bool isReussi) ChargerDepuisFichier(string chemin, Projet projet)
        {
            GroupePersistantDico groupe;
            using (FileStream flux = File.OpenRead(chemin))
                groupe = ConvertisseurFromXML.GroupeFromXML(flux, null, false);
            var utilisateur = new Utilisateur(projet, projet.GestionUtilisateurs);
            bool isReussi = utilisateur.Charger(groupe, EnumEnregistrerArgs.Complet, false).IsOperationReussie;
            return (utilisateur, isReussi);
        }

        [Fact]
        public void UtilisateurEtSonAutorisationSontRelusDuFichier()
        {
            var (projet, modele, utilisateur) = CreerProjet();

            var (relu, isReussi) = ChargerDepuisFichier(EnregistrerDansFichier(utilisateur), projet);

            Assert.True(isReussi);
            Assert.Equal(utilisateur.Identifiant, relu.Identifiant);
            Assert.Equal("jdupont", relu.Login);
            Assert.Equal("Dupont", relu.NomUtilisateur);
            Assert.Equal("Jean", relu.Prenom);
            Assert.Equal("jean.dupont@example.org", relu.Email);
            Assert.False(relu.IsActif);
            Assert.Equal(EnumAutorisation.AutorisedConsommation, relu.Autorisation(modele));
        }

        [Fact]
        public void AutorisationSurUnModeleDisparuEstAbandonneeAuChargement()
        {
            var (_, modele, utilisateur) = CreerProjet();
            string chemin = EnregistrerDansFichier(utilisateur);

            var projetSansLeModele = new Projet(EnumProduit.Data);
            var (relu, isReussi) = ChargerDepuisFichier(chemin, projetSansLeModele);

            Assert.True(isReussi);
            Assert.Equal("jdupont", relu.Login);
            Assert.Empty(relu.Autorisations);
            Assert.Equal(EnumAutorisation.Herited, relu.Autorisation(modele));
        }
    }
}
