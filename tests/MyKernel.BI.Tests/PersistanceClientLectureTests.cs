using System;
using System.IO;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// Un projet lu par la persistance cliente (PersistanceMySystemClientLecture, sur la persistance dossier de son
    /// projet) : le projet enregistré dans son dossier est rechargé dans l'objet projet.
    /// </summary>
    public sealed class PersistanceClientLectureTests : IDisposable
    {
        private readonly string _dossier = Path.Combine(Path.GetTempPath(), "kernel-client-" + Guid.NewGuid().ToString("N"));

        public PersistanceClientLectureTests() => Directory.CreateDirectory(_dossier);

        public void Dispose() => Directory.Delete(_dossier, true);

        private ConfigurationMySystemLocal Configuration() =>
            new ConfigurationMySystemLocal(_dossier, EnumProduit.MyRecord) { StockageMySystem = EnumStockageMySystem.Dossier };

        [Fact]
        public void ProjetEnregistreDansSonDossierEstChargeDansLeProjet()
        {
            var projet = new Projet(EnumProduit.MyRecord) { Nom = "Ventes" };
            var groupe = new GroupePersistantDico(projet.Cle);
            projet.Enregistrer(groupe, EnumEnregistrerArgs.Enregistrable);
            Assert.True(FabriquePersistanceMySystem.Fabriquer(Configuration()).EnregistrerProjectInf(groupe.ToGroupePersistantBinaire(), EnumTypeStockageFichier.XML).IsOperationReussie);

            var relu = new Projet(EnumProduit.MyRecord);
            using var lecture = PersistanceMySystemClientLecture.InstancierLecture(null, Configuration(), new Jeton("Ventes", "admin", EnumProduit.MyRecord), true);
            var retour = lecture.ChargerProjet(relu, false);

            Assert.True(retour.IsOperationReussie, retour.MessageErreur);
            Assert.Equal("Ventes", relu.Nom);
        }

        [Fact]
        public void UneLectureInvalideeSeLibereSansErreur()
        {
            var lecture = PersistanceMySystemClientLecture.InstancierLecture(null, Configuration(), new Jeton("Ventes", "admin", EnumProduit.MyRecord), true);
            lecture.Invalidate();

            lecture.Dispose();
        }
    }
}
