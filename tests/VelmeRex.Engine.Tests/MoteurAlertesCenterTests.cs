using System.Drawing;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyTableur.FW.FW.MyEnum;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum.Theme;
using VelmeRex.Engine.Moteur;
using Xunit;

namespace VelmeRex.Engine.Tests
{
    /// <summary>The alerts of a dashboard field applied to its values (MoteurAlertesCenter): a value that meets an alert's rule carries its colours.</summary>
    // The report and alert factories are static registries filled by both classes: their tests don't run side by side.
    [Collection("Fabriques")]
    public class MoteurAlertesCenterTests
    {
        /// <summary>A theme of three trend colours (positive green, neutral gold, negative red) and two palette colours.</summary>
        private sealed class Theme : IThemeDashboard
        {
            public CouleurTheme CouleurBoutonAction { get; } = new(EnumTypeCouleur.Independante, 0, Color.Black);

            public IEnumerable<CouleurTheme> GetCouleurs() => [new(EnumTypeCouleur.Palette, 0, Color.Navy), new(EnumTypeCouleur.Palette, 1, Color.Orange)];

            public IEnumerable<CouleurTheme> GetCouleursTendances() => [new(EnumTypeCouleur.Tendance, 0, Color.Green), new(EnumTypeCouleur.Tendance, 1, Color.Gold), new(EnumTypeCouleur.Tendance, 2, Color.Red)];

            public IPalette GetPaletteSelectionned() => null!;
        }

        /// <summary>The second column of the records, with its alerts.</summary>
        private sealed class Champ(params IAlerteCenter[] alertes) : IChampAlerte
        {
            public int ID => 1;

            public IReadOnlyCollection<IAlerteCenter> Alertes => alertes;
        }

        private static AlerteCenter Alerte(EnumAlerteAvanced regle, string seuil1, string seuil2 = "")
        {
            AlerteCenter.InitialiseFabriqueCenter();
            var alerte = FabriqueAlerte.Fabriquer<AlerteCenter>(EnumCategorieTypeAlerte.AlerteReportCenter);
            alerte.TypeAlerteAvancee = regle;
            alerte.Detail1 = seuil1;
            alerte.Detail2 = seuil2;
            return alerte;
        }

        [Fact]
        public void ValeursColoreesParLaDerniereAlerteAtteinte()
        {
            // Above the zone "Seuil" (100): the default alert colours, the negative trend colour; between 150 and 250: the positive one.
            AlerteCenter superieure = Alerte(EnumAlerteAvanced.TypeGreater, "=Seuil");
            AlerteCenter entre = Alerte(EnumAlerteAvanced.TypeBetween, "150", "250");
            entre.CouleurTexte = new CouleurNuancier(EnumTypeCouleur.Tendance, 0);
            var valeurs = new RecuperateurValeurs();
            valeurs.AjouterZone("Seuil", ["100"]);

            List<Enregistrement> enregistrements = MoteurAlertesCenter.GererAlertes([new Champ(superieure, entre)],
                [new Enregistrement(["Nord", 120m]), new Enregistrement(["Sud", 80m]), new Enregistrement(["Est", 200m])], new Theme(), valeurs).ToList();

            var nord = Assert.IsType<ValeurAlerte>(enregistrements[0][1]);
            Assert.Equal((120m, Color.Red.ToArgb()), (nord.Valeur, nord.Foreground.ToArgb()));
            Assert.Equal(80m, enregistrements[1][1]);
            var est = Assert.IsType<ValeurAlerte>(enregistrements[2][1]);
            Assert.Equal((200m, Color.Green.ToArgb()), (est.Valeur, est.Foreground.ToArgb()));
        }

        [Fact]
        public void SeuilDUneZoneAbsenteNeDeclencheRien()
        {
            AlerteCenter superieure = Alerte(EnumAlerteAvanced.TypeGreater, "=Absente");

            Enregistrement enregistrement = Assert.Single(MoteurAlertesCenter.GererAlertes([new Champ(superieure)], [new Enregistrement(["Nord", 120m])], new Theme(), new RecuperateurValeurs()));

            Assert.Equal(120m, enregistrement[1]);
        }
    }
}
