using System.Drawing;
using System.Text;
using MyBuilder.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.MyEnum;
using Xunit;

namespace MyBuilder.BI.Tests
{
    public class ProprieteGraphiqueTests
    {
        private static ProprieteGraphique Recharger(ProprieteGraphique graphique)
        {
            var groupe = new GroupePersistantDico(graphique.Cle);
            graphique.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
            string xml = ConvertisseurToXML.ToStringXML(groupe);

            var relu = (ProprieteGraphique)graphique.CreerInstance();
            var retour = relu.Charger(ConvertisseurFromXML.GroupeFromXML(new MemoryStream(Encoding.UTF8.GetBytes(xml)), null, false), EnumEnregistrerArgs.Defaut, false);
            Assert.True(retour.IsOperationReussie, retour.MessageErreur);
            return relu;
        }

        [Fact]
        public void Graphique_EnregistreEtRecharge_GardeSesSeriesEtLeurCouleur()
        {
            var graphique = (ProprieteGraphique)Activator.CreateInstance(typeof(ProprieteGraphique), nonPublic: true);
            graphique.TypeGraphe = EnumTypeGraphique.Courbe;
            graphique.TitreGraphe = "Ventes";
            graphique.SurchargeSerie.Add(new SurchargeSerie { Nom = "CA", Couleur = Color.FromArgb(255, 200, 10, 20), Type = EnumTypeGraphique.Histogramme, IsAxeSecondaire = true });

            var relu = Recharger(graphique);

            Assert.Equal(EnumTypeGraphique.Courbe, relu.TypeGraphe);
            Assert.Equal("Ventes", relu.TitreGraphe);
            var serie = Assert.Single(relu.SurchargeSerie);
            Assert.Equal("CA", serie.Nom);
            Assert.Equal(Color.FromArgb(255, 200, 10, 20).ToArgb(), serie.Couleur.Value.ToArgb());
            Assert.Equal(EnumTypeGraphique.Histogramme, serie.Type);
            Assert.True(serie.IsAxeSecondaire);
        }

        [Fact]
        public void Graphique3D_AvecUneSerieDeSonPropreType_RetombeEnBarresEtLesSeries3DSontEffacees()
        {
            var graphique = (ProprieteGraphique)Activator.CreateInstance(typeof(ProprieteGraphique), nonPublic: true);
            graphique.TypeGraphe = EnumTypeGraphique.Pie3D;
            graphique.SurchargeSerie.Add(new SurchargeSerie { Nom = "Relief", Type = EnumTypeGraphique.Camembert3D });
            graphique.SurchargeSerie.Add(new SurchargeSerie { Nom = "Courbe", Type = EnumTypeGraphique.Courbe });

            var relu = Recharger(graphique);

            Assert.Equal(EnumTypeGraphique.Bar, relu.TypeGraphe);
            Assert.Equal(new[] { EnumTypeGraphique.Bar, EnumTypeGraphique.Courbe }, relu.SurchargeSerie.Select(s => s.Type));
        }

        [Fact]
        public void Serie_CouleurEcriteAvecDesTirets_SeRelitCommeAvecDesPointsVirgules()
        {
            // An older form writes the colour "A-R-G-B"; the current one "A;R;G;B". Both load to the same colour.
            var groupe = new GroupePersistantDico("SerieOverload");
            groupe.AjouterValeur("CA", "Nom", string.Empty);
            groupe.AjouterValeur("255-200-10-20", "Couleur", string.Empty);

            var serie = new SurchargeSerie();
            Assert.True(serie.Charger(groupe, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);

            Assert.Equal(Color.FromArgb(255, 200, 10, 20).ToArgb(), serie.Couleur.Value.ToArgb());
        }
    }
}
