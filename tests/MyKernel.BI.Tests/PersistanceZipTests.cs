using System;
using System.IO;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Persistance;
using MyPersistance.FW.Persistance.Classe;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// Un projet exporté dans une archive zip (ServicePersistanceMySystemZip) puis relu depuis elle.
    /// </summary>
    public sealed class PersistanceZipTests : IDisposable
    {
        private readonly string _dossier = Path.Combine(Path.GetTempPath(), "kernel-zip-" + Guid.NewGuid().ToString("N"));
        private readonly string _archive;
        private readonly Jeton _jeton = new Jeton("Ventes", "admin", EnumProduit.MyRecord);

        public PersistanceZipTests()
        {
            Directory.CreateDirectory(_dossier);
            _archive = Path.Combine(_dossier, "Ventes.zip");
        }

        public void Dispose() => Directory.Delete(_dossier, true);

        private static ServicePersistanceMySystemZip Ouvrir(string archive, bool isLecture)
        {
            var zip = new ServicePersistanceMySystemZip(new ConfigurationMySystemLocal(EnumProduit.MyRecord));
            Assert.True(zip.InitialiserFichier(archive, isLecture).IsOperationReussie);
            return zip;
        }

        private static ItemPersistantBinaire Modele(string titre, params string[] droits)
        {
            var groupe = new GroupePersistantDico("Modele");
            groupe.AjouterValeur(titre, "Titre");
            groupe.AjouterValeur(12, "NombreColonnes");
            if (droits.Length > 0)
            {
                var gpDroits = groupe.AjouterGroupe("Droits");
                foreach (string droit in droits)
                {
                    gpDroits.AjouterValeur("Lecture", droit);
                }
            }

            return new ItemPersistantBinaire("M1", "CA", "Commercial", null, groupe.ToGroupePersistantBinaire());
        }

        [Fact]
        public void ProjetEnregistreDansLArchiveEstReluAvecSesValeurs()
        {
            var projet = new GroupePersistantDico("Projet");
            projet.AjouterValeur("Ventes", "Nom");
            var ftp = new GroupePersistantDico("FTP");
            ftp.AjouterValeur("127.0.0.1", "Hote");

            var zip = Ouvrir(_archive, false);
            var r0 = zip.EnregistrerProjectInf(projet.ToGroupePersistantBinaire(), EnumTypeStockageFichier.XML);
            Assert.True(r0.IsOperationReussie, r0.MessageErreur + r0.DetailErreur);
            Assert.True(zip.EnregistrerModele(Modele("Chiffre d'affaires", "U1"), default, 0, EnumTypeStockageFichier.XML, _jeton, false).IsOperationReussie);
            Assert.True(zip.EnregistrerServeursFTP(ftp.ToGroupePersistantBinaire()).IsOperationReussie);
            Assert.True(zip.FinaliserFichier().IsOperationReussie);

            var lecture = Ouvrir(_archive, true);
            var projetRelu = lecture.ChargerProjet(EnumProduit.MyRecord, false);
            var modele = lecture.ChargerModele(Path.Combine("Commercial", "CA"), "CA", 0);
            var ftpRelu = lecture.ChargerServeursFTP();
            lecture.FinaliserFichier();

            Assert.True(projetRelu.IsOperationReussie, projetRelu.MessageErreur);
            Assert.Equal("Ventes", projetRelu.Retour.ToGroupePersistantDico().GetPropriete("Nom"));
            Assert.True(modele.IsOperationReussie, modele.MessageErreur);
            GroupePersistantDico gpModele = modele.Retour.ToGroupePersistantDico();
            Assert.Equal("Chiffre d'affaires", gpModele.GetPropriete("Titre"));
            Assert.Equal("12", gpModele.GetPropriete("NombreColonnes"));
            Assert.Equal("Lecture", ((GroupePersistantDico)gpModele["Droits"]).GetPropriete("U1"));
            Assert.Equal("127.0.0.1", ftpRelu.Retour.ToGroupePersistantDico().GetPropriete("Hote"));
        }

        [Fact]
        public void ModeleEnregistreDeuxFoisGardeLeDernierEtSansDroitsNEnEcritPas()
        {
            var zip = Ouvrir(_archive, false);
            zip.EnregistrerModele(Modele("Premier", "U1"), default, 0, EnumTypeStockageFichier.Binaire, _jeton, false);
            zip.EnregistrerModele(Modele("Second"), default, 0, EnumTypeStockageFichier.Binaire, _jeton, false);
            zip.FinaliserFichier();

            var lecture = Ouvrir(_archive, true);
            GroupePersistantDico gpModele = lecture.ChargerModele(Path.Combine("Commercial", "CA"), "CA", 0).Retour.ToGroupePersistantDico();
            lecture.FinaliserFichier();

            Assert.Equal("Second", gpModele.GetPropriete("Titre"));
            // Les droits du premier enregistrement (son fichier de droits) restent dans l'archive : seul le fichier de
            // données est remplacé, un item sans droits n'en écrit pas.
            Assert.Equal("Lecture", ((GroupePersistantDico)gpModele["Droits"]).GetPropriete("U1"));
        }

        [Fact]
        public void TableauDeBordExporteEstReluAvecSesDroits()
        {
            var groupe = new GroupePersistantDico("Dashboard");
            groupe.AjouterValeur("Suivi des ventes", "Titre");
            groupe.AjouterGroupe("Droits").AjouterValeur("Lecture", "U1");

            var zip = Ouvrir(_archive, false);
            Assert.True(zip.EnregistrerDashboardLocal(new ItemPersistantBinaire("D1", "Suivi", "Direction", null, groupe.ToGroupePersistantBinaire())).IsOperationReussie);
            zip.FinaliserFichier();

            var lecture = Ouvrir(_archive, true);
            var tableau = lecture.ChargerDashboard("Suivi", "Direction", 0, "D1");
            var absent = lecture.ChargerDashboard("Inconnu", "Direction", 0, "D2");
            lecture.FinaliserFichier();

            Assert.True(tableau.IsOperationReussie, tableau.MessageErreur);
            GroupePersistantDico gpTableau = tableau.Retour.ToGroupePersistantDico();
            Assert.Equal("Suivi des ventes", gpTableau.GetPropriete("Titre"));
            Assert.Equal("Lecture", ((GroupePersistantDico)gpTableau["Droits"]).GetPropriete("U1"));
            Assert.False(absent.IsOperationReussie);
        }

        [Fact]
        public void TableDeCorrespondanceExporteeEstRelueEtUneAbsenteEstUneErreur()
        {
            var table = new GroupePersistantDico("Pays");
            table.AjouterValeur("France", "FR");

            var zip = Ouvrir(_archive, false);
            Assert.True(zip.EnregistrerTableCorrespondance(false, "Pays", table.ToGroupePersistantBinaire(), EnumTypeStockageFichier.XML, _jeton).IsOperationReussie);
            zip.FinaliserFichier();

            var lecture = Ouvrir(_archive, true);
            var relue = lecture.ChargerTableCorrespondance("Pays", null);
            var absente = lecture.ChargerTableCorrespondance("Devises", null);
            lecture.FinaliserFichier();

            Assert.True(relue.IsOperationReussie, relue.MessageErreur);
            Assert.Equal("France", relue.Retour.ToGroupePersistantDico().GetPropriete("FR"));
            Assert.False(absente.IsOperationReussie);
        }

        [Fact]
        public void UtilisateursEnregistresDeuxFoisDansLArchive()
        {
            var gestion = new Projet(EnumProduit.MyRecord).GestionUtilisateurs;
            var zip = Ouvrir(_archive, false);

            Assert.True(zip.EnregistrerUtilisateurs(gestion, _jeton, false, false).IsOperationReussie);
            Assert.True(zip.EnregistrerUtilisateurs(gestion, _jeton, false, false).IsOperationReussie);
            Assert.True(zip.FinaliserFichier().IsOperationReussie);
        }

        [Fact]
        public void ArchiveSansProjetNiPublicationRendUneErreur()
        {
            var zip = Ouvrir(_archive, false);
            zip.EnregistrerServeursFTP(new GroupePersistantDico("FTP").ToGroupePersistantBinaire());
            zip.FinaliserFichier();

            var lecture = Ouvrir(_archive, true);
            var projet = lecture.ChargerProjet(EnumProduit.MyRecord, true);
            var diffusion = lecture.ChargerDiffusion("Relance", "Clients");
            var modeleAbsent = lecture.ChargerModele("Commercial", "Inconnu", 0);
            lecture.FinaliserFichier();

            Assert.False(projet.IsOperationReussie);
            Assert.False(diffusion.IsOperationReussie);
            Assert.True(modeleAbsent.IsOperationReussie);
            Assert.True(modeleAbsent.Retour.IsEmpty());
        }
    }
}
