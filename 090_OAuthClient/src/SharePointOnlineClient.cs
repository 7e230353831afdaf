/*
 * Configures and sends SOAP calls to SharePoint web services on top of SoapRequest. It holds the
 * server URL, the credentials and the service paths relative to that URL. It fills in the method,
 * namespace, SOAPAction and result path for a call, then posts it to the chosen service. Before
 * each post, ExecuteRequest attaches cookies for the active auth mode: forms-login cookies fetched
 * from the authentication service, or online security cookies obtained through a token-service
 * exchange. Both kinds are cached in fields and reused until a mode switch clears them.
 * ProcessOption exposes these settings as named get/set options and passes any unknown name to the
 * base class.
 */
using System;
namespace OAuthClient
{
	internal class SharePointOnlineClient : SoapRequest
	{
		protected internal bool IsInitialized;

		/// <summary>
		/// When true, ExecuteRequest attaches FormCookies through GetContentType. It is changed by
		/// SetFormBasedAuth, which also sets the base auth scheme.
		/// </summary>
		protected internal bool UseFormsAuth;

		/// <summary>
		/// When true, AddSecurityCookies attaches SecurityCookies to each request and acquires them
		/// first if the cache is empty. It is toggled by BuildRequest.
		/// </summary>
		protected internal bool UseSpOnlineAuth;

		/// <summary>
		/// Selects the federated branch of AcquireSpOnlineCookies (realm lookup, assertion, then
		/// token exchange) instead of the direct username/password token request.
		/// InitializeServices resets it to false.
		/// </summary>
		protected internal bool UseSingleSignOn;

		/// <summary>
		/// Default 4 from the constructor; it is only read and written through the
		/// SPOnlineADFSAuthScheme option.
		/// </summary>
		protected internal int AdfsAuthScheme;

		/// <summary>
		/// Only read and written through the ParseCustomResponse option.
		/// </summary>
		private bool parseCustomResponse;

		/// <summary>
		/// Token service URL. When it is empty, AcquireSpOnlineCookies fills it from the server
		/// host suffix and keeps it for later calls, so a value set through SPOnlineSTS takes
		/// precedence.
		/// </summary>
		protected internal TextBuilder StsEndpoint = new TextBuilder();

		/// <summary>
		/// When set, the realm lookup sends "dummy@" plus this domain instead of the real login
		/// name.
		/// </summary>
		protected internal TextBuilder SsoDomain = new TextBuilder();

		protected internal TextBuilder RecordBuffer = new TextBuilder();

		/// <summary>
		/// Comma-separated field names that BuildViewFields turns into FieldRef elements.
		/// InitializeServices sets the default list.
		/// </summary>
		protected internal TextBuilder IncludedFields = new TextBuilder();

		/// <summary>
		/// This and the following service fields hold paths relative to ServerUrl, which callers
		/// pass to ExecuteRequest. They stay empty until InitializeServices fills them.
		/// </summary>
		protected internal TextBuilder ListsService = new TextBuilder();

		protected internal TextBuilder ViewsService = new TextBuilder();

		protected internal TextBuilder WebsService = new TextBuilder();

		protected internal TextBuilder UserGroupService = new TextBuilder();

		protected internal TextBuilder AdminService = new TextBuilder();

		protected internal TextBuilder WorkflowService = new TextBuilder();

		protected internal TextBuilder SpSearchService = new TextBuilder();

		protected internal TextBuilder SearchService = new TextBuilder();

		protected internal TextBuilder CopyService = new TextBuilder();

		protected internal TextBuilder VersionsService = new TextBuilder();

		protected internal TextBuilder PermissionsService = new TextBuilder();

		protected internal TextBuilder AuthenticationService = new TextBuilder();

		/// <summary>
		/// Read back through GetCallback and pushed to the base by RefreshCredentials and
		/// BuildSoapEnvelope.
		/// </summary>
		protected internal TextBuilder Username = new TextBuilder();

		/// <summary>
		/// Written by SetMethodName and read back through GetPassword.
		/// </summary>
		protected internal TextBuilder Password = new TextBuilder();

		protected internal TextBuilder ServerUrl = new TextBuilder();

		/// <summary>
		/// When non-empty, ExecuteRequest posts to this URL exactly as given and ignores ServerUrl
		/// and the service path.
		/// </summary>
		protected internal TextBuilder SiteUrlOverride = new TextBuilder();

		/// <summary>
		/// Cookies from the online sign-in, held as name=value pairs joined by ";". They are
		/// cleared whenever online auth is switched off.
		/// </summary>
		protected internal TextBuilder SecurityCookies = new TextBuilder();

		/// <summary>
		/// Expiry text taken from the token response's lifetime.expires attribute, or set by the
		/// offline-test override.
		/// </summary>
		protected internal TextBuilder SecurityExpires = new TextBuilder();

		/// <summary>
		/// The single name=value cookie taken from the forms login response.
		/// </summary>
		protected internal TextBuilder FormCookies = new TextBuilder();

		protected internal TextBuilder Secret = new TextBuilder();

		/// <summary>
		/// Passed to the date object between formatting Created and Expires in GetTimestamps. The
		/// default is 5.
		/// </summary>
		private int tokenLifetime;

		private long dataLimit;

		/// <summary>
		/// Only read and written through GetEnabled and SetEnabled.
		/// </summary>
		private bool enabled = true;

		/// <summary>
		/// Sets defaults only. GetResponseText depends on AuthenticationService, which stays empty
		/// until InitializeServices runs.
		/// </summary>
		public SharePointOnlineClient(object owner)
			: base(owner)
		{
			AdfsAuthScheme = 4;
			parseCustomResponse = false;
			UseFormsAuth = false;
			StsEndpoint.Clear();
			tokenLifetime = 5;
			dataLimit = 0L;
		}

		public virtual void InitializeServices()
		{
			// Every auth flag is reset here and the cached cookies are cleared below. Calling this
			// after configuring auth undoes that configuration.
			IsInitialized = true;
			UseSpOnlineAuth = false;
			UseSingleSignOn = false;
			UseFormsAuth = false;
			IncludedFields.SetText("Title,ID,Created");
			WebsService.SetText("_vti_bin/Webs.asmx");
			ListsService.SetText("_vti_bin/Lists.asmx");
			ViewsService.SetText("_vti_bin/Views.asmx");
			UserGroupService.SetText("_vti_bin/UserGroup.asmx");
			AdminService.SetText("_vti_adm/Admin.asmx");
			WorkflowService.SetText("_vti_bin/Workflow.asmx");
			SpSearchService.SetText("_vti_bin/spsearch.asmx");
			SearchService.SetText("_vti_bin/search.asmx");
			CopyService.SetText("_vti_bin/copy.asmx");
			VersionsService.SetText("_vti_bin/versions.asmx");
			PermissionsService.SetText("_vti_bin/permissions.asmx");
			AuthenticationService.SetText("_vti_bin/authentication.asmx");
			SecurityCookies.Clear();
			SecurityExpires.Clear();
			FormCookies.Clear();
			RecordBuffer.Clear();
		}

		/// <summary>
		/// RunRequest runs first, then Username goes to the base through SetDataLimitText
		/// (SetUserName) and Password through SendRequest (base.SetCredential).
		/// </summary>
		public void RefreshCredentials()
		{
			RunRequest();
			SetDataLimitText(Username.GetText());
			SendRequest(Password.GetText());
		}

		public long GetDataLimit()
		{
			return dataLimit;
		}

