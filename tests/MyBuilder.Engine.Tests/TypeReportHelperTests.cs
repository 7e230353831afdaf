using MyBuilder.Engine.MyEnum;
using Xunit;

namespace MyBuilder.Engine.Tests
{
    /// <summary>
    /// Un report du builder montré au centre de commande : sa présentation y devient celle du Center, et seuls certains
    /// types peuvent y devenir un sous-report.
    /// </summary>
    public class TypeReportHelperTests
    {
        [Theory]
        [InlineData(EnumTypeReport.TableauCroiseTcd, EnumTypeReport.TableauCroise, true)]
        [InlineData(EnumTypeReport.Jauge, EnumTypeReport.KPI, true)]
        [InlineData(EnumTypeReport.Cellule, EnumTypeReport.KPI, false)]
        [InlineData(EnumTypeReport.Invite, EnumTypeReport.Liste, false)]
        [InlineData(EnumTypeReport.Graphique, EnumTypeReport.Graphique, true)]
        public void LeTypeAuCenterEtLaCompatibiliteEnSousReport(EnumTypeReport type, EnumTypeReport typeCenter, bool isSousReport)
        {
            Assert.Equal(typeCenter, type.ToTypeReportCenter());
            Assert.Equal(isSousReport, type.IsCompatibleSousReportCenter());
        }
    }
}
