using System;
using System.Collections.Generic;
using System.IO;
using MyData.BI.Classe;
using MyData.BI.Persistance.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.MyEnum;
using Xunit;

namespace MyData.BI.Tests
{
    /// <summary>
    /// La persistance cliente du produit Data (sur la persistance dossier de son projet) : ses programmes ETL et ses
    /// dossiers publiés, enregistrés puis relus.
    /// </summary>
    public sealed class PersistanceClientDataTests : IDisposable
    {
        private readonly string _dossier = Path.Combine(Path.GetTempPath(), "data-client-" + Guid.NewGuid().ToString("N"));

        public PersistanceClientDataTests() => Directory.CreateDirectory(_dossier);

        public void Dispose() => Directory.Delete(_dossier, true);

        private PersistanceMySystemClientLectureEcriture Persistance() =>
            PersistanceMySystemClientLectureEcriture.InstancierLectureEcriture(null,
                new ConfigurationMySystemLocal(_dossier, EnumProduit.Data) { StockageMySystem = EnumStockageMySystem.Dossier },
                new Jeton("Ventes", "admin", EnumProduit.Data), true);

        [Fact]
        public void ProgrammeEtlEnregistreNeGardeQueLesModelesEnvoyes()
        {
            var etl = new ProgrammeEtl("Chargement du soir");
            etl.ModelesACharger.AddRange(new[] { "CLIENTS", "COMMANDES" });
            etl.ModelesAEnlever.Add("ARCHIVES");
            var clients = new Modele("Clients", null, false);
            ((MyKernel.BI.BI.Interface.IIdentifiableModifiable)clients).SetIdentifiant("CLIENTS");

            using var persistance = Persistance();
            Assert.True(persistance.EnregistrerETL(etl, new List<ItemProjetBase> { clients }).IsOperationReussie);

            // Seuls les modèles envoyés restent à charger ou à enlever.
            Assert.Equal(new[] { "CLIENTS" }, etl.ModelesACharger);
            Assert.Empty(etl.ModelesAEnlever);

            var relus = new List<ProgrammeEtl>();
            var retour = persistance.ChargerETLs(relus);
            Assert.True(retour.IsOperationReussie, retour.MessageErreur);
            var relu = Assert.Single(relus);
            Assert.Equal(etl.Identifiant, relu.Identifiant);
            Assert.Equal(new[] { "CLIENTS" }, relu.ModelesACharger);
        }

        [Fact]
        public void ProgrammeEtlSupprimeNEstPlusRelu()
        {
            var etl = new ProgrammeEtl("Chargement du soir");
            using var persistance = Persistance();
            Assert.True(persistance.EnregistrerETL(etl, null).IsOperationReussie);
            var avant = new List<ProgrammeEtl>();
            Assert.True(persistance.ChargerETLs(avant).IsOperationReussie);
            Assert.Single(avant);

            Assert.True(persistance.SupprimerETL(etl).IsOperationReussie);

            var relus = new List<ProgrammeEtl>();
            Assert.True(persistance.ChargerETLs(relus).IsOperationReussie);
            Assert.Empty(relus);
        }

        private static ProjetData ProjetAvecModele(string identifiant)
        {
            var projet = new ProjetData(EnumProduit.Data);
            var modele = new Modele("Clients", projet, false);
            ((MyKernel.BI.BI.Interface.IIdentifiableModifiable)modele).SetIdentifiant(identifiant);
            projet.Liste.Add(modele);
            return projet;
        }

        [Fact]
        public void DossierPublieEnregistreEstImporteAvecSesModeles()
        {
            var projet = ProjetAvecModele("CLIENTS");
            var publication = new DossierPublied(projet, "Publication");
            publication.Modeles.Add(projet.GetModele("CLIENTS"));
            using var persistance = Persistance();
            Assert.True(persistance.EnregistrerModelManagement(new[] { publication }).IsOperationReussie);

            // Un autre chargement du projet : le dossier publié retrouve son modèle par son identifiant.
            var autre = ProjetAvecModele("CLIENTS");
            Assert.True(persistance.ImporterDossiersPublied(autre).IsOperationReussie);

            var importe = Assert.Single(autre.DossierPublies);
            Assert.Equal("Publication", importe.Nom);
            Assert.Same(autre.GetModele("CLIENTS"), Assert.Single(importe.Modeles));
        }
    }
}
