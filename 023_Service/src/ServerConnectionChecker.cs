#pragma warning disable CA1416

using IdentityModel.Client;
using MyException.FW.Classe;
using MyException.FW.Helper;
using GalroVik.FW.Helper;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using MyServer.Service.Peripherique.DTO;
using MyTranslation.FW;
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Http.Headers;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

internal static partial class ServerConnectionChecker
{
    #region Fonction Test Connexion
    /// <summary>
    /// Only the status code matters here: the body is never read, so any 2xx reply counts as
    /// success.
    /// </summary>
    public static async Task<RetourAvecErreur> TestConnexionCenter(string pAdresseCenter)
    {
        try
        {
            using HttpClient vHttpClient = GetHttpClientCenter(pAdresseCenter);
            HttpResponseMessage vResponseMessage = await vHttpClient.GetAsync(StringResolver.Resolve(2123237942));
            return vResponseMessage.IsSuccessStatusCode ?
                new RetourAvecErreur(true, string.Format(Traduction.rs_ConnexionServeurCenterX, Traduction.rs_OK)) :
                new RetourAvecErreur(false, string.Format(Traduction.rs_ConnexionServeurCenterX, Traduction.rs_Erreur));
        }
        catch (Exception)
        {
            // Any exception, from creating the client or from the request, is swallowed without
            // logging and reported as a badly configured Center address.
            return new RetourAvecErreur(false, Traduction.rs_EchecTestConnexionServeurCenter, Traduction.rs_AdresseCenterMalConfigure);
        }
    }

    public static async Task<RetourAvecErreur> TestConnexionServeurAPI(string pAdresseServeurAPI)
    {
        try
        {
            using HttpClient vHttpClient = GetHttpClientApi(pAdresseServeurAPI);
            HttpResponseMessage vResponseMessage = await vHttpClient.GetAsync(StringResolver.Resolve(2123237952));
            if (vResponseMessage.IsSuccessStatusCode)
            {
                // The body is parsed only on a 2xx reply, and the result's success flag then
                // follows the server's own Succes. A 2xx reply with Succes false still gives a
                // failed result whose text says the connection was OK but the back end answered
                // with an error, with the server's message as detail.
                TestConnexionDTO vReponse = JsonHelper.LireJSon<TestConnexionDTO>(await vResponseMessage.Content.ReadAsStringAsync());
                return new RetourAvecErreur(vReponse.Succes,
                    string.Format(Traduction.rs_ConnexionServeurAPIX, Traduction.rs_OK)
                    + Environment.NewLine +
                    string.Format(Traduction.rs_RetourServeurBEX, vReponse.Succes ? Traduction.rs_OK : Traduction.rs_Erreur),
                    vReponse.Succes ? string.Empty : vReponse.Message);
            }
            // A non-2xx reply carries no detail, because the response body is discarded.
            return new RetourAvecErreur(false, string.Format(Traduction.rs_ConnexionServeurAPIX, Traduction.rs_Erreur));
        }
        catch
        {
            return new RetourAvecErreur(false, Traduction.rs_EchecTestConnexionServeurAPI, Traduction.rs_AdresseAPIMalConfigure);
        }
    }

    public static async Task<RetourAvecErreur> TestConnexionServeurAuthentification(string pAdresseServeurAuthentification)
    {
        try
        {
            using HttpClient vHttpClient = GetHttpClientAuthentification(pAdresseServeurAuthentification);
            // Uses the same resolved path as the API test, sent through the authentication-server
            // client.
            HttpResponseMessage vResponseMessage = await vHttpClient.GetAsync(StringResolver.Resolve(2123237952));
            if (vResponseMessage.IsSuccessStatusCode)
            {
                TestConnexionDTO vReponse = JsonHelper.LireJSon<TestConnexionDTO>(await vResponseMessage.Content.ReadAsStringAsync());
                return new RetourAvecErreur(vReponse.Succes, 
                    string.Format(Traduction.rs_ConnexionServeurAuthentificationX, Traduction.rs_OK)
                    + Environment.NewLine +
                    string.Format(Traduction.rs_RetourServeurBEX, vReponse.Succes ? Traduction.rs_OK : Traduction.rs_Erreur),
                    vReponse.Succes ? string.Empty : vReponse.Message);
            }
            return new RetourAvecErreur(false, string.Format(Traduction.rs_ConnexionServeurAuthentificationX, Traduction.rs_Erreur));
        }
        catch
        {
            return new RetourAvecErreur(false, Traduction.rs_EchecTestConnexionServeurAuthentification, Traduction.rs_AdresseAuthentificationMalConfigure);
        }
    }
    #endregion

    #region Fonction Get Http
    public static async Task<RetourAvecErreur> GetAPI(string pApi, string pAdresseServeurAPI, string pAdresseServeurAuthentification)
    {
        // Sends a GET to pApi, relative to whatever base the API client carries; on success the
        // response body is ignored.
        return await GetReponse(pAdresseServeurAPI, pAdresseServeurAuthentification, vClient => vClient.GetAsync(pApi));
    }
    #endregion

