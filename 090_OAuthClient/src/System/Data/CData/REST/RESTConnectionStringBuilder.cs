using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Globalization;
using System.Configuration;
using System.Text.RegularExpressions;
using MelmeTro;

using OAuthClient;

namespace System.Data.CData.REST {
		/// <summary>
		/// Builder for provider connection strings. Typed properties write to the settings object
		/// and to the base keyword store, so both views stay in step. Keywords that are not
		/// documented are kept in a separate dictionary.
		/// </summary>
		[DefaultProperty("AuthScheme")]
	public class RESTConnectionStringBuilder : DbConnectionStringBuilder {
				/// <summary>
				/// Parameterless form goes through the string constructor with an empty string.
				/// That path only resets the base store and leaves the settings object to be
				/// created lazily.
				/// </summary>
				public RESTConnectionStringBuilder() : this("") {
		}

				/// <summary>
				/// Created lazily with no platform, or replaced when a non-empty connection string
				/// is assigned. Every typed property reads and writes through it.
				/// </summary>
				private SettingsBase _platPropertyManager;
				private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
				/// <summary>
				/// Strips all whitespace from keywords before lookup, so "Auth Scheme",
				/// "AuthScheme" and "auth scheme" all resolve to "authscheme".
				/// </summary>
				private static Regex regex = new Regex(@"\s+");

				/// <summary>
				/// Cached on the first read of Keys and not rebuilt afterwards.
				/// </summary>
				ReadOnlyCollection<string> _validKeyWords;
				/// <summary>
				/// Holds values only for keywords in the undocumented list or with the "_persist_"
				/// prefix. Keys are always stored lowercased and without whitespace.
				/// </summary>
				private Dictionary<string, string> _undocumentedProperties;
				private HeaderCollection _userInputProperties;
				private List<string> _providerUndocumentedPropertyList;

				/// <summary>
				/// Assigning ConnectionString here picks the platform and parses the pairs. An
				/// empty or null string only resets the base store.
				/// </summary>
				public RESTConnectionStringBuilder(string connString) {
			ConnectionString = connString;
		}

		[Browsable(false)]
		internal SettingsBase PropertyManagerInternal {
			// Lazy creation lets the getters work before any connection string is assigned.
			get {
				if (_platPropertyManager == null) {
					_platPropertyManager = SettingsBase.H(null);
				}
				return _platPropertyManager;
			}
		}

		/// <summary>
		/// Unknown keywords throw ArgumentException on both get and set instead of returning null.
		/// Callers that probe should use TryGetValue or ContainsKey.
		/// </summary>
		public override object this[string key] {
			get {
				object ret = null;
				if (TryGetValue(key, out ret)) {
					return ret;
				}
				throw InvalidKeyword(key);
			}
			set {
				if(!TrySetValue(key, value)){
					throw InvalidKeyword(key);
				}
			}
		}

		/// <summary>
		/// Reads the value of the first "CDataApp" keyword, up to the next ';' or the end of the
		/// string. Returns "ado" when there is no usable value.
		/// </summary>
		private static string GetPlatform(string connString) {
			string appstring = "ado";
			// The match is case-sensitive, so "cdataapp=x" is not seen and the result stays "ado".
			int ind = connString.IndexOf("CDataApp");
			int len = "CDataApp".Length;
			// The character after the name must exist and be a space or '='. This rejects longer
			// keywords such as "CDataAppX".
			if (ind > -1 && ind + len < connString.Length) {
				if (connString[ind + len] == ' ' || connString[ind + len] == '=') {
					int scind = connString.IndexOf(";", ind);
					string appsub = "";
					if (scind > -1) {
						// Example: "User=a;CDataApp=excel;Timeout=5" gives appsub
						// "CDataApp=excel". The final value is "excel".
						appsub = connString.Substring(ind, scind - ind);
					} else {
						appsub = connString.Substring(ind);
					}
					int eqind = appsub.IndexOf("=");
					// "CDataApp=" with nothing after '=' keeps "ado". The value is not trimmed, so
					// "CDataApp= x" yields " x".
					if (eqind > -1 && eqind + 1 < appsub.Length) {
						appstring = appsub.Substring(eqind + 1);
					}
				}
			}
			return appstring;
		}

		public string ConnectionString {
			// Rebuilds the string from the current state instead of returning the stored text.
			// Documented keys come first, then undocumented ones in list order.
			get {
				ConnectionStringWriter s = new ConnectionStringWriter();
				foreach (string keyword in Keys) {
					// Keys are written in lowercase, so the output does not keep the casing of the
					// input.
					string key = keyword.ToLowerInvariant();
					object o;
					if (ShouldSerialize(key) && TryGetValue(key, out o)) {
						// Non-null values are formatted with the invariant culture, so numbers and
						// booleans do not change with the machine locale.
						s.Add(key, this[key] == null ? null : Convert.ToString(this[key], CultureInfo.InvariantCulture));
					}
				}
				// Only undocumented keys that were actually set are written. Listed but unset keys
				// are skipped.
				foreach (string key in ProviderUndocumentedPropertyList) {
					string lowerKey = key.ToLowerInvariant();
					if (UndocumentedProperties.ContainsKey(lowerKey)) {
						s.Add(lowerKey, UndocumentedProperties[lowerKey]);
					}
				}
				return s.ToText();
			}
			set {
				// An empty or null string clears the base store only. The settings object and the
				// platform stay as they were.
				if (String.IsNullOrEmpty(value)) {
					base.ConnectionString = value;
					return;
				}
				// The platform must be chosen before parsing, because it replaces the settings
				// object that later keyword lookups use. Any earlier typed values are discarded
				// here.
				_platPropertyManager = SettingsBase.H(GetPlatform(value));
				ConnectionStringParser tkn = new ConnectionStringParser(value);
				ConnectionDescriptor kv;
				ConnectionStringWriter s = new ConnectionStringWriter();
				// Every pair is re-serialized through the writer, so the base store holds a
				// normalized form and not the raw input.
				while ((kv = tkn.ReadNextPair()) != null) {
					s.Add(kv.Value, kv.Kind);
				}
				base.ConnectionString = s.ToText();
			}
		}

		public override void Clear() {
			// Resets the settings object and drops undocumented and user-input values. The cached
			// Keys list is kept.
			PropertyManagerInternal.nwQ();
			this._undocumentedProperties = null;
			this._userInputProperties = null;
		}

		public override ICollection Keys {
			get {
				// Built once from the settings object that exists at first access. A later
				// platform change does not refresh it.
				if (_validKeyWords == null) {
					List<string> keywords = PropertyManagerInternal.nwn();
					_validKeyWords = new ReadOnlyCollection<string>(keywords.ToArray());
				}
				return _validKeyWords;
			}
		}

		public override bool Remove(string key) {
			// The base entry is removed first. If the settings object then reports failure, the
			// result is false even though the base entry is already gone.
			if (base.Remove(key)) {
				if (PropertyManagerInternal.nwC(key)) {
					return true;
				}
			}
			return false;
		}

		public override bool ContainsKey(string keyword) {
			// The settings object is checked first, so documented keywords count as present even
			// when they are absent from the base store.
			if (PropertyManagerInternal.nwp(keyword)) {
				return true;
			}
			return base.ContainsKey(keyword);
		}

		private Exception InvalidKeyword(string keyword) {
			return new ArgumentException(ErrorFactory.c("Keyword not supported: '{0}'", new object[] { keyword }));
		}

		/// <summary>
		/// The base store keeps the string form under the display name, such as "Auth Scheme". The
		/// user-input collection keeps the raw value under the normalized name, such as
		/// "authscheme".
		/// </summary>
		private void SetValue(string key, object value) {
			base[key] = value == null ? null : Convert.ToString(value);
			string normalizedKey = regex.Replace(key, String.Empty).ToLowerInvariant();
			this.UserInputProperties.t(normalizedKey, value);
		}

		/// <summary>
		/// Order matters: documented settings, then the undocumented list, then the "_persist_"
		/// prefix. A documented keyword always wins over an undocumented one with the same name.
		/// </summary>
		public override bool TryGetValue(string key, out object value) {
			key = regex.Replace(key, String.Empty).ToLowerInvariant();
			value = null;
			if(PropertyManagerInternal.hh(key, out value)) {
				return true;
			}
			// A listed keyword reports success even when it was never set, and its value is then
			// null.
			if (ProviderUndocumentedPropertyList.Contains(key)) {
				if (UndocumentedProperties.ContainsKey(key)) {
					value = UndocumentedProperties[key];
				} else {
					value = null;
				}
				return true;
			}
			// Keys with the "_persist_" prefix are accepted. A stored value is returned when
			// present; otherwise value stays null.
			if (key.StartsWith("_persist_")) {
				string stored;
				if (UndocumentedProperties.TryGetValue(key, out stored)) {
					value = stored;
				}
				return true;
			}
			return false;
		}

		internal Dictionary<string, string> UndocumentedProperties {
			get {
				if (this._undocumentedProperties == null)
					this._undocumentedProperties = new Dictionary<string, string>();
				return this._undocumentedProperties;
			}
		}

		internal HeaderCollection UserInputProperties {
			get {
				if (this._userInputProperties == null)
					this._userInputProperties = new HeaderCollection();
				return this._userInputProperties;
			}
		}

		private List<string> ProviderUndocumentedPropertyList {
			get {
				if (this._providerUndocumentedPropertyList == null) {
					this._providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
				}
				return this._providerUndocumentedPropertyList;
			}
		}

		/// <summary>
		/// Keys here are lowercase with no whitespace, because lookups are matched against the
		/// normalized form. A new entry added in any other form would never match.
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList() {
			List<string> defaultProviderUndocumentedPropertyList = new List<string>(new string[] { "accept", "acceptcontenttype", "allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "azureaccount", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "checkpromptmode", "class", "columnprefixdelimiter", "connectiontype", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "datestringformat", "datetimestringformat", "dbtable", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepaging", "enablepowerbicriteriamodifier", "encalgo", "enciv", "enckey", "enckeylen", "encodepostdata", "errormsgxpath", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "followredirects", "generateschemaoptions", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignorecontenttype", "ignoretypeerrors", "includeresourcecolumns", "includesubdirectories", "includesynonyms", "invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl", "keycolumnname", "logprefix", "maxbinarysize", "maxkeycolumnsize", "maxprecision", "maxthreads", "metadatabidiformatstr", "minimumdatetime", "oauthencryptkey", "oauthrefreshcontext", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "pathdelimiter", "pli", "preferreddateformats", "preferredtimeformats", "prefixcolumns", "preloaddatalocation", "profile", "profilesettings", "prompt", "providerpermissions", "pushkeycolumn", "pushrowsfornullrepeat", "pwd", "query", "querycache", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replaceinvalidvalueswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "resultcodexpath", "resultsuccesscode", "returncatalog", "returnschema", "returnviewsastables", "rolearn", "schemacacheduration", "selectmethod", "serialization.format", "setbigstringtryclob", "sharepointurl", "sorttablecolumns", "sorttablecolumnsordinal", "sqldbmsname", "sslcert", "ssopassword", "ssoprovider", "ssouser", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions", "tableidentificationoptions", "tablename", "testpooledconnection", "throwskeynotfound", "timestringformat", "tokenstorecontext", "transactionasbatch", "uid", "urirequestbody", "urirequestcontenttype", "urirequestmethod", "url", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "useec2roles", "useinternalsecurityapi", "useplatformsslvalidator", "useragent", "username", "userviewsschemaname", "usesso", "validatestoredprocedureparameters", "webservertimeout" });
			return defaultProviderUndocumentedPropertyList;
		}

