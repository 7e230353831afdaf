using System;
using System.Collections.Generic;
using MyCore.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyPersistanceCenter.Interface;
using MyPersistanceCenter.Interface.Classes.DTO;
using MyException.FW.Classe;
using Xunit;

namespace MyPersistanceCenter.Interface.Tests
{
    /// <summary>
    /// La fabrique garde ses constructeurs en statique ; seule cette classe y touche (ses tests se suivent).
    /// </summary>
    public sealed class FabriquePersistanceCenterTests
    {
        [Fact]
        public void Fabriquer_choisit_le_constructeur_selon_la_configuration()
        {
            var distante = new PersistanceCenterDeTest();
            var locale = new PersistanceCenterDeTest();
            string nomRecu = null;
            FabriquePersistanceCenter.InitialiserClient((config, nom) => { nomRecu = nom; return distante; });
            FabriquePersistanceCenter.InitialiserServeur(config => locale);

            Assert.Same(distante, FabriquePersistanceCenter.Fabriquer(new ConfigurationServeur("127.0.0.1"), "Projet"));
            Assert.Equal("Projet", nomRecu);
            Assert.Same(locale, FabriquePersistanceCenter.Fabriquer(new ConfigurationMySystemLocal(EnumProduit.CyriTiaOne), "Projet"));
        }

        [Fact]
        public void Fabriquer_sans_constructeur_initialise_leve_une_erreur()
        {
            FabriquePersistanceCenter.InitialiserClient(null);

            Assert.Throws<InterneException>(() => FabriquePersistanceCenter.Fabriquer(new ConfigurationServeur(), "Projet"));
            Assert.Throws<ArgumentOutOfRangeException>(() => FabriquePersistanceCenter.Fabriquer(null, "Projet"));
        }

        private sealed class PersistanceCenterDeTest : IPersistanceCenter
        {
            public RetourAvecErreur VerifierEtatBase() => throw new NotSupportedException();
            public RetourAvecErreur SupprimerVersionCenter(string distributionId, bool isExecution, string version, Guid? executionGuid) => throw new NotSupportedException();
            public RetourAvecErreur EnregistrerDiffusionCenter(DistributionDTO distribution) => throw new NotSupportedException();
            public RetourAvecErreur<DistributionDTO> GetDiffusionCenterById(string distributionId) => throw new NotSupportedException();
            public RetourAvecErreur<List<VersionsHistoryCenterDTO>> GetHistoriqueVersionsCenter(string distributionId) => throw new NotSupportedException();
            public RetourAvecErreur<List<DistributionExecutionDTO>> GetDistributionsByUserLogin(string login, string idUserLicence) => throw new NotSupportedException();
            public RetourAvecErreur<DistributionFileDTO> GetFichierATelecharger(string distributionId, string login, int executionId) => throw new NotSupportedException();
            public RetourAvecErreur SupprimerDiffusionCenter(string distributionId) => throw new NotSupportedException();
            public RetourAvecErreur PasserDiffusionAsRead(string distributionId, string login) => throw new NotSupportedException();
            public RetourAvecErreur<string> GetCheminDistributionCenterBe() => throw new NotSupportedException();
            public IEnumerable<string> GetFavoris(string login, string licenceId) => throw new NotSupportedException();
            public void AjouterFavori(string elementId, string login, string licenceId) => throw new NotSupportedException();
            public void SupprimerFavori(string elementId, string login, string licenceId) => throw new NotSupportedException();
        }
    }
}
