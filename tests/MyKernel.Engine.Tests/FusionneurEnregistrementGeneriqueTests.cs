using System.Collections.Generic;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Moteur.Interface;
using MyKernel.Engine.Moteur;
using Xunit;

namespace MyKernel.Engine.Tests
{
    /// <summary>
    /// La comparaison de deux enregistrements de requêtes fusionnées sur leurs champs partagés (un enregistrement de la
    /// requête de gauche, un de celle de droite, comme MoteurFusion les compare).
    /// </summary>
    public sealed class FusionneurEnregistrementGeneriqueTests
    {
        private static RequeteFusion Requete(int taille, int nbTagsAttendus, int indexClient)
        {
            var requete = new RequeteFusion(taille, nbTagsAttendus);
            requete.AddTag(new TagChamp(7, EnumChamp.Texte, indexClient, null));
            return requete;
        }

        [Fact]
        public void EnregistrementsDeMemeClefSontFusionnesEtLesAutresOrdonnes()
        {
            var fusionneur = new FusionneurEnregistrementGenerique(new List<RequeteFusion> { Requete(2, 1, 0), Requete(2, 1, 1) }, false);
            var gauche = new Enregistrement(new object[] { "Dupont", 120 });

            int memeClient = fusionneur.Compare(gauche, new Enregistrement(new object[] { 3, "Dupont" }), 0, EnumFusionZalralin.GaucheEtDroite);
            int clientApres = fusionneur.Compare(gauche, new Enregistrement(new object[] { 3, "Martin" }), 0, EnumFusionZalralin.GaucheEtDroite);
            Enregistrement fusionne = fusionneur.Construire(gauche, new Enregistrement(new object[] { 3, "Dupont" }));

            Assert.Equal(0, memeClient);
            Assert.True(clientApres < 0);
            Assert.Equal(new object[] { "Dupont", 120, 3, "Dupont" }, new[] { fusionne[0], fusionne[1], fusionne[2], fusionne[3] });
        }

        [Fact]
        public void JonctionQuiNePeutPasFusionnerPlaceLEnregistrementDeGaucheDAbord()
        {
            // La requête de droite attend deux tags et n'en a reçu qu'un : la jonction ne fusionne pas.
            var fusionneur = new FusionneurEnregistrementGenerique(new List<RequeteFusion> { Requete(2, 1, 0), Requete(2, 2, 1) }, false);

            int comparaison = fusionneur.Compare(new Enregistrement(new object[] { "Dupont", 120 }), new Enregistrement(new object[] { 3, "Dupont" }), 0, EnumFusionZalralin.GaucheEtDroite);

            Assert.Equal(-1, comparaison);
        }

        [Fact]
        public void ChampsPartagesDansUnAutreOrdreSontComparesChampAChamp()
        {
            // Le client puis la ville à gauche, la ville puis le client à droite.
            var gauche = new RequeteFusion(2, 2);
            gauche.AddTag(new TagChamp(7, EnumChamp.Texte, 0, null));
            gauche.AddTag(new TagChamp(8, EnumChamp.Texte, 1, null));
            var droite = new RequeteFusion(2, 2);
            droite.AddTag(new TagChamp(8, EnumChamp.Texte, 0, null));
            droite.AddTag(new TagChamp(7, EnumChamp.Texte, 1, null));
            var fusionneur = new FusionneurEnregistrementGenerique(new List<RequeteFusion> { gauche, droite }, false);

            int comparaison = fusionneur.Compare(new Enregistrement(new object[] { "Dupont", "Paris" }), new Enregistrement(new object[] { "Paris", "Dupont" }), 0, EnumFusionZalralin.GaucheEtDroite);

            Assert.Equal(0, comparaison);
        }
    }
}
