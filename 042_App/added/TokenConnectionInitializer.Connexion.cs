using System;
using System.Net;
using System.Net.Sockets;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;

/// <summary>
/// The ConnectCloud sign-in of an unknown user: the local connector listens on a free loopback port; opening the
/// connection runs the sign-in, whose token the connector writes through the token store into the attempt's token,
/// handed back once the connection is open.
/// </summary>
internal static partial class TokenConnectionInitializer
{
    /// <summary>A free TCP port on the loopback, -1 when none can be had.</summary>
    private static int AssignPort()
    {
        try
        {
            var ecoute = new TcpListener(IPAddress.Loopback, 0);
            ecoute.Start();
            int port = ((IPEndPoint)ecoute.LocalEndpoint).Port;
            ecoute.Stop();
            return port;
        }
        catch (SocketException)
        {
            return -1;
        }
    }

    private static class CD_Helper
    {
        private static TokenCData s_Token = new TokenCData();

        /// <summary>The token that the connector reads and writes for a connection: the attempt's token.</summary>
        internal static MyDatabase.Interface.Classe.ITokenWebService GetTokenFromServiceREST(string nomConnexion) => s_Token;

        internal static RetourAvecErreur<TokenCData> GetTokenFromService()
        {
            s_Token = new TokenCData();
            try
            {
                s_ConnectConnection.Open();
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur<TokenCData>(ex);
            }
            return string.IsNullOrEmpty(s_Token.Token)
                ? new RetourAvecErreur<TokenCData>(new RetourAvecErreur(false, true, string.Empty, null, false, null))
                : new RetourAvecErreur<TokenCData>(s_Token);
        }
    }
}
