using System;
using System.Collections.Generic;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Moteur.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.Engine.Moteur.Classe;
using MyTableur.FW.FW.Classe;
using Xunit;

namespace MyBuilder.Engine.Moteur.Tests
{
    public class RecuperateurValeursZoneInitialisationTests
    {
        private static FormuleExecutionValeursZone ChampAvecPodiumParLeBas(string valeurBasse)
        {
            var podium = new Podium(null) { IsParLeBas = true, ValeurBasse = valeurBasse };
            return new FormuleExecutionValeursZone(EnumCalcul.Aucun, EnumChamp.Decimal, EnumAgregation.Somme, "C1", null, null, EnumTri.Aucun, null, true, podium);
        }

        [Fact]
        public void UnSeuilNommantUneZoneDejaLue_NOuvrePasLeClasseur()
        {
            var recuperateur = new RecuperateurValeurs();
            recuperateur.AjouterZone("Seuil", new List<object> { 10m });
            Func<RetourAvecErreurDisposable<TableurBase>> classeur = () => throw new InvalidOperationException("classeur ouvert");

            var retour = recuperateur.RemplirRecuperateurValeursZonesReport(classeur, null, false, null, null, new[] { ChampAvecPodiumParLeBas("=Seuil") });

            Assert.True(retour.IsOperationReussie);
        }

        [Fact]
        public void UnSeuilNommantUneZoneNonLue_RenvoieLErreurDuClasseur()
        {
            var recuperateur = new RecuperateurValeurs();
            Func<RetourAvecErreurDisposable<TableurBase>> classeur = () => new RetourAvecErreurDisposable<TableurBase>(null, false, "classeur fermé");

            var retour = recuperateur.RemplirRecuperateurValeursZonesReport(classeur, null, false, null, null, new[] { ChampAvecPodiumParLeBas("=Seuil") });

            Assert.False(retour.IsOperationReussie);
            Assert.Equal("classeur fermé", retour.MessageErreur);
            Assert.False(recuperateur.HasZone("Seuil"));
        }
    }
}
