using System.Net;
using System.Net.Sockets;
using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// How the driver tells a failed connection to its service from other HTTP errors.
public class ConnectionErrorsTests
{
    [Fact]
    public void UnEchecDeConnexionConnuEstFatalEtNommeLHote()
    {
        var ex = Assert.Throws<FilterRule>(() => ConnectionErrors.ThrowIfFatal(null, "Timeout after 30 s", "http://127.0.0.1:5000/odata/Produits", 0, "", true, null));

        Assert.Equal("Unable to connect to 127.0.0.1:5000. Timeout after 30 s", ex.Message);
    }

    [Fact]
    public void Un504EstUneErreurDePasserelle()
    {
        var ex = Assert.Throws<FilterRule>(() => ConnectionErrors.ThrowIfFatal(null, "upstream", "http://127.0.0.1:5000/odata", 504, "Gateway Timeout", true, null));

        Assert.Equal("HTTP protocol error. 504 GATEWAY_TIMEOUT. upstream", ex.Message);
    }

    [Fact]
    public void UneAutreErreurNEstFataleQueSiElleEstListee()
    {
        ConnectionErrors.ThrowIfFatal(null, "Entity not found", "http://127.0.0.1:5000/odata", 404, "Not Found", true, null);

        Assert.Throws<FilterRule>(() => ConnectionErrors.ThrowIfFatal(null, "Entity not found", "http://127.0.0.1:5000/odata", 404, "Not Found", true, new[] { "not found" }));
    }

    [Fact]
    public void UnServiceInjoignableDonneUneConnectorExceptionDeStatut0()
    {
        TcpListener ecoute = new TcpListener(IPAddress.Loopback, 0);
        ecoute.Start();
        int port = ((IPEndPoint)ecoute.LocalEndpoint).Port;
        ecoute.Stop();
        using ODataConnection connexion = new ODataConnection("URL=http://127.0.0.1:" + port + "/odata");
        _ = connexion.DataConnection;
        NativeConnectionSession session = (NativeConnectionSession)ConnectionPoolManager.t().R(ProviderInfo.kfi, connexion.ConnectionKey, connexion.Properties, connexion.ConnectionOptions);

        ConnectorException ex = Assert.Throws<ConnectorException>(() => session.GetDataAccess().ExecuteQuery(new TempTableLoader(session, new SQLQuery(SqlParser.Parse("SELECT * FROM Produits"), 1)), null, 0));

        ConnectorException transport = Assert.IsType<ConnectorException>(ex.InnerException);
        Assert.Equal("0", transport.GetSourceCode());
    }
}
