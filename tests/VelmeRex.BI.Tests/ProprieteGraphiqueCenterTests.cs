using MyBuilder.Engine.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.MyEnum;
using VelmeRex.BI.MyEnum.Theme;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>The settings of a Center chart (ProprieteGraphiqueCenter) saved and read back; the target value only while it is shown.</summary>
    public class ProprieteGraphiqueCenterTests
    {
        private static ProprieteGraphiqueCenter Relire(ProprieteGraphiqueCenter propriete, out GroupePersistantDico groupe)
        {
            groupe = new GroupePersistantDico(propriete.Cle);
            propriete.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
            var relue = new ProprieteGraphiqueCenter();
            Assert.True(relue.Charger(groupe, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);
            return relue;
        }

        [Fact]
        public void GraphiqueReluAvecSaCibleEtSonTheme()
        {
            var propriete = new ProprieteGraphiqueCenter { TypeGraphique = EnumTypeGraphiqueCenter.Barre, IsAfficherCible = true, ValeurCible = 42.5, IsAfficherPoints = true };
            propriete.ThemeWaterfall.CouleurHausse = new CouleurNuancier(EnumTypeCouleur.Palette, 4, 50);
            propriete.ThemeGraphique.VariationPalette = EnumVariationPalette.Chaud;

            ProprieteGraphiqueCenter relue = Relire(propriete, out _);

            Assert.Equal((EnumTypeGraphiqueCenter.Barre, true, 42.5, true), (relue.TypeGraphique, relue.IsAfficherCible, relue.ValeurCible, relue.IsAfficherPoints));
            Assert.Equal(new CouleurNuancier(EnumTypeCouleur.Palette, 4, 50), relue.ThemeWaterfall.CouleurHausse);
            Assert.Equal(EnumVariationPalette.Chaud, relue.ThemeGraphique.VariationPalette);
        }

        [Fact]
        public void CibleMasqueeNonEnregistree()
        {
            var propriete = new ProprieteGraphiqueCenter { ValeurCible = 42.5 };

            ProprieteGraphiqueCenter relue = Relire(propriete, out GroupePersistantDico groupe);

            Assert.False(groupe.Contains("TargetValue"));
            Assert.Equal(0.0, relue.ValeurCible);
        }
    }
}
