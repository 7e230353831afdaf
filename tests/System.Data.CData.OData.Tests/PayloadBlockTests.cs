using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// A payload block written by Serialize reads back through its protocol-buffer constructor.
public class PayloadBlockTests
{
    [Fact]
    public void UnBlocEcritSeRelitAvecSonTypeEtSesOctets()
    {
        byte[] octets = new PayloadBlock(7, new byte[] { 1, 2, 3 }).Serialize();
        var relu = new PayloadBlock(new AmqpBuffer(octets));
        Assert.Equal(7, relu.Kind);
        Assert.Equal(new byte[] { 1, 2, 3 }, relu.Data);
    }
}
