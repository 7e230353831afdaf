using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using Xunit;

namespace MyBuilder.BI.Tests
{
    public class ReportExecutableBaseTests
    {
        [Fact]
        public void IsGroupeMultiReport_LeBooleenEnregistreDecide_SinonLaSeulePresenceDeLaCle()
        {
            var avecBooleenFaux = new GroupePersistantDico("Report");
            avecBooleenFaux.Add(new ProprietePersistante<bool>(ConstantePersistance.CLE_MULTI_REPORTS, false));
            var avecTexte = new GroupePersistantDico("Report");
            avecTexte.AjouterValeur("0", ConstantePersistance.CLE_MULTI_REPORTS);

            Assert.False(ReportExecutableBase.IsGroupeMultiReport(avecBooleenFaux));
            Assert.True(ReportExecutableBase.IsGroupeMultiReport(avecTexte));
            Assert.False(ReportExecutableBase.IsGroupeMultiReport(new GroupePersistantDico("Report")));
        }
    }
}