		/// <summary>
		/// The limit is stored and also passed on as a timeout. In an unchecked context the int
		/// cast keeps only the low 32 bits, so 4294967301 arrives at SetTimeout as 5.
		/// </summary>
		public void SetDataLimit(long limit)
		{
			dataLimit = limit;
			SetTimeout((int)limit);
		}

		public void SetUsername(string username)
		{
			Username.SetText(username);
		}

		/// <summary>
		/// Despite its name, this method stores the value in Password, which GetPassword reads
		/// back.
		/// </summary>
		public void SetMethodName(string password)
		{
			Password.SetText(password);
		}

		/// <summary>
		/// Stores the value in Secret, which GetSecret reads back.
		/// </summary>
		public void SetMethodUri(string secret)
		{
			Secret.SetText(secret);
		}

		/// <summary>
		/// Guarantees a trailing slash so ExecuteRequest can append a relative service path
		/// directly. For example, "host/sites/a" becomes "host/sites/a/", and appending
		/// "_vti_bin/Lists.asmx" then gives a well-formed path.
		/// </summary>
		public void SetServerUrl(string url)
		{
			ServerUrl.SetText(url);
			if (!ServerUrl.EndsWith("/"))
			{
				ServerUrl.Append("/");
			}
		}

		/// <summary>
		/// Mode 6 turns forms auth on and online auth off, and mode 7 does the reverse. Any other
		/// value turns both off and hands the mode to SetAuthScheme. Call order matters because
		/// each helper sets the scheme and the last call wins. For mode 6, BuildRequest(false) sets
		/// scheme 4, then SetFormBasedAuth(true) sets scheme 0.
		/// </summary>
		public void SetAuthMode(int mode)
		{
			if (mode == 6)
			{
				BuildRequest(false);
				SetFormBasedAuth(true);
				return;
			}
			if (mode == 7)
			{
				SetFormBasedAuth(false);
				BuildRequest(true);
				return;
			}
			SetFormBasedAuth(false);
			BuildRequest(false);
			SetAuthScheme(mode);
		}

		/// <summary>
		/// Forms auth is checked first, so if options have set both flags this returns 6.
		/// </summary>
		public int GetAuthMode()
		{
			if (UseFormsAuth)
			{
				return 6;
			}
			if (UseSpOnlineAuth)
			{
				return 7;
			}
			return GetAuthScheme();
		}

		/// <summary>
		/// Forwards the value to the base SetUserName.
		/// </summary>
		protected internal void SetDataLimitText(string value)
		{
			SetUserName(value);
		}

		/// <summary>
		/// Forwards the value to base.SetCredential, not to the SetCredential override in this
		/// class.
		/// </summary>
		protected internal void SendRequest(string value)
		{
			base.SetCredential(value);
		}

		protected internal void BeginSoapCall(string url)
		{
			SetUrl(url);
		}

		/// <summary>
		/// Enabling keeps any cached SecurityCookies. Disabling clears the cookies and their
		/// expiry, so a later enable fetches fresh ones.
		/// </summary>
		protected internal void BuildRequest(bool useSpOnline)
		{
			if (useSpOnline)
			{
				UseSpOnlineAuth = true;
				SetAuthScheme(0);
				return;
			}
			UseSpOnlineAuth = false;
			SecurityCookies.Clear();
			SecurityExpires.Clear();
			SetAuthScheme(4);
		}

		/// <summary>
		/// Same pattern as BuildRequest: disabling clears FormCookies, so re-enabling forces a new
		/// forms login.
		/// </summary>
		protected internal void SetFormBasedAuth(bool useForms)
		{
			if (useForms)
			{
				UseFormsAuth = true;
				SetAuthScheme(0);
				return;
			}
			UseFormsAuth = false;
			FormCookies.Clear();
			SetAuthScheme(4);
		}

		/// <summary>
		/// Returns Username; the login envelopes and credential pushes read it through this name.
		/// </summary>
		internal string GetCallback()
		{
			return Username.GetText();
		}

		internal string GetPassword()
		{
			return Password.GetText();
		}

		internal string GetSecret()
		{
			return Secret.GetText();
		}

		/// <summary>
		/// Returns ServerUrl; GetResponseText builds its login URL from it.
		/// </summary>
		internal string GetResponse()
		{
			return ServerUrl.GetText();
		}

		/// <summary>
		/// Clears tokens, then adds each piece of text split on the separator, trimmed, skipping
		/// empty ones. For example, "a, ,b" with "," gives [a, b]. When StringUtil2.Tk(text) holds,
		/// the method returns without clearing, so the list keeps its earlier contents.
		/// </summary>
		internal void SplitTokens(string text, string separator, ParameterList tokens)
		{
			if (!StringUtil2.Tk(text))
			{
				TextBuilder token = new TextBuilder();
				StringTokenizer tokenizer = new StringTokenizer(text, separator);
				tokens.Clear();
				while (tokenizer.E())
				{
					token.SetText(tokenizer.j());
					token.TrimSpaces();
					if (token.GetLength() > 0)
					{
						tokens.AddString(token.GetText());
					}
				}
			}
		}

		/// <summary>
		/// Throws only when both URLs are empty; either one alone is enough for ExecuteRequest.
		/// </summary>
		protected internal void ValidateUrl()
		{
			if (ServerUrl.GetLength() == 0 && SiteUrlOverride.GetLength() == 0)
			{
				throw new SoapException(905, "Please provide a URL for the SharePoint server.");
			}
		}

		/// <summary>
		/// Clears target, then copies source while replacing six characters with their _xHHHH_
		/// code-point forms. For example, "Due Date" becomes "Due_x0020_Date" and "{id}" becomes
		/// "_x007b_id_x007d_". All other characters are copied unchanged.
		/// </summary>
		protected internal void EscapeFieldNames(TextBuilder source, TextBuilder target)
		{
			target.Clear();
			for (int index = 0; index < source.GetLength(); index++)
			{
				if (source.CharAt(index) == ' ')
				{
					target.Append("_x0020_");
				}
				else if (source.CharAt(index) == '&')
				{
					target.Append("_x0026_");
				}
				else if (source.CharAt(index) == '\'')
				{
					target.Append("_x0027_");
				}
				else if (source.CharAt(index) == '-')
				{
					target.Append("_x002d_");
				}
				else if (source.CharAt(index) == '{')
				{
					target.Append("_x007b_");
				}
				else if (source.CharAt(index) == '}')
				{
					target.Append("_x007d_");
				}
				else
				{
					target.AppendChar(source.CharAt(index));
				}
			}
		}

		/// <summary>
		/// Same as BuildSoapEnvelope with an empty service path, so the namespace is the bare
		/// SharePoint SOAP namespace.
		/// </summary>
		protected internal void BuildSoapEnvelopeSimple(string method, TextBuilder resultPath)
		{
			BuildSoapEnvelope(method, "", resultPath);
		}

