using System;
using System.IO;
using GalroVik.FW.Authentification;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// Une connexion d'un projet enregistrée dans le dossier du projet par la persistance cliente (sur FilePersistenceService)
    /// puis relue avec le projet.
    /// </summary>
    public sealed class PersistanceConnexionDossierTests : IDisposable
    {
        private readonly string _dossier = Path.Combine(Path.GetTempPath(), "kernel-connexion-" + Guid.NewGuid().ToString("N"));

        public PersistanceConnexionDossierTests() => Directory.CreateDirectory(_dossier);

        public void Dispose() => Directory.Delete(_dossier, true);

        private PersistanceMySystemClientProgramation Persistance() => new PersistanceMySystemClientProgramation(null,
            new ConfigurationMySystemLocal(_dossier, EnumProduit.MyRecord) { StockageMySystem = EnumStockageMySystem.Dossier }, new Jeton("Ventes", "admin", EnumProduit.MyRecord), true);

        private void EnregistrerProjetEtConnexion()
        {
            var projet = new Projet(EnumProduit.MyRecord) { Nom = "Ventes" };
            var connexion = new ConnexionWebService("Api", projet) { TypeAuthentification = EnumTypeAuthentification.OAuth20, Login = "client" };
            connexion.URLToken.URL = "http://localhost/token";
            using var ecriture = Persistance();
            Assert.True(ecriture.EnregistrerProjectInf(projet).IsOperationReussie);
            Assert.True(ecriture.EnregistrerConnexion(connexion, EnumEnregistrerArgs.Enregistrable).IsOperationReussie);
        }

        [Fact]
        public void ProjetEtSaConnexionEnregistresDansLeDossierSontRelus()
        {
            EnregistrerProjetEtConnexion();

            var projet = new Projet(EnumProduit.MyRecord);
            using var lecture = Persistance();
            var retour = lecture.ChargerProjet(projet);

            Assert.True(retour.IsOperationReussie, retour.MessageErreur);
            Assert.Equal("Ventes", projet.Nom);
            var connexion = Assert.IsType<ConnexionWebService>(Assert.Single(projet.Liste));
            Assert.Equal("Api", connexion.Nom);
            Assert.Equal(EnumTypeAuthentification.OAuth20, connexion.TypeAuthentification);
            Assert.Equal("client", connexion.Login);
            Assert.Equal("http://localhost/token", connexion.URLToken.URL);
        }

        [Fact]
        public void FichierDeConnexionIllisibleEstUneErreur()
        {
            EnregistrerProjetEtConnexion();
            string fichier = Assert.Single(Directory.GetFiles(_dossier, "Api.inf", SearchOption.AllDirectories));
            File.WriteAllText(fichier, "<Connexion");

            using var lecture = Persistance();
            var retour = lecture.ChargerConnexion(new ConnexionWebService("Api", new Projet(EnumProduit.MyRecord)), false);

            Assert.False(retour.IsOperationReussie);
        }
    }
}
