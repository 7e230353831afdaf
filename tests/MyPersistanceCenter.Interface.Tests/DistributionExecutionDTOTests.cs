using System;
using System.IO;
using System.Runtime.Serialization;
using MyCore.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyPersistanceCenter.Interface.Classes.DTO;
using Xunit;

namespace MyPersistanceCenter.Interface.Tests
{
    public sealed class DistributionExecutionDTOTests
    {
        [Fact]
        public void Une_diffusion_enregistree_se_recharge_a_l_identique()
        {
            var diffusion = new DistributionExecutionDTO("D1", "Ventes", "Mensuel", "Center/Ventes", true) { IsFavori = true };
            diffusion.Createurs.Add("alice");
            diffusion.FileExecutionsDTO.Add(new FileExecutionDTO(true, "ventes.xlsx", "3", "Mars", new DateTime(2026, 3, 31), 7, "alice"));
            var groupe = new GroupePersistantDico("DistributionExecution");

            diffusion.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
            var relue = new DistributionExecutionDTO();
            var retour = relue.Charger(groupe, EnumEnregistrerArgs.Defaut, false);

            Assert.True(retour.IsOperationReussie);
            Assert.Equal(("D1", "Ventes", "Mensuel", "Center/Ventes", true, true),
                (relue.Id, relue.Nom, relue.Description, relue.PathCenter, relue.IsPublic, relue.IsFavori));
            Assert.Equal(new[] { "alice" }, relue.Createurs);
            var fichier = Assert.Single(relue.FileExecutionsDTO);
            Assert.Equal(("ventes.xlsx", "3", 7), (fichier.Nom, fichier.Version, fichier.ExecutionId));
        }

        [Fact]
        public void Copier_depuis_un_autre_type_leve_une_erreur()
        {
            var diffusion = new DistributionExecutionDTO();

            Assert.Throws<InterneException>(() => diffusion.Copy(new DownloadDTO(), default));
        }

        [Fact]
        public void Une_diffusion_recue_par_contrat_de_donnees_se_copie_sans_auteurs()
        {
            var serialiseur = new DataContractSerializer(typeof(DistributionExecutionDTO));
            using var flux = new MemoryStream();
            serialiseur.WriteObject(flux, new DistributionExecutionDTO("D1", "Ventes", "Mensuel", "Center/Ventes", true));
            flux.Position = 0;
            var recue = (DistributionExecutionDTO)serialiseur.ReadObject(flux);
            var copie = new DistributionExecutionDTO();

            copie.Copy(recue, default);

            Assert.Equal(("D1", "Ventes"), (copie.Id, copie.Nom));
            Assert.Empty(copie.Createurs);
        }
    }
}
