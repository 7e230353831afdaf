using System.Data.CData.OData;
using Xunit;

namespace System.Data.CData.OData.Tests;

// A _persist_ key of the connection string builder can be read more than once.
public class PersistKeyReadTests
{
    [Fact]
    public void UneClePersistSeRelitSansErreur()
    {
        var b = new ODataConnectionStringBuilder();

        Assert.Null(b["_persist_token"]);
        Assert.Null(b["_persist_token"]);
    }
}
