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
using Microsoft.Graph.Users.Item;

namespace MyAzureActiveDirectory.FW.Classe
{
	/// <summary>
	/// Identity provider for the company directory. The constructor is private, so instances are
	/// only created through the factory registration in InitialiserAzureActiveDirectory.
	/// </summary>
	public sealed class IdentityProviderAzureActiveDirectory : IdentityProviderAzureBase
	{

		#region IBaseClient

		#endregion IBaseClient

		#region Variables locales

		/// <summary>
		/// La configuration qui sert à appeler le web service
		/// </summary>
		private readonly ConfigurationAzureActiveDirectory _Configuration;

		#endregion Variables locales

		#region Constructeur

		/// <summary>
		/// Appel le constructeur de la classe de base IdentityProvider
		/// </summary>
        /// <param name="PConfiguration">La configuration utiliser</param>
        /// <param name="pservice_identityprovider_callback">Service qui permet de faire des actions en call back gérer par le fournisseur d'identité</param>
        /// <param name="pcallback_recup_cache">CallBack qui sert à remonter les informations sur les utilisateurs présent en cache</param>
        private IdentityProviderAzureActiveDirectory(ConfigurationAzureActiveDirectory PConfiguration, IServiceIdentityProviderCallBack pservice_identityprovider_callback = null, Action<InfoRechargementCacheIdentityProvider> pcallback_recup_cache = null) : base(PConfiguration, pservice_identityprovider_callback, pcallback_recup_cache)
		{

			//mettre la configuration
			_Configuration = PConfiguration;

		}//Fin constructeur

		/// <summary>
		/// Charger le IDP Azure Active Directory
		/// </summary>
		public static void InitialiserAzureActiveDirectory()
		{
			// Registers a creator for the AzureActiveDirectory type. The cast requires the factory
			// to pass a ConfigurationAzureActiveDirectory here, otherwise an InvalidCastException
			// is thrown when the provider is built.
			FabriqueIdentityProvider.Initialiser(MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType.AzureActiveDirectory, (conf, service, calback) => new IdentityProviderAzureActiveDirectory((ConfigurationAzureActiveDirectory)conf, service, calback));
		}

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
			// The try/finally disposes the client on every path, including early error returns and
			// exceptions thrown by the request or by JSON parsing.
			try
			{

				// Relative request paths are resolved against the base handler or address supplied
				// by LienWebService.
				_HttpClient = new HttpClient(LienWebService) { BaseAddress = new Uri(_Configuration.Authority.TrimEnd('/') + "/") };
				//mettre l'accepté
				_HttpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));
				// Every value is URL-encoded so that characters such as '&' or '=' in a password
				// cannot split the form body. The login, passwordCrypted and sel arguments are not
				// used; the credentials come from the configuration.
				String _EncodageParams = String.Concat
				(
					"client_id=", System.Net.WebUtility.UrlEncode(_Configuration.Client_Id),
					"&scope=", System.Net.WebUtility.UrlEncode(_Configuration.Scope),
					"&username=", System.Net.WebUtility.UrlEncode(_Configuration.UserName),
					"&password=", System.Net.WebUtility.UrlEncode(_Configuration.Password),
					"&grant_type=password"
				);
				// This is the resource-owner password grant. The path is relative and has no
				// leading slash, so it is appended to the base path rather than replacing it.
				HttpResponseMessage _HttpResponse = await _HttpClient.PostAsync(String.Concat("oauth2/token?api-version=1.0"), new StringContent(_EncodageParams, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded"));
				if (!_HttpResponse.IsSuccessStatusCode)
				{
					// The error body is read before the code is mapped, so the service's own
					// message can be passed back to the caller.
					String _MessageErreur = await _HttpResponse.Content.ReadAsStringAsync();
					// Only the status code and the context label reach DeterminerErreur; the body
					// argument s is ignored by the lambda.
					Funcs<string, int, string, MyExceptionCode.EnumCode> _stream_to_code = new Funcs<string, int, string, MyExceptionCode.EnumCode>((s, a, b) => GetContenuWebService.DeterminerErreur(a, b));
					MyExceptionCode.EnumCode _code = _stream_to_code.Invoke(_MessageErreur, (Int32)_HttpResponse.StatusCode, "AccessToken_ActiveDirectory");
					// An empty error body falls back to the generic key-retrieval message, but the
					// mapped code is kept.
					if (String.IsNullOrWhiteSpace(_MessageErreur))
						return new RetourAvecErreur<String>(MessageErreurRecuperationCle, null, code: _code);
					return new RetourAvecErreur<String>(_MessageErreur, code: _code);
				}//Fin du test si pas succes
				String _OAuthAccessToken = await _HttpResponse.Content.ReadAsStringAsync();
				// A success status with an empty body is still treated as a failure.
				if (String.IsNullOrWhiteSpace(_OAuthAccessToken))
					return new RetourAvecErreur<String>(MessageErreurRecuperationCle, (String)null);
				JsonNode _Json = JsonNode.Parse(_OAuthAccessToken);
				// Builds the Authorization value, for example "Bearer eyJ...". A missing property
				// yields an empty part, giving " " or "Bearer " rather than an error.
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
		protected override async Task<RetourAvecErreur<User>> InterneGetUtilisateurHorsCacheByLogin(String login)
		{
			/*
			 * Voir la doc :
			 * https://msdn.microsoft.com/en-us/library/azure/dn859102.aspx
			 */
			if (_GraphServiceClient != null) //https://learn.microsoft.com/fr-fr/graph/use-the-api?tabs=cs#source-code-for-the-getusersasync-method
			{
				//valeur à retourner
				var _user = await _GraphServiceClient.Users[login].GetAsync(requestConfiguration =>
				{
					// Only these four fields are requested, so the other properties of the
					// returned User are left null.
					requestConfiguration.QueryParameters.Select = ["id", "displayName", "mail", "userPrincipalName"];
				});
				// Users[login] addresses the user by id or user principal name. A null result or
				// an empty Id is reported as "user not found".
				return (String.IsNullOrWhiteSpace(_user?.Id)) ? new RetourAvecErreur<User>(String.Format(Traduction.rs_UtilisateurPortantIdentifiantXNonRetrouved, login)) : _user;
			}
			else
                return new RetourAvecErreur<User>(MyTranslation.FW.Traduction.rs_ErreursSurvenuesLorsDuChargementFournisseurIdentite);
		}//Fin function GetUtilisateurHorsCacheByLogin

		#endregion Méthodes protected

	}//Fin class IdentityProviderAzureActiveDirectory

}//Fin namespace MyAzureActiveDirectory.FW.Classe
