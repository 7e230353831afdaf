using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// A malformed extra-information text (MetadataFormatter.ParseQuery): the driver's JsonParser tells ResultCollector of it
// (SetError), and ParseQuery raises it.
public class MetadataFormatterErrorTests
{
    [Fact]
    public void UnTexteMalFormeEstRefuse()
    {
        Exception erreur = Assert.Throws<Exception>(() => new MetadataFormatter().ParseQuery("{\"Taille\" \"12\"}"));

        Assert.StartsWith("Invalid JSON", erreur.Message);
    }
}
