using System;
using System.IO;
using MyKernel.BI.BI.MyEnum;
using MyMessenger.BI.BI.Classe;
using Xunit;

namespace MyMessenger.BI.Tests
{
    public class FabriqueDiffusionTests
    {
        [Theory]
        [InlineData(EnumTypeDiffusion.ReseauLocal)]
        [InlineData(EnumTypeDiffusion.Email)]
        [InlineData(EnumTypeDiffusion.ServeurFTP)]
        [InlineData(EnumTypeDiffusion.Center)]
        [InlineData(EnumTypeDiffusion.Cloud)]
        [InlineData(EnumTypeDiffusion.CenterBE)]
        public void LaDiffusionCreeeEstDuTypeDemandeEtRangeeDansSonDossier(EnumTypeDiffusion type)
        {
            var racine = new DiffusionGroupe("Ventes", null);
            var dossier = new DiffusionGroupe("Mensuel", racine);

            DiffusionLocal diffusion = FabriqueDiffusion.Creer(type, "Rapport", dossier);

            Assert.Equal(type, diffusion.Type);
            Assert.Equal(Path.Combine("Ventes", "Mensuel", "Rapport"), diffusion.NomComplet);
            Assert.Equal("Ventes/Mensuel", dossier.Identifiant);
        }

        [Fact]
        public void UnTypeSansDiffusionEstRefuse()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => FabriqueDiffusion.Creer((EnumTypeDiffusion)99, "Rapport", null));
        }
    }
}