		/// <summary>
		/// Prepares the base request for one method and writes the response XPath into resultPath.
		/// For method "GetList" with an empty service path, SOAPAction becomes the namespace
		/// followed by "GetList" and resultPath becomes
		/// "/soap:Envelope/soap:Body/GetListResponse/GetListResult".
		/// </summary>
		protected internal void BuildSoapEnvelope(string method, string servicePath, TextBuilder resultPath)
		{
			TextBuilder methodUri = new TextBuilder();
			TextBuilder soapAction = new TextBuilder();
			// This class's ProcessOption does not handle this name, so it reaches the base class
			// with an empty value.
			ProcessOption(new HeaderParameter("MethodNamespacePrefix="));
			base.SetMethodName(method);
			methodUri.SetText("http://schemas.microsoft.com/sharepoint/soap/");
			methodUri.Append(servicePath);
			// The credentials are pushed again on every envelope, so changes to Username or
			// Password after RefreshCredentials still take effect.
			SendRequest(GetPassword());
			SetDataLimitText(GetCallback());
			soapAction.SetText("http://schemas.microsoft.com/sharepoint/soap/");
			soapAction.Append(servicePath);
			soapAction.Append(method);
			base.SetMethodUri(methodUri.GetText());
			SetSoapAction(soapAction.GetText());
			resultPath.SetText("/soap:Envelope/soap:Body/");
			resultPath.Append(method);
			resultPath.Append("Response/");
			resultPath.Append(method);
			resultPath.Append("Result");
		}

		/// <summary>
		/// Acts only in online mode. It fetches cookies when the cache is empty, and the second
		/// check throws 909 if that fetch produced none. The cookies then go through the
		/// HttpCookies branch of ProcessOption, which adds each name=value pair to httpRequest.
		/// </summary>
		protected internal void AddSecurityCookies()
		{
			if (UseSpOnlineAuth)
			{
				if (SecurityCookies.GetLength() == 0)
				{
					AcquireSpOnlineCookies();
				}
				if (SecurityCookies.GetLength() == 0)
				{
					throw new SoapException(909, "Failed to get security cookies of SPOnline.");
				}
				HeaderParameter cookies = new HeaderParameter("HttpCookies=" + SecurityCookies.GetText());
				ProcessOption(cookies);
			}
		}

		/// <summary>
		/// Despite its name, this method attaches forms-login cookies. It runs the login
		/// (GetResponseText) only when FormCookies is empty and throws 909 if the login left it
		/// empty.
		/// </summary>
		protected internal void GetContentType()
		{
			if (UseFormsAuth)
			{
				if (FormCookies.GetLength() == 0)
				{
					GetResponseText();
				}
				if (FormCookies.GetLength() == 0)
				{
					throw new SoapException(909, "Failed to get Form-based cookies.");
				}
				HeaderParameter cookies = new HeaderParameter("HttpCookies=" + FormCookies.GetText());
				ProcessOption(cookies);
			}
		}

		/// <summary>
		/// Reads up to 30720 bytes at a time and converts only the count returned, looping while
		/// that count is positive. A new buffer is allocated for every chunk. An IOException
		/// becomes SoapException 901.
		/// </summary>
		protected internal void CopyStreamTo(BinaryValue source, PayloadBuilder payload)
		{
			byte[] buffer = new byte[30720];
			try
			{
				int read = source.j(buffer, 0, buffer.Length);
				while (read > 0)
				{
					payload.Append(ByteArrayHelper.ConvertSegment(buffer, 0, read));
					buffer = new byte[30720];
					read = source.j(buffer, 0, buffer.Length);
				}
			}
			catch (System.IO.IOException)
			{
				throw new SoapException(901, "Could not read data from upload stream.");
			}
		}

		/// <summary>
		/// Chunks are at most 30720 bytes. Starting from 70000 remaining, the sizes are 30720,
		/// 30720 and 8560. FileNotFoundException must be caught before IOException because it
		/// derives from it.
		/// </summary>
		protected internal void CopyFileTo(string fileName, PayloadBuilder payload)
		{
			try
			{
				PathSeparatorHolder file = new PathSeparatorHolder(fileName);
				BinaryInputStream input = new BinaryInputStream(file);
				long remaining = file.P();
				byte[] chunk = null;
				while (remaining > 0)
				{
					int size = (int)((remaining <= 30720) ? remaining : 30720L);
					chunk = new byte[size];
					input.j(chunk, 0, size);
					remaining -= size;
					payload.Append(ByteArrayHelper.ConvertSegment(chunk, 0, size));
				}
				input.nyK();
			}
			catch (System.IO.FileNotFoundException)
			{
				throw new SoapException(901, "The file " + fileName + " could not be found.");
			}
			catch (System.IO.IOException)
			{
				throw new SoapException(901, "The file " + fileName + " could not be opened.");
			}
		}

		/// <summary>
		/// Despite its name, this method sends the request to servicePath without an empty body.
		/// </summary>
		protected internal void SetCredential(string servicePath)
		{
			ExecuteRequest(servicePath, false);
		}

		/// <summary>
		/// Adds each non-blank ";"-separated site as a result path, or "/" when
		/// StringUtil2.Tk(sites) holds, then sends the request.
		/// </summary>
		protected internal void ExecuteForSites(string servicePath, string sites)
		{
			if (!StringUtil2.Tk(sites))
			{
				foreach (string site in StringUtil2.LN(sites, ";"))
				{
					if (!StringUtil2.Tk(site))
					{
						AddPath(site);
					}
				}
			}
			else
			{
				AddPath("/");
			}
			ExecuteRequest(servicePath, false);
		}

		/// <summary>
		/// Steps run in a fixed order: validate, set the target URL, attach forms cookies, attach
		/// online cookies, set encoding mode 1, post, and optionally send an empty body. Cookies
		/// must be attached before Post.
		/// </summary>
		protected internal void ExecuteRequest(string servicePath, bool sendEmptyBody)
		{
			TextBuilder url = new TextBuilder();
			TextBuilder response = new TextBuilder();
			TextBuilder message = new TextBuilder();
			try
			{
				ValidateUrl();
				if (SiteUrlOverride.GetLength() > 0)
				{
					BeginSoapCall(SiteUrlOverride.GetText());
				}
				else
				{
					url.SetText(ServerUrl.GetText());
					url.Append(servicePath);
					BeginSoapCall(url.GetText());
				}
				GetContentType();
				AddSecurityCookies();
				SetEncodingMode(1);
				Post();
				if (sendEmptyBody)
				{
					SendBytes(SoapRequest.emptyBytes);
				}
			}
			catch (Exception ex)
			{
				// The handler also catches failures that happen before Post, such as ValidateUrl's
				// exception. It inspects whatever response text the base currently holds.
				response.SetText(base.GetResponseText());
				// A response containing "xml" is rethrown as 909 carrying the original message. A
				// GUID-format error gets a hint to check the list name.
				if (response.IndexOfText("xml") > -1)
				{
					message.SetText(StringUtil2.wZ(ex));
					if (message.ContainsText("Guid should contain 32 digits with 4 dashes (xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx)."))
					{
						message.Append("  Please check the list name.");
					}
					throw new SoapException(909, message.GetText());
				}
				if (!StringUtil2.Tk(GetResultText()) && ex is SoapException && ((SoapException)ex).GetErrorCode() == 201)
				{
					throw new SoapException(910, "The response did not contain valid XML.");
				}
				// Any other failure is rethrown unchanged, keeping its stack trace.
				throw;
			}
		}

		/// <summary>
		/// When item is null and items.yC() is positive, it caches items.bf(0) in item and reads
		/// the attribute from it. It returns "" when there is still no item.
		/// </summary>
		public string GetResponseAttribute(string name)
		{
			string result = "";
			if (item == null && items.yC() > 0)
			{
				item = items.bf(0);
			}
			if (item != null)
			{
				result = item.GetAttr(name);
			}
			return result;
		}

		protected internal void UrlEncodeValue(TextBuilder value)
		{
			string encoded = StringUtil2.EE(value.GetText());
			value.SetText(encoded);
		}

