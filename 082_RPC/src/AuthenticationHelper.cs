/*
 * Gets an HTTP client authorised against the authentication server and uses it to read a count of
 * project consultations. ObtenirClientMyIdentityAsync resolves the authority address, asks its
 * /connect/token endpoint for a client-credentials token and sets that token as the client's
 * Bearer header. GetNombreConsultationProjet then resolves the address again, calls the
 * IdentityTrace endpoint with paging and version parameters, and parses the JSON count. Failures
 * come back as unsuccessful results that carry a message and a detail. In the counting method
 * those results also hold a zero count.
 */
using Grpc.Core;
using IdentityModel.Client;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Helper;
using MyIdentity.BI;
using MyIdentity.BI.DTO;
using MyIdentity.Server;
using MyIdentity.Service.Converters;
using MyKernel.BI.Classe;
using TelbeZa.RPC;
using MyServer.Service;
using MyServer.Service.Classe;
using MyServer.Service.Classe.Service;
using System.Net.Http;
using Enumerable = System.Linq.Enumerable;
using MyKernel.BI.Service;

internal static partial class AuthenticationHelper
{
    internal static async Task<RetourAvecErreurDisposable<HttpClient>> ObtenirClientMyIdentityAsync()
    {
        var retourAdresse = ObtenirAdresseAuthentification();
        // When no address can be resolved, no client is built and the address error is passed
        // through unchanged.
        if (retourAdresse.IsOperationReussie == false)
        {
            return new RetourAvecErreurDisposable<HttpClient>(null, false, retourAdresse.MessageErreur, retourAdresse.DetailErreur);
        }
        var authority = retourAdresse.Retour;

        var client = new HttpClient();
        client.BaseAddress = new Uri(authority);
        client.DefaultRequestHeaders.Accept.Clear();
        // The Accept header is cleared first so that only the constant media type is sent.
        client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(Constantes.MimeApplicationUrlEncode));
        var response = await client.RequestClientCredentialsTokenAsync(new IdentityModel.Client.ClientCredentialsTokenRequest
        {
            Address = authority + "/connect/token",
            ClientId = MyIdentity.BI.Classe.ConstantesEmbedded.GetClientIdBe(),
            ClientSecret = MyIdentity.BI.Classe.ConstantesEmbedded.GetClientSecretBe(),
            Scope = Constantes.MyIdentityApiMyLicences
        });

        // On a token error the client is not returned, and the token endpoint's Error and
        // ErrorDescription become the message and the detail.
        if (response.IsError)
        {
            return new RetourAvecErreurDisposable<HttpClient>(null, false, response.Error, response.ErrorDescription);
        }

        string jetonValeur = response.AccessToken;
        // Every later request through this client carries the token, so callers must not replace
        // DefaultRequestHeaders.Authorization.
        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", jetonValeur);
        return new RetourAvecErreurDisposable<HttpClient>(client);
    }

    internal static async Task<RetourAvecErreur<NombreConsultationEmbedded>> GetNombreConsultationProjet(int offset, int limit, int version)
    {
        try
        {
            // The using declaration disposes the wrapped client when the method returns, whichever
            // branch returns.
            using var retourClient = await ObtenirClientMyIdentityAsync();
            if (!retourClient.TryGetRetour(out var client))
            {
                return retourClient.ToRetour<NombreConsultationEmbedded>();
            }
            var retourAdresse = ObtenirAdresseAuthentification();
            if (!retourAdresse.TryGetRetour(out var adresse))
            {
                return new RetourAvecErreur<NombreConsultationEmbedded>(
                    new NombreConsultationEmbedded(0), false, retourAdresse.MessageErreur, retourAdresse.DetailErreur);
            }

            // For example, offset 20, limit 10 and version 3 give
            // ".../GetNombreConsultationProjet?startIndex=20&size=10&version=3".
            var url = $"{adresse}/api/IdentityTrace/GetNombreConsultationProjet?startIndex={offset}&size={limit}&version={version}";
            var response = await client.GetAsync(url);
            var responseContent = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                var listLogs = JsonHelper.LireJSon<MyIdentity.Server.Embedded.Service.NombreLog>(responseContent);

                // The count is returned as a success through a conversion to
                // RetourAvecErreur<NombreConsultationEmbedded>.
                return new NombreConsultationEmbedded(listLogs.CountLog);
            }
            else
            {
                // The response body becomes the error detail, or the reason phrase when the body
                // is empty.
                return new RetourAvecErreur<NombreConsultationEmbedded>(
                    new NombreConsultationEmbedded(0), false, string.Format(MyTranslation.FW.Traduction.rs_ErreurCommunicationServeurWebAuthentificationUrlCorrecteDetails0, string.IsNullOrEmpty(responseContent) ? response.ReasonPhrase : responseContent));
            }
        }
        catch (Exception ex)
        {
            // Any exception is logged and reported as a badly configured authentication address,
            // with the inner exception's text appended to the message.
            Journal.EcrireException(ex);
            return new RetourAvecErreur<NombreConsultationEmbedded>(
                new NombreConsultationEmbedded(0), false, MyTranslation.FW.Traduction.rs_AdresseAuthentificationMalConfigure, ex.Message + Environment.NewLine + ex.InnerException?.ToString());
        }
    }
}
