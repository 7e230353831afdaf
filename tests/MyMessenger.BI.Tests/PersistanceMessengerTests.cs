using System;
using System.Collections.Generic;
using System.IO;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Persistance.Interface;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.Persistance.Interface;
using MyMessenger.BI.Persistance.Classe;
using MyKernel.BI.Service.Persistance;
using Xunit;

namespace MyMessenger.BI.Tests
{
    /// <summary>
    /// Les réglages du Messenger d'un projet enregistrés par la persistance du Messenger (InterfacePersistanceMySystemClientLectureMessengerHelper)
    /// dans le dossier du projet (la persistance dossier), puis relus.
    /// </summary>
    public sealed class PersistanceMessengerTests : IDisposable
    {
        private readonly string _dossier = Path.Combine(Path.GetTempPath(), "messenger-persistance-" + Guid.NewGuid().ToString("N"));

        public PersistanceMessengerTests() => Directory.CreateDirectory(_dossier);

        public void Dispose() => Directory.Delete(_dossier, true);

        /// <summary>La persistance du Messenger d'un projet : son service de persistance et son jeton.</summary>
        private sealed class PersistanceMessenger : IPersistanceMySystemClientLectureMessenger
        {
            public PersistanceMessenger(IPersistanceMySystemSimple service) => ServicePersistanceMySystem = service;

            public IPersistanceMySystemSimple ServicePersistanceMySystem { get; }

            public Jeton Jeton { get; } = new Jeton("Ventes", "admin", EnumProduit.Data);
        }

        private PersistanceMessenger Persistance() => new PersistanceMessenger(FabriquePersistanceMySystem.Fabriquer(
            new ConfigurationMySystemLocal(_dossier, EnumProduit.Data) { StockageMySystem = EnumStockageMySystem.Dossier }));

        [Fact]
        public void ServeursFtpEnregistresSontRelus()
        {
            var messenger = new ProjetMessenger(new Projet(EnumProduit.Data));
            messenger.ServeursFTP.Add(new ServeurFTP("Dépôt") { Hote = "127.0.0.1", Port = 2121, Login = "diffusion" });

            Assert.True(Persistance().EnregistrerServeursFTP(messenger).IsOperationReussie);
            var relus = new List<ServeurFTP>();
            Assert.True(Persistance().ChargerServeursFTP(relus).IsOperationReussie);

            ServeurFTP serveur = Assert.Single(relus);
            Assert.Equal("Dépôt", serveur.Nom);
            Assert.Equal("127.0.0.1", serveur.Hote);
            Assert.Equal(2121, serveur.Port);
            Assert.Equal("diffusion", serveur.Login);
        }

        [Fact]
        public void SansServeurEnregistreAucunNEstRelu()
        {
            var relus = new List<ServeurFTP>();

            Assert.True(Persistance().ChargerServeursFTP(relus).IsOperationReussie);
            Assert.Empty(relus);
        }

        [Fact]
        public void SansDossierProjetLaLectureDesServeursFtpRenvoieLErreur()
        {
            var absent = new PersistanceMessenger(FabriquePersistanceMySystem.Fabriquer(
                new ConfigurationMySystemLocal(Path.Combine(_dossier, "supprimé"), EnumProduit.Data) { StockageMySystem = EnumStockageMySystem.Dossier }));
            var relus = new List<ServeurFTP>();

            Assert.False(absent.ChargerServeursFTP(relus).IsOperationReussie);
            Assert.Empty(relus);
        }

        [Fact]
        public void LeProjetOuvertDansLeMessengerLitSesDiffusionsEtSesServeursFtp()
        {
            var persistance = Persistance();
            var enregistre = new ProjetMessenger(new Projet(EnumProduit.Data));
            enregistre.ServeursFTP.Add(new ServeurFTP("Dépôt") { Hote = "127.0.0.1", Port = 2121 });
            Assert.True(persistance.EnregistrerServeursFTP(enregistre).IsOperationReussie);
            Assert.True(persistance.EnregistrerDiffusion(new DiffusionLocal("Ventes du mois", null), persistance.Jeton, 0).IsOperationReussie);

            var configuration = new ConfigurationMySystemLocal(_dossier, EnumProduit.Data) { StockageMySystem = EnumStockageMySystem.Dossier };
            var lecture = new PersistanceMySystemClientLectureMessenger(new ServicePersistanceCallBackBouchon(false), configuration, persistance.Jeton, true);
            var ouvert = new ProjetMessenger(new Projet(EnumProduit.Data));
            var retour = lecture.ChargerProjet(ouvert, null!);

            Assert.True(retour.IsOperationReussie, retour.MessageErreur);
            Assert.Equal("Ventes du mois", Assert.Single(ouvert.Diffusions).Nom);
            Assert.Equal("Dépôt", Assert.Single(ouvert.ServeursFTP).Nom);
        }
    }
}