		/// <summary>
		/// Copies the value, replaces it with its StringUtil2.EE form through UrlEncodeValue, and
		/// adds it as a parameter.
		/// </summary>
		protected internal void SetParameterEncoded(string name, string value)
		{
			TextBuilder encoded = new TextBuilder();
			encoded.SetText(value);
			UrlEncodeValue(encoded);
			AddParam(name, encoded.GetText());
		}

		protected internal void SendBinaryContent(string name, byte[] data, int length)
		{
			AddBinaryParam(name, data, length);
		}

		protected internal void SetHeaderValue(string name, string value)
		{
			AddParam(name, value);
		}

		/// <summary>
		/// Appends to output without clearing it. Each IncludedFields entry becomes a FieldRef,
		/// escaped unless rawNames is true. For example, "Title,Due Date" gives
		/// &lt;ViewFields&gt;&lt;FieldRef Name="Title" /&gt;&lt;FieldRef Name="Due_x0020_Date"
		/// /&gt;&lt;/ViewFields&gt;.
		/// </summary>
		protected internal void BuildViewFields(TextBuilder output, bool rawNames)
		{
			StringTokenizer fields = new StringTokenizer(IncludedFields.GetText(), ",");
			output.Append("<ViewFields>");
			while (fields.E())
			{
				string field = fields.j();
				TextBuilder escaped = new TextBuilder();
				if (!rawNames)
				{
					TextBuilder original = new TextBuilder();
					original.SetText(field);
					EscapeFieldNames(original, escaped);
					field = escaped.GetText();
				}
				output.Append("<FieldRef Name=\"");
				output.Append(field);
				output.Append("\" />");
			}
			output.Append("</ViewFields>");
		}

		private void GetTimestamps(TextBuilder created, TextBuilder expires)
		{
			// With HTTP test-file settings present, both stamps are empty so the generated
			// envelopes stay the same from run to run.
			if (ProviderUtilities.HasHttpTestFileSettings(context))
			{
				created.SetText("");
				expires.SetText("");
				return;
			}
			string format = "yyyy-MM-dd'T'HH:mm:ss'Z'";
			// Created is formatted before now.Y(tokenLifetime) is called and Expires after it, so
			// the two lines must stay in this order.
			DateParser now = DateParser.E();
			created.SetText(now.W(format, true));
			now.Y(tokenLifetime);
			expires.SetText(now.W(format, true));
		}

		private string NewMessageId()
		{
			// Test-file settings get a fixed placeholder ID so recorded requests match.
			if (ProviderUtilities.HasHttpTestFileSettings(context))
			{
				return "XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX";
			}
			return StringUtil2.q();
		}

