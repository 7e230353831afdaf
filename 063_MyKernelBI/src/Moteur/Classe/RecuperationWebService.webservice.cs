using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using GalroVik.FW.Authentification;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Interface;
using GalroVik.FW.Struct;
using IdentityModel;
using IdentityModel.Client;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Moteur.Classe;

/// <summary>
/// Les membres de la récupération web service que InterneGetStream et ses appelants demandent (appelés par
/// ExecutionFichierBase, FileExecutor, ControleurActionsQuotidiennes).
/// </summary>
public sealed partial class RecuperationWebService
{
    private readonly ConnexionWebService _webService;

    private readonly TimeSpan _timeOut;

    /// <summary>
    /// L'URL de la page suivante que le traitement de la réponse a relevée (pagination par URL suivante).
    /// </summary>
    private readonly Func<string> _getUrlSuivante;

    internal RecuperationWebService(ConfigurationFichier configuration, ConnexionWebService connexionWebService, TimeSpan timeOut, Func<string> getUrlSuivante)
        : base(configuration)
    {
        _webService = connexionWebService;
        _timeOut = timeOut;
        _getUrlSuivante = getUrlSuivante;
    }

    internal ConnexionWebService WebService => _webService;

    /// <summary>
    /// Le jeu de paramètres du modèle : son accès web service (suffixe d'URL et pagination), absent sans modèle.
    /// </summary>
    private AccesWebServiceModele? GetJeuParam() => _Configuration?.AccesFichier as AccesWebServiceModele;

    private string? FonctionUrlSuivante() => _getUrlSuivante?.Invoke();

    /// <summary>
    /// Le test de la connexion : la première page du web service est-elle lue.
    /// </summary>
    internal override Task<IRetourAvecErreur> GetResultAsync()
    {
        foreach (RetourAvecErreurDisposable<MyDisposable<Stream>> page in InterneGetStream(true))
        {
            using (page)
            {
                return Task.FromResult<IRetourAvecErreur>(page.IsOperationReussie ? RetourAvecErreur.OperationReussie : new RetourAvecErreur(page));
            }
        }
        return Task.FromResult<IRetourAvecErreur>(RetourAvecErreur.OperationReussie);
    }

    /// <summary>
    /// Le jeton OAuth 2 de la connexion, demandé s'il manque.
    /// </summary>
    internal RetourAvecErreur<TokenOAuth> GetTokensOAuth2()
    {
        if (!string.IsNullOrEmpty(WebService.TokenOAuth.Token))
            return new RetourAvecErreur<TokenOAuth>(WebService.TokenOAuth);
        return GetTokenOAuth();
    }

    /// <summary>
    /// Demande le jeton OAuth 2 de la connexion (par son jeton de rafraîchissement s'il en a un) et le garde sur elle.
    /// </summary>
    private RetourAvecErreur<TokenOAuth> GetTokenOAuth()
    {
        RetourAvecErreur<TokenOAuth> retour = GetToken(WebService, string.Empty, WebService.TokenOAuth.RefreshToken);
        if (retour.IsOperationReussie)
            WebService.TokenOAuth.Copy(retour.Retour, CopyArgs.Defaut);
        return retour;
    }

    /// <summary>
    /// Demande un jeton à l'URL de jeton de la connexion : par le jeton de rafraîchissement, sinon par le code
    /// d'autorisation, sinon par les identifiants du client (Login et mot de passe de la connexion).
    /// </summary>
    public static RetourAvecErreur<TokenOAuth> GetToken(ConnexionWebService connexion, string code, string refreshToken)
    {
        try
        {
            using HttpClient httpClient = new() { Timeout = connexion.GetTimeOut() };
            string adresse = connexion.URLToken.URL;
            string secret = GetMotDePasse(connexion);
            TokenResponse reponse;
            if (!string.IsNullOrEmpty(refreshToken))
                reponse = httpClient.RequestRefreshTokenAsync(new RefreshTokenRequest { Address = adresse, ClientId = connexion.Login, ClientSecret = secret, RefreshToken = refreshToken }).GetAwaiter().GetResult();
            else if (!string.IsNullOrEmpty(code))
                reponse = httpClient.RequestAuthorizationCodeTokenAsync(new AuthorizationCodeTokenRequest { Address = adresse, ClientId = connexion.Login, ClientSecret = secret, Code = code, RedirectUri = connexion.URLRetour }).GetAwaiter().GetResult();
            else
                reponse = httpClient.RequestClientCredentialsTokenAsync(new ClientCredentialsTokenRequest { Address = adresse, ClientId = connexion.Login, ClientSecret = secret }).GetAwaiter().GetResult();

            if (reponse.IsError)
                return new RetourAvecErreur<TokenOAuth>(reponse.Error ?? reponse.HttpErrorReason, reponse.ErrorDescription ?? reponse.Raw);

            DateTime? expiration = reponse.ExpiresIn > 0 ? DateTime.Now.AddSeconds(reponse.ExpiresIn) : null;
            return new RetourAvecErreur<TokenOAuth>(new TokenOAuth(reponse.AccessToken, reponse.RefreshToken, reponse.TokenType, expiration));
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<TokenOAuth>(ex);
        }
    }

