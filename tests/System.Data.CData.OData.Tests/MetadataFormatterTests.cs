using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The extra information of the metadata cache (MetadataFormatter): written as a JSON object of names and values and
// read back by the driver's JsonParser through ResultCollector's notices (BeginRow, AppendText, EndRow).
public class MetadataFormatterTests
{
    private sealed class DesInfos : IExtraInfo
    {
        public string GetExtraInfo(string infoName) => infoName == "Commentaire" ? "dit \"oui\"\nà tous" : "12";
        public string[] ListExtraInfoNames() => new[] { "Commentaire", "Taille" };
    }

    [Fact]
    public void LesInfosEcritesSeRelisentParNomEtValeur()
    {
        var formateur = new MetadataFormatter();
        string json = formateur.FormatExtraInfo(new DesInfos());
        Assert.Equal(new[] { "Commentaire", "dit \"oui\"\nà tous", "Taille", "12" }, formateur.ParseQuery(json));
    }
}
