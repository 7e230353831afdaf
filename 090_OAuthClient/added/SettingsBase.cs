using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OAuthClient
{
	/// <summary>
	/// The connection settings behind RESTConnectionStringBuilder, like the readable twin 088's SyncStore: a base
	/// whose eight slots each platform's store gives (reset all to the defaults nwQ, the keywords nwn, reset one nwC,
	/// known nwp, the keyword as shown nwI, read hh, set hX, copy into the connection's properties nwe); ConnectionSettings5
	/// and ConnectionSettings6 override them under their own names (mapped one line each in their partial parts). H picks
	/// the store by the connection string's CDataApp as 088's SyncStore.Create does: the hub names give ConnectionSettings5
	/// before the standard store, the sync names ConnectionSettings6 (the same keyword sets as 088's hub and sync stores),
	/// any other the standard store alone. The short-named properties are the builder's typed views, read and set through
	/// hh and hX, so that they see the store that holds the keyword.
	/// </summary>
	internal abstract class SettingsBase
	{
		/// <summary>The names' comparer of the stores (088's SyncStore.NameComparer).</summary>
		protected StringComparer TextComparer = StringComparer.OrdinalIgnoreCase;

		internal abstract void nwQ();

		internal abstract List<string> nwn();

		internal abstract bool nwC(string key);

		internal abstract bool nwp(string key);

		internal abstract string nwI(string key);

		internal abstract bool hh(string key, out object value);

		internal abstract bool hX(string key, object value);

		internal abstract void nwe(HeaderCollection target);

		/// <summary>The settings of a platform ("ado" when none is named), all at their defaults.</summary>
		internal static SettingsBase H(string platform)
		{
			if ("datahubh".Equals(platform, StringComparison.CurrentCultureIgnoreCase) || "cloudhub".Equals(platform, StringComparison.CurrentCultureIgnoreCase))
			{
				return new CompositeSettings(new ConnectionSettings5(), new StandardSettings());
			}
			if ("synch".Equals(platform, StringComparison.CurrentCultureIgnoreCase) || "sync".Equals(platform, StringComparison.CurrentCultureIgnoreCase) || "datasync".Equals(platform, StringComparison.CurrentCultureIgnoreCase))
			{
				return new CompositeSettings(new ConnectionSettings6(), new StandardSettings());
			}
			return new StandardSettings();
		}

		private T Get<T>(string key)
		{
			object value;
			this.hh(key, out value);
			return (T)value;
		}

		private void Set(string key, object value)
		{
			this.hX(key, value);
		}

		/// <summary>The provider's property table, read once (ConnectionPropertyList builds it anew for each instance).</summary>
		internal static readonly string[] PropertyTable = new ConnectionPropertyList().GetProperties();

		internal string kfm { get { return this.Get<string>("accesskey"); } set { this.Set("accesskey", value); } }
		internal string y { get { return this.Get<string>("apikey"); } set { this.Set("apikey", value); } }
		internal string g { get { return this.Get<string>("authkey"); } set { this.Set("authkey", value); } }
		internal string S { get { return this.Get<string>("authorizationheaderprefix"); } set { this.Set("authorizationheaderprefix", value); } }
		internal string f { get { return this.Get<string>("authscheme"); } set { this.Set("authscheme", value); } }
		internal string O { get { return this.Get<string>("authtoken"); } set { this.Set("authtoken", value); } }
		internal bool q { get { return this.Get<bool>("autocache"); } set { this.Set("autocache", value); } }
		internal string e { get { return this.Get<string>("awsaccesskey"); } set { this.Set("awsaccesskey", value); } }
		internal string i { get { return this.Get<string>("awscredentialsfile"); } set { this.Set("awscredentialsfile", value); } }
		internal string v { get { return this.Get<string>("awscredentialsfileprofile"); } set { this.Set("awscredentialsfileprofile", value); } }
		internal string R { get { return this.Get<string>("awsexternalid"); } set { this.Set("awsexternalid", value); } }
		internal string b { get { return this.Get<string>("awsprincipalarn"); } set { this.Set("awsprincipalarn", value); } }
		internal string kfn { get { return this.Get<string>("awsregion"); } set { this.Set("awsregion", value); } }
		internal string a { get { return this.Get<string>("awsrolearn"); } set { this.Set("awsrolearn", value); } }
		internal string C { get { return this.Get<string>("awssecretkey"); } set { this.Set("awssecretkey", value); } }
		internal string D { get { return this.Get<string>("awssessiontoken"); } set { this.Set("awssessiontoken", value); } }
		internal string w { get { return this.Get<string>("awswebidentitytoken"); } set { this.Set("awswebidentitytoken", value); } }
		internal string K { get { return this.Get<string>("azureaccesskey"); } set { this.Set("azureaccesskey", value); } }
		internal string m { get { return this.Get<string>("azureenvironment"); } set { this.Set("azureenvironment", value); } }
		internal string t { get { return this.Get<string>("azuresharedaccesssignature"); } set { this.Set("azuresharedaccesssignature", value); } }
		internal string u { get { return this.Get<string>("azurestorageaccount"); } set { this.Set("azurestorageaccount", value); } }
		internal string P { get { return this.Get<string>("azuretenant"); } set { this.Set("azuretenant", value); } }
		internal bool kfo { get { return this.Get<bool>("backwardscompatibilitymode"); } set { this.Set("backwardscompatibilitymode", value); } }
		internal int W { get { return this.Get<int>("batchsize"); } set { this.Set("batchsize", value); } }
		internal string n { get { return this.Get<string>("browsableschemas"); } set { this.Set("browsableschemas", value); } }
		internal string X { get { return this.Get<string>("cacheconnection"); } set { this.Set("cacheconnection", value); } }
		internal string L { get { return this.Get<string>("cachelocation"); } set { this.Set("cachelocation", value); } }
		internal bool T { get { return this.Get<bool>("cachemetadata"); } set { this.Set("cachemetadata", value); } }
		internal string J { get { return this.Get<string>("cacheprovider"); } set { this.Set("cacheprovider", value); } }
		internal int kfp { get { return this.Get<int>("cachetolerance"); } set { this.Set("cachetolerance", value); } }
		internal string Z { get { return this.Get<string>("callbackurl"); } set { this.Set("callbackurl", value); } }
		internal string yH { get { return this.Get<string>("charset"); } set { this.Set("charset", value); } }
		internal string yy { get { return this.Get<string>("clientculture"); } set { this.Set("clientculture", value); } }
		internal int kfq { get { return this.Get<int>("connectionlifetime"); } set { this.Set("connectionlifetime", value); } }
		internal string yg { get { return this.Get<string>("credentialslocation"); } set { this.Set("credentialslocation", value); } }
		internal string yS { get { return this.Get<string>("culture"); } set { this.Set("culture", value); } }
		internal string yf { get { return this.Get<string>("customheaders"); } set { this.Set("customheaders", value); } }
		internal string yO { get { return this.Get<string>("customurlparams"); } set { this.Set("customurlparams", value); } }
		internal string ye { get { return this.Get<string>("datamodel"); } set { this.Set("datamodel", value); } }
		internal string yi { get { return this.Get<string>("datasource"); } set { this.Set("datasource", value); } }
		internal string yv { get { return this.Get<string>("directoryretrievaldepth"); } set { this.Set("directoryretrievaldepth", value); } }
		internal string yR { get { return this.Get<string>("excludefiles"); } set { this.Set("excludefiles", value); } }
		internal string yb { get { return this.Get<string>("firewallpassword"); } set { this.Set("firewallpassword", value); } }
		internal int kfr { get { return this.Get<int>("firewallport"); } set { this.Set("firewallport", value); } }
		internal string yq { get { return this.Get<string>("firewallserver"); } set { this.Set("firewallserver", value); } }
		internal string ya { get { return this.Get<string>("firewalltype"); } set { this.Set("firewalltype", value); } }
		internal string yC { get { return this.Get<string>("firewalluser"); } set { this.Set("firewalluser", value); } }
		internal string yD { get { return this.Get<string>("flattenarrays"); } set { this.Set("flattenarrays", value); } }
		internal bool B { get { return this.Get<bool>("flattenobjects"); } set { this.Set("flattenobjects", value); } }
		internal string yw { get { return this.Get<string>("fmt"); } set { this.Set("fmt", value); } }
		internal string yK { get { return this.Get<string>("folderid"); } set { this.Set("folderid", value); } }
		internal string ym { get { return this.Get<string>("format"); } set { this.Set("format", value); } }
		internal string yt { get { return this.Get<string>("generateschemafiles"); } set { this.Set("generateschemafiles", value); } }
		internal bool kfs { get { return this.Get<bool>("includecolumnheaders"); } set { this.Set("includecolumnheaders", value); } }
		internal bool U { get { return this.Get<bool>("includedropboxteamresources"); } set { this.Set("includedropboxteamresources", value); } }
		internal string yu { get { return this.Get<string>("includefiles"); } set { this.Set("includefiles", value); } }
		internal bool G { get { return this.Get<bool>("includeitemsfromalldrives"); } set { this.Set("includeitemsfromalldrives", value); } }
		internal string yP { get { return this.Get<string>("initiateoauth"); } set { this.Set("initiateoauth", value); } }
		internal string yn { get { return this.Get<string>("jsonformat"); } set { this.Set("jsonformat", value); } }
		internal string yX { get { return this.Get<string>("kerberoskdc"); } set { this.Set("kerberoskdc", value); } }
		internal string yL { get { return this.Get<string>("kerberoskeytabfile"); } set { this.Set("kerberoskeytabfile", value); } }
		internal string yJ { get { return this.Get<string>("kerberosrealm"); } set { this.Set("kerberosrealm", value); } }
		internal string yZ { get { return this.Get<string>("kerberosservicekdc"); } set { this.Set("kerberosservicekdc", value); } }
		internal string gH { get { return this.Get<string>("kerberosservicerealm"); } set { this.Set("kerberosservicerealm", value); } }
		internal string gy { get { return this.Get<string>("kerberosspn"); } set { this.Set("kerberosspn", value); } }
		internal string gg { get { return this.Get<string>("kerberosticketcache"); } set { this.Set("kerberosticketcache", value); } }
		internal string gS { get { return this.Get<string>("location"); } set { this.Set("location", value); } }
		internal string gf { get { return this.Get<string>("logfile"); } set { this.Set("logfile", value); } }
		internal string gO { get { return this.Get<string>("logmodules"); } set { this.Set("logmodules", value); } }
		internal int kft { get { return this.Get<int>("maxlogfilecount"); } set { this.Set("maxlogfilecount", value); } }
		internal string ge { get { return this.Get<string>("maxlogfilesize"); } set { this.Set("maxlogfilesize", value); } }
		internal int kfu { get { return this.Get<int>("maxrows"); } set { this.Set("maxrows", value); } }
		internal string gi { get { return this.Get<string>("metadatadiscoveryuri"); } set { this.Set("metadatadiscoveryuri", value); } }
		internal string gv { get { return this.Get<string>("mfaserialnumber"); } set { this.Set("mfaserialnumber", value); } }
		internal string gR { get { return this.Get<string>("mfatoken"); } set { this.Set("mfatoken", value); } }
		internal string gb { get { return this.Get<string>("oauthaccesstoken"); } set { this.Set("oauthaccesstoken", value); } }
		internal string gq { get { return this.Get<string>("oauthaccesstokensecret"); } set { this.Set("oauthaccesstokensecret", value); } }
		internal string ga { get { return this.Get<string>("oauthaccesstokenurl"); } set { this.Set("oauthaccesstokenurl", value); } }
		internal string gC { get { return this.Get<string>("oauthauthorizationurl"); } set { this.Set("oauthauthorizationurl", value); } }
		internal string gD { get { return this.Get<string>("oauthclientid"); } set { this.Set("oauthclientid", value); } }
		internal string gw { get { return this.Get<string>("oauthclientsecret"); } set { this.Set("oauthclientsecret", value); } }
		internal string gK { get { return this.Get<string>("oauthexpiresin"); } set { this.Set("oauthexpiresin", value); } }
		internal string gm { get { return this.Get<string>("oauthgranttype"); } set { this.Set("oauthgranttype", value); } }
		internal bool kfv { get { return this.Get<bool>("oauthincludecallbackurl"); } set { this.Set("oauthincludecallbackurl", value); } }
		internal string gt { get { return this.Get<string>("oauthjwtaudience"); } set { this.Set("oauthjwtaudience", value); } }
		internal string gu { get { return this.Get<string>("oauthjwtcert"); } set { this.Set("oauthjwtcert", value); } }
		internal string gP { get { return this.Get<string>("oauthjwtcertpassword"); } set { this.Set("oauthjwtcertpassword", value); } }
		internal string gn { get { return this.Get<string>("oauthjwtcertsubject"); } set { this.Set("oauthjwtcertsubject", value); } }
		internal string gX { get { return this.Get<string>("oauthjwtcerttype"); } set { this.Set("oauthjwtcerttype", value); } }
		internal string gL { get { return this.Get<string>("oauthjwtencryption"); } set { this.Set("oauthjwtencryption", value); } }
		internal string gJ { get { return this.Get<string>("oauthjwtencryptionkey"); } set { this.Set("oauthjwtencryptionkey", value); } }
		internal string gZ { get { return this.Get<string>("oauthjwtheaders"); } set { this.Set("oauthjwtheaders", value); } }
		internal string SH { get { return this.Get<string>("oauthjwtissuer"); } set { this.Set("oauthjwtissuer", value); } }
		internal string Sy { get { return this.Get<string>("oauthjwtsubject"); } set { this.Set("oauthjwtsubject", value); } }
		internal int kfw { get { return this.Get<int>("oauthjwtvaliditytime"); } set { this.Set("oauthjwtvaliditytime", value); } }
		internal string Sg { get { return this.Get<string>("oauthparams"); } set { this.Set("oauthparams", value); } }
		internal string SS { get { return this.Get<string>("oauthpasswordgrantmode"); } set { this.Set("oauthpasswordgrantmode", value); } }
		internal string Sf { get { return this.Get<string>("oauthrefreshtoken"); } set { this.Set("oauthrefreshtoken", value); } }
		internal string SO { get { return this.Get<string>("oauthrefreshtokenurl"); } set { this.Set("oauthrefreshtokenurl", value); } }
		internal string Se { get { return this.Get<string>("oauthrequesttokenurl"); } set { this.Set("oauthrequesttokenurl", value); } }
		internal string Si { get { return this.Get<string>("oauthsettingslocation"); } set { this.Set("oauthsettingslocation", value); } }
		internal string Sv { get { return this.Get<string>("oauthtokentimestamp"); } set { this.Set("oauthtokentimestamp", value); } }
		internal string SR { get { return this.Get<string>("oauthverifier"); } set { this.Set("oauthverifier", value); } }
		internal string Sb { get { return this.Get<string>("oauthversion"); } set { this.Set("oauthversion", value); } }
		internal bool l { get { return this.Get<bool>("offline"); } set { this.Set("offline", value); } }
		internal string Sq { get { return this.Get<string>("oraclenamespace"); } set { this.Set("oraclenamespace", value); } }
		internal string Sa { get { return this.Get<string>("other"); } set { this.Set("other", value); } }
		internal int kfx { get { return this.Get<int>("pagesize"); } set { this.Set("pagesize", value); } }
		internal string SC { get { return this.Get<string>("password"); } set { this.Set("password", value); } }
		internal string SD { get { return this.Get<string>("pkceverifier"); } set { this.Set("pkceverifier", value); } }
		internal int kfy { get { return this.Get<int>("poolidletimeout"); } set { this.Set("poolidletimeout", value); } }
		internal int V { get { return this.Get<int>("poolmaxsize"); } set { this.Set("poolmaxsize", value); } }
		internal int kfz { get { return this.Get<int>("poolminsize"); } set { this.Set("poolminsize", value); } }
		internal int kga { get { return this.Get<int>("poolwaittime"); } set { this.Set("poolwaittime", value); } }
		internal string Sw { get { return this.Get<string>("projectid"); } set { this.Set("projectid", value); } }
		internal string SK { get { return this.Get<string>("proxyauthscheme"); } set { this.Set("proxyauthscheme", value); } }
		internal bool kgb { get { return this.Get<bool>("proxyautodetect"); } set { this.Set("proxyautodetect", value); } }
		internal string Sm { get { return this.Get<string>("proxyexceptions"); } set { this.Set("proxyexceptions", value); } }
		internal string St { get { return this.Get<string>("proxypassword"); } set { this.Set("proxypassword", value); } }
		internal int Y { get { return this.Get<int>("proxyport"); } set { this.Set("proxyport", value); } }
		internal string Su { get { return this.Get<string>("proxyserver"); } set { this.Set("proxyserver", value); } }
		internal string SP { get { return this.Get<string>("proxyssltype"); } set { this.Set("proxyssltype", value); } }
		internal string Sn { get { return this.Get<string>("proxyuser"); } set { this.Set("proxyuser", value); } }
		internal string SX { get { return this.Get<string>("pseudocolumns"); } set { this.Set("pseudocolumns", value); } }
		internal string SL { get { return this.Get<string>("qualifycolumns"); } set { this.Set("qualifycolumns", value); } }
		internal bool kgc { get { return this.Get<bool>("readonly"); } set { this.Set("readonly", value); } }
		internal string SJ { get { return this.Get<string>("region"); } set { this.Set("region", value); } }
		internal string SZ { get { return this.Get<string>("rowscandepth"); } set { this.Set("rowscandepth", value); } }
		internal string fH { get { return this.Get<string>("rtk"); } set { this.Set("rtk", value); } }
		internal string fy { get { return this.Get<string>("scope"); } set { this.Set("scope", value); } }
		internal string fg { get { return this.Get<string>("secretkey"); } set { this.Set("secretkey", value); } }
		internal string fS { get { return this.Get<string>("serversideencryption"); } set { this.Set("serversideencryption", value); } }
		internal string ff { get { return this.Get<string>("sharepointedition"); } set { this.Set("sharepointedition", value); } }
		internal string fO { get { return this.Get<string>("simpleuploadlimit"); } set { this.Set("simpleuploadlimit", value); } }
		internal string fe { get { return this.Get<string>("ssecontext"); } set { this.Set("ssecontext", value); } }
		internal bool N { get { return this.Get<bool>("sseenables3bucketkeys"); } set { this.Set("sseenables3bucketkeys", value); } }
		internal string fi { get { return this.Get<string>("ssekey"); } set { this.Set("ssekey", value); } }
		internal string fv { get { return this.Get<string>("sshauthmode"); } set { this.Set("sshauthmode", value); } }
		internal string fR { get { return this.Get<string>("sshclientcert"); } set { this.Set("sshclientcert", value); } }
		internal string fb { get { return this.Get<string>("sshclientcertpassword"); } set { this.Set("sshclientcertpassword", value); } }
		internal string fq { get { return this.Get<string>("sshclientcertsubject"); } set { this.Set("sshclientcertsubject", value); } }
		internal string fa { get { return this.Get<string>("sshclientcerttype"); } set { this.Set("sshclientcerttype", value); } }
		internal string fC { get { return this.Get<string>("sshpassword"); } set { this.Set("sshpassword", value); } }
		internal string fD { get { return this.Get<string>("sshuser"); } set { this.Set("sshuser", value); } }
		internal string fw { get { return this.Get<string>("sslclientcert"); } set { this.Set("sslclientcert", value); } }
		internal string fK { get { return this.Get<string>("sslclientcertpassword"); } set { this.Set("sslclientcertpassword", value); } }
		internal string fm { get { return this.Get<string>("sslclientcertsubject"); } set { this.Set("sslclientcertsubject", value); } }
		internal string ft { get { return this.Get<string>("sslclientcerttype"); } set { this.Set("sslclientcerttype", value); } }
		internal string fu { get { return this.Get<string>("sslmode"); } set { this.Set("sslmode", value); } }
		internal string fP { get { return this.Get<string>("sslservercert"); } set { this.Set("sslservercert", value); } }
		internal string fn { get { return this.Get<string>("ssoexchangeurl"); } set { this.Set("ssoexchangeurl", value); } }
		internal string fX { get { return this.Get<string>("ssologinurl"); } set { this.Set("ssologinurl", value); } }
		internal string fL { get { return this.Get<string>("ssoproperties"); } set { this.Set("ssoproperties", value); } }
		internal string fJ { get { return this.Get<string>("storagebaseurl"); } set { this.Set("storagebaseurl", value); } }
		internal string fZ { get { return this.Get<string>("tables"); } set { this.Set("tables", value); } }
		internal string OH { get { return this.Get<string>("temporarytokenduration"); } set { this.Set("temporarytokenduration", value); } }
		internal int kgd { get { return this.Get<int>("timeout"); } set { this.Set("timeout", value); } }
		internal string Oy { get { return this.Get<string>("typedetectionscheme"); } set { this.Set("typedetectionscheme", value); } }
		internal string Og { get { return this.Get<string>("uri"); } set { this.Set("uri", value); } }
		internal string OS { get { return this.Get<string>("uriseparator"); } set { this.Set("uriseparator", value); } }
		internal bool k { get { return this.Get<bool>("useconnectionpooling"); } set { this.Set("useconnectionpooling", value); } }
		internal bool r { get { return this.Get<bool>("uselakeformation"); } set { this.Set("uselakeformation", value); } }
		internal string Of { get { return this.Get<string>("user"); } set { this.Set("user", value); } }
		internal string OO { get { return this.Get<string>("userdefinedviews"); } set { this.Set("userdefinedviews", value); } }
		internal bool j { get { return this.Get<bool>("usevirtualhosting"); } set { this.Set("usevirtualhosting", value); } }
		internal string Oe { get { return this.Get<string>("verbosity"); } set { this.Set("verbosity", value); } }
		internal string Oi { get { return this.Get<string>("views"); } set { this.Set("views", value); } }
		internal string Ov { get { return this.Get<string>("xmlformat"); } set { this.Set("xmlformat", value); } }
		internal string OR { get { return this.Get<string>("xpath"); } set { this.Set("xpath", value); } }
	}

	/// <summary>
	/// The standard store: one typed value per documented keyword of the provider's property table, kept under the
	/// keyword without spaces in lower case, with the table's defaults.
	/// </summary>
	internal sealed class StandardSettings : SettingsBase
	{
		private sealed class Setting
		{
			internal string Name;
			internal string Keyword;
			internal Type Type;
			internal object Default;
		}

		private static readonly Dictionary<string, Setting> settings = new Dictionary<string, Setting>(StringComparer.OrdinalIgnoreCase);
		private static readonly List<string> keywords = new List<string>();
		private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		private static void Add(string name, string keyword, Type type, object defaultValue)
		{
			settings[Normalize(name)] = new Setting { Name = name, Keyword = keyword, Type = type, Default = defaultValue };
			keywords.Add(keyword);
		}

		private T Get<T>(string key)
		{
			object value;
			return (T)(this.values.TryGetValue(key, out value) ? value : settings[key].Default);
		}

		private void Set(string key, object value)
		{
			this.values[key] = value;
		}

		/// <summary>Resets every value to its default.</summary>
		internal override void nwQ()
		{
			this.values.Clear();
		}

		/// <summary>The documented keywords, as the builder shows them.</summary>
		internal override List<string> nwn()
		{
			return new List<string>(keywords);
		}

		/// <summary>Resets one value to its default; false when the keyword is not documented.</summary>
		internal override bool nwC(string key)
		{
			key = Normalize(key);
			if (!settings.ContainsKey(key))
			{
				return false;
			}
			this.values.Remove(key);
			return true;
		}

		/// <summary>True when the keyword is documented.</summary>
		internal override bool nwp(string key)
		{
			return settings.ContainsKey(Normalize(key));
		}

		/// <summary>The keyword as the builder shows it, or null when it is not documented.</summary>
		internal override string nwI(string key)
		{
			Setting setting;
			return settings.TryGetValue(Normalize(key), out setting) ? setting.Keyword : null;
		}

		/// <summary>Reads a value (its default when it was not set); false when the keyword is not documented.</summary>
		internal override bool hh(string key, out object value)
		{
			key = Normalize(key);
			value = null;
			if (!settings.ContainsKey(key))
			{
				return false;
			}
			value = this.Get<object>(key);
			return true;
		}

		/// <summary>
		/// Sets a value converted to the keyword's type (null or an empty text gives the default); false when
		/// the keyword is not documented. A value that does not convert throws FormatException.
		/// </summary>
		internal override bool hX(string key, object value)
		{
			key = Normalize(key);
			Setting setting;
			if (!settings.TryGetValue(key, out setting))
			{
				return false;
			}
			if (value == null || (value is string && ((string)value).Length == 0 && setting.Type != typeof(string)))
			{
				this.values.Remove(key);
			}
			else if (setting.Type == typeof(bool) && value is string)
			{
				this.Set(key, StringUtil2.kd((string)value, false));
			}
			else
			{
				this.Set(key, Convert.ChangeType(value, setting.Type, CultureInfo.InvariantCulture));
			}
			return true;
		}

		/// <summary>Copies the values that were set into the connection's properties, under the normalised keyword.</summary>
		internal override void nwe(HeaderCollection target)
		{
			foreach (KeyValuePair<string, object> pair in this.values)
			{
				target.t(pair.Key, pair.Value == null ? null : Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
			}
		}

		private static string Normalize(string key)
		{
			return key == null ? "" : key.Replace(" ", "").ToLowerInvariant();
		}

		/// <summary>The documented keywords come from the provider's property table (ConnectionPropertyList): 19 texts a
		/// property, of which the name, the keyword as shown, the type (string, bool, int) and the default value.</summary>
		static StandardSettings()
		{
			string[] table = PropertyTable;
			for (int i = 0; i + 18 < table.Length; i += 19)
			{
				Type type = table[i + 2] == "bool" ? typeof(bool) : table[i + 2] == "int" ? typeof(int) : typeof(string);
				object defaultValue = table[i + 3];
				if (type == typeof(bool))
				{
					defaultValue = StringUtil2.kd(table[i + 3], false);
				}
				else if (type == typeof(int))
				{
					int number;
					defaultValue = int.TryParse(table[i + 3], NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number : 0;
				}
				Add(table[i], table[i + 1], type, defaultValue);
			}
		}
	}

	/// <summary>
	/// A platform's store before the standard one, like 088's CompositeSyncStore: a keyword goes to the first store
	/// that knows it; the keyword as shown comes from the standard store when the first gives none.
	/// </summary>
	internal sealed class CompositeSettings : SettingsBase
	{
		private readonly SettingsBase primary;
		private readonly SettingsBase fallback;

		public CompositeSettings(SettingsBase primary, SettingsBase fallback)
		{
			this.primary = primary;
			this.fallback = fallback;
		}

		internal override void nwQ() { this.primary.nwQ(); this.fallback.nwQ(); }

		internal override List<string> nwn() { return this.primary.nwn().Union(this.fallback.nwn()).ToList(); }

		internal override bool nwC(string key) { return this.primary.nwC(key) || this.fallback.nwC(key); }

		internal override bool nwp(string key) { return this.primary.nwp(key) || this.fallback.nwp(key); }

		internal override string nwI(string key)
		{
			string name = this.primary.nwI(key);
			return string.IsNullOrEmpty(name) ? this.fallback.nwI(key) : name;
		}

		internal override bool hh(string key, out object value) { return this.primary.hh(key, out value) || this.fallback.hh(key, out value); }

		internal override bool hX(string key, object value) { return this.primary.hX(key, value) || this.fallback.hX(key, value); }

		internal override void nwe(HeaderCollection target) { this.primary.nwe(target); this.fallback.nwe(target); }
	}
}
