/*
 * String constants used to build and read connection settings for data drivers: key names, allowed
 * values for some keys, bracketed tokens and template snippets for text substitution, and
 * file-name parts. Nothing here runs logic or holds shared state beyond one static field. The
 * nested readonly structs only group the names under paths such as
 * ParametresEtConstantes.Rest.Cles. Static tuple properties pair a key with its default value, and
 * a new tuple is built on every read.
 */
namespace GalroVik.FW.Helper
{
	public static class CDataHelper
	{
		#region Enum, Struct

		/// <summary>
		/// Declares no instance fields, so it works only as a namespace-like container and its
		/// instances are never needed.
		/// </summary>
		public readonly struct ParametresEtConstantes
		{ 
			// ATTENTION Ne pas oublier en mettre à jour la partie MyBaseDonneeHelper.cs quand on ajoute un paramètre
			public const string CONNECTION_STRING = "ConnectionString";
			public const string TIMEOUT = "Timeout";
			public const string LOGIN = "User";
			public const string PASSWORD = "Password";
			public const string LOCATION = "Location";
			public const string VERBOSITY = "Verbosity";
			public const string LOGFILE = "Logfile";
			public const string AUTHSCHEME = "AuthScheme";
			public const string OAUTH_VERSION = "OAuthVersion";
			public const string INITIATEOAUTH = "InitiateOAuth";
			public const string OAUTH_GRANT_TYPE = "OAuthGrantType";

			/// <summary>
			/// Holds the same text as INITIATEOAUTH above, so code using either name compares
			/// against the same key.
			/// </summary>
			public const string INITIATE_OAUTH = "InitiateOAuth";
			public const string OAUTH_PARAMS = "OAuthParams";
			public const string OAUTH_CLIENTID = "OAuthClientId";
			public const string OAUTH_CLIENTSECRET = "OAuthClientSecret";
			public const string OAUTH_ACCESSTOKEN_URL = "OAuthAccessTokenURL";
			public const string OAUTH_REFRESHTOKEN_URL = "OAuthRefreshTokenURL";
			public const string CALLBACKURL = "CallbackURL";
			public const string OAUTH_AUTHORIZATION_URL = "OAuthAuthorizationURL";
			public const string OAUTH_SETTINGS_LOCATION = "OAuthSettingsLocation";
			public const string CUSTOM_HEADERS = "CustomHeaders";
			/// <summary>
			/// Separator text paired with the OAuthSettingsLocation key, kept apart from the key so
			/// the two can be joined or split.
			/// </summary>
			public const string SEPARATEUR_OAUTH_SETTINGS_LOCATION = "=";
			/// <summary>
			/// Written in block-comment form, so this marker can sit inside SQL or script text
			/// without changing what it does.
			/// </summary>
			public const string RSD_CODEMETACHAMP = "/*RSD_CodeMetaChamp*/";
			/// <summary>
			/// Includes the leading dot, so adding it to a bare name such as RSD_DEFAULT_FILE_NAME
			/// gives "DefaultRsd.rsd".
			/// </summary>
			public const string RSD_EXTENSION_FILE_NAME = ".rsd";
			public const string RSD_RAWCONTENT_FILE_NAME = "RawContent";
			public const string RSD_DEFAULT_FILE_NAME = "DefaultRsd";
			public const string DEFAULT_CATALOG = "DefaultCatalog";
			public const string IDMODELEREST = "IdModeleRest";
			public const string FORMAT = "Format";
			public const string ENABLEPAGING = "EnablePaging";
			/// <summary>
			/// These paging keys are lower case, unlike the keys above; any comparison that is
			/// case-sensitive must use them exactly as written.
			/// </summary>
			public const string PAGEOFFSETPARAM = "pageoffsetparam";
			public const string PAGESIZEPARAM = "pagesizeparam";
			public const string PAGENUMBERPARAM = "pagenumberparam";
			public const string PAGESIZE = "pagesize";
			public const string PAGEURLPATH = "pageurlpath";
			public const string GENERATESCHEMAFILES = "GenerateSchemaFiles";
			public const string CUSTOM_URL_PARAMS = "CustomUrlParams";
			public const string OTHER = "Other";
			/// <summary>
			/// Declared static rather than const, so it is read when the code runs and cannot be
			/// used where a constant is required, such as a switch case label.
			/// </summary>
			public static string URL = "URL";

			// Les variables
			public const string VARIABLE_URI = "[_connection.URI]";
			public const string VARIABLE_CUSTOMHEADERS = "[_connection.CustomHeaders]";
			public const string VARIABLE_CUSTOMURLPARAMS = "[_connection.CustomUrlParams]";

			// Les variables internes
			public const string CUSTOMHEADER_NAME = "[CUSTOMHEADER_NAME]";
			public const string CUSTOMHEADER_VALUE = "[CUSTOMHEADER_VALUE]";
			/// <summary>
			/// Written as an XML comment, so a template that still holds it stays well-formed
			/// before the header lines are inserted.
			/// </summary>
			public const string CUSTOMHEADERS_PLACEHOLDER = "<!--[REPLACECUSTOMHEADERS]-->";
			/// <summary>
			/// Holds both tokens from CUSTOMHEADER_NAME and CUSTOMHEADER_VALUE, and its two
			/// elements are split by a CRLF followed by indentation.
			/// </summary>
			public const string CUSTOMHEADERS_INJECTOR = "<api:set attr=\"myapi.Header:Name#\"  value=\"[CUSTOMHEADER_NAME]\" />\r\n      <api:set attr=\"myapi.Header:Value#\" value=\"[CUSTOMHEADER_VALUE]\" />";

			// Les attributs de 'Autres'
			#region Google Analytics
			public readonly struct GoogleAnalytics
			{
				public readonly struct Parametres
				{
					/// <summary>
					/// Pairs the key "RTK" with the text RTK_VALEUR from Cles below, so editing
					/// that constant changes this pair.
					/// </summary>
					public static (string Cle, string Valeur) Rtk => ("RTK", CDataHelper.ParametresEtConstantes.GoogleAnalytics.Cles.RTK_VALEUR);
					/// <summary>
					/// In these three pairs, Cle and Valeur are literal texts that are not drawn
					/// from Cles, so they do not follow changes made there.
					/// </summary>
					public static (string Cle, string Valeur) SchemaGoogleAnalytics4 => ("Valeur_LabelSi_GavVariableGaDefinie", "Colonnes_LabelSi_GavVariableGaDefinie");
					public static (string Cle, string Valeur) AuthSchemeOAuth => ("Paramètres d'appel des réquêtes de la méthode OAuth", "Autres_LabelSi_GavMethodeOAuthUtilisee");
					public static (string Cle, string Valeur) InitiateOAuthGetandRefresh => ("Procèdure de création des jetons d'accès", "Control_LabelSi_GavAuthConnecteeAutomatiquement");
				}

				public readonly struct Cles
				{
					public const string RTK = "RTK";
					/// <summary>
					/// Default value for the RTK key.
					/// </summary>
					public const string RTK_VALEUR = "YOUR_GOOGLEANALYTICS_RTK";
					public const string SCHEMA = "Schema";
					public const string SCHEMA_VALEUR_GOOGLEANALYTICS4 = "GoogleAnalytics4";
					public const string AUTHSCHEME = "AuthScheme";
					public const string AUTHSCHEME_VALEUR_OAUTH = "OAuth";
					public const string INITIATEOAUTH = "InitiateOAuth";
					public const string INITIATEOAUTH_VALEUR_GETANDREFRESH = "GETANDREFRESH";
				}
			}
			#endregion Google Analytics

			#region "OData"
			public readonly struct OData
			{
				#region Aide en ligne
				public const string URL_AIDE_CDATA_ADONET = "https://cdn.cdata.com/help/RDJ/ado/Connection.htm";
				#endregion Aide en ligne

				#region Param_Kit
				public readonly struct Parametres
				{
					/// <summary>
					/// Built the same way as the other Rtk pairs, but takes its value from
					/// OData.Cles.RTK_VALEUR.
					/// </summary>
					public static (string Cle, string Valeur) Rtk => ("RTK", CDataHelper.ParametresEtConstantes.OData.Cles.RTK_VALEUR);
				}
				#endregion Param_Kit

				public readonly struct Cles
				{
					public const string RTK = "RTK";
					public const string RTK_VALEUR = "YOUR_ODATA_RTK";
					/// <summary>
					/// Same text as the ParametresEtConstantes.URL field, but this one is a
					/// compile-time constant.
					/// </summary>
					public const string URL = "URL";
				}
			}
			#endregion "OData"

			/// <summary>
			/// Keys that every driver's connection string may hold: the source it reads and the name tag of the connection.
			/// </summary>
			public readonly struct General
			{
				public readonly struct Parametre
				{
					/// <summary>
					/// Points at Rest.Cles.URI, so its value is "URI" and follows any change to
					/// that constant.
					/// </summary>
					public const string BDD = Rest.Cles.URI;
					public const string Tag = "Tag";
				}
			}

			#region "Rest"
			public readonly struct Rest
			{
				#region Aide en ligne
				public const string URL_AIDE_CDATA_ADONET = "https://cdn.cdata.com/help/DWG/ado/Connection.htm"; 
				#endregion Aide en ligne

				#region Param_Kit
				public readonly struct Parametres
				{
					public static (string Cle, string Valeur) Rtk => ("RTK", CDataHelper.ParametresEtConstantes.Rest.Cles.RTK_VALEUR);
					/// <summary>
					/// Pairs DataModel with FlattenedDocuments, one of the three data model values
					/// listed in Cles below.
					/// </summary>
					public static (string Cle, string Valeur) DataModelFlattened => (CDataHelper.ParametresEtConstantes.Rest.Cles.DATAMODEL, CDataHelper.ParametresEtConstantes.Rest.Cles.DATAMODEL_VALEUR_FLATTENEDDOCUMENTS);
				}
				#endregion Param_Kit

				public readonly struct Cles
				{
					public const string RTK = "RTK";
					public const string RTK_VALEUR = "YOUR_REST_RTK";
					public const string URI = "URI";
					public const string LOGIN = "User";
					public const string PASSWORD = "Password";
					public const string DATAMODEL = "DataModel";
					public const string DATAMODEL_VALEUR_RELATIONAL = "Relational";
					public const string DATAMODEL_VALEUR_FLATTENEDDOCUMENTS = "FlattenedDocuments";
					public const string DATAMODEL_VALEUR_DOCUMENT = "Document";
				}
			}
			#endregion "Rest"

			#region Paramètres
			/// <summary>
			/// Each of these structs lists allowed values for the key of the same name declared
			/// above.
			/// </summary>
			public readonly struct GENERATESCHEMAFILES_Valeurs
			{
				public const string ONSTART = "OnStart";
			}

			public readonly struct INITIATE_OAUTH_Valeurs
			{
				/// <summary>
				/// Same text as GoogleAnalytics.Cles.INITIATEOAUTH_VALEUR_GETANDREFRESH, but
				/// declared separately.
				/// </summary>
				public const string GETANDREFRESH = "GETANDREFRESH";
				public const string REFRESH = "REFRESH";
			}

			public readonly struct OAUTH_GRANT_TYPE_Valeurs
			{
				public const string CODE = "CODE";
				public const string CLIENT = "CLIENT";
			}

			public readonly struct OAUTH_VERSION_Valeurs
			{
				/// <summary>
				/// A string version number, so it is compared as text and not as a number.
				/// </summary>
				public const string V2_O = "2.0";
			}

			public readonly struct OTHER_Parametres
			{
				/// <summary>
				/// A key that goes under the Other setting instead of appearing at the top level.
				/// </summary>
				public const string TABLENAME = "TableName";
			}
			#endregion Paramètres

			//ATTENTION Penser à mettre à jour la classe "MyBaseDonneeHelper.cs" si on crée dans ces structures d'autres paramètres
			public readonly struct ParametresTelbeZa
			{
				/// <summary>
				/// Pour les enregistrements
				/// </summary>
				public const string NOMBREENREGISTREMENT = "/*RO_NombreEnregistrement*/";
				/// <summary>
				/// An integer paired with the NOMBREENREGISTREMENT marker above, kept next to it so
				/// the two are read together.
				/// </summary>
				public const int NOMBREENREGISTREMENT_VALEURPOURTYPECHAMP = 15;
			}
		}
		#endregion Enum, Struct
	}
}
