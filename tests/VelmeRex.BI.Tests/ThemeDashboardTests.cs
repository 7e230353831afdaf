using System.Linq;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe.Theme;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>
    /// The themes of a dashboard: the palette manager starts with the built-in palette, which the project theme takes;
    /// a dashboard's theme saves the identifier of its chosen palette and, once its owner has loaded the palettes,
    /// takes that palette again (without a choice, the project's); a saved palette of an unknown kind stops the palette manager's loading.
    /// </summary>
    public class ThemeDashboardTests
    {
        [Fact]
        public void LeThemeRetrouveSaPaletteApresChargement()
        {
            var manager = new PalettesManager();
            var marque = Palette.CreerAvecCouleursParDefaut("Marque");
            manager.AddPalette(marque);
            var projet = new ThemeProjet(manager);
            var theme = new ThemeDashboard(projet);
            theme.SetPaletteSelectionned(marque);
            var groupeManager = new GroupePersistantDico(manager.Cle);
            var groupeTheme = new GroupePersistantDico(theme.Cle);
            manager.Enregistrer(groupeManager, EnumEnregistrerArgs.Defaut);
            theme.Enregistrer(groupeTheme, EnumEnregistrerArgs.Defaut);

            var manager2 = new PalettesManager();
            Assert.True(manager2.Charger(groupeManager, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);
            var theme2 = new ThemeDashboard();
            Assert.True(theme2.Charger(groupeTheme, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);
            theme2.OwnerChargementFini(manager2, projet);

            Assert.Equal(marque.Identifiant, theme2.GetPaletteSelectionned().Identifiant);
            Assert.Equal(marque.GetCouleurs().Count(), theme2.GetCouleurs().Count());
            Assert.True(new ThemeDashboard(projet).GetPaletteSelectionned().IsPaletteTelbeZa);
        }

        [Fact]
        public void LesTendancesDuThemeSontCellesDeLaPaletteIntegree()
        {
            var tendancesV5 = PaletteTelbeZaV5.CouleursTendances.Select(c => c.ToArgb()).ToList();

            var tendances = new ThemeDashboard(new ThemeProjet(new PalettesManager())).GetCouleursTendances().Select(c => c.Couleur.ToArgb());

            Assert.Equal([tendancesV5[0], tendancesV5[2], tendancesV5[1]], tendances);
        }

        [Fact]
        public void UnePaletteDUnGenreInconnuArreteLeChargement()
        {
            var groupe = new GroupePersistantDico("PalettesManager");
            groupe.AjouterGroupeList("Palettes").AjouterGroupe("PaletteInconnue");

            Assert.Throws<MyCore.FW.Classe.InterneException>(() => new PalettesManager().Charger(groupe, EnumEnregistrerArgs.Defaut, false));
        }
    }
}