    #region Fonction Post Http
    public static async Task<RetourAvecErreur> PostAPI(string pApi, string pValeur, string pAdresseServeurAPI, string pAdresseServeurAuthentification)
    {
        // The body is sent as a string, with its encoding and content type taken from
        // ConstantesBI.
        return await GetReponse(pAdresseServeurAPI, pAdresseServeurAuthentification, vClient => vClient.PostAsync(pApi, new StringContent(pValeur, ConstantesBI.GetEncoding(), ConstantesBI.ContentTypeString)));
    }
    #endregion

    #region Fonction Delete Http
    public static async Task<RetourAvecErreur> DeleteAPI(string pApi, string pValeur, string pAdresseServeurAPI, string pAdresseServeurAuthentification)
    {
        // pApi and pValeur are joined with no separator, so "items/" and "42" give "items/42"; if
        // pApi lacks its trailing slash, the URL carries that gap too.
        return await GetReponse(pAdresseServeurAPI, pAdresseServeurAuthentification, vClient => EnvoyerRequete(pApi + pValeur, vClient));
    }

    public static async Task<RetourAvecErreur> DeleteAuthentification(string pAdresseServeurAuthentification)
    {
        // Unlike GetReponse, this goes straight to the authentication server with no token and no
        // address check.
        try
        {
            using HttpClient vHttpClient = GetHttpClientAuthentification(pAdresseServeurAuthentification);
            HttpResponseMessage vResponseMessage = await vHttpClient.DeleteAsync(StringResolver.Resolve(2123237975));
            if (vResponseMessage.IsSuccessStatusCode)
            {
                return RetourAvecErreur.OperationReussie;
            }
            else
            {
                // The raw response body becomes the error message, unchanged.
                string vErreur = await vResponseMessage.Content.ReadAsStringAsync();
                return new RetourAvecErreur(false, vErreur);
            }
        }
        catch (Exception pException)
        {
            Journal.EcrireException(pException);
            // The exception is logged before conversion, and the address is formatted into the
            // message so the user sees which address failed.
            return new RetourAvecErreur(false, string.Format(Traduction.rs_AdresseAuthentificationMalConfigure, pAdresseServeurAuthentification), ExceptionHelper.GetMessage(pException));
        }
    }
    #endregion

    #region Fonction Cliente Http
    /// <summary>
    /// Renvoi une cliente http, préalablement connecte au serveur
    /// </summary>
    /// <param name="pClient">Cliente http à connecter</param>
    /// <param name="pAdresseServeurAuthentification">Adresse du serveur d'authentification</param>
    /// <returns>Cliente http connecté</returns>
    public static async Task<HttpClient> GetHttpClientConnecte(HttpClient pClient, string pAdresseServeurAuthentification)
    {
        // Request token
        TokenResponse vTokenResponse = await pClient.RequestClientCredentialsTokenAsync(new ClientCredentialsTokenRequest
        {
            Address = GetUrlServeurAuthentification(pAdresseServeurAuthentification) + StringResolver.Resolve(2123237917),

            ClientId = ConstantesEmbedded.GetClientIdBe(),
            ClientSecret = ConstantesEmbedded.GetClientSecretBe(),
        });

        // A token error surfaces as a plain Exception carrying only the error text; GetReponse
        // catches it and converts it.
        if (vTokenResponse.IsError)
        {
            throw new Exception(vTokenResponse.Error);
        }

        string vToken = vTokenResponse.AccessToken;
        // Sets the header on the passed client itself, so the returned object is the same
        // instance, now sending the bearer token on every later request.
        pClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", vToken);
        return pClient;
    }
    #endregion

    #region Requete
    private static async Task<RetourAvecErreur> GetReponse(string pAdresseServeurAPI, string pAdresseServeurAuthentification, Func<HttpClient, Task<HttpResponseMessage>> pAfficheAPI)
    {
        // An address that fails the check returns at once, before any client is built or any token
        // is requested.
        if (!CheckAdresseServeurAPI(pAdresseServeurAPI))
        {
            return new RetourAvecErreur(false, Traduction.rs_VeuillezRenseignerURLServeurAPI);
        }
        try
        {
            using HttpClient vClient = await GetHttpClientConnecte(GetHttpClientApi(pAdresseServeurAPI), pAdresseServeurAuthentification);

            HttpResponseMessage vResponseMessage = await pAfficheAPI(vClient);
            if (vResponseMessage.IsSuccessStatusCode)
            {
                return RetourAvecErreur.OperationReussie;
            }
            else
            {
                string vErreur = await vResponseMessage.Content.ReadAsStringAsync();
                return new RetourAvecErreur(false, vErreur);
            }
        }
        catch (Exception pException)
        {
            Journal.EcrireException(pException);
            // Token failures land here too, so an authentication problem is reported with the
            // API-address message.
            return new RetourAvecErreur(false, string.Format(Traduction.rs_AdresseAPIMalConfigure, pAdresseServeurAPI), ExceptionHelper.GetMessage(pException));
        }
    }

    private static async Task<HttpResponseMessage> EnvoyerRequete(string pAdresse, HttpClient pClient)
    {
        // The HTTP method name is resolved at run time rather than taken from a fixed HttpMethod
        // property. The request goes out with the client's default headers, including the bearer
        // token.
        HttpRequestMessage vRequete = new HttpRequestMessage(new HttpMethod(StringResolver.Resolve(2123238012)), pAdresse);
        return await pClient.SendAsync(vRequete);
    }
    #endregion
}
#pragma warning restore CA1416
