using System;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

using Azure.Core;
using Azure.Identity;

using MyException.FW.Classe;

using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;

using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.Graph.Users;

using MyTranslation.FW;
using GalroVik.FW;

namespace MyAzureActiveDirectory.FW.Classe
{
	/// <summary>
	/// Identity provider for the consumer directory. It is built only through the factory
	/// registration in InitialiserAzureB2C, because the constructor is private.
	/// </summary>
	public sealed class IdentityProviderAzureB2C : IdentityProviderAzureBase
	{

		#region IBaseClient

		#endregion IBaseClient

		#region Variables locales

		/// <summary>
		/// La configuration qui sert à appeler le web service
		/// </summary>
		private readonly ConfigurationAzureB2C _Configuration;

		#endregion Variables locales

		#region Constructeur

		/// <summary>
		/// Appel le constructeur de la classe de base IdentityProvider
		/// </summary>
		/// <param name="PConfiguration">La configuration utiliser</param>
		/// <param name="pservice_identityprovider_callback">Service qui permet de faire des actions en call back gérer par le fournisseur d'identité</param>
        /// <param name="pcallback_recup_cache">CallBack qui sert à remonter les informations sur les utilisateurs présent en cache</param>
		private IdentityProviderAzureB2C(ConfigurationAzureB2C PConfiguration, IServiceIdentityProviderCallBack pservice_identityprovider_callback = null, Action<InfoRechargementCacheIdentityProvider> pcallback_recup_cache = null) : base(PConfiguration, pservice_identityprovider_callback, pcallback_recup_cache)
		{

			//mettre la configuration
			_Configuration = PConfiguration;

		}//Fin constructeur

		/// <summary>
		/// Charger le IDP Azure B2C
		/// </summary>
		public static void InitialiserAzureB2C()
		{
			// The creator casts the configuration to ConfigurationAzureB2C. Registering it under
			// the AzureB2C type means the factory must supply that configuration type, or an
			// InvalidCastException is thrown.
			FabriqueIdentityProvider.Initialiser(MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType.AzureB2C, (conf, service, calback) => new IdentityProviderAzureB2C((ConfigurationAzureB2C)conf,service,calback));
		}//Fin function InitialiserAzureB2C

		#endregion Constructeur

		#region Méthodes protected

		/// <summary>
		/// Génère le Token en passant par l'HttpClient
		/// </summary>
		/// <param name="login"></param>
		/// <param name="passwordCrypted"></param>
		/// <param name="sel"></param>
		/// <returns>le bearer</returns>
		/// <exception cref="ArgumentNullException">une erreur survient</exception>
		protected override async Task<RetourAvecErreur<String>> InterneGenererTokenParHttpClient(String login, String passwordCrypted, String sel)
		{
			/*
			 * Voir la doc :
			 * https://msdn.microsoft.com/en-us/library/azure/dn645543.aspx
			 */
			HttpClient _HttpClient = null;
			// The finally block disposes the client on every path, including early returns, a
			// failed post and malformed JSON.
			try
			{

                // LienWebService supplies the handler, and relative paths below are resolved
                // against the client's base address.
                _HttpClient = new HttpClient(LienWebService) { BaseAddress = new Uri(_Configuration.Authority.TrimEnd('/') + "/") };
                //mettre l'accepté
                _HttpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));
                // The form body is built from the configured account and URL-encoded field by
                // field. The method arguments login, passwordCrypted and sel are ignored.
                String _EncodageParams = String.Concat
                (
                    "client_id=", System.Net.WebUtility.UrlEncode(_Configuration.Client_Id),
                    "&scope=", System.Net.WebUtility.UrlEncode(_Configuration.Scope),
                    "&username=", System.Net.WebUtility.UrlEncode(_Configuration.UserName),
                    "&password=", System.Net.WebUtility.UrlEncode(_Configuration.Password),
                    "&grant_type=password"
                );
				// The relative token path is sent with api-version=1.0 in the query string and the
				// form fields in the body.
				HttpResponseMessage _HttpResponse = await _HttpClient.PostAsync(String.Concat("oauth2/token?api-version=1.0"), new StringContent(_EncodageParams, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded"));
				if (!_HttpResponse.IsSuccessStatusCode)
				{
					// The body is read first so the service's error text can be returned as the
					// message.
					String _MessageErreur = await _HttpResponse.Content.ReadAsStringAsync();
					// The lambda forwards only the status code and the label
					// "AccessToken_ActiveDirectory"; the body s is not used to choose the code.
					Funcs<string, int, string, MyExceptionCode.EnumCode> _stream_to_code = new Funcs<string, int, string, MyExceptionCode.EnumCode>((s, a, b) => GetContenuWebService.DeterminerErreur(a, b));
					MyExceptionCode.EnumCode _code = _stream_to_code.Invoke(_MessageErreur, (Int32)_HttpResponse.StatusCode, "AccessToken_ActiveDirectory");
					// A blank error body falls back to the generic message while still carrying
					// the mapped code.
					if (String.IsNullOrWhiteSpace(_MessageErreur))
						return new RetourAvecErreur<String>(MessageErreurRecuperationCle, null, code: _code);
					return new RetourAvecErreur<String>(_MessageErreur, code: _code);
				}//Fin du test si pas succes
				String _OAuthAccessToken = await _HttpResponse.Content.ReadAsStringAsync();
				// Even on a success status, an empty body is returned as an error instead of being
				// parsed.
				if (String.IsNullOrWhiteSpace(_OAuthAccessToken))
					return new RetourAvecErreur<String>(MessageErreurRecuperationCle, (String)null);
				JsonNode _Json = JsonNode.Parse(_OAuthAccessToken);
				// Produces "token_type access_token", for example "Bearer abc". If either property
				// is absent, that part is empty.
				return String.Concat(_Json["token_type"], " ", _Json["access_token"]);
			}
			finally {
				//tester le null
				if (_HttpClient != null)
				{
					//le dispose marche sur toutes les IDP de .net
					_HttpClient.Dispose();
				}//Fin du test si pas nul
			}
		}//Fin function GenererTokenParHttpClient