    /// <summary>
    /// Le jeton du compte de service, demandé à l'URL donnée avec les identifiants du client.
    /// </summary>
    private RetourAvecErreur<TokenResponse> GetToken(MyURL urlToken)
    {
        try
        {
            using HttpClient httpClient = new() { Timeout = _timeOut };
            TokenResponse reponse = httpClient.RequestClientCredentialsTokenAsync(new ClientCredentialsTokenRequest { Address = urlToken.URL, ClientId = WebService.Login, ClientSecret = GetMotDePasse(WebService) }).GetAwaiter().GetResult();
            if (reponse.IsError)
                return new RetourAvecErreur<TokenResponse>(reponse.Error ?? reponse.HttpErrorReason, reponse.ErrorDescription ?? reponse.Raw);
            return new RetourAvecErreur<TokenResponse>(reponse);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<TokenResponse>(ex);
        }
    }

    /// <summary>
    /// Échange le jeton du compte de service contre le jeton d'accès du web service, à l'URL d'authentification.
    /// </summary>
    private Task<TokenResponse> RequestOIDCTokenAsyncBodyTypeAsync(TokenResponse jetonCompte, HttpClient httpClient)
        => httpClient.RequestTokenExchangeTokenAsync(new TokenExchangeTokenRequest
        {
            Address = WebService.URLAuthentification.URL,
            ClientId = WebService.Login,
            ClientSecret = GetMotDePasse(WebService),
            SubjectToken = jetonCompte.IdentityToken ?? jetonCompte.AccessToken,
            SubjectTokenType = jetonCompte.IdentityToken != null ? OidcConstants.TokenTypeIdentifiers.IdentityToken : OidcConstants.TokenTypeIdentifiers.AccessToken,
        });

    private static string GetMotDePasse(ConnexionWebService connexion)
        => string.IsNullOrEmpty(connexion.PasswordCrypted) ? string.Empty : MyDES.DeCrypter(connexion.PasswordCrypted, connexion.Login);

    /// <summary>
    /// Un appel du web service : les paramètres GET vont dans l'URL, les POST dans le corps (formulaire), les HEAD
    /// dans les en-têtes ; la réponse est lue en mémoire.
    /// </summary>
    private RetourAvecErreurDisposable<MyDisposable<Stream>> GetStream(EnumTypeAuthentification typeAuthentification, string url, EnumMethodeHttp methodeHttp,
        List<ParametreWebService> parametres, List<ParametreWebService> parametresPOST, List<ParametreWebService> parametresHEAD)
    {
        try
        {
            if (parametres.Count > 0)
            {
                string requete = string.Join("&", parametres.Select(p => Uri.EscapeDataString(p.Libelle) + "=" + Uri.EscapeDataString(p.Valeur.TexteOrigine ?? string.Empty)));
                url += (url.Contains('?') ? "&" : "?") + requete;
            }
            using HttpRequestMessage requeteHttp = new(methodeHttp == EnumMethodeHttp.POST ? HttpMethod.Post : HttpMethod.Get, url);
            if (methodeHttp == EnumMethodeHttp.POST)
                requeteHttp.Content = new FormUrlEncodedContent(parametresPOST.Select(p => new KeyValuePair<string, string>(p.Libelle, p.Valeur.TexteOrigine ?? string.Empty)));
            foreach (ParametreWebService parametre in parametresHEAD)
                requeteHttp.Headers.TryAddWithoutValidation(parametre.Libelle, parametre.Valeur.TexteOrigine);
            if (typeAuthentification is EnumTypeAuthentification.BasicAuth or EnumTypeAuthentification.LoginMdp)
                requeteHttp.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(WebService.Login + ":" + GetMotDePasse(WebService))));

            using HttpClient httpClient = new() { Timeout = _timeOut };
            using HttpResponseMessage reponse = httpClient.Send(requeteHttp);
            MemoryStream contenu = new();
            reponse.Content.ReadAsStream().CopyTo(contenu);
            contenu.Position = 0;
            if (!reponse.IsSuccessStatusCode)
            {
                string texte = new StreamReader(contenu).ReadToEnd();
                return new RetourAvecErreurDisposable<MyDisposable<Stream>>(default, false, $"{(int)reponse.StatusCode} {reponse.ReasonPhrase}", texte);
            }
            return new RetourAvecErreurDisposable<MyDisposable<Stream>>(new MyDisposable<Stream>(contenu));
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreurDisposable<MyDisposable<Stream>>(ex);
        }
    }
}
