using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The QUIC transport parameters (src/TransportParameters.cs): what one side encodes the other decodes, its greasing
// parameter skipped; a disable_active_migration parameter that carries a value is refused.
public class QuicParametersTests
{
    [Fact]
    public void Les_parametres_encodes_se_relisent()
    {
        TransportParameters envoyes = new TransportParameters();
        envoyes.MaxIdleTimeout = 45000;
        envoyes.InitialMaxData = 1048576;
        envoyes.MaxAckDelay = 25;
        envoyes.DisableActiveMigration = true;
        envoyes.InitialSourceConnectionId = new byte[] { 0xab, 0xcd };

        TransportParameters recus = new TransportParameters();
        recus.Decode(envoyes.Encode());

        Assert.Equal(45000, recus.MaxIdleTimeout);
        Assert.Equal(1048576, recus.InitialMaxData);
        Assert.Equal(524288, recus.InitialMaxStreamDataUni);
        Assert.Equal(1252, recus.MaxUdpPayloadSize);
        Assert.True(recus.DisableActiveMigration);
        Assert.Equal(4, recus.ActiveConnectionIdLimit);
    }

    [Fact]
    public void Une_migration_interdite_avec_une_valeur_est_refusee()
    {
        Assert.Contains("disable_active_migration", Assert.ThrowsAny<Exception>(() => new TransportParameters().Decode(new byte[] { 0x0c, 0x01, 0x00 })).Message);
    }
}
