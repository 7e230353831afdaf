using System;
using System.IO;
using System.Linq;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Persistance;
using MyPersistance.FW.Persistance.Classe;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// Un projet enregistré par la persistance dossier (FilePersistenceService, que FabriquePersistanceMySystem choisit
    /// pour un stockage en dossier) puis relu depuis son dossier.
    /// </summary>
    public sealed class PersistanceDossierTests : IDisposable
    {
        private readonly string _dossier = Path.Combine(Path.GetTempPath(), "kernel-dossier-" + Guid.NewGuid().ToString("N"));
        private readonly Jeton _jeton = new Jeton("Ventes", "admin", EnumProduit.MyRecord);

        public PersistanceDossierTests() => Directory.CreateDirectory(_dossier);

        public void Dispose() => Directory.Delete(_dossier, true);

        private ServicePersistanceMySystemFichierBase Persistance() =>
            FabriquePersistanceMySystem.Fabriquer(new ConfigurationMySystemLocal(_dossier, EnumProduit.MyRecord) { StockageMySystem = EnumStockageMySystem.Dossier });

        private static ItemPersistantBinaire Modele(string titre)
        {
            var groupe = new GroupePersistantDico("Modele");
            groupe.AjouterValeur(titre, "Titre");
            groupe.AjouterGroupe("Droits").AjouterValeur("Lecture", "U1");
            return new ItemPersistantBinaire("M1", "CA", "Commercial", null, groupe.ToGroupePersistantBinaire());
        }

        [Fact]
        public void ProjetEnregistreDansSonDossierEstReluAvecSesValeurs()
        {
            var projet = new GroupePersistantDico("Projet");
            projet.AjouterValeur("Ventes", "Nom");
            var ecriture = Persistance();
            Assert.True(ecriture.EnregistrerProjectInf(projet.ToGroupePersistantBinaire(), EnumTypeStockageFichier.XML).IsOperationReussie);
            Assert.True(ecriture.EnregistrerModele(Modele("Chiffre d'affaires"), default, 0, EnumTypeStockageFichier.XML, _jeton, false).IsOperationReussie);

            var lecture = Persistance();
            var projetRelu = lecture.ChargerProjet(EnumProduit.MyRecord, true);
            var modele = lecture.ChargerModele("Commercial", "CA", 0);

            Assert.True(projetRelu.IsOperationReussie, projetRelu.MessageErreur);
            GroupePersistantDico gpProjet = projetRelu.Retour.ToGroupePersistantDico();
            Assert.Equal("Ventes", gpProjet.GetPropriete("Nom"));
            GroupePersistantDico dossier = ((GroupePersistantList)gpProjet["Items"]).OfType<GroupePersistantDico>().Single();
            Assert.Equal("Commercial", dossier.GetPropriete("Nom"));
            Assert.Equal("CA", ((GroupePersistantList)dossier["Items"]).OfType<GroupePersistantDico>().Single().GetPropriete("Nom"));
            Assert.True(modele.IsOperationReussie, modele.MessageErreur);
            GroupePersistantDico gpModele = modele.Retour.ToGroupePersistantDico();
            Assert.Equal("Chiffre d'affaires", gpModele.GetPropriete("Titre"));
            Assert.Equal("Lecture", ((GroupePersistantDico)gpModele["MetaDonnees"]).GetPropriete("U1"));
        }

        [Fact]
        public async System.Threading.Tasks.Task LancementEtlJournaliseEstReluDansLHistorique()
        {
            var persistance = Persistance();
            DateTime debut = new DateTime(2026, 12, 13, 9, 30, 0);
            var log = new LogETLCSV("Ventes", "Clients; \"export\"", "Base", "Ajout", 12, 0, 0, 0, 0, 5, debut, debut.AddMinutes(2), TimeSpan.FromMinutes(2),
                false, false, debut, "MyRecord", "L1", "Lanceur", "P1", "Programme", "S1", "Planification", debut, "1.0");

            Assert.True(persistance.EcrireLogETLCSV(log, false).IsOperationReussie);
            var historique = await persistance.GetHistoriqueLancementsFromLogAsync(EnumTypeLog.ETL, null);

            Assert.True(historique.IsOperationReussie, historique.MessageErreur);
            LogHistoriqueLancement lancement = Assert.Single(historique.Retour);
            Assert.Equal("Clients; \"export\"", lancement.NomObjet);
            Assert.Equal(EnumResultatLog.OK, lancement.Result);
            Assert.Equal("L1", lancement.LauncherId);
        }

        [Fact]
        public void ModeleAbsentNEstPasCharge()
        {
            Persistance().EnregistrerProjectInf(new GroupePersistantDico("Projet").ToGroupePersistantBinaire(), EnumTypeStockageFichier.XML);

            var modele = Persistance().ChargerModele("Commercial", "Inconnu", 0);

            Assert.False(modele.IsOperationReussie);
        }

        [Fact]
        public void DossierDeProjetSansFichierProjetNEstPasCharge()
        {
            var retour = Persistance().ChargerProjet(EnumProduit.MyRecord, false);

            Assert.False(retour.IsOperationReussie);
        }
    }
}
