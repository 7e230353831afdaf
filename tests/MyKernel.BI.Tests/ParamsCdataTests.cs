using MyKernel.BI.Helper.ParamsCDATA;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// La clé d'un paramètre CDATA retrouvée par l'une de ses valeurs possibles, sous le type de paramètre demandé.
    /// </summary>
    public sealed class ParamsCdataTests
    {
        [Fact]
        public void RechercherCleParamCdata_ValeurPossible_DonneSaCle()
        {
            Assert.Equal(EnumClesParamsCDATA.DataModel,
                ParamsCdataHelper.RechercherCleParamCdata(EnumTypeParamCDATA.ConnectionString, "relational"));
        }

        [Fact]
        public void RechercherCleParamCdata_ValeurDUnAutreType_DonneNull()
        {
            Assert.Null(ParamsCdataHelper.RechercherCleParamCdata(EnumTypeParamCDATA.OAuth, "relational"));
        }
    }
}