		/// <summary>
		/// Demander les informations à Azure via le service web
		/// </summary>
		/// <param name="login"></param>
		/// <returns>la reponse de l'utilisateur</returns>
		/// <exception cref="ArgumentNullException">une erreur survient</exception>
        protected override async Task<RetourAvecErreur<global::Microsoft.Graph.Models.User>> InterneGetUtilisateurHorsCacheByLogin(String login)
		{
			/*
			 * Voir la doc :
			 * https://msdn.microsoft.com/en-us/library/azure/dn859102.aspx
			 */
			if (_GraphServiceClient != null) //https://learn.microsoft.com/fr-fr/graph/use-the-api?tabs=cs#source-code-for-the-getusersasync-method
			{
				//valeur à retourner
				var _usersResponse = await _GraphServiceClient.Users.GetAsync((requestConfiguration) =>
				{
					// The payload is limited to these fields. The Id is not selected, so it cannot
					// be relied on in the returned User.
					requestConfiguration.QueryParameters.Select = ["displayName","givenName","identities","surname"];//filter on attributes to reduce the payload size and improve performance (optional)
					// Single quotes are doubled to escape them in the OData literal: O'Brien
					// becomes 'O''Brien'. A null login yields an empty literal.
					requestConfiguration.QueryParameters.Filter = string.Format("onPremisesSamAccountName eq '{0}'", login?.Replace("'", "''"));
				});
				// A null response means no page was returned, which is reported as not found.
				if (_usersResponse == null)
					return new RetourAvecErreur<global::Microsoft.Graph.Models.User>(string.Format(Traduction.rs_UtilisateurPortantIdentifiantXNonRetrouved, login));

				// Stays null when no user matches, which triggers the not-found result below.
				global::Microsoft.Graph.Models.User _user = null;

				// The iterator follows next-page links. The callback returns true to continue, so
				// every match is visited and overwrites _user.
				var graphResultIterator = global::Microsoft.Graph.PageIterator<global::Microsoft.Graph.Models.User, global::Microsoft.Graph.Models.UserCollectionResponse>.CreatePageIterator(
				_GraphServiceClient, _usersResponse, res_user => 
				{
					// When several users share the account name, the last one visited is kept.
					_user = res_user;
                    return true;
                });
				
				// All pages are fetched before returning, so the last match across every page
				// wins.
				await graphResultIterator.IterateAsync();
				// If the iteration never assigned a user, the result is a not-found error naming
				// the login.
				return _user ?? new RetourAvecErreur<global::Microsoft.Graph.Models.User>(string.Format(Traduction.rs_UtilisateurPortantIdentifiantXNonRetrouved, login));
			}
            else
                return new RetourAvecErreur<global::Microsoft.Graph.Models.User>(MyTranslation.FW.Traduction.rs_ErreursSurvenuesLorsDuChargementFournisseurIdentite);
        }//Fin function GetUtilisateurHorsCacheByLogin

		#endregion Méthodes protected

	}//Fin class IdentityProviderAzureB2C

}//Fin namespace MyAzureActiveDirectory.FW.Classe
