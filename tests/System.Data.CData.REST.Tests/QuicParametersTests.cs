using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The QUIC transport parameters (src/TransportParameters.cs): a disable_active_migration parameter that carries a value
// is refused.
public class QuicParametersTests
{
    [Fact]
    public void Une_migration_interdite_avec_une_valeur_est_refusee()
    {
        Assert.Contains("disable_active_migration", Assert.ThrowsAny<Exception>(() => new TransportParameters().Decode(new byte[] { 0x0c, 0x01, 0x00 })).Message);
    }
}
