using MyCore.FW.Classe;
using MyKernel.BI.Execution.Helper;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// Les contrôles de localisation (pays, régions, départements, communes) lisent des listes de référence embarquées.
    /// </summary>
    public class LocalisationHelperTests
    {
        [Fact]
        public void UneListeDeReferenceAbsenteLeveUneErreurQuiLaNommeEtLaRelitAuPremierAppelSuivant()
        {
            var erreur = Assert.Throws<InterneException>(() => LocalisationHelper.MondeExiste("France"));
            Assert.Contains("Localisation.Pays.xml", erreur.Message);

            Assert.Throws<InterneException>(() => LocalisationHelper.RegionExiste("Bretagne"));
            Assert.Throws<InterneException>(() => LocalisationHelper.MondeExiste("France"));
        }
    }
}