		/// <summary>
		/// Same normalization and order as TryGetValue. A false result makes the indexer throw
		/// "Keyword not supported".
		/// </summary>
		private bool TrySetValue(string key, object value) {
			key = regex.Replace(key, String.Empty).ToLowerInvariant();
			// When the settings object accepts the key, the value is also mirrored into the base
			// store under the mapped name.
			if(PropertyManagerInternal.hX(key, value)) {
				string mapped = PropertyManagerInternal.nwI(key);
				// If the mapped name fails this check, nothing is stored and the call reports
				// failure.
				if(StringUtil2.Tk(mapped)) {
					return false;
				}
				SetValue(mapped, value);
				return true;
			}
			// Undocumented values are stored as strings and overwrite any earlier value. Null
			// input is stored as Convert.ToString(null).
			if (ProviderUndocumentedPropertyList.Contains(key)) {
				if (UndocumentedProperties.ContainsKey(key)) {
					UndocumentedProperties[key] = Convert.ToString(value);
				} else {
					UndocumentedProperties.Add(key, Convert.ToString(value));
				}
				return true;
			}
			return false;
		}

		
		/// <summary>
		/// Your account access key. This value is accessible from your security credentials page.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Access Key")]
		[System.ComponentModel.Description(@"Your account access key. This value is accessible from your security credentials page.")]
		[System.ComponentModel.Category("Authentication")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string AccessKey {
			get {
				return PropertyManagerInternal.kfm;
			}
			// Every typed setter follows this order: update the settings object, then mirror the
			// value through SetValue. Skipping the second step would leave ConnectionString and
			// the keyword indexer stale.
			set {
				PropertyManagerInternal.kfm = value;
				// The literal must match the keyword name known to the settings object, or the
				// base and typed views can disagree.
				SetValue("Access Key", value);
			}
		}

		
		/// <summary>
		/// The API Key used to identify the user to IBM Cloud.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Api Key")]
		[System.ComponentModel.Description(@"The API Key used to identify the user to IBM Cloud.")]
		[System.ComponentModel.Category("Authentication")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string ApiKey {
			get {
				return PropertyManagerInternal.y;
			}
			set {
				PropertyManagerInternal.y = value;
				SetValue("Api Key", value);
			}
		}

		
		/// <summary>
		/// The authentication secret used to request and obtain the OAuth Access Token.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Auth Key")]
		[System.ComponentModel.Description(@"The authentication secret used to request and obtain the OAuth Access Token.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string AuthKey {
			get {
				return PropertyManagerInternal.g;
			}
			set {
				PropertyManagerInternal.g = value;
				SetValue("Auth Key", value);
			}
		}

		
		/// <summary>
		/// Value that will be prepended to the secret for the Authorization header.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Authorization Header Prefix")]
		[System.ComponentModel.Description(@"Value that will be prepended to the secret for the Authorization header.")]
		[System.ComponentModel.Category("Authentication")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string AuthorizationHeaderPrefix {
			get {
				return PropertyManagerInternal.S;
			}
			set {
				PropertyManagerInternal.S = value;
				SetValue("Authorization Header Prefix", value);
			}
		}

		
		/// <summary>
		/// The type of authentication to use when connecting to remote services.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Auth Scheme")]
		[System.ComponentModel.Description(@"The type of authentication to use when connecting to remote services.")]
		[CandidateValue("AwsRootKeys,AwsEC2Roles,AwsIAMRoles,ADFS,Okta,PingFederate,AwsTempCredentials,AwsCredentialsFile,AzureAD,AzureMSI,AzureServicePrincipal,AzureServicePrincipalCert,AccessKey,AzureStorageSAS,HMAC,OAuth,Basic,OneLogin,SFTP,None,Negotiate,OAuthJWT,GCPInstanceAccount,Digest,OAuthPassword,OAuthClient,OAuthPKCE,")]
		[System.ComponentModel.Category("Authentication")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string AuthScheme {
			get {
				return PropertyManagerInternal.f;
			}
			set {
				PropertyManagerInternal.f = value;
				SetValue("Auth Scheme", value);
			}
		}

		
		/// <summary>
		/// The authentication token used to request and obtain the OAuth Access Token.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Auth Token")]
		[System.ComponentModel.Description(@"The authentication token used to request and obtain the OAuth Access Token.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string AuthToken {
			get {
				return PropertyManagerInternal.O;
			}
			set {
				PropertyManagerInternal.O = value;
				SetValue("Auth Token", value);
			}
		}

		
		/// <summary>
		/// Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(false)]
		[System.ComponentModel.DisplayName("Auto Cache")]
		[System.ComponentModel.Description(@"Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
		[System.ComponentModel.Category("Caching")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public bool AutoCache {
			get {
				return PropertyManagerInternal.q;
			}
			set {
				PropertyManagerInternal.q = value;
				SetValue("Auto Cache", value);
			}
		}

		
		/// <summary>
		/// Your AWS account access key. This value is accessible from your AWS security credentials page.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("AWS Access Key")]
		[System.ComponentModel.Description(@"Your AWS account access key. This value is accessible from your AWS security credentials page.")]
		[System.ComponentModel.Category("AWS Authentication")]
				[MyBrowsable]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string AWSAccessKey {
			get {
				return PropertyManagerInternal.e;
			}
			set {
				PropertyManagerInternal.e = value;
				SetValue("AWS Access Key", value);
			}
		}

		
		/// <summary>
		/// The path to the AWS Credentials File to be used for authentication.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("AWS Credentials File")]
		[System.ComponentModel.Description(@"The path to the AWS Credentials File to be used for authentication.")]
		[System.ComponentModel.Category("AWS Authentication")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string AWSCredentialsFile {
			get {
				return PropertyManagerInternal.i;
			}
			set {
				PropertyManagerInternal.i = value;
				SetValue("AWS Credentials File", value);
			}
		}

		
		/// <summary>
		/// The name of the profile to be used from the supplied AWSCredentialsFile.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("default")]
		[System.ComponentModel.DisplayName("AWS Credentials File Profile")]
		[System.ComponentModel.Description(@"The name of the profile to be used from the supplied AWSCredentialsFile.")]
		[System.ComponentModel.Category("AWS Authentication")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string AWSCredentialsFileProfile {
			get {
				return PropertyManagerInternal.v;
			}
			set {
				PropertyManagerInternal.v = value;
				SetValue("AWS Credentials File Profile", value);
			}
		}

		
		/// <summary>
		/// A unique identifier that might be required when you assume a role in another account.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("AWS External Id")]
		[System.ComponentModel.Description(@"A unique identifier that might be required when you assume a role in another account.")]
		[System.ComponentModel.Category("AWS Authentication")]
				[MyBrowsable]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string AWSExternalId {
			get {
				return PropertyManagerInternal.R;
			}
			set {
				PropertyManagerInternal.R = value;
				SetValue("AWS External Id", value);
			}
		}

		
		/// <summary>
		/// The ARN of the SAML Identity provider in your AWS account.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("AWS Principal ARN")]
		[System.ComponentModel.Description(@"The ARN of the SAML Identity provider in your AWS account.")]
		[System.ComponentModel.Category("AWS Authentication")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string AWSPrincipalARN {
			get {
				return PropertyManagerInternal.b;
			}
			set {
				PropertyManagerInternal.b = value;
				SetValue("AWS Principal ARN", value);
			}
		}

		
		/// <summary>
		/// The hosting region for your Amazon Web Services.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("NORTHERNVIRGINIA")]
		[System.ComponentModel.DisplayName("AWS Region")]
		[System.ComponentModel.Description(@"The hosting region for your Amazon Web Services.")]
		[System.ComponentModel.Category("AWS Authentication")]
				[MyBrowsable]
		[CandidateValue("OHIO,NORTHERNVIRGINIA,NORTHERNCALIFORNIA,OREGON,CAPETOWN,HONGKONG,JAKARTA,MUMBAI,OSAKA,SEOUL,SINGAPORE,SYDNEY,TOKYO,CENTRAL,BEIJING,NINGXIA,FRANKFURT,IRELAND,LONDON,MILAN,PARIS,STOCKHOLM,ZURICH,TELAVIV,BAHRAIN,UAE,SAOPAULO,GOVCLOUDEAST,GOVCLOUDWEST")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string AWSRegion {
			get {
				return PropertyManagerInternal.kfn;
			}
			set {
				PropertyManagerInternal.kfn = value;
				SetValue("AWS Region", value);
			}
		}

		
		/// <summary>
		/// The Amazon Resource Name of the role to use when authenticating.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("AWS Role ARN")]
		[System.ComponentModel.Description(@"The Amazon Resource Name of the role to use when authenticating.")]
		[System.ComponentModel.Category("AWS Authentication")]
				[MyBrowsable]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string AWSRoleARN {
			get {
				return PropertyManagerInternal.a;
			}
			set {
				PropertyManagerInternal.a = value;
				SetValue("AWS Role ARN", value);
			}
		}

		
		/// <summary>
		/// Your AWS account secret key. This value is accessible from your AWS security credentials page.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("AWS Secret Key")]
		[System.ComponentModel.Description(@"Your AWS account secret key. This value is accessible from your AWS security credentials page.")]
		[System.ComponentModel.Category("AWS Authentication")]
				[MyBrowsable]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string AWSSecretKey {
			get {
				return PropertyManagerInternal.C;
			}
			set {
				PropertyManagerInternal.C = value;
				SetValue("AWS Secret Key", value);
			}
		}

		
		/// <summary>
		/// Your AWS session token.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("AWS Session Token")]
		[System.ComponentModel.Description(@"Your AWS session token.")]
		[System.ComponentModel.Category("AWS Authentication")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string AWSSessionToken {
			get {
				return PropertyManagerInternal.D;
			}
			set {
				PropertyManagerInternal.D = value;
				SetValue("AWS Session Token", value);
			}
		}

		
		/// <summary>
		/// The OAuth 2.0 access token or OpenID Connect ID token that is provided by an identity provider.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("AWS Web Identity Token")]
		[System.ComponentModel.Description(@"The OAuth 2.0 access token or OpenID Connect ID token that is provided by an identity provider.")]
		[System.ComponentModel.Category("AWS Authentication")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string AWSWebIdentityToken {
			get {
				return PropertyManagerInternal.w;
			}
			set {
				PropertyManagerInternal.w = value;
				SetValue("AWS Web Identity Token", value);
			}
		}

		
		/// <summary>
		/// The storage key associated with your Azure account.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Azure Access Key")]
		[System.ComponentModel.Description(@"The storage key associated with your Azure account.")]
		[System.ComponentModel.Category("Azure Authentication")]
				[MyBrowsable]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string AzureAccessKey {
			get {
				return PropertyManagerInternal.K;
			}
			set {
				PropertyManagerInternal.K = value;
				SetValue("Azure Access Key", value);
			}
		}

		
		/// <summary>
		/// The Azure Environment to use when establishing a connection.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("GLOBAL")]
		[System.ComponentModel.DisplayName("Azure Environment")]
		[System.ComponentModel.Description(@"The Azure Environment to use when establishing a connection.")]
		[System.ComponentModel.Category("Azure Authentication")]
		[CandidateValue("GLOBAL,CHINA,USGOVT,USGOVTDOD")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string AzureEnvironment {
			get {
				return PropertyManagerInternal.m;
			}
			set {
				PropertyManagerInternal.m = value;
				SetValue("Azure Environment", value);
			}
		}

		
		/// <summary>
		/// A shared access key signature that may be used for authentication.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Azure Shared Access Signature")]
		[System.ComponentModel.Description(@"A shared access key signature that may be used for authentication.")]
		[System.ComponentModel.Category("Azure Authentication")]
				[MyBrowsable]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string AzureSharedAccessSignature {
			get {
				return PropertyManagerInternal.t;
			}
			set {
				PropertyManagerInternal.t = value;
				SetValue("Azure Shared Access Signature", value);
			}
		}

		
		/// <summary>
		/// The name of your Azure storage account.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Azure Storage Account")]
		[System.ComponentModel.Description(@"The name of your Azure storage account.")]
		[System.ComponentModel.Category("Azure Authentication")]
				[MyBrowsable]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string AzureStorageAccount {
			get {
				return PropertyManagerInternal.u;
			}
			set {
				PropertyManagerInternal.u = value;
				SetValue("Azure Storage Account", value);
			}
		}

		
		/// <summary>
		/// The Microsoft Online tenant being used to access data. If not specified, your default tenant is used.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Azure Tenant")]
		[System.ComponentModel.Description(@"The Microsoft Online tenant being used to access data. If not specified, your default tenant is used.")]
		[System.ComponentModel.Category("Azure Authentication")]
				[MyBrowsable]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string AzureTenant {
			get {
				return PropertyManagerInternal.P;
			}
			set {
				PropertyManagerInternal.P = value;
				SetValue("Azure Tenant", value);
			}
		}

		
		/// <summary>
		/// Set BackwardsCompatibilityMode to true to use the XML/JSON functionality and features available in the 2017 version.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(false)]
		[System.ComponentModel.DisplayName("Backwards Compatibility Mode")]
		[System.ComponentModel.Description(@"Set BackwardsCompatibilityMode to true to use the XML/JSON functionality and features available in the 2017 version.")]
		[System.ComponentModel.Category("JSON and XML")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public bool BackwardsCompatibilityMode {
			get {
				return PropertyManagerInternal.kfo;
			}
			set {
				PropertyManagerInternal.kfo = value;
				SetValue("Backwards Compatibility Mode", value);
			}
		}

		
		/// <summary>
		/// The maximum size of each batch operation to submit.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(0)]
		[System.ComponentModel.DisplayName("Batch Size")]
		[System.ComponentModel.Description(@"The maximum size of each batch operation to submit.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public int BatchSize {
			get {
				return PropertyManagerInternal.W;
			}
			set {
				PropertyManagerInternal.W = value;
				// Ints and bools pass through Convert.ToString with the current culture in
				// SetValue. The ConnectionString getter re-formats them with the invariant
				// culture.
				SetValue("Batch Size", value);
			}
		}

		
		/// <summary>
		/// This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Browsable Schemas")]
		[System.ComponentModel.Description(@"This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.")]
		[System.ComponentModel.Category("Schema")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string BrowsableSchemas {
			get {
				return PropertyManagerInternal.n;
			}
			set {
				PropertyManagerInternal.n = value;
				SetValue("Browsable Schemas", value);
			}
		}

		
		/// <summary>
		/// The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Cache Connection")]
		[System.ComponentModel.Description(@"The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
		[System.ComponentModel.Category("Caching")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string CacheConnection {
			get {
				return PropertyManagerInternal.X;
			}
			set {
				PropertyManagerInternal.X = value;
				SetValue("Cache Connection", value);
			}
		}

		
		/// <summary>
		/// Specifies the path to the cache when caching to a file.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("%APPDATA%\\CData\\REST Data Provider")]
		[System.ComponentModel.DisplayName("Cache Location")]
		[System.ComponentModel.Description(@"Specifies the path to the cache when caching to a file.")]
		[System.ComponentModel.Category("Caching")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string CacheLocation {
			get {
				return PropertyManagerInternal.L;
			}
			set {
				PropertyManagerInternal.L = value;
				SetValue("Cache Location", value);
			}
		}

		
		/// <summary>
		/// This property determines whether or not to cache the table metadata to a file store.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(false)]
		[System.ComponentModel.DisplayName("Cache Metadata")]
		[System.ComponentModel.Description(@"This property determines whether or not to cache the table metadata to a file store.")]
		[System.ComponentModel.Category("Caching")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public bool CacheMetadata {
			get {
				return PropertyManagerInternal.T;
			}
			set {
				PropertyManagerInternal.T = value;
				SetValue("Cache Metadata", value);
			}
		}

		
		/// <summary>
		/// The name of the provider to be used to cache data.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Cache Provider")]
		[System.ComponentModel.Description(@"The name of the provider to be used to cache data.")]
		[System.ComponentModel.Category("Caching")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string CacheProvider {
			get {
				return PropertyManagerInternal.J;
			}
			set {
				PropertyManagerInternal.J = value;
				SetValue("Cache Provider", value);
			}
		}

		
		/// <summary>
		/// The tolerance for stale data in the cache specified in seconds when using AutoCache .
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(600)]
		[System.ComponentModel.DisplayName("Cache Tolerance")]
		[System.ComponentModel.Description(@"The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
		[System.ComponentModel.Category("Caching")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public int CacheTolerance {
			get {
				return PropertyManagerInternal.kfp;
			}
			set {
				PropertyManagerInternal.kfp = value;
				SetValue("Cache Tolerance", value);
			}
		}

		
		/// <summary>
		/// The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Callback URL")]
		[System.ComponentModel.Description(@"The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string CallbackURL {
			get {
				return PropertyManagerInternal.Z;
			}
			set {
				PropertyManagerInternal.Z = value;
				SetValue("Callback URL", value);
			}
		}

		
		/// <summary>
		/// Specifies the session character set for encoding and decoding character data transferred to and from the REST file. The default value is UTF-8.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("UTF-8")]
		[System.ComponentModel.DisplayName("Charset")]
		[System.ComponentModel.Description(@"Specifies the session character set for encoding and decoding character data transferred to and from the REST file. The default value is UTF-8.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string Charset {
			get {
				return PropertyManagerInternal.yH;
			}
			set {
				PropertyManagerInternal.yH = value;
				SetValue("Charset", value);
			}
		}

		
		/// <summary>
		/// This property can be used to specify the format of data (e.g., currency values) that is accepted by the client application.  This property can be used when the client application does not support the machine's culture settings. For example, Microsoft Access requires 'en-US'.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Client Culture")]
		[System.ComponentModel.Description(@"This property can be used to specify the format of data (e.g., currency values) that is accepted by the client application.  This property can be used when the client application does not support the machine's culture settings. For example, Microsoft Access requires 'en-US'.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string ClientCulture {
			get {
				return PropertyManagerInternal.yy;
			}
			set {
				PropertyManagerInternal.yy = value;
				SetValue("Client Culture", value);
			}
		}

		
		/// <summary>
		/// The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(0)]
		[System.ComponentModel.DisplayName("Connection Life Time")]
		[System.ComponentModel.Description(@"The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public int ConnectionLifeTime {
			get {
				return PropertyManagerInternal.kfq;
			}
			set {
				PropertyManagerInternal.kfq = value;
				SetValue("Connection Life Time", value);
			}
		}

		
		/// <summary>
		/// The location of the settings file where MFA credentials are saved.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("%APPDATA%\\CData\\REST Data Provider\\CredentialsFile.txt")]
		[System.ComponentModel.DisplayName("Credentials Location")]
		[System.ComponentModel.Description(@"The location of the settings file where MFA credentials are saved.")]
		[System.ComponentModel.Category("AWS Authentication")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string CredentialsLocation {
			get {
				return PropertyManagerInternal.yg;
			}
			set {
				PropertyManagerInternal.yg = value;
				SetValue("Credentials Location", value);
			}
		}

		
		/// <summary>
		/// This setting can be used to specify culture settings that determine how the provider interprets certain data types that are passed into the provider. For example, setting Culture='de-DE' will output German formats even on an American machine.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Culture")]
		[System.ComponentModel.Description(@"This setting can be used to specify culture settings that determine how the provider interprets certain data types that are passed into the provider. For example, setting Culture='de-DE' will output German formats even on an American machine.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string Culture {
			get {
				return PropertyManagerInternal.yS;
			}
			set {
				PropertyManagerInternal.yS = value;
				SetValue("Culture", value);
			}
		}

		
		/// <summary>
		/// Other headers as determined by the user (optional).
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Custom Headers")]
		[System.ComponentModel.Description(@"Other headers as determined by the user (optional).")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string CustomHeaders {
			get {
				return PropertyManagerInternal.yf;
			}
			set {
				PropertyManagerInternal.yf = value;
				SetValue("Custom Headers", value);
			}
		}

		
		/// <summary>
		/// The custom query string to be included in the request.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Custom Url Params")]
		[System.ComponentModel.Description(@"The custom query string to be included in the request.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string CustomUrlParams {
			get {
				return PropertyManagerInternal.yO;
			}
			set {
				PropertyManagerInternal.yO = value;
				SetValue("Custom Url Params", value);
			}
		}

		
		/// <summary>
		/// Specifies the data model to use when parsing XML/JSON documents and generating the database metadata.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("Document")]
		[System.ComponentModel.DisplayName("Data Model")]
		[System.ComponentModel.Description(@"Specifies the data model to use when parsing XML/JSON documents and generating the database metadata.")]
		[System.ComponentModel.Category("JSON and XML")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[CandidateValue("Document,FlattenedDocuments,Relational")]
		public string DataModel {
			get {
				return PropertyManagerInternal.ye;
			}
			set {
				PropertyManagerInternal.ye = value;
				SetValue("Data Model", value);
			}
		}

		
		/// <summary>
		/// This property specifies a URI for the resource location.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Data Source")]
		[System.ComponentModel.Description(@"This property specifies a URI for the resource location.")]
		[System.ComponentModel.Category("")]
				[MyBrowsable]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string DataSource {
			get {
				return PropertyManagerInternal.yi;
			}
			set {
				PropertyManagerInternal.yi = value;
				// The display name here contains a space, but lookups strip whitespace, so
				// "DataSource" and "Data Source" reach the same setting.
				SetValue("Data Source", value);
			}
		}

		
		/// <summary>
		/// Limit the subfolders recursively scanned when IncludeSubdirectories is enabled.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("-1")]
		[System.ComponentModel.DisplayName("Directory Retrieval Depth")]
		[System.ComponentModel.Description(@"Limit the subfolders recursively scanned when IncludeSubdirectories is enabled.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string DirectoryRetrievalDepth {
			get {
				return PropertyManagerInternal.yv;
			}
			set {
				PropertyManagerInternal.yv = value;
				SetValue("Directory Retrieval Depth", value);
			}
		}

		
		/// <summary>
		/// Comma-separated list of file extensions to exclude from the set of the files modeled as tables.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Exclude Files")]
		[System.ComponentModel.Description(@"Comma-separated list of file extensions to exclude from the set of the files modeled as tables.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string ExcludeFiles {
			get {
				return PropertyManagerInternal.yR;
			}
			set {
				PropertyManagerInternal.yR = value;
				SetValue("Exclude Files", value);
			}
		}

		
		/// <summary>
		/// A password used to authenticate to a proxy-based firewall.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Firewall Password")]
		[System.ComponentModel.Description(@"A password used to authenticate to a proxy-based firewall.")]
		[System.ComponentModel.Category("Firewall")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.PasswordPropertyText(true)]
		public string FirewallPassword {
			get {
				return PropertyManagerInternal.yb;
			}
			set {
				PropertyManagerInternal.yb = value;
				SetValue("Firewall Password", value);
			}
		}

		
		/// <summary>
		/// The TCP port for a proxy-based firewall.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(0)]
		[System.ComponentModel.DisplayName("Firewall Port")]
		[System.ComponentModel.Description(@"The TCP port for a proxy-based firewall.")]
		[System.ComponentModel.Category("Firewall")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public int FirewallPort {
			get {
				return PropertyManagerInternal.kfr;
			}
			set {
				PropertyManagerInternal.kfr = value;
				SetValue("Firewall Port", value);
			}
		}

		
		/// <summary>
		/// The name or IP address of a proxy-based firewall.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Firewall Server")]
		[System.ComponentModel.Description(@"The name or IP address of a proxy-based firewall.")]
		[System.ComponentModel.Category("Firewall")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string FirewallServer {
			get {
				return PropertyManagerInternal.yq;
			}
			set {
				PropertyManagerInternal.yq = value;
				SetValue("Firewall Server", value);
			}
		}

		
		/// <summary>
		/// The protocol used by a proxy-based firewall.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("NONE")]
		[System.ComponentModel.DisplayName("Firewall Type")]
		[System.ComponentModel.Description(@"The protocol used by a proxy-based firewall.")]
		[System.ComponentModel.Category("Firewall")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		public string FirewallType {
			get {
				return PropertyManagerInternal.ya;
			}
			set {
				PropertyManagerInternal.ya = value;
				SetValue("Firewall Type", value);
			}
		}

		
		/// <summary>
		/// The user name to use to authenticate with a proxy-based firewall.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Firewall User")]
		[System.ComponentModel.Description(@"The user name to use to authenticate with a proxy-based firewall.")]
		[System.ComponentModel.Category("Firewall")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string FirewallUser {
			get {
				return PropertyManagerInternal.yC;
			}
			set {
				PropertyManagerInternal.yC = value;
				SetValue("Firewall User", value);
			}
		}

		
		/// <summary>
		/// By default, nested arrays are returned as strings of XML/JSON. The FlattenArrays property can be used to flatten the elements of nested arrays into columns of their own. Set FlattenArrays to the number of elements you want to return from nested arrays.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Flatten Arrays")]
		[System.ComponentModel.Description(@"By default, nested arrays are returned as strings of XML/JSON. The FlattenArrays property can be used to flatten the elements of nested arrays into columns of their own. Set FlattenArrays to the number of elements you want to return from nested arrays.")]
		[System.ComponentModel.Category("JSON and XML")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string FlattenArrays {
			get {
				return PropertyManagerInternal.yD;
			}
			set {
				PropertyManagerInternal.yD = value;
				SetValue("Flatten Arrays", value);
			}
		}

		
		/// <summary>
		/// Set FlattenObjects to true to flatten object properties into columns of their own. Otherwise, objects nested in arrays are returned as strings of XML/JSON.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(true)]
		[System.ComponentModel.DisplayName("Flatten Objects")]
		[System.ComponentModel.Description(@"Set FlattenObjects to true to flatten object properties into columns of their own. Otherwise, objects nested in arrays are returned as strings of XML/JSON.")]
		[System.ComponentModel.Category("JSON and XML")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public bool FlattenObjects {
			get {
				return PropertyManagerInternal.B;
			}
			set {
				PropertyManagerInternal.B = value;
				SetValue("Flatten Objects", value);
			}
		}

		
		/// <summary>
		/// The format used to parse all CSV files.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("CsvDelimited")]
		[System.ComponentModel.DisplayName("FMT")]
		[System.ComponentModel.Description(@"The format used to parse all CSV files.")]
		[System.ComponentModel.Category("CSV")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string FMT {
			get {
				return PropertyManagerInternal.yw;
			}
			set {
				PropertyManagerInternal.yw = value;
				SetValue("FMT", value);
			}
		}

		
		/// <summary>
		/// The ID of a folder in Google Drive. If set, the resource location specified by the URI is relative to the Folder ID for all operations.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Folder Id")]
		[System.ComponentModel.Description(@"The ID of a folder in Google Drive. If set, the resource location specified by the URI is relative to the Folder ID for all operations.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string FolderId {
			get {
				return PropertyManagerInternal.yK;
			}
			set {
				PropertyManagerInternal.yK = value;
				SetValue("Folder Id", value);
			}
		}

		
		/// <summary>
		/// The Format property specifies the format reported by the data source.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("JSON")]
		[System.ComponentModel.DisplayName("Format")]
		[System.ComponentModel.Description(@"The Format property specifies the format reported by the data source.")]
		[System.ComponentModel.Category("Connection")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[CandidateValue("XML,JSON,CSV")]
		public string Format {
			get {
				return PropertyManagerInternal.ym;
			}
			set {
				PropertyManagerInternal.ym = value;
				SetValue("Format", value);
			}
		}

		
		/// <summary>
		/// Indicates the user preference as to when schemas should be generated and saved.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("Never")]
		[System.ComponentModel.DisplayName("Generate Schema Files")]
		[System.ComponentModel.Description(@"Indicates the user preference as to when schemas should be generated and saved.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[CandidateValue("Never,OnUse,OnStart,OnCreate")]
		public string GenerateSchemaFiles {
			get {
				return PropertyManagerInternal.yt;
			}
			set {
				PropertyManagerInternal.yt = value;
				SetValue("Generate Schema Files", value);
			}
		}

		
		/// <summary>
		/// Whether to get column names from the first line of CSV files.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(true)]
		[System.ComponentModel.DisplayName("Include Column Headers")]
		[System.ComponentModel.Description(@"Whether to get column names from the first line of CSV files.")]
		[System.ComponentModel.Category("CSV")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public bool IncludeColumnHeaders {
			get {
				return PropertyManagerInternal.kfs;
			}
			set {
				PropertyManagerInternal.kfs = value;
				SetValue("Include Column Headers", value);
			}
		}

		
		/// <summary>
		/// Indicates if you want to include Dropbox team files and folders.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(false)]
		[System.ComponentModel.DisplayName("Include Dropbox Team Resources")]
		[System.ComponentModel.Description(@"Indicates if you want to include Dropbox team files and folders.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public bool IncludeDropboxTeamResources {
			get {
				return PropertyManagerInternal.U;
			}
			set {
				PropertyManagerInternal.U = value;
				SetValue("Include Dropbox Team Resources", value);
			}
		}

		
		/// <summary>
		/// Comma-separated list of file extensions to include into the set of the files modeled as tables.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Include Files")]
		[System.ComponentModel.Description(@"Comma-separated list of file extensions to include into the set of the files modeled as tables.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string IncludeFiles {
			get {
				return PropertyManagerInternal.yu;
			}
			set {
				PropertyManagerInternal.yu = value;
				SetValue("Include Files", value);
			}
		}

		
		/// <summary>
		/// Whether Google Drive shared drive items should be included in results. If not present or set to false, then shared drive items are not returned.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(false)]
		[System.ComponentModel.DisplayName("Include Items From All Drives")]
		[System.ComponentModel.Description(@"Whether Google Drive shared drive items should be included in results. If not present or set to false, then shared drive items are not returned.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public bool IncludeItemsFromAllDrives {
			get {
				return PropertyManagerInternal.G;
			}
			set {
				PropertyManagerInternal.G = value;
				SetValue("Include Items From All Drives", value);
			}
		}

		
		/// <summary>
		/// Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("OFF")]
		[System.ComponentModel.DisplayName("Initiate OAuth")]
		[System.ComponentModel.Description(@"Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[CandidateValue("OFF,REFRESH,GETANDREFRESH")]
		public string InitiateOAuth {
			get {
				return PropertyManagerInternal.yP;
			}
			set {
				PropertyManagerInternal.yP = value;
				SetValue("Initiate OAuth", value);
			}
		}

		
		/// <summary>
		/// Specifies the format of the JSON document. Only has an effect when Format is set to JSON.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("JSON")]
		[System.ComponentModel.DisplayName("JSON Format")]
		[System.ComponentModel.Description(@"Specifies the format of the JSON document. Only has an effect when Format is set to JSON.")]
		[System.ComponentModel.Category("JSON and XML")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[CandidateValue("JSON,JSONRows,LDJSON")]
		public string JSONFormat {
			get {
				return PropertyManagerInternal.yn;
			}
			set {
				PropertyManagerInternal.yn = value;
				SetValue("JSON Format", value);
			}
		}

		
		/// <summary>
		/// The Kerberos Key Distribution Center (KDC) service used to authenticate the user.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Kerberos KDC")]
		[System.ComponentModel.Description(@"The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
		[System.ComponentModel.Category("Kerberos")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string KerberosKDC {
			get {
				return PropertyManagerInternal.yX;
			}
			set {
				PropertyManagerInternal.yX = value;
				SetValue("Kerberos KDC", value);
			}
		}

		
		/// <summary>
		/// The Keytab file containing your pairs of Kerberos principals and encrypted keys.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Kerberos Keytab File")]
		[System.ComponentModel.Description(@"The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
		[System.ComponentModel.Category("Kerberos")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string KerberosKeytabFile {
			get {
				return PropertyManagerInternal.yL;
			}
			set {
				PropertyManagerInternal.yL = value;
				SetValue("Kerberos Keytab File", value);
			}
		}

		
		/// <summary>
		/// The Kerberos Realm used to authenticate the user.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Kerberos Realm")]
		[System.ComponentModel.Description(@"The Kerberos Realm used to authenticate the user.")]
		[System.ComponentModel.Category("Kerberos")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string KerberosRealm {
			get {
				return PropertyManagerInternal.yJ;
			}
			set {
				PropertyManagerInternal.yJ = value;
				SetValue("Kerberos Realm", value);
			}
		}

		
		/// <summary>
		/// The Kerberos KDC of the service.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Kerberos Service KDC")]
		[System.ComponentModel.Description(@"The Kerberos KDC of the service.")]
		[System.ComponentModel.Category("Kerberos")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string KerberosServiceKDC {
			get {
				return PropertyManagerInternal.yZ;
			}
			set {
				PropertyManagerInternal.yZ = value;
				SetValue("Kerberos Service KDC", value);
			}
		}

		
		/// <summary>
		/// The Kerberos realm of the service.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Kerberos Service Realm")]
		[System.ComponentModel.Description(@"The Kerberos realm of the service.")]
		[System.ComponentModel.Category("Kerberos")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string KerberosServiceRealm {
			get {
				return PropertyManagerInternal.gH;
			}
			set {
				PropertyManagerInternal.gH = value;
				SetValue("Kerberos Service Realm", value);
			}
		}

		
		/// <summary>
		/// The service principal name (SPN) for the Kerberos Domain Controller.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Kerberos SPN")]
		[System.ComponentModel.Description(@"The service principal name (SPN) for the Kerberos Domain Controller.")]
		[System.ComponentModel.Category("Kerberos")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string KerberosSPN {
			get {
				return PropertyManagerInternal.gy;
			}
			set {
				PropertyManagerInternal.gy = value;
				SetValue("Kerberos SPN", value);
			}
		}

		
		/// <summary>
		/// The full file path to an MIT Kerberos credential cache file.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Kerberos Ticket Cache")]
		[System.ComponentModel.Description(@"The full file path to an MIT Kerberos credential cache file.")]
		[System.ComponentModel.Category("Kerberos")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string KerberosTicketCache {
			get {
				return PropertyManagerInternal.gg;
			}
			set {
				PropertyManagerInternal.gg = value;
				SetValue("Kerberos Ticket Cache", value);
			}
		}

		
		/// <summary>
		/// A path to the directory that contains the schema files defining tables, views, and stored procedures.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("%APPDATA%\\CData\\REST Data Provider\\Schema")]
		[System.ComponentModel.DisplayName("Location")]
		[System.ComponentModel.Description(@"A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[System.ComponentModel.Category("Schema")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string Location {
			get {
				return PropertyManagerInternal.gS;
			}
			set {
				PropertyManagerInternal.gS = value;
				SetValue("Location", value);
			}
		}

		
		/// <summary>
		/// A filepath which designates the name and location of the log file.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Logfile")]
		[System.ComponentModel.Description(@"A filepath which designates the name and location of the log file.")]
		[System.ComponentModel.Category("Logging")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string Logfile {
			get {
				return PropertyManagerInternal.gf;
			}
			set {
				PropertyManagerInternal.gf = value;
				SetValue("Logfile", value);
			}
		}

		
		/// <summary>
		/// Core modules to be included in the log file.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Log Modules")]
		[System.ComponentModel.Description(@"Core modules to be included in the log file.")]
		[System.ComponentModel.Category("Logging")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string LogModules {
			get {
				return PropertyManagerInternal.gO;
			}
			set {
				PropertyManagerInternal.gO = value;
				SetValue("Log Modules", value);
			}
		}

		
		/// <summary>
		/// A string specifying the maximum file count of log files.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(-1)]
		[System.ComponentModel.DisplayName("Max Log File Count")]
		[System.ComponentModel.Description(@"A string specifying the maximum file count of log files.")]
		[System.ComponentModel.Category("Logging")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public int MaxLogFileCount {
			get {
				return PropertyManagerInternal.kft;
			}
			set {
				PropertyManagerInternal.kft = value;
				SetValue("Max Log File Count", value);
			}
		}

		
		/// <summary>
		/// A string specifying the maximum size in bytes for a log file (for example, 10 MB).
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("100MB")]
		[System.ComponentModel.DisplayName("Max Log File Size")]
		[System.ComponentModel.Description(@"A string specifying the maximum size in bytes for a log file (for example, 10 MB).")]
		[System.ComponentModel.Category("Logging")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string MaxLogFileSize {
			get {
				return PropertyManagerInternal.ge;
			}
			set {
				PropertyManagerInternal.ge = value;
				SetValue("Max Log File Size", value);
			}
		}

		
		/// <summary>
		/// Limits the number of rows returned when no aggregation or GROUP BY is used in the query. This takes precedence over LIMIT clauses.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(-1)]
		[System.ComponentModel.DisplayName("Max Rows")]
		[System.ComponentModel.Description(@"Limits the number of rows returned when no aggregation or GROUP BY is used in the query. This takes precedence over LIMIT clauses.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public int MaxRows {
			get {
				return PropertyManagerInternal.kfu;
			}
			set {
				PropertyManagerInternal.kfu = value;
				SetValue("Max Rows", value);
			}
		}

		
		/// <summary>
		/// Used when aggregating multiple files into one table, this property specifies a specific file to read to determined the aggregated table schema.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Metadata Discovery URI")]
		[System.ComponentModel.Description(@"Used when aggregating multiple files into one table, this property specifies a specific file to read to determined the aggregated table schema.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string MetadataDiscoveryURI {
			get {
				return PropertyManagerInternal.gi;
			}
			set {
				PropertyManagerInternal.gi = value;
				SetValue("Metadata Discovery URI", value);
			}
		}

		
		/// <summary>
		/// The serial number of the MFA device if one is being used.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("MFA Serial Number")]
		[System.ComponentModel.Description(@"The serial number of the MFA device if one is being used.")]
		[System.ComponentModel.Category("AWS Authentication")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string MFASerialNumber {
			get {
				return PropertyManagerInternal.gv;
			}
			set {
				PropertyManagerInternal.gv = value;
				SetValue("MFA Serial Number", value);
			}
		}

		
		/// <summary>
		/// The temporary token available from your MFA device.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("MFA Token")]
		[System.ComponentModel.Description(@"The temporary token available from your MFA device.")]
		[System.ComponentModel.Category("AWS Authentication")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string MFAToken {
			get {
				return PropertyManagerInternal.gR;
			}
			set {
				PropertyManagerInternal.gR = value;
				SetValue("MFA Token", value);
			}
		}

		
		/// <summary>
		/// The access token for connecting using OAuth.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("OAuth Access Token")]
		[System.ComponentModel.Description(@"The access token for connecting using OAuth.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OAuthAccessToken {
			get {
				return PropertyManagerInternal.gb;
			}
			set {
				PropertyManagerInternal.gb = value;
				SetValue("OAuth Access Token", value);
			}
		}

		
		/// <summary>
		/// The OAuth access token secret for connecting using OAuth.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("OAuth Access Token Secret")]
		[System.ComponentModel.Description(@"The OAuth access token secret for connecting using OAuth.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OAuthAccessTokenSecret {
			get {
				return PropertyManagerInternal.gq;
			}
			set {
				PropertyManagerInternal.gq = value;
				SetValue("OAuth Access Token Secret", value);
			}
		}

		
		/// <summary>
		/// The URL to retrieve the OAuth access token from.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("OAuth Access Token URL")]
		[System.ComponentModel.Description(@"The URL to retrieve the OAuth access token from.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OAuthAccessTokenURL {
			get {
				return PropertyManagerInternal.ga;
			}
			set {
				PropertyManagerInternal.ga = value;
				SetValue("OAuth Access Token URL", value);
			}
		}

		
		/// <summary>
		/// The authorization URL for the OAuth service.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("OAuth Authorization URL")]
		[System.ComponentModel.Description(@"The authorization URL for the OAuth service.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OAuthAuthorizationURL {
			get {
				return PropertyManagerInternal.gC;
			}
			set {
				PropertyManagerInternal.gC = value;
				SetValue("OAuth Authorization URL", value);
			}
		}

		
		/// <summary>
		/// The client Id assigned when you register your application with an OAuth authorization server.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("OAuth Client Id")]
		[System.ComponentModel.Description(@"The client Id assigned when you register your application with an OAuth authorization server.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OAuthClientId {
			get {
				return PropertyManagerInternal.gD;
			}
			set {
				PropertyManagerInternal.gD = value;
				SetValue("OAuth Client Id", value);
			}
		}

		
		/// <summary>
		/// The client secret assigned when you register your application with an OAuth authorization server.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("OAuth Client Secret")]
		[System.ComponentModel.Description(@"The client secret assigned when you register your application with an OAuth authorization server.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OAuthClientSecret {
			get {
				return PropertyManagerInternal.gw;
			}
			set {
				PropertyManagerInternal.gw = value;
				SetValue("OAuth Client Secret", value);
			}
		}

		
		/// <summary>
		/// The lifetime in seconds of the OAuth AccessToken.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("OAuth Expires In")]
		[System.ComponentModel.Description(@"The lifetime in seconds of the OAuth AccessToken.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OAuthExpiresIn {
			get {
				return PropertyManagerInternal.gK;
			}
			set {
				PropertyManagerInternal.gK = value;
				SetValue("OAuth Expires In", value);
			}
		}

		
		/// <summary>
		/// The grant type for the OAuth flow.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("CODE")]
		[System.ComponentModel.DisplayName("OAuth Grant Type")]
		[System.ComponentModel.Description(@"The grant type for the OAuth flow.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[CandidateValue("CODE,CLIENT,PASSWORD")]
		public string OAuthGrantType {
			get {
				return PropertyManagerInternal.gm;
			}
			set {
				PropertyManagerInternal.gm = value;
				SetValue("OAuth Grant Type", value);
			}
		}

		
		/// <summary>
		/// Whether to include the callback URL in an access token request.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(true)]
		[System.ComponentModel.DisplayName("OAuth Include Callback URL")]
		[System.ComponentModel.Description(@"Whether to include the callback URL in an access token request.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public bool OAuthIncludeCallbackURL {
			get {
				return PropertyManagerInternal.kfv;
			}
			set {
				PropertyManagerInternal.kfv = value;
				SetValue("OAuth Include Callback URL", value);
			}
		}

		
		/// <summary>
		/// A space-separated list of entities that may use the JWT.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("OAuth JWT Audience")]
		[System.ComponentModel.Description(@"A space-separated list of entities that may use the JWT.")]
		[System.ComponentModel.Category("JWT OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OAuthJWTAudience {
			get {
				return PropertyManagerInternal.gt;
			}
			set {
				PropertyManagerInternal.gt = value;
				SetValue("OAuth JWT Audience", value);
			}
		}

		
		/// <summary>
		/// The JWT Certificate store.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("OAuth JWT Cert")]
		[System.ComponentModel.Description(@"The JWT Certificate store.")]
		[System.ComponentModel.Category("JWT OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OAuthJWTCert {
			get {
				return PropertyManagerInternal.gu;
			}
			set {
				PropertyManagerInternal.gu = value;
				SetValue("OAuth JWT Cert", value);
			}
		}

		
		/// <summary>
		/// The password for the OAuth JWT certificate.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("OAuth JWT Cert Password")]
		[System.ComponentModel.Description(@"The password for the OAuth JWT certificate.")]
		[System.ComponentModel.Category("JWT OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.PasswordPropertyText(true)]
		public string OAuthJWTCertPassword {
			get {
				return PropertyManagerInternal.gP;
			}
			set {
				PropertyManagerInternal.gP = value;
				SetValue("OAuth JWT Cert Password", value);
			}
		}

		
		/// <summary>
		/// The subject of the OAuth JWT certificate.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("*")]
		[System.ComponentModel.DisplayName("OAuth JWT Cert Subject")]
		[System.ComponentModel.Description(@"The subject of the OAuth JWT certificate.")]
		[System.ComponentModel.Category("JWT OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OAuthJWTCertSubject {
			get {
				return PropertyManagerInternal.gn;
			}
			set {
				PropertyManagerInternal.gn = value;
				SetValue("OAuth JWT Cert Subject", value);
			}
		}

		
		/// <summary>
		/// The type of key store containing the JWT Certificate.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("USER")]
		[System.ComponentModel.DisplayName("OAuth JWT Cert Type")]
		[System.ComponentModel.Description(@"The type of key store containing the JWT Certificate.")]
		[System.ComponentModel.Category("JWT OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,GOOGLEJSON,GOOGLEJSONBLOB")]
		public string OAuthJWTCertType {
			get {
				return PropertyManagerInternal.gX;
			}
			set {
				PropertyManagerInternal.gX = value;
				SetValue("OAuth JWT Cert Type", value);
			}
		}

		
		/// <summary>
		/// The encryption algorithm to be used in JWT authentication.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("RS256")]
		[System.ComponentModel.DisplayName("OAuth JWT Encryption")]
		[System.ComponentModel.Description(@"The encryption algorithm to be used in JWT authentication.")]
		[System.ComponentModel.Category("JWT OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[CandidateValue("RS256,RS384,RS512,ES256,ES384,ES512,HS256,HS384,HS512")]
		public string OAuthJWTEncryption {
			get {
				return PropertyManagerInternal.gL;
			}
			set {
				PropertyManagerInternal.gL = value;
				SetValue("OAuth JWT Encryption", value);
			}
		}

		
		/// <summary>
		/// The key used used for HMAC signatures with JWT tokens.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("OAuth JWT Encryption Key")]
		[System.ComponentModel.Description(@"The key used used for HMAC signatures with JWT tokens.")]
		[System.ComponentModel.Category("JWT OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.PasswordPropertyText(true)]
		public string OAuthJWTEncryptionKey {
			get {
				return PropertyManagerInternal.gJ;
			}
			set {
				PropertyManagerInternal.gJ = value;
				SetValue("OAuth JWT Encryption Key", value);
			}
		}

		
		/// <summary>
		/// A collection of extra headers that should be included in the JWT headers. Ex: header1=value1,header2=value2.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("OAuth JWT Headers")]
		[System.ComponentModel.Description(@"A collection of extra headers that should be included in the JWT headers. Ex: header1=value1,header2=value2.")]
		[System.ComponentModel.Category("JWT OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OAuthJWTHeaders {
			get {
				return PropertyManagerInternal.gZ;
			}
			set {
				PropertyManagerInternal.gZ = value;
				SetValue("OAuth JWT Headers", value);
			}
		}

		
		/// <summary>
		/// The issuer of the Java Web Token.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("OAuth JWT Issuer")]
		[System.ComponentModel.Description(@"The issuer of the Java Web Token.")]
		[System.ComponentModel.Category("JWT OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OAuthJWTIssuer {
			get {
				return PropertyManagerInternal.SH;
			}
			set {
				PropertyManagerInternal.SH = value;
				SetValue("OAuth JWT Issuer", value);
			}
		}

		
		/// <summary>
		/// The user subject for which the application is requesting delegated access.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("OAuth JWT Subject")]
		[System.ComponentModel.Description(@"The user subject for which the application is requesting delegated access.")]
		[System.ComponentModel.Category("JWT OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OAuthJWTSubject {
			get {
				return PropertyManagerInternal.Sy;
			}
			set {
				PropertyManagerInternal.Sy = value;
				SetValue("OAuth JWT Subject", value);
			}
		}

		
		/// <summary>
		/// How long the JWT should remain valid, in seconds.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(3600)]
		[System.ComponentModel.DisplayName("OAuth JWT Validity Time")]
		[System.ComponentModel.Description(@"How long the JWT should remain valid, in seconds.")]
		[System.ComponentModel.Category("JWT OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public int OAuthJWTValidityTime {
			get {
				return PropertyManagerInternal.kfw;
			}
			set {
				PropertyManagerInternal.kfw = value;
				SetValue("OAuth JWT Validity Time", value);
			}
		}

		
		/// <summary>
		/// A comma-separated list of other parameters to submit in the request for the OAuth access token in the format paramname=value.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("OAuth Params")]
		[System.ComponentModel.Description(@"A comma-separated list of other parameters to submit in the request for the OAuth access token in the format paramname=value.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OAuthParams {
			get {
				return PropertyManagerInternal.Sg;
			}
			set {
				PropertyManagerInternal.Sg = value;
				SetValue("OAuth Params", value);
			}
		}

		
		/// <summary>
		/// How to pass Client Id and Secret with OAuthGrantType is set to Password.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("Post")]
		[System.ComponentModel.DisplayName("OAuth Password Grant Mode")]
		[System.ComponentModel.Description(@"How to pass Client Id and Secret with OAuthGrantType is set to Password.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[CandidateValue("Post,Basic")]
		public string OAuthPasswordGrantMode {
			get {
				return PropertyManagerInternal.SS;
			}
			set {
				PropertyManagerInternal.SS = value;
				SetValue("OAuth Password Grant Mode", value);
			}
		}

		
		/// <summary>
		/// The OAuth refresh token for the corresponding OAuth access token.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("OAuth Refresh Token")]
		[System.ComponentModel.Description(@"The OAuth refresh token for the corresponding OAuth access token.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OAuthRefreshToken {
			get {
				return PropertyManagerInternal.Sf;
			}
			set {
				PropertyManagerInternal.Sf = value;
				SetValue("OAuth Refresh Token", value);
			}
		}

		
		/// <summary>
		/// The URL to refresh the OAuth token from.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("OAuth Refresh Token URL")]
		[System.ComponentModel.Description(@"The URL to refresh the OAuth token from.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OAuthRefreshTokenURL {
			get {
				return PropertyManagerInternal.SO;
			}
			set {
				PropertyManagerInternal.SO = value;
				SetValue("OAuth Refresh Token URL", value);
			}
		}

		
		/// <summary>
		/// The URL the service provides to retrieve request tokens from. This is required in OAuth 1.0.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("OAuth Request Token URL")]
		[System.ComponentModel.Description(@"The URL the service provides to retrieve request tokens from. This is required in OAuth 1.0.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OAuthRequestTokenURL {
			get {
				return PropertyManagerInternal.Se;
			}
			set {
				PropertyManagerInternal.Se = value;
				SetValue("OAuth Request Token URL", value);
			}
		}

		
		/// <summary>
		/// The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH . Alternatively, you can hold this location in memory by specifying a value starting with 'memory://'.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("%APPDATA%\\CData\\REST Data Provider\\OAuthSettings.txt")]
		[System.ComponentModel.DisplayName("OAuth Settings Location")]
		[System.ComponentModel.Description(@"The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH . Alternatively, you can hold this location in memory by specifying a value starting with 'memory://'.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OAuthSettingsLocation {
			get {
				return PropertyManagerInternal.Si;
			}
			set {
				PropertyManagerInternal.Si = value;
				SetValue("OAuth Settings Location", value);
			}
		}

		
		/// <summary>
		/// The Unix epoch timestamp in milliseconds when the current Access Token was created.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("OAuth Token Timestamp")]
		[System.ComponentModel.Description(@"The Unix epoch timestamp in milliseconds when the current Access Token was created.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OAuthTokenTimestamp {
			get {
				return PropertyManagerInternal.Sv;
			}
			set {
				PropertyManagerInternal.Sv = value;
				SetValue("OAuth Token Timestamp", value);
			}
		}

		
		/// <summary>
		/// The verifier code returned from the OAuth authorization URL.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("OAuth Verifier")]
		[System.ComponentModel.Description(@"The verifier code returned from the OAuth authorization URL.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OAuthVerifier {
			get {
				return PropertyManagerInternal.SR;
			}
			set {
				PropertyManagerInternal.SR = value;
				SetValue("OAuth Verifier", value);
			}
		}

		
		/// <summary>
		/// The version of OAuth being used.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("2.0")]
		[System.ComponentModel.DisplayName("OAuth Version")]
		[System.ComponentModel.Description(@"The version of OAuth being used.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[CandidateValue("1.0,2.0")]
		public string OAuthVersion {
			get {
				return PropertyManagerInternal.Sb;
			}
			set {
				PropertyManagerInternal.Sb = value;
				SetValue("OAuth Version", value);
			}
		}

		
		/// <summary>
		/// Use offline mode to get the data from the cache instead of the live source.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(false)]
		[System.ComponentModel.DisplayName("Offline")]
		[System.ComponentModel.Description(@"Use offline mode to get the data from the cache instead of the live source.")]
		[System.ComponentModel.Category("Caching")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public bool Offline {
			get {
				return PropertyManagerInternal.l;
			}
			set {
				PropertyManagerInternal.l = value;
				SetValue("Offline", value);
			}
		}

		
		/// <summary>
		/// The Oracle Cloud Object Storage namespace to use.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Oracle Namespace")]
		[System.ComponentModel.Description(@"The Oracle Cloud Object Storage namespace to use.")]
		[System.ComponentModel.Category("Connection")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string OracleNamespace {
			get {
				return PropertyManagerInternal.Sq;
			}
			set {
				PropertyManagerInternal.Sq = value;
				SetValue("Oracle Namespace", value);
			}
		}

		
		/// <summary>
		/// These hidden properties are used only in specific use cases.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Other")]
		[System.ComponentModel.Description(@"These hidden properties are used only in specific use cases.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string Other {
			get {
				return PropertyManagerInternal.Sa;
			}
			set {
				PropertyManagerInternal.Sa = value;
				SetValue("Other", value);
			}
		}

		
		/// <summary>
		/// The maximum number of results to return per page from REST.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(1000)]
		[System.ComponentModel.DisplayName("Pagesize")]
		[System.ComponentModel.Description(@"The maximum number of results to return per page from REST.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public int Pagesize {
			get {
				return PropertyManagerInternal.kfx;
			}
			set {
				PropertyManagerInternal.kfx = value;
				SetValue("Pagesize", value);
			}
		}

		
		/// <summary>
		/// The password used to authenticate the user.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Password")]
		[System.ComponentModel.Description(@"The password used to authenticate the user.")]
		[System.ComponentModel.Category("Authentication")]
				[MyBrowsable]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.PasswordPropertyText(true)]
		public string Password {
			get {
				return PropertyManagerInternal.SC;
			}
			set {
				PropertyManagerInternal.SC = value;
				SetValue("Password", value);
			}
		}

		
		/// <summary>
		/// The PKCE code verifier generated from executing the GetOAuthAuthorizationUrl stored procedure for PKCE authentication schemes.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("PKCE Verifier")]
		[System.ComponentModel.Description(@"The PKCE code verifier generated from executing the GetOAuthAuthorizationUrl stored procedure for PKCE authentication schemes.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string PKCEVerifier {
			get {
				return PropertyManagerInternal.SD;
			}
			set {
				PropertyManagerInternal.SD = value;
				SetValue("PKCE Verifier", value);
			}
		}

		
		/// <summary>
		/// The allowed idle time for a connection before it is closed.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(60)]
		[System.ComponentModel.DisplayName("Pool Idle Timeout")]
		[System.ComponentModel.Description(@"The allowed idle time for a connection before it is closed.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public int PoolIdleTimeout {
			get {
				return PropertyManagerInternal.kfy;
			}
			set {
				PropertyManagerInternal.kfy = value;
				SetValue("Pool Idle Timeout", value);
			}
		}

		
		/// <summary>
		/// The maximum connections in the pool.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(100)]
		[System.ComponentModel.DisplayName("Pool Max Size")]
		[System.ComponentModel.Description(@"The maximum connections in the pool.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public int PoolMaxSize {
			get {
				return PropertyManagerInternal.V;
			}
			set {
				PropertyManagerInternal.V = value;
				SetValue("Pool Max Size", value);
			}
		}

		
		/// <summary>
		/// The minimum number of connections in the pool.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(1)]
		[System.ComponentModel.DisplayName("Pool Min Size")]
		[System.ComponentModel.Description(@"The minimum number of connections in the pool.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public int PoolMinSize {
			get {
				return PropertyManagerInternal.kfz;
			}
			set {
				PropertyManagerInternal.kfz = value;
				SetValue("Pool Min Size", value);
			}
		}

		
		/// <summary>
		/// The max seconds to wait for an available connection.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(60)]
		[System.ComponentModel.DisplayName("Pool Wait Time")]
		[System.ComponentModel.Description(@"The max seconds to wait for an available connection.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public int PoolWaitTime {
			get {
				return PropertyManagerInternal.kga;
			}
			set {
				PropertyManagerInternal.kga = value;
				SetValue("Pool Wait Time", value);
			}
		}

		
		/// <summary>
		/// The Id of the project where your Google Cloud Storage instance resides.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Project Id")]
		[System.ComponentModel.Description(@"The Id of the project where your Google Cloud Storage instance resides.")]
		[System.ComponentModel.Category("Connection")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string ProjectId {
			get {
				return PropertyManagerInternal.Sw;
			}
			set {
				PropertyManagerInternal.Sw = value;
				SetValue("Project Id", value);
			}
		}

		
		/// <summary>
		/// The authentication type to use to authenticate to the ProxyServer proxy.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("BASIC")]
		[System.ComponentModel.DisplayName("Proxy Auth Scheme")]
		[System.ComponentModel.Description(@"The authentication type to use to authenticate to the ProxyServer proxy.")]
		[System.ComponentModel.Category("Proxy")]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string ProxyAuthScheme {
			get {
				return PropertyManagerInternal.SK;
			}
			set {
				PropertyManagerInternal.SK = value;
				SetValue("Proxy Auth Scheme", value);
			}
		}

		
		/// <summary>
		/// This indicates whether to use the system proxy settings or not.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(true)]
		[System.ComponentModel.DisplayName("Proxy Auto Detect")]
		[System.ComponentModel.Description(@"This indicates whether to use the system proxy settings or not.")]
		[System.ComponentModel.Category("Proxy")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public bool ProxyAutoDetect {
			get {
				return PropertyManagerInternal.kgb;
			}
			set {
				PropertyManagerInternal.kgb = value;
				SetValue("Proxy Auto Detect", value);
			}
		}

		
		/// <summary>
		/// A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Proxy Exceptions")]
		[System.ComponentModel.Description(@"A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .")]
		[System.ComponentModel.Category("Proxy")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string ProxyExceptions {
			get {
				return PropertyManagerInternal.Sm;
			}
			set {
				PropertyManagerInternal.Sm = value;
				SetValue("Proxy Exceptions", value);
			}
		}

		
		/// <summary>
		/// A password to be used to authenticate to the ProxyServer proxy.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Proxy Password")]
		[System.ComponentModel.Description(@"A password to be used to authenticate to the ProxyServer proxy.")]
		[System.ComponentModel.Category("Proxy")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.PasswordPropertyText(true)]
		public string ProxyPassword {
			get {
				return PropertyManagerInternal.St;
			}
			set {
				PropertyManagerInternal.St = value;
				SetValue("Proxy Password", value);
			}
		}

		
		/// <summary>
		/// The TCP port the ProxyServer proxy is running on.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(80)]
		[System.ComponentModel.DisplayName("Proxy Port")]
		[System.ComponentModel.Description(@"The TCP port the ProxyServer proxy is running on.")]
		[System.ComponentModel.Category("Proxy")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public int ProxyPort {
			get {
				return PropertyManagerInternal.Y;
			}
			set {
				PropertyManagerInternal.Y = value;
				SetValue("Proxy Port", value);
			}
		}

		
		/// <summary>
		/// The hostname or IP address of a proxy to route HTTP traffic through.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Proxy Server")]
		[System.ComponentModel.Description(@"The hostname or IP address of a proxy to route HTTP traffic through.")]
		[System.ComponentModel.Category("Proxy")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string ProxyServer {
			get {
				return PropertyManagerInternal.Su;
			}
			set {
				PropertyManagerInternal.Su = value;
				SetValue("Proxy Server", value);
			}
		}

		
		/// <summary>
		/// The SSL type to use when connecting to the ProxyServer proxy.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("AUTO")]
		[System.ComponentModel.DisplayName("Proxy SSL Type")]
		[System.ComponentModel.Description(@"The SSL type to use when connecting to the ProxyServer proxy.")]
		[System.ComponentModel.Category("Proxy")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		public string ProxySSLType {
			get {
				return PropertyManagerInternal.SP;
			}
			set {
				PropertyManagerInternal.SP = value;
				SetValue("Proxy SSL Type", value);
			}
		}

		
		/// <summary>
		/// A user name to be used to authenticate to the ProxyServer proxy.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Proxy User")]
		[System.ComponentModel.Description(@"A user name to be used to authenticate to the ProxyServer proxy.")]
		[System.ComponentModel.Category("Proxy")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string ProxyUser {
			get {
				return PropertyManagerInternal.Sn;
			}
			set {
				PropertyManagerInternal.Sn = value;
				SetValue("Proxy User", value);
			}
		}

		
		/// <summary>
		/// This property indicates whether or not to include pseudo columns as columns to the table.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Pseudo Columns")]
		[System.ComponentModel.Description(@"This property indicates whether or not to include pseudo columns as columns to the table.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string PseudoColumns {
			get {
				return PropertyManagerInternal.SX;
			}
			set {
				PropertyManagerInternal.SX = value;
				SetValue("Pseudo Columns", value);
			}
		}

		
		/// <summary>
		/// Controls whether the provider will use relative column names.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("none")]
		[System.ComponentModel.DisplayName("Qualify Columns")]
		[System.ComponentModel.Description(@"Controls whether the provider will use relative column names.")]
		[System.ComponentModel.Category("JSON and XML")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[CandidateValue("none,parent,full")]
		public string QualifyColumns {
			get {
				return PropertyManagerInternal.SL;
			}
			set {
				PropertyManagerInternal.SL = value;
				SetValue("Qualify Columns", value);
			}
		}

		
		/// <summary>
		/// You can use this property to enforce read-only access to REST from the provider.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(false)]
		[System.ComponentModel.DisplayName("Readonly")]
		[System.ComponentModel.Description(@"You can use this property to enforce read-only access to REST from the provider.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public bool Readonly {
			get {
				return PropertyManagerInternal.kgc;
			}
			set {
				PropertyManagerInternal.kgc = value;
				SetValue("Readonly", value);
			}
		}

		
		/// <summary>
		/// The hosting region for your S3-like Web Services.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Region")]
		[System.ComponentModel.Description(@"The hosting region for your S3-like Web Services.")]
		[System.ComponentModel.Category("Connection")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string Region {
			get {
				return PropertyManagerInternal.SJ;
			}
			set {
				PropertyManagerInternal.SJ = value;
				SetValue("Region", value);
			}
		}

		
		/// <summary>
		/// The number of rows to scan when dynamically determining columns for the table.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("100")]
		[System.ComponentModel.DisplayName("Row Scan Depth")]
		[System.ComponentModel.Description(@"The number of rows to scan when dynamically determining columns for the table.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string RowScanDepth {
			get {
				return PropertyManagerInternal.SZ;
			}
			set {
				PropertyManagerInternal.SZ = value;
				SetValue("Row Scan Depth", value);
			}
		}

		
		/// <summary>
		/// The runtime key used for licensing.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("RTK")]
		[System.ComponentModel.Description(@"The runtime key used for licensing.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string RTK {
			get {
				return PropertyManagerInternal.fH;
			}
			set {
				PropertyManagerInternal.fH = value;
				SetValue("RTK", value);
			}
		}

		
		/// <summary>
		/// Specify scope to obtain the initial access and refresh token.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Scope")]
		[System.ComponentModel.Description(@"Specify scope to obtain the initial access and refresh token.")]
		[System.ComponentModel.Category("OAuth")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string Scope {
			get {
				return PropertyManagerInternal.fy;
			}
			set {
				PropertyManagerInternal.fy = value;
				SetValue("Scope", value);
			}
		}

		
		/// <summary>
		/// Your account secret key. This value is accessible from your security credentials page.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Secret Key")]
		[System.ComponentModel.Description(@"Your account secret key. This value is accessible from your security credentials page.")]
		[System.ComponentModel.Category("Authentication")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string SecretKey {
			get {
				return PropertyManagerInternal.fg;
			}
			set {
				PropertyManagerInternal.fg = value;
				SetValue("Secret Key", value);
			}
		}

		
		/// <summary>
		/// When activated, file uploads into Amazon S3 buckets will be server-side encrypted.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("OFF")]
		[System.ComponentModel.DisplayName("Server Side Encryption")]
		[System.ComponentModel.Description(@"When activated, file uploads into Amazon S3 buckets will be server-side encrypted.")]
		[System.ComponentModel.Category("AWS Authentication")]
		[CandidateValue("OFF,S3-Managed Keys,Key Management Service Keys")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string ServerSideEncryption {
			get {
				return PropertyManagerInternal.fS;
			}
			set {
				PropertyManagerInternal.fS = value;
				SetValue("Server Side Encryption", value);
			}
		}

		
		/// <summary>
		/// The edition of SharePoint being used. Set either SharePointOnline or SharePointOnPremise.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("SharePointOnline")]
		[System.ComponentModel.DisplayName("Share Point Edition")]
		[System.ComponentModel.Description(@"The edition of SharePoint being used. Set either SharePointOnline or SharePointOnPremise.")]
		[System.ComponentModel.Category("Authentication")]
				[MyBrowsable]
		[CandidateValue("SharePointOnline,SharePointOnPremise")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string SharePointEdition {
			get {
				return PropertyManagerInternal.ff;
			}
			set {
				PropertyManagerInternal.ff = value;
				SetValue("Share Point Edition", value);
			}
		}

		
		/// <summary>
		/// This setting specifies the threshold, in bytes, above which the provider will choose to perform a multipart upload rather than uploading everything in one request.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Simple Upload Limit")]
		[System.ComponentModel.Description(@"This setting specifies the threshold, in bytes, above which the provider will choose to perform a multipart upload rather than uploading everything in one request.")]
		[System.ComponentModel.Category("Connection")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string SimpleUploadLimit {
			get {
				return PropertyManagerInternal.fO;
			}
			set {
				PropertyManagerInternal.fO = value;
				SetValue("Simple Upload Limit", value);
			}
		}

		
		/// <summary>
		/// A BASE64-encoded UTF-8 string holding JSON which represents a string-string (key-value) map.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("SSE Context")]
		[System.ComponentModel.Description(@"A BASE64-encoded UTF-8 string holding JSON which represents a string-string (key-value) map.")]
		[System.ComponentModel.Category("AWS Authentication")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string SSEContext {
			get {
				return PropertyManagerInternal.fe;
			}
			set {
				PropertyManagerInternal.fe = value;
				SetValue("SSE Context", value);
			}
		}

		
		/// <summary>
		/// Configuration to use an S3 Bucket Key at the object level when encrypting data with AWS KMS. Enabling this will reduce the cost of server-side encryption by lowering calls to AWS KMS.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(false)]
		[System.ComponentModel.DisplayName("SSE Enable S3 Bucket Keys")]
		[System.ComponentModel.Description(@"Configuration to use an S3 Bucket Key at the object level when encrypting data with AWS KMS. Enabling this will reduce the cost of server-side encryption by lowering calls to AWS KMS.")]
		[System.ComponentModel.Category("AWS Authentication")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public bool SSEEnableS3BucketKeys {
			get {
				return PropertyManagerInternal.N;
			}
			set {
				PropertyManagerInternal.N = value;
				SetValue("SSE Enable S3 Bucket Keys", value);
			}
		}

		
		/// <summary>
		/// A symmetric encryption KeyManagementService key, that is used to protect the data when using ServerSideEncryption.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("SSE Key")]
		[System.ComponentModel.Description(@"A symmetric encryption KeyManagementService key, that is used to protect the data when using ServerSideEncryption.")]
		[System.ComponentModel.Category("AWS Authentication")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string SSEKey {
			get {
				return PropertyManagerInternal.fi;
			}
			set {
				PropertyManagerInternal.fi = value;
				SetValue("SSE Key", value);
			}
		}

		
		/// <summary>
		/// The authentication method used when establishing an SSH Tunnel to the service.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("Password")]
		[System.ComponentModel.DisplayName("SSH Auth Mode")]
		[System.ComponentModel.Description(@"The authentication method used when establishing an SSH Tunnel to the service.")]
		[System.ComponentModel.Category("SSH")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[CandidateValue("None,Password,Public_Key")]
		public string SSHAuthMode {
			get {
				return PropertyManagerInternal.fv;
			}
			set {
				PropertyManagerInternal.fv = value;
				SetValue("SSH Auth Mode", value);
			}
		}

		
		/// <summary>
		/// A certificate to be used for authenticating the SSHUser.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("SSH Client Cert")]
		[System.ComponentModel.Description(@"A certificate to be used for authenticating the SSHUser.")]
		[System.ComponentModel.Category("SSH")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string SSHClientCert {
			get {
				return PropertyManagerInternal.fR;
			}
			set {
				PropertyManagerInternal.fR = value;
				SetValue("SSH Client Cert", value);
			}
		}

		
		/// <summary>
		/// The password of the SSHClientCert key if it has one.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("SSH Client Cert Password")]
		[System.ComponentModel.Description(@"The password of the SSHClientCert key if it has one.")]
		[System.ComponentModel.Category("SSH")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.PasswordPropertyText(true)]
		public string SSHClientCertPassword {
			get {
				return PropertyManagerInternal.fb;
			}
			set {
				PropertyManagerInternal.fb = value;
				SetValue("SSH Client Cert Password", value);
			}
		}

		
		/// <summary>
		/// The subject of the SSH client certificate.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("*")]
		[System.ComponentModel.DisplayName("SSH Client Cert Subject")]
		[System.ComponentModel.Description(@"The subject of the SSH client certificate.")]
		[System.ComponentModel.Category("SSH")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string SSHClientCertSubject {
			get {
				return PropertyManagerInternal.fq;
			}
			set {
				PropertyManagerInternal.fq = value;
				SetValue("SSH Client Cert Subject", value);
			}
		}

		
		/// <summary>
		/// The type of SSHClientCert private key.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("PEMKEY_FILE")]
		[System.ComponentModel.DisplayName("SSH Client Cert Type")]
		[System.ComponentModel.Description(@"The type of SSHClientCert private key.")]
		[System.ComponentModel.Category("SSH")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PPKFILE,PPKBLOB,XMLFILE,XMLBLOB")]
		public string SSHClientCertType {
			get {
				return PropertyManagerInternal.fa;
			}
			set {
				PropertyManagerInternal.fa = value;
				SetValue("SSH Client Cert Type", value);
			}
		}

		
		/// <summary>
		/// The SSH password.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("SSH Password")]
		[System.ComponentModel.Description(@"The SSH password.")]
		[System.ComponentModel.Category("SSH")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.PasswordPropertyText(true)]
		public string SSHPassword {
			get {
				return PropertyManagerInternal.fC;
			}
			set {
				PropertyManagerInternal.fC = value;
				SetValue("SSH Password", value);
			}
		}

		
		/// <summary>
		/// The SSH user.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("SSH User")]
		[System.ComponentModel.Description(@"The SSH user.")]
		[System.ComponentModel.Category("SSH")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string SSHUser {
			get {
				return PropertyManagerInternal.fD;
			}
			set {
				PropertyManagerInternal.fD = value;
				SetValue("SSH User", value);
			}
		}

		
		/// <summary>
		/// The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("SSL Client Cert")]
		[System.ComponentModel.Description(@"The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).")]
		[System.ComponentModel.Category("SSL")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string SSLClientCert {
			get {
				return PropertyManagerInternal.fw;
			}
			set {
				PropertyManagerInternal.fw = value;
				SetValue("SSL Client Cert", value);
			}
		}

		
		/// <summary>
		/// The password for the TLS/SSL client certificate.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("SSL Client Cert Password")]
		[System.ComponentModel.Description(@"The password for the TLS/SSL client certificate.")]
		[System.ComponentModel.Category("SSL")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.PasswordPropertyText(true)]
		public string SSLClientCertPassword {
			get {
				return PropertyManagerInternal.fK;
			}
			set {
				PropertyManagerInternal.fK = value;
				SetValue("SSL Client Cert Password", value);
			}
		}

		
		/// <summary>
		/// The subject of the TLS/SSL client certificate.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("*")]
		[System.ComponentModel.DisplayName("SSL Client Cert Subject")]
		[System.ComponentModel.Description(@"The subject of the TLS/SSL client certificate.")]
		[System.ComponentModel.Category("SSL")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string SSLClientCertSubject {
			get {
				return PropertyManagerInternal.fm;
			}
			set {
				PropertyManagerInternal.fm = value;
				SetValue("SSL Client Cert Subject", value);
			}
		}

		
		/// <summary>
		/// The type of key store containing the TLS/SSL client certificate.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("USER")]
		[System.ComponentModel.DisplayName("SSL Client Cert Type")]
		[System.ComponentModel.Description(@"The type of key store containing the TLS/SSL client certificate.")]
		[System.ComponentModel.Category("SSL")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
		public string SSLClientCertType {
			get {
				return PropertyManagerInternal.ft;
			}
			set {
				PropertyManagerInternal.ft = value;
				SetValue("SSL Client Cert Type", value);
			}
		}

		
		/// <summary>
		/// The authentication mechanism to be used when connecting to the FTP or FTPS server.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("AUTOMATIC")]
		[System.ComponentModel.DisplayName("SSL Mode")]
		[System.ComponentModel.Description(@"The authentication mechanism to be used when connecting to the FTP or FTPS server.")]
		[System.ComponentModel.Category("SSL")]
				[MyBrowsable]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[CandidateValue("AUTOMATIC,NONE,IMPLICIT,EXPLICIT")]
		public string SSLMode {
			get {
				return PropertyManagerInternal.fu;
			}
			set {
				PropertyManagerInternal.fu = value;
				SetValue("SSL Mode", value);
			}
		}

		
		/// <summary>
		/// The certificate to be accepted from the server when connecting using TLS/SSL.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("SSL Server Cert")]
		[System.ComponentModel.Description(@"The certificate to be accepted from the server when connecting using TLS/SSL.")]
		[System.ComponentModel.Category("SSL")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string SSLServerCert {
			get {
				return PropertyManagerInternal.fP;
			}
			set {
				PropertyManagerInternal.fP = value;
				SetValue("SSL Server Cert", value);
			}
		}

		
		/// <summary>
		/// The URL used for consuming the SAML response and exchanging it for service specific credentials.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("SSO Exchange Url")]
		[System.ComponentModel.Description(@"The URL used for consuming the SAML response and exchanging it for service specific credentials.")]
		[System.ComponentModel.Category("SSO")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string SSOExchangeUrl {
			get {
				return PropertyManagerInternal.fn;
			}
			set {
				PropertyManagerInternal.fn = value;
				SetValue("SSO Exchange Url", value);
			}
		}

		
		/// <summary>
		/// The identity provider's login URL.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("SSO Login URL")]
		[System.ComponentModel.Description(@"The identity provider's login URL.")]
		[System.ComponentModel.Category("SSO")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string SSOLoginURL {
			get {
				return PropertyManagerInternal.fX;
			}
			set {
				PropertyManagerInternal.fX = value;
				SetValue("SSO Login URL", value);
			}
		}

		
		/// <summary>
		/// Additional properties required to connect to the identity provider in a semicolon-separated list.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("SSO Properties")]
		[System.ComponentModel.Description(@"Additional properties required to connect to the identity provider in a semicolon-separated list.")]
		[System.ComponentModel.Category("SSO")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string SSOProperties {
			get {
				return PropertyManagerInternal.fL;
			}
			set {
				PropertyManagerInternal.fL = value;
				SetValue("SSO Properties", value);
			}
		}

		
		/// <summary>
		/// The URL of a cloud storage service provider.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Storage Base URL")]
		[System.ComponentModel.Description(@"The URL of a cloud storage service provider.")]
		[System.ComponentModel.Category("Connection")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string StorageBaseURL {
			get {
				return PropertyManagerInternal.fJ;
			}
			set {
				PropertyManagerInternal.fJ = value;
				SetValue("Storage Base URL", value);
			}
		}

		
		/// <summary>
		/// This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Tables")]
		[System.ComponentModel.Description(@"This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
		[System.ComponentModel.Category("Schema")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string Tables {
			get {
				return PropertyManagerInternal.fZ;
			}
			set {
				PropertyManagerInternal.fZ = value;
				SetValue("Tables", value);
			}
		}

		
		/// <summary>
		/// The amount of time (in seconds) a temporary token will last.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("3600")]
		[System.ComponentModel.DisplayName("Temporary Token Duration")]
		[System.ComponentModel.Description(@"The amount of time (in seconds) a temporary token will last.")]
		[System.ComponentModel.Category("AWS Authentication")]
				[MyBrowsable]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string TemporaryTokenDuration {
			get {
				return PropertyManagerInternal.OH;
			}
			set {
				PropertyManagerInternal.OH = value;
				SetValue("Temporary Token Duration", value);
			}
		}

		
		/// <summary>
		/// The value in seconds until the timeout error is thrown, canceling the operation.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(60)]
		[System.ComponentModel.DisplayName("Timeout")]
		[System.ComponentModel.Description(@"The value in seconds until the timeout error is thrown, canceling the operation.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public int Timeout {
			get {
				return PropertyManagerInternal.kgd;
			}
			set {
				PropertyManagerInternal.kgd = value;
				SetValue("Timeout", value);
			}
		}

		
		/// <summary>
		/// Determines how to determine the data types of columns.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("RowScan")]
		[System.ComponentModel.DisplayName("Type Detection Scheme")]
		[System.ComponentModel.Description(@"Determines how to determine the data types of columns.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[CandidateValue("None,RowScan")]
		public string TypeDetectionScheme {
			get {
				return PropertyManagerInternal.Oy;
			}
			set {
				PropertyManagerInternal.Oy = value;
				SetValue("Type Detection Scheme", value);
			}
		}

		
		/// <summary>
		/// The Uniform Resource Identifier (URI) for the XML/JSON/CSV resource location.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("URI")]
		[System.ComponentModel.Description(@"The Uniform Resource Identifier (URI) for the XML/JSON/CSV resource location.")]
		[System.ComponentModel.Category("Connection")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string URI {
			get {
				return PropertyManagerInternal.Og;
			}
			set {
				PropertyManagerInternal.Og = value;
				SetValue("URI", value);
			}
		}

		
		/// <summary>
		/// A delimiter used to separate different values in the URI property.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(",")]
		[System.ComponentModel.DisplayName("URI Separator")]
		[System.ComponentModel.Description(@"A delimiter used to separate different values in the URI property.")]
		[System.ComponentModel.Category("JSON and XML")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string URISeparator {
			get {
				return PropertyManagerInternal.OS;
			}
			set {
				PropertyManagerInternal.OS = value;
				SetValue("URI Separator", value);
			}
		}

		
		/// <summary>
		/// This property enables connection pooling.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(false)]
		[System.ComponentModel.DisplayName("Use Connection Pooling")]
		[System.ComponentModel.Description(@"This property enables connection pooling.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public bool UseConnectionPooling {
			get {
				return PropertyManagerInternal.k;
			}
			set {
				PropertyManagerInternal.k = value;
				SetValue("Use Connection Pooling", value);
			}
		}

		
		/// <summary>
		/// When this property is set to true, AWSLakeFormation service will be used to retrieve temporary credentials, which enforce access policies against the user based on the configured IAM role. The service can be used when authenticating through OKTA, ADFS, AzureAD, PingFederate, while providing a SAML assertion.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(false)]
		[System.ComponentModel.DisplayName("Use Lake Formation")]
		[System.ComponentModel.Description(@"When this property is set to true, AWSLakeFormation service will be used to retrieve temporary credentials, which enforce access policies against the user based on the configured IAM role. The service can be used when authenticating through OKTA, ADFS, AzureAD, PingFederate, while providing a SAML assertion.")]
		[System.ComponentModel.Category("Connection")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public bool UseLakeFormation {
			get {
				return PropertyManagerInternal.r;
			}
			set {
				PropertyManagerInternal.r = value;
				SetValue("Use Lake Formation", value);
			}
		}

		
		/// <summary>
		/// The user account used to authenticate.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("User")]
		[System.ComponentModel.Description(@"The user account used to authenticate.")]
		[System.ComponentModel.Category("Authentication")]
				[MyBrowsable]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string User {
			get {
				return PropertyManagerInternal.Of;
			}
			set {
				PropertyManagerInternal.Of = value;
				SetValue("User", value);
			}
		}

		
		/// <summary>
		/// A filepath pointing to the JSON configuration file containing your custom views.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("User Defined Views")]
		[System.ComponentModel.Description(@"A filepath pointing to the JSON configuration file containing your custom views.")]
		[System.ComponentModel.Category("")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string UserDefinedViews {
			get {
				return PropertyManagerInternal.OO;
			}
			set {
				PropertyManagerInternal.OO = value;
				SetValue("User Defined Views", value);
			}
		}

		
		/// <summary>
		/// If true (default), buckets will be referenced in the request using the hosted-style request: http://yourbucket.s3.amazonaws.com/yourobject. If set to false, the bean will use the path-style request: http://s3.amazonaws.com/yourbucket/yourobject. Note that this property will be set to false, in case of an S3 based custom service when the CustomURL is specified.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(true)]
		[System.ComponentModel.DisplayName("Use Virtual Hosting")]
		[System.ComponentModel.Description(@"If true (default), buckets will be referenced in the request using the hosted-style request: http://yourbucket.s3.amazonaws.com/yourobject. If set to false, the bean will use the path-style request: http://s3.amazonaws.com/yourbucket/yourobject. Note that this property will be set to false, in case of an S3 based custom service when the CustomURL is specified.")]
		[System.ComponentModel.Category("Connection")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public bool UseVirtualHosting {
			get {
				return PropertyManagerInternal.j;
			}
			set {
				PropertyManagerInternal.j = value;
				SetValue("Use Virtual Hosting", value);
			}
		}

		
		/// <summary>
		/// The verbosity level that determines the amount of detail included in the log file.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("1")]
		[System.ComponentModel.DisplayName("Verbosity")]
		[System.ComponentModel.Description(@"The verbosity level that determines the amount of detail included in the log file.")]
		[System.ComponentModel.Category("Logging")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string Verbosity {
			get {
				return PropertyManagerInternal.Oe;
			}
			set {
				PropertyManagerInternal.Oe = value;
				SetValue("Verbosity", value);
			}
		}

		
		/// <summary>
		/// Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("Views")]
		[System.ComponentModel.Description(@"Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
		[System.ComponentModel.Category("Schema")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string Views {
			get {
				return PropertyManagerInternal.Oi;
			}
			set {
				PropertyManagerInternal.Oi = value;
				SetValue("Views", value);
			}
		}

		
		/// <summary>
		/// Specifies the format of the XML document.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("XML")]
		[System.ComponentModel.DisplayName("XML Format")]
		[System.ComponentModel.Description(@"Specifies the format of the XML document.")]
		[System.ComponentModel.Category("JSON and XML")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		[CandidateValue("XML,XMLTABLE")]
		public string XMLFormat {
			get {
				return PropertyManagerInternal.Ov;
			}
			set {
				PropertyManagerInternal.Ov = value;
				SetValue("XML Format", value);
			}
		}

		
		/// <summary>
		/// The XPath of an element that repeats at the same height within the XML/JSON document (used to split the document into multiple rows).
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DisplayName("XPath")]
		[System.ComponentModel.Description(@"The XPath of an element that repeats at the same height within the XML/JSON document (used to split the document into multiple rows).")]
		[System.ComponentModel.Category("JSON and XML")]
				[System.ComponentModel.RefreshProperties(RefreshProperties.All)]
		public string XPath {
			get {
				return PropertyManagerInternal.OR;
			}
			set {
				PropertyManagerInternal.OR = value;
				SetValue("XPath", value);
			}
		}

	}
}
