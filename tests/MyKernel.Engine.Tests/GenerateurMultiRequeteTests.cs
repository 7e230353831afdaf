using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.Engine.Moteur;
using Xunit;

namespace MyKernel.Engine.Tests
{
    /// <summary>
    /// Les clefs partagées d'un enregistrement fusionné de deux requêtes : la valeur que l'une des requêtes porte est
    /// reportée dans la colonne de clef de l'autre.
    /// </summary>
    public sealed class GenerateurMultiRequeteTests
    {
        private static RequeteFusion Requete(int indexClient)
        {
            var requete = new RequeteFusion(2, 1);
            requete.AddTag(new TagChamp(7, EnumChamp.Texte, indexClient, null));
            return requete;
        }

        [Fact]
        public void LaClefPresenteDansUneRequeteRemplitCelleDeLAutre()
        {
            var requetes = new List<RequeteFusion> { Requete(0), Requete(1) };
            // Ventes (Client, Montant) puis stocks (Quantité, Client) : Martin n'est lu que par la seconde requête,
            // Dupont par les deux.
            var lignes = new[]
            {
                new Enregistrement(new object[] { null, null, 3, "Martin" }),
                new Enregistrement(new object[] { "Dupont", 120, 5, "Dupont" }),
                new Enregistrement(new object[] { null, null, null, null }),
            };

            List<Enregistrement> resultat = GenerateurListeEnregistrementMultiRequete.GenererMultiRequete(new List<IFormuleExecutionBI<Champ>>(), requetes, lignes).ToList();

            Assert.Equal(new object[] { "Martin", null, 3, "Martin" }, Enumerable.Range(0, 4).Select(i => resultat[0][i]));
            Assert.Equal("Dupont", resultat[1][0]);
            Assert.Null(resultat[2][0]);
        }
    }
}
