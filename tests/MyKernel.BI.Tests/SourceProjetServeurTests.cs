using System;
using System.IO;
using MyCore.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Persistance;
using MyKernel.BI.Service.Persistance.Fabrique;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// Un projet ouvert par sa source serveur (SourceProjetServeur, sa persistance PersistanceProjetServeur sur la
    /// persistance dossier) : le projet du produit, construit par la fabrique que le programme renseigne, est chargé
    /// depuis son dossier.
    /// </summary>
    public sealed class SourceProjetServeurTests : IDisposable
    {
        private readonly string _dossier = Directory.CreateTempSubdirectory("kernel-source-").FullName;

        static SourceProjetServeurTests()
        {
            // Ce que le démarrage d'un programme renseigne.
            Fabrique<EnumProduit, Projet>.Add(EnumProduit.MyRecord, produit => new Projet(produit));
            FabriqueServicePersistanceMySystemCallBack.Initialiser(() => new ServicePersistanceCallBackBouchon(false));
            FabriquePersistanceMySystemClient.Add(EnumProduit.MyRecord, PersistanceMySystemClientLecture.InstancierLecture);
        }

        public void Dispose() => Directory.Delete(_dossier, true);

        private ConfigurationMySystemLocal Configuration() =>
            new ConfigurationMySystemLocal(_dossier, EnumProduit.MyRecord) { StockageMySystem = EnumStockageMySystem.Dossier };

        [Fact]
        public void LaSourceServeurChargeLeProjetDeSonDossier()
        {
            var projet = new Projet(EnumProduit.MyRecord) { Nom = "Ventes" };
            var groupe = new GroupePersistantDico(projet.Cle);
            projet.Enregistrer(groupe, EnumEnregistrerArgs.Enregistrable);
            Assert.True(FabriquePersistanceMySystem.Fabriquer(Configuration()).EnregistrerProjectInf(groupe.ToGroupePersistantBinaire(), EnumTypeStockageFichier.XML).IsOperationReussie);

            var source = new SourceProjetServeur(EnumProduit.MyRecord, Configuration(), "Ventes", new InfoCompte());
            var retour = source.PersistanceProjet.CreerProjet();

            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
            Assert.Equal("Ventes", source.GetProjet().Nom);
        }

        [Fact]
        public void UnProjetAbsentDuDossierNEstPasOuvert()
        {
            var source = new SourceProjetServeur(EnumProduit.MyRecord, Configuration(), "Inconnu", new InfoCompte());

            Assert.False(source.PersistanceProjet.CreerProjet().IsOperationReussie);
        }
    }
}
