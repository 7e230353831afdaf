using MyKernel.BI.BI.MyEnum;
using VelmeRex.Engine.Result;
using Xunit;

namespace VelmeRex.Engine.Tests
{
    /// <summary>The result of a dashboard KPI tile: its main value and its two comparisons.</summary>
    public class ResultEngineKPITests
    {
        private static ResultValue Valeur(decimal valeur) => new ResultValue(valeur, EnumChamp.Decimal, "# ##0.00");

        [Fact]
        public void KpiPorteSaValeurEtSesDeuxComparaisons()
        {
            var secondaire = new ValeurEtTendanceKPI(Valeur(100m), Valeur(0.2m), Valeur(20m), Valeur(1.2m));
            var tertiaire = new ValeurEtTendanceKPI(Valeur(150m), Valeur(-0.2m), Valeur(-30m), Valeur(0.8m));

            var kpi = new ResultEngineKPI(Valeur(120m), secondaire, tertiaire, null, null, null, null, "Chiffre d'affaires");

            Assert.Equal(120m, kpi.ValeurPrincipale.Valeur);
            Assert.Equal("# ##0.00", kpi.ValeurPrincipale.Masque);
            Assert.Same(secondaire.Valeur, kpi.Comparaison1Valeur);
            Assert.Same(secondaire.TendanceVariation, kpi.Comparaison1Variation);
            Assert.Same(secondaire.TendanceEcart, kpi.Comparaison1Ecart);
            Assert.Same(secondaire.TendanceCompletion, kpi.Comparaison1Completion);
            Assert.Same(tertiaire.Valeur, kpi.Comparaison2Valeur);
            Assert.Same(tertiaire.TendanceVariation, kpi.Comparaison2Variation);
            Assert.Same(tertiaire.TendanceEcart, kpi.Comparaison2Ecart);
            Assert.Same(tertiaire.TendanceCompletion, kpi.Comparaison2Completion);
            Assert.Equal("Chiffre d'affaires", kpi.Titre);
        }

        [Fact]
        public void KpiSansComparaisonLaisseSesComparaisonsVides()
        {
            var kpi = new ResultEngineKPI(Valeur(120m), null, null, null, null, null, null, "Marge");

            Assert.NotNull(kpi.ValeurPrincipale);
            Assert.Null(kpi.Comparaison1Valeur);
            Assert.Null(kpi.Comparaison1Completion);
            Assert.Null(kpi.Comparaison2Valeur);
            Assert.Null(kpi.Comparaison2Ecart);
            Assert.Null(kpi.TendanceSymbole);
            Assert.Null(kpi.MiseEnFormePrincipale);
        }
    }
}
