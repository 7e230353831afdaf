using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The body of an OData $batch request (BatchRequestBuilder): each request in a changeset of its own, its headers, a
// Content-Length counted in UTF-8 bytes, CRLF line ends; test mode numbers the changesets from one.
public class BatchRequestBuilderTests
{
    [Fact]
    public void UneRequeteDansSonChangesetAvecSaLongueurEnOctets()
    {
        var lot = new BatchRequestBuilder(true);
        lot.SetHttpVerb("POST");
        lot.AddRequest(0, "{\"Nom\":\"é\"}", "Clients", new ItemList2<HttpHeader2> { new HttpHeader2("Content-Type", "application/json") });

        Assert.Equal(
            "--batch_guid\r\nContent-Type: multipart/mixed; boundary=changeset_guid_1\r\n\r\n" +
            "--changeset_guid_1\r\nContent-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n" +
            "POST Clients HTTP/1.1\r\nContent-Type: application/json\r\nContent-Length: 12\r\n\r\n" +
            "{\"Nom\":\"é\"}\r\n\r\n--changeset_guid_1--\r\n\r\n--batch_guid--\r\n",
            lot.ToString());
    }
}
