using System.Drawing;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.MyEnum.Theme;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>A user palette: its colours and trend colours saved and read back, its equality by colours only.</summary>
    public class PaletteTests
    {
        [Fact]
        public void PaletteRelueAvecSesCouleursEtEgaleParSesCouleurs()
        {
            var palette = Palette.CreerAvecCouleursParDefaut("Marque");
            palette.AddCouleurs([new CouleurTheme(EnumTypeCouleur.Palette, 0, Color.FromArgb(87, 99, 169)), new CouleurTheme(EnumTypeCouleur.Palette, 1, Color.FromArgb(235, 183, 47))]);
            palette.TendancePositive.Couleur = Color.FromArgb(127, 189, 0);
            var groupe = new GroupePersistantDico(palette.Cle);
            palette.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);

            var relue = new Palette();
            Assert.True(relue.Charger(groupe, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);

            Assert.Equal((palette.Identifiant, "Marque"), (relue.Identifiant, relue.Nom));
            Assert.Equal([Color.FromArgb(87, 99, 169).ToArgb(), Color.FromArgb(235, 183, 47).ToArgb()], relue.GetCouleurs().Select(c => c.Couleur.ToArgb()));
            Assert.Equal(Color.FromArgb(127, 189, 0).ToArgb(), relue.TendancePositive.Couleur.ToArgb());
            Assert.True(relue.Equals(palette));

            // Another name, the same colours: equal; another trend colour: not.
            var autre = new Palette();
            autre.Copy(palette, new());
            autre.Nom = "Autre";
            Assert.True(autre.Equals(palette));
            autre.TendanceNegative.Couleur = Color.Black;
            Assert.False(autre.Equals(palette));
        }
    }
}
