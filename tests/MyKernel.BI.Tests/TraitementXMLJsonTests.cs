using MyKernel.BI.Moteur.Classe;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// Les lignes qu'un enregistrement JSON donne au lecteur XML/JSON (TraitementXMLJson).
    /// </summary>
    public sealed class TraitementXMLJsonTests
    {
        [Fact]
        public void UnTableauVideGardeLEnregistrementAvecUneValeurVide()
        {
            Assert.Equal(new[] { "Durand", "" }, Assert.Single(TraitementXMLJson.ReadJsonRecords(JToken.Parse("{\"client\":\"Durand\",\"commandes\":[]}"))));
            Assert.Equal(new[] { "", "Durand" }, Assert.Single(TraitementXMLJson.ReadJsonRecords(JToken.Parse("{\"commandes\":[],\"client\":\"Durand\"}"))));
        }
    }
}