		/// <summary>
		/// Fills SecurityCookies for online auth. It probes the server for IDCRL parameters,
		/// obtains a binary security token from the token service (directly, or through realm
		/// lookup and a federated assertion when UseSingleSignOn is set), then calls the IDCRL
		/// endpoint with that token and collects the returned cookies.
		/// </summary>
		protected internal void AcquireSpOnlineCookies()
		{
			HttpRequestSettings settings = CreateHttpSettings();
			settings.SetEncodeSensitivePostData(true);
			HttpRequestProcessor request = new HttpRequestProcessor(settings);
			TextBuilder siteUrl = new TextBuilder();
			TextBuilder cookieUrl = new TextBuilder();
			TextBuilder envelope = new TextBuilder();
			TextBuilder policy = new TextBuilder();
			TextBuilder idcrlType = new TextBuilder();
			TextBuilder serviceTarget = new TextBuilder();
			TextBuilder endpoint = new TextBuilder();
			settings.SetTimeoutSeconds(GetRetryCount());
			settings.SetUrl(ServerUrl.GetText());
			settings.SetFollowRedirects(1);
			siteUrl.SetText(ServerUrl.GetText());
			Exception idcrlError = null;
			// A failed probe is expected to still carry the needed header. The error is kept only
			// to enrich the 913 message if parsing fails.
			try
			{
				settings.SetHeader("X-IDCRL_ACCEPTED", "t");
				HandleResponse("get", request, settings);
			}
			catch (Exception error)
			{
				idcrlError = error;
			}
			// The header is read whether or not the probe threw.
			string authenticateHeader = (string)request.i().k("www-authenticate");
			ParameterList headerParts = new ParameterList();
			// For example, the header IDCRL TYPE="BPOSIDCRL", ENDPOINT="/e", ROOTDOMAIN="r",
			// POLICY="p" splits into four pairs, and the quotes are trimmed from each value. A
			// pair is used only when it splits into exactly two parts, so a value containing "="
			// is ignored.
			SplitTokens(authenticateHeader, ",", headerParts);
			if (headerParts.Count() > 0)
			{
				for (int i = 0; i < headerParts.Count(); i++)
				{
					ParameterList pair = new ParameterList();
					SplitTokens(headerParts.GetString(i), "=", pair);
					if (pair.Count() == 2)
					{
						TextBuilder pairValue = new TextBuilder();
						TextBuilder pairName = new TextBuilder();
						pairValue.SetText(pair.GetString(1));
						pairValue.TrimChar('"');
						pairName.SetText(pair.GetString(0));
						if (pairName.EqualsText("IDCRL TYPE"))
						{
							idcrlType.Append(pairValue.GetText());
						}
						else if (pairName.EqualsText("ENDPOINT"))
						{
							endpoint.Append(pairValue.GetText());
						}
						else if (pairName.EqualsText("ROOTDOMAIN"))
						{
							serviceTarget.Append(pairValue.GetText());
						}
						else if (pairName.EqualsText("POLICY"))
						{
							policy.Append(pairValue.GetText());
						}
					}
				}
			}
			// All four values are required and the type must be BPOSIDCRL; otherwise 913 reports
			// what was found.
			if (!idcrlType.EqualsText("BPOSIDCRL") || endpoint.GetLength() == 0 || serviceTarget.GetLength() == 0 || policy.GetLength() == 0)
			{
				TextBuilder message = new TextBuilder();
				message.SetText("Cannot extract required information from IDCRL header. Header=");
				message.Append(authenticateHeader);
				message.Append(", IdcrlType=");
				message.Append(idcrlType.GetText());
				message.Append(", ServicePolicy=");
				message.Append(policy.GetText());
				message.Append(", ServiceTarget=");
				message.Append(serviceTarget.GetText());
				message.Append(", Endpoint=");
				message.Append(endpoint.GetText());
				if (idcrlError != null)
				{
					message.Append(" InnerException:");
					message.Append(SoapException.MessageOf(idcrlError));
				}
				throw new SoapException(913, message.GetText());
			}
			UriInfo serverUri = null;
			try
			{
				serverUri = new UriInfo(ServerUrl.GetText());
			}
			catch (Exception error)
			{
				throw new MelmeTro.MIRORELException("SPBase", StringUtil2.wZ(error), error);
			}
			string serverPath = serverUri.Path();
			if (serverPath.Length > 0 && !serverPath.Equals("/"))
			{
				int pathIndex = siteUrl.IndexOfText(serverPath);
				if (pathIndex > 0)
				{
					siteUrl.SubstringRange(0, pathIndex);
				}
			}
			if (siteUrl.EndsWith("/"))
			{
				siteUrl.TrimChar('/');
			}
			cookieUrl.SetText(siteUrl.GetText());
			cookieUrl.Append(endpoint.GetText());
			settings.SetUrl("");
			// The cache is cleared before the new cookies are appended, so the join loop below
			// starts empty.
			SecurityCookies.Clear();
			SecurityExpires.Clear();
			string host = serverUri.Host();
			// Under this proxy condition, the proxy server name replaces the host, and its suffix
			// then chooses the realm and token-service URLs.
			if (!StringUtil2.Tk(httpRequest.GetProxyServer()) && !StringUtil2.kC(httpRequest.GetProxySslType(), "TUNNEL") && StringUtil2.Tk(httpRequest.GetProxyExceptions()))
			{
				host = httpRequest.GetProxyServer();
			}
			string realmUrl = GetUserRealmUrl(host);
			// An STS endpoint that is already set is kept; only an empty one is filled from the
			// host.
			if (StsEndpoint.GetLength() == 0)
			{
				StsEndpoint.Append(GetStsUrl(host));
			}
			// Direct path: one token request carrying username, password and timestamps. Each
			// placeholder occurs once, so ReplaceFirst fills it completely. The username is passed
			// through StringUtil2.EE before insertion.
			if (!UseSingleSignOn)
			{
				TextBuilder created = new TextBuilder();
				TextBuilder expires = new TextBuilder();
				GetTimestamps(created, expires);
				envelope.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
				envelope.Append("\r\n<S:Envelope xmlns:S=\"http://www.w3.org/2003/05/soap-envelope\" ");
				envelope.Append("\r\n    xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\" ");
				envelope.Append("\r\n    xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\" ");
				envelope.Append("\r\n    xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" ");
				envelope.Append("\r\n    xmlns:wsa=\"http://www.w3.org/2005/08/addressing\" ");
				envelope.Append("\r\n    xmlns:wst=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">");
				envelope.Append("\r\n  <S:Header>");
				envelope.Append("\r\n    <wsa:Action S:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</wsa:Action>");
				envelope.Append("\r\n    <wsa:To S:mustUnderstand=\"1\">PARAM_STSENDPOINT</wsa:To>");
				envelope.Append("\r\n    <ps:AuthInfo xmlns:ps=\"http://schemas.microsoft.com/LiveID/SoapServices/v1\" Id=\"PPAuthInfo\">");
				envelope.Append("\r\n      <ps:BinaryVersion>5</ps:BinaryVersion>");
				envelope.Append("\r\n      <ps:HostingApp>Managed IDCRL</ps:HostingApp>");
				envelope.Append("\r\n    </ps:AuthInfo>");
				envelope.Append("\r\n    <wsse:Security>");
				envelope.Append("\r\n      <wsse:UsernameToken wsu:Id=\"user\">");
				envelope.Append("\r\n         <wsse:Username>PARAM_USERNAME</wsse:Username>");
				envelope.Append("\r\n         <wsse:Password>");
				envelope.AppendValueC(GetPassword());
				envelope.Append("</wsse:Password>");
				envelope.Append("\r\n      </wsse:UsernameToken>");
				envelope.Append("\r\n      <wsu:Timestamp Id=\"Timestamp\">");
				envelope.Append("\r\n        <wsu:Created>PARAM_CREATEDTIME</wsu:Created>");
				envelope.Append("\r\n        <wsu:Expires>PARAM_EXPIREDTIME</wsu:Expires>");
				envelope.Append("\r\n      </wsu:Timestamp>");
				envelope.Append("\r\n    </wsse:Security>");
				envelope.Append("\r\n  </S:Header>");
				envelope.Append("\r\n  <S:Body>");
				envelope.Append("\r\n    <wst:RequestSecurityToken xmlns:wst=\"http://schemas.xmlsoap.org/ws/2005/02/trust\" Id=\"RST0\">");
				envelope.Append("\r\n      <wst:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</wst:RequestType>");
				envelope.Append("\r\n      <wsp:AppliesTo>");
				envelope.Append("\r\n        <wsa:EndpointReference>");
				envelope.Append("\r\n          <wsa:Address>PARAM_IDCRL_SERVICE_TARGET</wsa:Address>");
				envelope.Append("\r\n        </wsa:EndpointReference>");
				envelope.Append("\r\n      </wsp:AppliesTo>");
				envelope.Append("\r\n      <wsp:PolicyReference URI=\"PARAM_IDCRL_POLICY\"></wsp:PolicyReference>");
				envelope.Append("\r\n    </wst:RequestSecurityToken>");
				envelope.Append("\r\n  </S:Body>");
				envelope.Append("\r\n</S:Envelope>");
				envelope.ReplaceFirst("PARAM_STSENDPOINT", StsEndpoint.GetText());
				envelope.ReplaceFirst("PARAM_CREATEDTIME", created.GetText());
				envelope.ReplaceFirst("PARAM_EXPIREDTIME", expires.GetText());
				envelope.ReplaceFirst("PARAM_USERNAME", StringUtil2.EE(GetCallback()));
				envelope.ReplaceFirst("PARAM_IDCRL_SERVICE_TARGET", serviceTarget.GetText());
				envelope.ReplaceFirst("PARAM_IDCRL_POLICY", policy.GetText());
				settings.SetAuthScheme(GetSchemeName(0));
				settings.SetContentType("application/soap+xml; charset=utf-8");
				settings.SetUrl(StsEndpoint.GetText());
				request.P(envelope.GetText());
				// The reply is parsed into items under this path, and the token attribute is read
				// from items.bf(0) below.
				SetVectorOutput(true);
				AddPath("/Envelope/Body/RequestSecurityTokenResponse/");
				HandleResponse("post", request, settings);
			}
			else
			{
				TextBuilder loginName = new TextBuilder();
				// An empty Username falls back to GetDefaultUserName, and an empty result aborts
				// with 913.
				if (GetCallback().Length == 0)
				{
					TextBuilder defaultUser = new TextBuilder();
					GetDefaultUserName(defaultUser);
					if (defaultUser.GetLength() == 0)
					{
						throw new SoapException(913, "Username is empty, please check your credentials.");
					}
					loginName.CopyFrom(defaultUser);
				}
				else
				{
					loginName.SetText(GetCallback());
				}
				envelope.Clear();
				envelope.Append("login=");
				// With SsoDomain set, the lookup sends "dummy@" plus the domain, so the realm is
				// found by domain alone.
				if (SsoDomain.GetText().Length == 0)
				{
					envelope.AppendValueC(loginName.GetText());
				}
				else
				{
					envelope.AppendValueC("dummy@");
					envelope.AppendValueC(SsoDomain.GetText());
				}
				envelope.Append("");
				settings.SetContentType("application/x-www-form-urlencoded");
				settings.SetUrl(realmUrl);
				request.P(envelope.GetText());
				SetVectorOutput(true);
				AddPath("/RealmInfo/");
				HandleResponse("post", request, settings);
				// The realm reply must provide stsauthurl, which is the target of the next
				// request.
				if (StringUtil2.Tk(items.bf(0).GetAttr("stsauthurl")))
				{
					throw new SoapException(913, "Unrecognized response when getting SharePoint online SSO authentication URL, please check your credentials.");
				}
				TextBuilder stsAuthUrl = new TextBuilder();
				stsAuthUrl.SetText(items.bf(0).GetAttr("stsauthurl"));
				// This check runs only when a username is given without a password. A stored
				// credential for the host that names a different user aborts with 913.
				if (GetCallback().Length != 0 && GetPassword().Length == 0)
				{
					TextBuilder hostName = new TextBuilder();
					TextBuilder storedUser = new TextBuilder();
					bool otherUser = false;
					settings.SetUrl(stsAuthUrl.GetText());
					hostName.SetText(serverUri.Host());
					LookupStoredCredential(hostName.GetText(), storedUser);
					if (storedUser.GetLength() != 0)
					{
						bool[] sameUser = new bool[1];
						sameUser[0] = false;
						CompareUsers(loginName.GetText(), storedUser.GetText(), sameUser);
						if (!sameUser[0])
						{
							otherUser = true;
						}
					}
					if (otherUser)
					{
						throw new SoapException(913, "Found another user in credential manager, please check your credentials.");
					}
				}
				settings.SetContentType("application/soap+xml");
				TextBuilder ssoCreated = new TextBuilder();
				TextBuilder ssoExpires = new TextBuilder();
				GetTimestamps(ssoCreated, ssoExpires);
				envelope.Clear();
				envelope.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
				envelope.Append("\r\n<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">");
				envelope.Append("\r\n  <s:Header>");
				envelope.Append("\r\n    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>");
				envelope.Append("\r\n    <a:ReplyTo>");
				envelope.Append("\r\n      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>");
				envelope.Append("\r\n    </a:ReplyTo>");
				envelope.Append("\r\n    <a:To s:mustUnderstand=\"1\">TOURL</a:To>");
				envelope.Append("\r\n    <a:MessageID>urn:uuid:" + NewMessageId() + "</a:MessageID>");
				envelope.Append("\r\n    <o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">");
				envelope.Append("\r\n      <u:Timestamp Id=\"Timestamp\">");
				envelope.Append("\r\n        <u:Created>PARAM_CREATEDTIME</u:Created>");
				envelope.Append("\r\n        <u:Expires>PARAM_EXPIREDTIME</u:Expires>");
				envelope.Append("\r\n      </u:Timestamp>");
				envelope.Append("\r\n      <o:UsernameToken>");
				envelope.Append("\r\n        <o:Username>USERNAME</o:Username>");
				envelope.Append("\r\n        <o:Password>");
				envelope.AppendValueC(GetPassword());
				envelope.Append("</o:Password>");
				envelope.Append("\r\n      </o:UsernameToken>");
				envelope.Append("\r\n    </o:Security>");
				envelope.Append("\r\n  </s:Header>");
				envelope.Append("\r\n  <s:Body>");
				envelope.Append("\r\n    <t:RequestSecurityToken xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">");
				envelope.Append("\r\n      <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">");
				envelope.Append("\r\n        <a:EndpointReference>");
				envelope.Append("\r\n          <a:Address>urn:federation:MicrosoftOnline</a:Address>");
				envelope.Append("\r\n        </a:EndpointReference>");
				envelope.Append("\r\n      </wsp:AppliesTo>");
				envelope.Append("\r\n      <t:KeyType>http://schemas.xmlsoap.org/ws/2005/05/identity/NoProofKey</t:KeyType>");
				envelope.Append("\r\n      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>");
				envelope.Append("\r\n    </t:RequestSecurityToken>");
				envelope.Append("\r\n  </s:Body>");
				envelope.Append("\r\n</s:Envelope>");
				envelope.ReplaceFirst("USERNAME", StringUtil2.EE(loginName.GetText()));
				envelope.ReplaceFirst("TOURL", stsAuthUrl.GetText());
				envelope.ReplaceFirst("PARAM_CREATEDTIME", ssoCreated.GetText());
				envelope.ReplaceFirst("PARAM_EXPIREDTIME", ssoExpires.GetText());
				request.P(envelope.GetText());
				settings.SetUrl(stsAuthUrl.GetText());
				// Turned off before this post so the reply is read by ExtractAssertion from
				// responseBody.
				base.parseResponse = false;
				HandleResponse("post", request, settings);
				string assertion = ExtractAssertion();
				if (StringUtil2.Tk(assertion))
				{
					throw new SoapException(913, "0 Unrecognized response when getting Federated Active Directory authentication, please check your credentials.");
				}
				// The third request exchanges the assertion, inserted unencoded inside
				// wsse:Security, for the service token.
				envelope.Clear();
				envelope.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
				envelope.Append("\r\n<S:Envelope xmlns:S=\"http://www.w3.org/2003/05/soap-envelope\" ");
				envelope.Append("\r\n    xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\" ");
				envelope.Append("\r\n    xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\" ");
				envelope.Append("\r\n    xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" ");
				envelope.Append("\r\n    xmlns:wsa=\"http://www.w3.org/2005/08/addressing\" ");
				envelope.Append("\r\n    xmlns:wst=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">");
				envelope.Append("\r\n  <S:Header>");
				envelope.Append("\r\n    <wsa:Action S:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</wsa:Action>");
				envelope.Append("\r\n    <wsa:To S:mustUnderstand=\"1\">PARAM_STSENDPOINT</wsa:To>");
				envelope.Append("\r\n    <ps:AuthInfo xmlns:ps=\"http://schemas.microsoft.com/LiveID/SoapServices/v1\" Id=\"PPAuthInfo\">");
				envelope.Append("\r\n      <ps:BinaryVersion>5</ps:BinaryVersion>");
				envelope.Append("\r\n      <ps:HostingApp>Managed IDCRL</ps:HostingApp>");
				envelope.Append("\r\n    </ps:AuthInfo>");
				envelope.Append("\r\n    <wsse:Security>PARAM_ASSERTION</wsse:Security>");
				envelope.Append("\r\n  </S:Header>");
				envelope.Append("\r\n  <S:Body>");
				envelope.Append("\r\n    <wst:RequestSecurityToken xmlns:wst=\"http://schemas.xmlsoap.org/ws/2005/02/trust\" Id=\"RST0\">");
				envelope.Append("\r\n      <wst:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</wst:RequestType>");
				envelope.Append("\r\n      <wsp:AppliesTo>");
				envelope.Append("\r\n        <wsa:EndpointReference>");
				envelope.Append("\r\n          <wsa:Address>PARAM_IDCRL_SERVICE_TARGET</wsa:Address>");
				envelope.Append("\r\n        </wsa:EndpointReference>");
				envelope.Append("\r\n      </wsp:AppliesTo>");
				envelope.Append("\r\n      <wsp:PolicyReference URI=\"PARAM_IDCRL_POLICY\"></wsp:PolicyReference>");
				envelope.Append("\r\n      <wst:KeyType>http://schemas.xmlsoap.org/ws/2005/05/identity/NoProofKey</wst:KeyType>\r\n");
				envelope.Append("\r\n      <wst:TokenType>urn:oasis:names:tc:SAML:1.0:assertion</wst:TokenType>\r\n");
				envelope.Append("\r\n    </wst:RequestSecurityToken>");
				envelope.Append("\r\n  </S:Body>");
				envelope.Append("\r\n</S:Envelope>");
				envelope.ReplaceFirst("PARAM_STSENDPOINT", StsEndpoint.GetText());
				envelope.ReplaceFirst("PARAM_ASSERTION", assertion);
				envelope.ReplaceFirst("PARAM_IDCRL_SERVICE_TARGET", serviceTarget.GetText());
				envelope.ReplaceFirst("PARAM_IDCRL_POLICY", policy.GetText());
				settings.SetAuthScheme(GetSchemeName(0));
				settings.SetContentType("application/soap+xml; charset=utf-8");
				settings.SetUrl(StsEndpoint.GetText());
				request.P(envelope.GetText());
				SetVectorOutput(true);
				// Clears the "/RealmInfo/" path added for the realm lookup so only the
				// token-response path applies.
				paths.Clear();
				AddPath("/Envelope/Body/RequestSecurityTokenResponse/");
				HandleResponse("post", request, settings);
			}
			// Both branches end here. A missing binary security token aborts with 913.
			if (StringUtil2.Tk(items.bf(0).GetAttr("requestedsecuritytoken.binarysecuritytoken")))
			{
				throw new SoapException(913, "Unrecognized response when getting SharePoint online security cookies, please check your credentials.");
			}
			TextBuilder authorization = new TextBuilder();
			authorization.Append("BPOSIDCRL ");
			authorization.Append(items.bf(0).GetAttr("requestedsecuritytoken.binarysecuritytoken"));
			if (!StringUtil2.Tk(items.bf(0).GetAttr("lifetime.expires")))
			{
				SecurityExpires.Append(items.bf(0).GetAttr("lifetime.expires"));
			}
			// The offline-test input overrides the expiry with a value derived from expiry.M(1).
			if (StringUtil2.kd(context.GetInput("isofflinetestrequest"), false))
			{
				DateParser expiry = DateParser.E();
				expiry.M(1);
				SecurityExpires.Clear();
				SecurityExpires.Append(expiry.nQp("yyyy-MM-dd'T'HH:mm:ssZ"));
			}
			// A fresh processor sends the cookie request with the header "BPOSIDCRL <token>" and
			// an empty content type. Errors from request.k() are swallowed, and the cookies are
			// read regardless.
			request = new HttpRequestProcessor(settings);
			settings.SetContentType("");
			settings.SetAuthorization(authorization.GetText());
			settings.SetUrl(cookieUrl.GetText());
			settings.SetFollowRedirects(GetTimeoutValue());
			try
			{
				request.k();
			}
			catch (Exception)
			{
			}
			HeaderCollection cookies = request.N();
			AttributeEnumerator cookieNames = cookies.E();
			while (cookieNames.nwb())
			{
				string cookieName = (string)cookieNames.nwm();
				string cookieValue = (string)cookies.k(cookieName);
				// Everything after the first ";" is dropped. For example, a cookie "a" with "1;
				// path=/" gives "a=1", and a second cookie b makes the cache "a=1;b=2".
				if (cookieValue.IndexOf(";") > 0)
				{
					cookieValue = StringHelper.S(cookieValue, 0, cookieValue.IndexOf(";"));
				}
				if (SecurityCookies.GetLength() > 0)
				{
					SecurityCookies.Append(";");
				}
				SecurityCookies.Append(cookieName);
				SecurityCookies.Append("=");
				SecurityCookies.Append(cookieValue);
			}
			request.Y();
		}

		/// <summary>
		/// Parses the raw response body and returns the value at the assertion path, or null when
		/// that path is absent. The caller treats a missing value as failure.
		/// </summary>
		private string ExtractAssertion()
		{
			ProtocolClient parser = new ProtocolClient();
			parser.SetEnabled(true);
			parser.SetHost(responseBody.q());
			parser.Execute();
			string path = "/Envelope/Body/RequestSecurityTokenResponse/RequestedSecurityToken/Assertion";
			if (parser.HasValue(path))
			{
				parser.SetKey(path);
				return parser.GetLastResponse();
			}
			return null;
		}

		private void CompareUsers(string first, string second, bool[] result)
		{
			TextBuilder firstUser = new TextBuilder();
			TextBuilder firstDomain = new TextBuilder();
			TextBuilder secondUser = new TextBuilder();
			TextBuilder secondDomain = new TextBuilder();
			SplitUserName(first, firstDomain, firstUser);
			SplitUserName(second, secondDomain, secondUser);
			if (!StringUtil2.kN(firstUser.GetText(), secondUser.GetText()))
			{
				result[0] = false;
				return;
			}
			firstDomain.ToUpperText();
			secondDomain.ToUpperText();
			if (firstDomain.IndexOfText(secondDomain.GetText()) == -1)
			{
				result[0] = false;
				return;
			}
			result[0] = true;
		}

		/// <summary>
		/// "@" takes precedence over "\": "bob@dom" gives user bob and domain dom, and "DOM\bob"
		/// gives domain DOM and user bob. A name with neither separator fills only user and leaves
		/// domain untouched.
		/// </summary>
		private void SplitUserName(string name, TextBuilder domain, TextBuilder user)
		{
			TextBuilder text = new TextBuilder();
			text.SetText(name);
			if (text.IndexOfText("@") == -1 && text.IndexOfText("\\") == -1)
			{
				user.CopyFrom(text);
				return;
			}
			if (text.IndexOfText("@") != -1)
			{
				int at = text.IndexOfText("@");
				domain.CopyFrom(text);
				user.CopyFrom(text);
				user.SubstringRange(0, at);
				domain.SubstringFrom(at + 1);
				return;
			}
			int slash = text.IndexOfText("\\");
			domain.CopyFrom(text);
			user.CopyFrom(text);
			domain.SubstringRange(0, slash);
			user.SubstringFrom(slash + 1);
		}

		private void LookupStoredCredential(string host, TextBuilder user)
		{
		}

		private void GetDefaultUserName(TextBuilder user)
		{
		}

		/// <summary>
		/// Performs the forms login: it posts a Login envelope with the username and password to
		/// ServerUrl plus AuthenticationService. It reads the cookie name from the
		/// &lt;CookieName&gt; element, then copies the first response header with that name into
		/// FormCookies as name=value.
		/// </summary>
		protected internal void GetResponseText()
		{
			HttpRequestSettings settings = CreateHttpSettings();
			HttpRequestProcessor request = new HttpRequestProcessor(settings);
			EventAdapter adapter = new EventAdapter();
			string response = null;
			TextBuilder url = new TextBuilder();
			TextBuilder body = new TextBuilder();
			TextBuilder cookieName = new TextBuilder();
			settings.SetTimeoutSeconds(GetRetryCount());
			url.Append(GetResponse());
			body.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			body.Append("<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">");
			body.Append("<soap:Body><Login xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\">");
			body.Append("<username>");
			body.AppendValueC(GetCallback());
			body.Append("</username>");
			body.Append("<password>");
			body.AppendValueC(GetPassword());
			body.Append("</password>");
			body.Append("</Login></soap:Body></soap:Envelope>");
			// A slash is added if missing, so "host/a" plus "_vti_bin/authentication.asmx" gives
			// "host/a/_vti_bin/authentication.asmx".
			if (!url.EndsWith("/"))
			{
				url.Append("/");
			}
			url.Append(AuthenticationService.GetText());
			settings.SetUrl(url.GetText());
			settings.SetContentType("text/xml; charset='UTF-8'");
			settings.SetHeader("SOAPAction", "http://schemas.microsoft.com/sharepoint/soap/Login");
			request.P(body.GetText());
			response = adapter.Y(request);
			cookieName.SetText(response);
			// For a body containing "<CookieName>abc</CookieName>", the range after the opening
			// tag leaves "abc". A missing opening or closing tag throws 909.
			int start = cookieName.IndexOfText("<CookieName>");
			if (start == -1)
			{
				throw new SoapException(909, "Failed to get Form-based cookies.");
			}
			int end = cookieName.IndexOfFrom("</CookieName>", start);
			if (end == -1)
			{
				throw new SoapException(909, "Failed to get Form-based cookies.");
			}
			cookieName.SubstringRange(start + "<CookieName>".Length, end);
			HeaderCollection responseHeaders = request.N();
			AttributeEnumerator names = responseHeaders.E();
			while (names.nwb())
			{
				string name = (string)names.nwm();
				if (cookieName.EqualsText(name))
				{
					object value = responseHeaders.k(name);
					string cookieValue;
					// A header carrying several values arrives as an ItemList2, and only its first
					// value is used.
					if (value is ItemList2)
					{
						cookieValue = (string)((ItemList2)value).q(0);
					}
					else
					{
						cookieValue = (string)value;
					}
					FormCookies.Append(name);
					FormCookies.Append("=");
					FormCookies.Append(cookieValue);
					break;
				}
			}
		}

		/// <summary>
		/// Picks the token-service host by the server host's suffix, checked in the order .us, .de,
		/// .cn. An empty host or any other suffix gets the default.
		/// </summary>
		private static string GetStsUrl(string host)
		{
			TextBuilder hostName = new TextBuilder();
			hostName.Append(host);
			if (hostName.GetLength() == 0)
			{
				return "https://login.microsoftonline.com/rst2.srf";
			}
			if (hostName.EndsWith(".us"))
			{
				return "https://login.microsoftonline.us/RST2.srf";
			}
			if (hostName.EndsWith(".de"))
			{
				return "https://login.microsoftonline.de/RST2.srf";
			}
			if (hostName.EndsWith(".cn"))
			{
				return "https://login.chinacloudapi.cn/RST2.srf";
			}
			return "https://login.microsoftonline.com/rst2.srf";
		}

		/// <summary>
		/// Uses the same suffix rules as GetStsUrl so the realm lookup and the token service point
		/// at the same cloud.
		/// </summary>
		private static string GetUserRealmUrl(string host)
		{
			TextBuilder hostName = new TextBuilder();
			hostName.Append(host);
			if (hostName.GetLength() == 0)
			{
				return "https://login.microsoftonline.com/GetUserRealm.srf";
			}
			if (hostName.EndsWith(".us"))
			{
				return "https://login.microsoftonline.us/GetUserRealm.srf";
			}
			if (hostName.EndsWith(".de"))
			{
				return "https://login.microsoftonline.de/GetUserRealm.srf";
			}
			if (hostName.EndsWith(".cn"))
			{
				return "https://login.chinacloudapi.cn/GetUserRealm.srf";
			}
			return "https://login.microsoftonline.com/GetUserRealm.srf";
		}

		/// <summary>
		/// Wraps the option text and returns ProcessOption's result. Setting an option returns "".
		/// </summary>
		public string GetPropertyValue(string option)
		{
			HeaderParameter parameter = new HeaderParameter(option);
			return ProcessOption(parameter);
		}

		/// <summary>
		/// A name without a value reads the setting, and a name with a value writes it. Names not
		/// listed here go to the base class.
		/// </summary>
		protected internal override string ProcessOption(HeaderParameter option)
		{
			if (option.NameEquals("SoapResponse"))
			{
				if (option.IsNameOnly())
				{
					return GetSoapActionText();
				}
			}
			else if (option.NameEquals("SoapRequest"))
			{
				if (option.IsNameOnly())
				{
					return GetEnvelope();
				}
			}
			else if (option.NameEquals("SiteURL"))
			{
				if (option.IsNameOnly())
				{
					return SiteUrlOverride.GetText();
				}
				SiteUrlOverride.SetText(option.GetValueString());
			}
			else if (option.NameEquals("IncludedFields"))
			{
				if (option.IsNameOnly())
				{
					return IncludedFields.GetText();
				}
				IncludedFields.SetText(option.GetValueString());
			}
			else if (option.NameEquals("SPOnlineSecurityCookies"))
			{
				if (option.IsNameOnly())
				{
					// Reading this option always performs a fresh acquisition before returning the
					// cookies.
					AcquireSpOnlineCookies();
					return SecurityCookies.GetText();
				}
				SecurityCookies.SetText(option.GetValue());
			}
			else if (option.NameEquals("SPOnlineSecurityExpires"))
			{
				if (option.IsNameOnly())
				{
					return SecurityExpires.GetText();
				}
				SecurityExpires.SetText(option.GetValue());
			}
			else if (option.NameEquals("SPOnlineAuth"))
			{
				if (option.IsNameOnly())
				{
					return string.Concat(UseSpOnlineAuth);
				}
				// Goes through BuildRequest, so setting false also clears the cached cookies and
				// their expiry.
				BuildRequest(option.ValueAsBool());
			}
			else if (option.NameEquals("SPOnlineSSO"))
			{
				if (option.IsNameOnly())
				{
					return string.Concat(UseSingleSignOn);
				}
				// Only the flag changes here; the auth scheme and cookies are untouched.
				UseSingleSignOn = option.ValueAsBool();
			}
			else if (option.NameEquals("SPOnlineADFSAuthScheme"))
			{
				if (option.IsNameOnly())
				{
					return AdfsAuthScheme + "";
				}
				AdfsAuthScheme = option.ValueAsInt();
			}
			else if (option.NameEquals("ParseCustomResponse"))
			{
				if (option.IsNameOnly())
				{
					return string.Concat(parseCustomResponse);
				}
				parseCustomResponse = option.ValueAsBool();
			}
			else if (option.NameEquals("SPOnlineSTS"))
			{
				if (option.IsNameOnly())
				{
					return StsEndpoint.GetText();
				}
				StsEndpoint.SetText(option.GetValue());
			}
			else if (option.NameEquals("FormBasedAuth"))
			{
				if (option.IsNameOnly())
				{
					return string.Concat(UseFormsAuth);
				}
				SetFormBasedAuth(option.ValueAsBool());
			}
			else if (option.NameEquals("FormBasedCookies") && option.IsNameOnly())
			{
				GetResponseText();
				return FormCookies.GetText();
			}
			else if (option.NameEquals("SSODomain"))
			{
				if (option.IsNameOnly())
				{
					return SsoDomain.GetText();
				}
				SsoDomain.SetText(option.GetValue());
			}
			else if (option.NameEquals("RecordToString"))
			{
				if (option.IsNameOnly())
				{
					return RecordBuffer.ToString();
				}
				RecordBuffer.SetText(option.GetValue());
			}
			else if (option.NameEquals("TransferredDataLimit"))
			{
				if (option.IsNameOnly())
				{
					return string.Concat(base.GetHttpStatus());
				}
				// Goes through SetDataLimit, so the base timeout is updated along with the stored
				// limit.
				SetDataLimit(option.ValueAsLong());
			}
			else if (option.NameEquals("HttpCookies"))
			{
				if (option.IsNameOnly())
				{
					return SecurityCookies.GetText();
				}
				// Each ";"-separated entry is split at its first "=". Entries without "=" or
				// starting with it are skipped, so "a=1;x;b=c=d" adds a=1 and b=c=d.
				foreach (string cookie in StringUtil2.LN(option.GetValueString(), ";"))
				{
					int separator = cookie.IndexOf('=');
					if (separator > 0)
					{
						httpRequest.AddCookie(StringHelper.S(cookie, 0, separator), StringHelper.S(cookie, separator + 1));
					}
				}
			}
			else
			{
				return base.ProcessOption(option);
			}
			return "";
		}

		public bool GetEnabled()
		{
			return enabled;
		}

		public void SetEnabled(bool value)
		{
			enabled = value;
		}
	}
}
