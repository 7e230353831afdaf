using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The driver's log redaction, through its own Redactor.
public class RedactorTests
{
    [Fact]
    public void UnJetonJsonEstMasqueLeResteGarde()
    {
        var redactor = new Redactor();
        redactor.AddIfMissing("access_token");

        var sortie = redactor.Redact("{\"access_token\": \"abc.def\", \"expires_in\": 3600}", "application/json; charset=utf-8");

        Assert.Equal("{\"access_token\": \"******\", \"expires_in\": 3600}", sortie);
    }

    [Fact]
    public void UneRegleDeBornesMasqueChaqueValeurEntreElles()
    {
        var redactor = new Redactor();
        redactor.AddRule("pwd=", ";");

        Assert.Equal("user=a;pwd=******;x=1;pwd=******;", redactor.Redact("user=a;pwd=secret;x=1;pwd=ab;", null));
    }
}
