using System;
using System.Security.Cryptography;

namespace DataAccess
{
  /// <summary>
  /// OAuth Utility core.
  /// </summary>
  internal class OAuthClient
  {
    /// <summary>
    /// The callback (redirect) URL.
    /// </summary>
    private string callbackUrl;

    /// <summary>
    /// The client id.
    /// </summary>
    private string clientId;

    /// <summary>
    /// The client secret.
    /// </summary>
    private string clientSecret;

    /// <summary>
    /// Whether the client credentials are sent along with the assertion.
    /// </summary>
    private bool sendClientCredentials;

    /// <summary>
    /// The assertion parameter name.
    /// </summary>
    private string assertionType;

    /// <summary>
    /// The code challenge (PKCE).
    /// </summary>
    private string codeChallenge;

    /// <summary>
    /// The code challenge method (PKCE).
    /// </summary>
    private string codeChallengeMethod = "S256";

    /// <summary>
    /// The code verifier (PKCE).
    /// </summary>
    private string codeVerifier;

    /// <summary>
    /// Whether the JWT bearer grant is used.
    /// </summary>
    private bool useJwtBearer;

    /// <summary>
    /// Whether an assertion is sent.
    /// </summary>
    private bool useAssertion;

    /// <summary>
    /// Whether the redirect URI is sent.
    /// </summary>
    private bool useRedirectUri;

    /// <summary>
    /// The signature method.
    /// </summary>
    private int signatureMethod;

    /// <summary>
    /// The token.
    /// </summary>
    private string token;

    /// <summary>
    /// The token secret.
    /// </summary>
    private string tokenSecret;

    /// <summary>
    /// The assertion.
    /// </summary>
    private string assertion;

    /// <summary>
    /// The OAuth version (1 or 2).
    /// </summary>
    private int oauthVersion = 1;

    /// <summary>
    /// The grant type.
    /// </summary>
    private int grantType;
    
    /// <summary>
    /// The RSA key.
    /// </summary>
    private byte[] rsaKey;
    
    /// <summary>
    /// The subject.
    /// </summary>
    private string subject;
    
    /// <summary>
    /// The issuer.
    /// </summary>
    private string issuer;
    
    /// <summary>
    /// The audience.
    /// </summary>
    private string audience;
    
    /// <summary>
    /// The request scope.
    /// </summary>
    private string requestScope;
    
    /// <summary>
    /// The logger.
    /// </summary>
    private EvdeFen.Sql.ILogger logger;
    
    /// <summary>
    /// The authorization parameters.
    /// </summary>
    private ObjectList parameters = new ObjectList();
    
    /// <summary>
    /// The JSON response reader.
    /// </summary>
    private JsonReader jsonReader;
    
    /// <summary>
    /// The XML response reader.
    /// </summary>
    private ConnectionWrapper xmlReader;
    
    /// <summary>
    /// The connection properties.
    /// </summary>
    private ConnectionProperties2 connectionProperties;
    
    /// <summary>
    /// The request body.
    /// </summary>
    private string requestBody;
    
    /// <summary>
    /// The scope.
    /// </summary>
    private string scope;
    
    /// <summary>
    /// The request content type.
    /// </summary>
    private string contentType;
    
    /// <summary>
    /// The last response text.
    /// </summary>
    private string lastResponse;
    
    /// <summary>
    /// The last request body.
    /// </summary>
    private string lastRequestBody;
    
    /// <summary>
    /// Whether the grant type is included in the request.
    /// </summary>
    private bool grantTypeIncluded = true;
    
    /// <summary>
    /// The request configuration.
    /// </summary>
    private HttpRequestConfig requestConfig;

    /// <summary>
    /// Initializes a new instance of the <see cref="OAuthClient"/> class.
    /// </summary>
    public OAuthClient(CacheContext context)
    {
      // Both readers are created before the context check so that response parsing works even when
      // no context is given.
      jsonReader = new JsonReader();
      xmlReader = new ConnectionWrapper();
      if (context != null)
      {
        // The connection properties exist only when a context is passed. Without them, the config
        // setters do nothing and GetRequestConfig can return null.
        connectionProperties = context.Pe();
        StringUtil.QM(context.PH(), connectionProperties, false);

        logger = (EvdeFen.Sql.ILogger)context.dH("logger");
      }
      
      // This runs last so the credentials and token start as empty strings rather than null. The
      // IsNullOrEmpty checks and string joins later rely on that.
      ResetState();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OAuthClient"/> class.
    /// </summary>
    public OAuthClient(HttpRequestConfig config)
    {
      jsonReader = new JsonReader();
      xmlReader = new ConnectionWrapper();
      
      requestConfig = config;
      
      ResetState();
      // The logger is read after ResetState. ResetState does not touch the logger, so the order
      // only matters if that changes.
      logger = config.GetLogger();
    }

    /// <summary>
    /// Changes the connection properties.
    /// </summary>
    public void SetConfigValue(string name, string value)
    {
      // This is silently ignored when the client was built from an HttpRequestConfig, because no
      // connection properties exist then.
      if (connectionProperties != null)
        connectionProperties.cH(name, value);
    }

    /// <summary>
    /// Returns the client id.
    /// </summary>
    public string GetClientId()
    {
      return clientId;
    }

    /// <summary>
    /// Sets the client id.
    /// </summary>
    public void SetClientId(string value)
    {
      clientId = value;
    }

    /// <summary>
    /// Returns the client secret.
    /// </summary>
    public string GetClientSecret()
    {
      return clientSecret;
    }

    /// <summary>
    /// Sets the client secret.
    /// </summary>
    public void SetClientSecret(string value)
    {
      clientSecret = value;
    }

    /// <summary>
    /// Returns the OAuth parameters.
    /// </summary>
    /// <returns>ObjectList.</returns>
    public ObjectList GetParameters()
    {
      return parameters;
    }

    /// <summary>
    /// Returns the count of the OAuth parameters.
    /// </summary>
    public int GetParameterCount()
    {
      return parameters.f();
    }

    /// <summary>
    /// Gets the OAuth parameter name.
    /// </summary>
    /// <returns>String.</returns>
    public string GetParameterName(int index)
    {
      return ((OAuthParameter)parameters.f(index)).Name();
    }

    /// <summary>
    /// Returns the OAuth parameter value.
    /// </summary>
    /// <returns>String.</returns>
    public string GetParameterValue(int index)
    {
      return ((OAuthParameter)parameters.f(index)).Value();
    }

    /// <summary>
    /// Returns the last response text.
    /// </summary>
    /// <returns>String.</returns>
    public string GetLastResponse()
    {
      return lastResponse;
    }

    /// <summary>
    /// Returns the last request body.
    /// </summary>
    /// <returns>String.</returns>
    public string GetLastRequestBody()
    {
      return lastRequestBody;
    }

    /// <summary>
    /// Returns the OAuth signature method name.
    /// </summary>
    /// <returns>String.</returns>
    public string GetSignatureMethodName()
    {
      // The codes are 0 = HMAC-SHA1, 1 = RSA-SHA1, 2 = PLAINTEXT and 3 = HMAC-SHA256. Any other
      // value throws here, so an unknown method fails while the header is being built, before any
      // signing.
      switch (signatureMethod)
      {
        case 0:
          return "HMAC-SHA1";

        case 3:
          return "HMAC-SHA256";

        case 1:
          return "RSA-SHA1";

        case 2:
          return "PLAINTEXT";
        
        default:
          throw new TimeParseException(OAuthErrors.FormatString("Unknown signature method."));
      }
    }

    /// <summary>
    /// Sets the OAuth signature method.
    /// </summary>
    public void SetSignatureMethod(int value)
    {
      signatureMethod = value;
    }

    /// <summary>
    /// Returns the RSA key.
    /// </summary>
    /// <returns>Byte[].</returns>
    public byte[] GetRsaKey()
    {
      return rsaKey;
    }

    /// <summary>
    /// Sets the RSA key.
    /// </summary>
    public void SetRsaKey(byte[] value)
    {
      rsaKey = value;
    }

    /// <summary>
    /// Returns the subject.
    /// </summary>
    /// <returns>String.</returns>
    public string GetSubject()
    {
      return subject;
    }

    /// <summary>
    /// Sets the subject.
    /// </summary>
    public void SetSubject(string value)
    {
      subject = value;
    }

    /// <summary>
    /// Returns the issuer.
    /// </summary>
    /// <returns>String.</returns>
    public string GetIssuer()
    {
      return issuer;
    }

    /// <summary>
    /// Sets the issuer.
    /// </summary>
    public void SetIssuer(string value)
    {
      issuer = value;
    }

    /// <summary>
    /// Returns the audience.
    /// </summary>
    /// <returns>String.</returns>
    public string GetAudience()
    {
      return audience;
    }

    /// <summary>
    /// Sets the audience.
    /// </summary>
    public void SetAudience(string value)
    {
      audience = value;
    }

    /// <summary>
    /// Returns the request scope.
    /// </summary>
    /// <returns>String.</returns>
    public string GetRequestScope()
    {
      return requestScope;
    }

    /// <summary>
    /// Sets the request scope.
    /// </summary>
    public void SetRequestScope(string value)
    {
      requestScope = value;
    }

    /// <summary>
    /// Returns the token.
    /// </summary>
    /// <returns>String.</returns>
    public string GetToken()
    {
      return token;
    }

    /// <summary>
    /// Sets the token.
    /// </summary>
    public void SetToken(string value)
    {
      token = value;
    }

    /// <summary>
    /// Returns the token secret.
    /// </summary>
    /// <returns>String.</returns>
    public string GetTokenSecret()
    {
      return tokenSecret;
    }

    /// <summary>
    /// Sets the token secret.
    /// </summary>
    public void SetTokenSecret(string value)
    {
      tokenSecret = value;
    }

    /// <summary>
    /// Returns the OAuth version.
    /// </summary>
    /// <returns>String.</returns>
    public string GetOAuthVersion()
    {
      // Any value other than 1 is reported as "2.0".
      if (this.oauthVersion != 1)
        return "2.0";
      return "1.0";
    }

    /// <summary>
    /// Sets the OAuth version.
    /// </summary>
    public void SetOAuthVersion(string value)
    {
      // Any string not starting with "1" selects version 2, so "2.0", "3" and "" all give 2. A
      // null value throws.
      this.oauthVersion = value.StartsWith("1") ? 1 : 2;
    }

    /// <summary>
    /// Sets whether the JWT bearer grant is used.
    /// </summary>
    public void SetUseJwtBearer(bool value)
    {
      useJwtBearer = value;
    }

    /// <summary>
    /// Sets whether an assertion is sent.
    /// </summary>
    public void SetUseAssertion(bool value)
    {
      useAssertion = value;
    }

    /// <summary>
    /// Sets the assertion.
    /// </summary>
    public void SetAssertion(string value)
    {
      assertion = value;
    }

    /// <summary>
    /// Sets the code verifier (PKCE).
    /// </summary>
    public void SetCodeVerifier(string value)
    {
      codeVerifier = value;
    }

    /// <summary>
    /// Sets the code challenge (PKCE).
    /// </summary>
    public void SetCodeChallenge(string value)
    {
      codeChallenge = value;
    }

    /// <summary>
    /// Sets the code challenge method (PKCE).
    /// </summary>
    public void SetCodeChallengeMethod(string value)
    {
      codeChallengeMethod = value;
    }

    /// <summary>
    /// Sets the callback URL.
    /// </summary>
    public void SetCallbackUrl(string value)
    {
      callbackUrl = value;
    }

    /// <summary>
    /// Sets the authorization grant type.
    /// </summary>
    public void SetGrantType(string value)
    {
      // Matching ignores case. An unrecognised value leaves the previous grant type in place, and
      // a null value throws.
      value = value.ToLower();
      if (value.Equals("code"))
      {
        // The codes are 0 = code, 1 = password, 2 = implicit, 3 = client, 4 = refresh, 5 =
        // web_server, 6 = saml_1 and 7 = saml_2. RequestAccessToken and BuildAuthorizationUrl
        // branch on these numbers.
        grantType = 0;
        return;
      }
      if (value.Equals("implicit"))
      {
        grantType = 2;
        return;
      }
      if (value.Equals("password"))
      {
        grantType = 1;
        return;
      }
      if (value.Equals("client"))
      {
        grantType = 3;
        return;
      }
      if (value.Equals("refresh"))
      {
        grantType = 4;
        return;
      }
      if (value.Equals("web_server"))
      {
        grantType = 5;
        return;
      }
      if (value.Equals("saml_1"))
      {
        grantType = 6;
        return;
      }
      if (value.Equals("saml_2"))
      {
        grantType = 7;
      }
    }

    /// <summary>
    /// Sets the scope.
    /// </summary>
    public void SetScope(string value)
    {
      scope = value;
    }

    /// <summary>
    /// Gets whether the grant type is included in the request.
    /// </summary>
    public bool IsGrantTypeIncluded()
    {
      return grantTypeIncluded;
    }

    /// <summary>
    /// Sets whether the grant type is included in the request.
    /// </summary>
    public void SetGrantTypeIncluded(bool value)
    {
      grantTypeIncluded = value;
    }

    /// <summary>
    /// Sets the log file.
    /// </summary>
    public void SetLogFile(string value)
    {
      // Failures from the properties store are swallowed, so a rejected log setting never stops
      // authorization.
      if (connectionProperties != null)
      {
        try
        {
          connectionProperties.cH("logfile", value);
        }
        catch (Exception)
        {
        }
      }
    }

    /// <summary>
    /// Sets the verbosity.
    /// </summary>
    public void SetVerbosity(string value)
    {
      if (connectionProperties != null)
      {
        try
        {
          connectionProperties.cH("verbosity", value);
        }
        catch (Exception)
        {
        }
      }
    }

    /// <summary>
    /// Sets whether to hide sensitive data in request in log file.
    /// </summary>
    public void SetHideRequestFromLogFile(bool value)
    {
      if (connectionProperties != null)
      {
        try
        {
          connectionProperties.cH("hiderequestfromlogfile", value ? "true" : "false");
        }
        catch (Exception)
        {
        }
      }
    }

    public long GetUnixTimestamp()
    {
      // This gives whole seconds since 1970-01-01 UTC, truncated toward zero. The epoch value has
      // an unspecified kind, and DateTime subtraction ignores kind, so comparing it with UtcNow is
      // consistent.
      return (long)((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);
    }

    /// <summary>
    /// Returns the OAuth signature base string for a request.
    /// </summary>
    public string GetSignatureBaseString(string method, string url)
    {
      return BuildSignatureBase(method, url);
    }

    /// <summary>
    /// Initialize parameters.
    /// </summary>
    private void ResetState()
    {
      callbackUrl = "";
      clientId = "";
      clientSecret = "";
      parameters.Clear();
      // Each new client starts with HMAC-SHA1, OAuth 1.0 and the authorization code grant.
      signatureMethod = 0; // HMAC-SHA1;
      token = "";
      tokenSecret = "";
      this.oauthVersion = 1;
      grantType = 0;
    }

    /// <summary>
    /// Returns index of an OAuth parameter.
    /// </summary>
    /// <param name="name">Name of the parameter</param>
    /// <param name="isEncoded">True if it is an standard parameter, or False if not(custom)</param>
    /// <returns>Integer</returns>
    private int FindParameter(string name, bool isEncoded)
    {
      // Only the searched name is lowercased. A stored parameter therefore matches only if its own
      // name is lowercase, as all the names this class adds are.
      name = name.ToLower();
      for (int i = 0; i < parameters.f(); i++)
      {
        OAuthParameter parameter = (OAuthParameter)parameters.f(i);
        if (parameter.IsEncoded() == isEncoded && parameter.Name().Equals(name))
          return i;
      }
      return -1;
    }

    /// <summary>
    /// Adds a OAuth parameter if it doesn't already exist.
    /// </summary>
    /// <param name="name">Name of the parameter</param>
    /// <param name="value">Value of the parameter</param>
    private void AddParameterIfMissing(string name, string value)
    {
      // The first value set for a name wins. Callers can therefore preset any parameter through
      // SetParameter and it will not be replaced. Null or empty values are never added, so
      // optional fields vanish from the request when they are blank.
      if (FindParameter(name, true) < 0 && !StringUtil.IsNullOrEmpty(value))
        parameters.Add(new OAuthParameter(name, value));
    }

    /// <summary>
    /// Sorts the query parameters appropriately.
    /// </summary>
    /// <param name="list">The list.</param>
    private void SortParameters(ObjectList list)
    {
      // This is a bubble sort, quadratic in the pair count. Pairs are ordered ordinally by name
      // and then by value, so "b=1", "a=2", "a=1" become "a=1", "a=2", "b=1". Ordinal comparison
      // puts upper case before lower case.
      for (int count = list.f(), i = 0; i < count; i++)
      {
        for (int k = count - 1; k > i; k--)
        {
          string left = (string)list.f(k - 1);
          string right = (string)list.f(k);

          // A pair without "=" is treated as having an empty value.
          int leftIndex = left.IndexOf('=');
          string leftName;
          string leftValue;
          if (leftIndex != -1)
          {
            leftName = StringSlicer.T(left, 0, leftIndex);
            leftValue = StringSlicer.T(left, leftIndex + 1);
          }
          else
          {
            leftName = left;
            leftValue = "";
          }

          int rightIndex = right.IndexOf('=');
          string rightName;
          string rightValue;
          if (rightIndex != -1)
          {
            rightName = StringSlicer.T(right, 0, rightIndex);
            rightValue = StringSlicer.T(right, rightIndex + 1);
          }
          else
          {
            rightName = right;
            rightValue = "";
          }

          // A bare name such as "a" is written back as "a=" so the normalized string always
          // carries the separator.
          if (leftIndex == -1)
            list.w(left + "=", k - 1);

          if (rightIndex == -1)
            list.w(right + "=", k);

          if (!leftName.Equals(rightName))
          {
            if (string.CompareOrdinal(leftName, rightName) > 0)
            {
              list.w(right, k - 1);
              list.w(left, k);
            }
          }
          else if (string.CompareOrdinal(leftValue, rightValue) > 0)
          {
            list.w(right, k - 1);
            list.w(left, k);
          }
        }
      }
    }

    /// <summary>
    /// Splits a string and adds the parts to a list.
    /// </summary>
    /// <param name="list">ObjectList.</param>
    private void SplitInto(string text, string separator, ObjectList list)
    {
      string[] parts = StringUtil.Yd(text, separator);
      if (parts != null)
      {
        for (int i = 0; i < parts.Length; i++)
          list.Add(parts[i]);
      }
    }

    /// <summary>
    /// Builds the OAuth signature base string.
    /// </summary>
    private string BuildSignatureBase(string method, string url)
    {
      // OAuth requires that the characters in the path portion be encoded.
      // In order to do this we copy the path into the normalized url,
      // encoding it as needed
      TextBuffer baseString = new TextBuffer();
      // The result is METHOD & encoded(scheme, host and path) & encoded(sorted parameters). The
      // three parts are joined by literal "&", and only the parts themselves are encoded.
      baseString.Append(method.ToUpper());
      baseString.Append('&');
      int index;
      index = url.IndexOf("://");
      if (index < 0)
      {
        url = "http://" + url;
        index = 4;
      }
      index += 3;
      // The scheme and host are case insensitive, so normalize them to lower case
      string scheme = StringSlicer.T(url, 0, index).ToLower();
      // Only http and https can be signed. Any other scheme throws before anything is added to the
      // parameters.
      if (!scheme.Equals("http://") && !scheme.Equals("https://"))
      {
        throw OAuthErrors.CreateException("OAuthException", "Invalid URL.");
      }
      baseString.Append(Encode(scheme, this.oauthVersion));
      url = StringSlicer.T(url, index);
      // The host ends at the first "/", else at the first "?", else at the end of the string.
      index = url.IndexOf('/');
      if (index < 0)
      {
        index = url.IndexOf('?');
      }
      if (index < 0)
      {
        index = url.Length;
      }
      string host = StringSlicer.T(url, 0, index).ToLower();
      if (host.Length <= 0)
        throw OAuthErrors.CreateException("OAuthException", "Invalid URL.");

      // What remains is the path and query, or "" when the URL is only a host.
      url = index < url.Length ? StringSlicer.T(url, index) : "";

      // Omit the port if it is the default
      index = host.IndexOf(':');
      // A port is dropped only when it is the default for the scheme. So "Example.com:443" over
      // https gives "example.com", while ":8080" is kept. Index 0 is excluded, since a host of
      // just ":" was already non-empty.
      if (index > 0)
      {
        if ((scheme.Equals("http://") && StringSlicer.T(host, index + 1).Equals("80")) || (scheme.Equals("https://") && StringSlicer.T(host, index + 1).Equals("443")))
        {
          host = StringSlicer.T(host, 0, index);
        }
      }

      baseString.Append(Encode(host, this.oauthVersion));
      string query = "";
      if (url.Length > 0)
      {
        index = url.IndexOf('?');
        if (index < 0)
        {
          baseString.Append(Encode(url, this.oauthVersion));
        }
        else
        {
          baseString.Append(Encode(StringSlicer.T(url, 0, index), this.oauthVersion));
          // The query is split off here so that its pairs are sorted along with the OAuth
          // parameters, not encoded as part of the path.
          query = StringSlicer.T(url, index + 1);
        }
      }

      baseString.Append('&');

      // Gather request parameters
      ObjectList pairs = new ObjectList();
      // Only request-side parameters take part. Those read from a response are marked not encoded
      // and are skipped.
      for (int i = 0; i < parameters.f(); i++)
      {
        OAuthParameter parameter = (OAuthParameter)parameters.f(i);
        // OAuth spec: "the realm parameter value is excluded"
        if (parameter.IsEncoded() && !parameter.Name().Equals("realm"))
          pairs.Add(Encode(parameter.Name(), this.oauthVersion) + '=' + Encode(parameter.Value(), this.oauthVersion));
      }

      // Include a form-encoded request body in the signature
      if (!StringUtil.IsNullOrEmpty(requestBody) && !StringUtil.IsNullOrEmpty(contentType) && contentType.ToLower().Equals("application/x-www-form-urlencoded"))
      {
        // The body joins the query string so both are sorted as one parameter set.
        if (query.Length > 0)
        {
          query += '&';
        }
        query += requestBody;
      }

      if (query.Length > 0)
      {
        ObjectList parts = new ObjectList();
        SplitInto(query, '&'.ToString(), parts);
        ObjectList pair = new ObjectList();
        for (int i = 0; i < parts.f(); i++)
        {
          pair.Clear();
          SplitInto((string)parts.f(i), '='.ToString(), pair);
          string part = (string)parts.f(i);
          int eq = part.IndexOf('=');
          // A segment with no "=" still counts, with an empty value. Empty segments such as those
          // from "&&" produce no pair when the splitter returns no parts.
          if (pair.f() >= 1)
            pairs.Add((string)pair.f(0) + '=' + (eq < 0 ? "" : StringSlicer.T(part, eq + 1)));
        }
      }

      // Sort parameters lexicographically by name
      if (pairs.f() > 0)
      {
        TextBuffer normalized = new TextBuffer();
        SortParameters(pairs);
        for (int i = 0; i < pairs.f(); i++)
        {
          // A "+" from form encoding is rewritten as "%20" before the final encoding, so spaces
          // are signed the same way whether they came from the query or the body.
          normalized.Append(StringUtil.CH((string)pairs.f(i), "+", "%20"));
          if (i != pairs.f() - 1)
          {
            normalized.Append('&');
          }
        }

        baseString.Append(Encode(normalized.ToString(), this.oauthVersion));
      }
      return baseString.ToString();
    }

    /// <summary>
    /// Builds the OAuth authorization header.
    /// </summary>
    private string BuildAuthorizationHeader(string method, string url, int format)
    {
      // Add the base oAuth parameters
      AddParameterIfMissing("oauth_token", token);
      // These defaults are added before BuildSignatureBase runs, so they are part of what gets
      // signed. oauth_token is skipped when the token is empty. Any of them set earlier by the
      // caller keeps its value.
      AddParameterIfMissing("oauth_version", this.GetOAuthVersion());
      AddParameterIfMissing("oauth_signature_method", this.GetSignatureMethodName());
      AddParameterIfMissing("oauth_consumer_key", this.GetClientId());
      AddParameterIfMissing("oauth_timestamp", GetUnixTimestamp().ToString());
      // A fresh nonce and timestamp are added only if missing, so a second call on the same
      // parameters reuses the earlier ones.
      AddParameterIfMissing("oauth_nonce", StringUtil.J());

      // Build base signature string
      string encodedSecret = StringUtil.IR(StringUtil.ad(GetTokenSecret().Replace("+", "%2B")), true);
      if (signatureMethod == 2)
      {
        // PLAINTEXT sends the key itself, client secret & encoded token secret, with no hashing.
        // With an empty token secret it is "secret&".
        AddParameterIfMissing("oauth_signature", GetClientSecret() + '&' + encodedSecret);
      }
      else
      {
        // The signature is added only after the base string is built, so oauth_signature never
        // takes part in its own base string.
        byte[] data = StringUtil.sM(BuildSignatureBase(method, url));
        if (signatureMethod == 0)
        {
          // The HMAC key is the client secret and the encoded token secret joined by "&". For
          // example, "cs" and "ts" give "cs&ts".
          byte[] key = StringUtil.sM(GetClientSecret() + '&' + encodedSecret);
          // SHA-1(K XOR opad), SHA-1((K XOR ipad) concat text), concat results, 64 byte blocks
          try
          {
            // A missing or failing hash provider surfaces as an OAuthException instead of a raw
            // cryptography error.
            AddParameterIfMissing("oauth_signature", StringUtil.Mn(HmacHelper.ComputeHmac(HashAlgorithm.Create("SHA1"), HmacHelper.NormalizeHmacKey(HashAlgorithm.Create("SHA1"), key), data)));
          }
          catch (Exception)
          {
            throw OAuthErrors.CreateException("OAuthException", "Cryptographic packages not available, unable to compute HMAC.");
          }
        }
        else if (signatureMethod == 3)
        {
          byte[] key = StringUtil.sM(GetClientSecret() + '&' + encodedSecret);
          // SHA-256(K XOR opad), SHA-256((K XOR ipad) concat text), concat results, 64 byte blocks
          try
          {
            AddParameterIfMissing("oauth_signature", StringUtil.Mn(HmacHelper.ComputeHmac(HashAlgorithm.Create("SHA-256"), HmacHelper.NormalizeHmacKey(HashAlgorithm.Create("SHA-256"), key), data)));
          }
          catch (Exception)
          {
            throw OAuthErrors.CreateException("OAuthException", "Cryptographic packages not available, unable to compute HMAC.");
          }
        }
        else if (signatureMethod == 1)
        {
          // With no RSA key set, the signer's output is used for this request only, so each
          // request is signed again.
          byte[] rsaSignature = GetRsaKey();
          if (rsaSignature == null)
          {
            RsaJwsSigner signer = new RsaJwsSigner();
            signer.M(GetSignatureBaseString(method, url));
            signer.D(0);
            signer.f();
            signer.f(GetSubject());
            signer.g(GetIssuer());
            signer.V(GetAudience());
            signer.w(StringUtil.II(GetRequestScope(), '*'.ToString()));

            signer.Y();

            rsaSignature = signer.V();
          }

          try
          {
            // The RSA branch sends the set RSA key bytes, or this request's fresh signature, encoded
            // by StringUtil.Mn, as the signature.
            AddParameterIfMissing("oauth_signature", StringUtil.Mn(rsaSignature));
          }
          catch (Exception)
          {
            throw OAuthErrors.CreateException("OAuthException", "Unable to set the oauth signature.");
          }
        }
      }

      // Build the header
      TextBuffer header = new TextBuffer();
      // Format 0 gives an OAuth header, for example: OAuth a="1",b="2". Format 1 gives a
      // query-style a=1&b=2. Any other format gives the quoted pairs without the "OAuth " prefix.
      string assign = "=\"";
      string separator = "\",";
      if (format == 0)
      {
        header.Append("OAuth ");
      }
      else if (format == 1)
      {
        assign = '='.ToString();
        separator = '&'.ToString();
      }

      // Every request-side parameter goes into the header, including realm, although realm was
      // left out of the signature.
      for (int i = 0; i < parameters.f(); i++)
      {
        OAuthParameter parameter = (OAuthParameter)parameters.f(i);
        if (parameter.IsEncoded())
        {
          header.Append(parameter.Name());
          header.Append(assign);
          header.Append(Encode(parameter.Value(), this.oauthVersion));
          // Each pair ends with its separator. Dropping the last character below removes the final
          // "," or "&" but keeps the closing quote.
          header.Append(separator);
        }
      }

      // We'll return the authenticate header with all its params
      return StringSlicer.i(header, 0, header.GetLength() - 1);
    }

    /// <summary>
    /// Posts the specified URL.
    /// </summary>
    private void Post(string url, HttpRequestConfig config, HttpRequest request)
    {
      ProviderException error = null;
      string response = null;

      ResponseSink sink = new ResponseSink();
      try
      {
        // Only OAuth 1.0 gets a signed header here. For 2.0, any Authorization header is whatever
        // the caller already set on the config.
        if (this.oauthVersion == 1)
        {
          config.SetAuthHeader(BuildAuthorizationHeader("POST", url, 0));
        }

        config.SetUrl(url);

        // A ProviderException is held rather than thrown so the error body can still be parsed for
        // details.
        response = sink.x(request, "POST");
      }
      catch (ProviderException ex)
      {
        error = ex;
      }
      finally
      {
        // When the call failed, the sink's captured text is used so that provider error bodies
        // reach ParseResponse.
        if (response == null)
          response = sink.i();
        lastResponse = response;
      }
      ItemList<string> errorPaths = config.GetErrorMessagePaths();
      // Detail fields are gathered from the response only when no error message paths are
      // configured.
      bool collectDetails = errorPaths == null || errorPaths.Y() == 0;
      // throw exception if appropriate
      ParseResponse(error, response, collectDetails);
    }

    /// <summary>
    /// Parses authorization response and throws exception if appropriate.
    /// </summary>
    /// <remarks>
    /// The response text is parsed as a JSON, XML, or name-value pair
    /// object, in that order.
    /// </remarks>
    private void ParseResponse(ProviderException error, string response, bool collectDetails)
    {
      // if we got an exception without response text,
      // throw the exception.
      if (error != null && StringUtil.IsNullOrEmpty(response))
      {
        // An error with no body has nothing to add, so it is rethrown unchanged.
        throw error;
      }

      try
      {
        // This clears the request parameters, including the oauth_* defaults and the signature.
        // The next request then builds a fresh set, and the list holds only response values
        // afterwards.
        parameters.Clear();
        response = response.Trim();

        // The format is chosen by the first non-blank character: "{" means JSON, "<" means XML,
        // and anything else is read as name=value pairs.
        if (response.StartsWith("{"))
        {
          this.jsonReader.a();
          this.jsonReader.b(true);
          this.jsonReader.V("StringProcessingOptions=3");
          this.jsonReader.ProcessText(response);
          this.jsonReader.J("/");
          for (int i = 0; i < this.jsonReader.Y(); i++)
          {
            this.jsonReader.J(this.jsonReader.V() + "/" + this.jsonReader.x(i));
            // JSON null values are skipped, so a null token never clears a stored one.
            if (!StringUtil.Iq(this.jsonReader.q(), "NULL"))
            {
              string name = this.jsonReader.i();
              string value = this.jsonReader.E();
              // Response values are marked not encoded. That keeps them out of later signatures,
              // headers and bodies.
              parameters.Add(new OAuthParameter(name, value, false));
            }
            this.jsonReader.J("/");
          }
        }
        else if (response.StartsWith("<"))
        {
          xmlReader.q();
          xmlReader.SetEnabledA(true);
          xmlReader.LC("StringProcessingOptions=1");
          xmlReader.Lk(response);
          xmlReader.SetLabel("/");
          for (int i = 0; i < xmlReader.V(); i++)
          {
            string name = xmlReader.J(i);
            string value = xmlReader.Lf(i);

            parameters.Add(new OAuthParameter(name, value, false));
          }
        }
        else
        {
          ObjectList names = new ObjectList();
          ObjectList values = new ObjectList();
          StringUtil.q(response, names, values, 3);
          for (int i = 0; i < names.f(); i++)
          {
            parameters.Add(new OAuthParameter((string)names.f(i), (string)values.f(i), false));
          }
        }

        for (int i = 0; i < parameters.f(); i++)
        {
          OAuthParameter parameter = (OAuthParameter)parameters.f(i);
          if (!parameter.IsEncoded())
          {
            string name = parameter.Name().ToLower();
            // Both the 1.0 and 2.0 token names fill the token. When both appear, the later one
            // wins.
            if (name.Equals("oauth_token") || name.Equals("access_token"))
            {
              this.SetToken(parameter.Value());
            }
            else if (name.Equals("oauth_token_secret"))
            {
              this.SetTokenSecret(parameter.Value());
            }
          }
        }
      }
      catch (Exception ex)
      {
        // A parse failure becomes the error only if the transport did not already fail. Otherwise
        // the transport error is kept.
        if (error == null)
        {
          if (ex is ProviderException)
            error = (ProviderException)ex;
          else
            error = new ProviderException("", StringUtil.sw(ex), ex);
        }
      }

      if (error != null)
      {
        // Take any code, description, and URI off the response.
        // These will be added to the exception.
        string errorCode = "";
        string description = "";
        string errorUri = "";

        // Values for the same kind are joined with spaces, for example two messages become "m1
        // m2".
        if (collectDetails)
        {
          for (int i = 0; i < parameters.f(); i++)
          {
            OAuthParameter parameter = (OAuthParameter)parameters.f(i);
            if (!parameter.IsEncoded())
            {
              string name = parameter.Name().ToLower();
              string value = parameter.Value();
              if (!StringUtil.IsNullOrEmpty(value))
              {
                // The tests run in order, so "error_description" counts as a description and
                // "error_uri" as a URI. Only names matching none of the earlier tests end up as
                // the code.
                if (name.Contains("description") || name.Contains("message"))
                {
                  description = description + (description.Length == 0 ? "" : ' '.ToString()) + value;
                }
                else if (name.Contains("uri") || name.Contains("url"))
                {
                  errorUri = errorUri + (errorUri.Length == 0 ? "" : ' '.ToString()) + value;
                }
                else if (name.Contains("error") || name.Contains("code"))
                {
                  errorCode = errorCode + (errorCode.Length == 0 ? "" : ' '.ToString()) + value;
                }
              }
            }
          }
        }

        // This is reached for any error, whether from the transport or from parsing.
        OAuthFlow.ThrowOAuthError(error, errorCode, description, errorUri);
      }
    }

    /// <summary>
    /// Replaces an OAuth paramater's value if it already exists or it creates a new one.
    /// </summary>
    /// <param name="name">Name of the parameter</param>
    /// <param name="value">Value of the parameter</param>
    public void SetParameter(string name, string value)
    {
      // Existing request-side entries are updated in place, so their position in the list and
      // header is kept.
      int index = FindParameter(name, true);
      if (index >= 0)
      {
        ((OAuthParameter)parameters.f(index)).SetValue(value);
        return;
      }
      parameters.Add(new OAuthParameter(name, value));
    }

    /// <summary>
    /// Returns SHA256 hash for client authentication hash body parameter.
    /// </summary>
    /// <param name="text">Text to hash</param>
    /// <returns>SHA256 hash</returns>
    public static string ComputeSha256Hex(string text)
    {
      try
      {
        // The result is 64 lowercase hex characters. Any failure returns "", which is then sent as
        // an empty hash value.
        SHA256Managed hasher = new SHA256Managed();
        byte[] hash = hasher.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text), 0, System.Text.Encoding.UTF8.GetByteCount(text));
        TextBuffer result = new TextBuffer();
        for (int i = 0; i < hash.Length; i++)
        {
          // "x2" always yields two digits, so the padding branch never adds anything.
          string hex = hash[i].ToString("x2");
          if (hex.Length == 1)
          {
            result.Append('0');
          }

          result.Append(hex);
        }

        return result.ToString();
      }
      catch (Exception)
      {
      }

      return "";
    }

    /// <summary>
    /// Posts a request to the access token URL.
    /// </summary>
    /// <remarks>
    /// JSON, XML, and form-encoded responses are supported.
    /// </remarks>
    public void RequestAccessToken(string url, string code, string refreshToken, bool useHash, bool useBasicAuth, bool includeClientId, ColumnIndex headers, ColumnIndex extraParameters, ColumnIndex bodyOverrides)
    {
      // Marking these names has the request layer encode them in logged post data.
      HttpRequestConfig config = GetRequestConfig(connectionProperties, requestConfig);
      config.GetSensitiveUrlParams().Add("client_secret");
      config.GetSensitiveUrlParams().Add("refresh_token");
      config.GetSensitiveUrlParams().Add("code");
      config.GetSensitiveUrlParams().Add(assertionType);
      config.SetEncodeSensitivePostData(true);
      config.SetLogger(logger);
      // response body needed to digest error
      if (!config.GetSensitiveResponseAttributes().Contains("access_token"))
      {
        config.GetSensitiveResponseAttributes().Add("access_token");
      }

      if (!config.GetSensitiveResponseAttributes().Contains("refresh_token"))
      {
        config.GetSensitiveResponseAttributes().Add("refresh_token");
      }

      config.SetEncodeSensitiveAttributes(true);
      HttpRequest request = new HttpRequest(config);
      if (useBasicAuth)
      {
        // With Basic auth, the client credentials go in the header and are left out of the body
        // below.
        config.SetAuthHeader("Basic " + StringUtil.Mw(clientId + ':' + clientSecret));
      }

      request.SetPrimarySink(new NullRequestListener());

      // For OAuth 2.0, this raw body is replaced by the form body built further down.
      if (!StringUtil.IsNullOrEmpty(requestBody))
      {
        request.SetBody(requestBody);
        config.SetContentType(contentType);
      }

      if (headers != null)
      {
        DictionaryEnumerator headerKeys = headers.C();
        while (headerKeys.XtN())
        {
          string name = headerKeys.XtX().ToString();
          config.AddHeader(name, headers.T(name).ToString());
        }
      }

      // The URL is checked only after the headers are applied, so they are set on the config even
      // when this throws.
      if (StringUtil.IsNullOrEmpty(url))
      {
        throw OAuthErrors.CreateException("OAuthException", "No access token URL specified.");
      }

      // Request-specific values (required, and optional)

      if (this.oauthVersion == 1)
      {
        // For OAuth 1.0, only the verifier is added here. Post adds the remaining oauth_* fields
        // and signs them.
        if (!StringUtil.IsNullOrEmpty(code))
          AddParameterIfMissing("oauth_verifier", code);

        if (StringUtil.IsNullOrEmpty(clientId))
          throw OAuthErrors.CreateException("OAuthException", "No client Id specified in ClientId property.");

        if (StringUtil.IsNullOrEmpty(clientSecret))
          throw OAuthErrors.CreateException("OAuthException", "No client secret specified in ClientSecret property.");
      }
      else if (this.oauthVersion == 2)
      {
        TextBuffer body = new TextBuffer();
        // The assertion goes under the caller-chosen parameter name. It is skipped when the
        // assertion is empty.
        if (useAssertion || useJwtBearer)
        {
          AddParameterIfMissing(assertionType, assertion);

          if (this.sendClientCredentials)
          {
            AddParameterIfMissing("client_id", clientId);
            AddParameterIfMissing("client_secret", clientSecret);
          }
        }

        if (useJwtBearer)
        {
          // JWT
          AddParameterIfMissing("grant_type", "urn:ietf:params:oauth:grant-type:jwt-bearer");
        }
        else
        {
          // The implicit grant returns its token in the redirect, so it has no token-endpoint
          // exchange.
          if (grantType == 2)
            throw OAuthErrors.CreateException("OAuthException", "Invalid authorization grant type.");

          if (grantType == 0 && StringUtil.IsNullOrEmpty(code))
            throw OAuthErrors.CreateException("OAuthException", "No AuthorizationCode specified.");

          if (!useBasicAuth)
          {
            if (includeClientId)
            {
              AddParameterIfMissing("client_id", clientId);
              if (useHash)
              {
                // The hash is the SHA-256 of secret|code, for example "s|c". Refresh requests use
                // secret|refresh token further down.
                if (grantType != 4)
                  AddParameterIfMissing("hash", ComputeSha256Hex(clientSecret + '|' + code));
              }
              else if (!useAssertion)
              {
                AddParameterIfMissing("client_secret", clientSecret);
              }
            }
          }

          // The code is attempted for every grant except refresh and SAML. For the password and
          // client grants an empty code is simply not added.
          if (grantType != 4 && grantType != 6 && grantType != 7)
          {
            // Authorization Code.
            AddParameterIfMissing("code", code);
            if (useRedirectUri)
            {
              if (StringUtil.IsNullOrEmpty(callbackUrl))
              {
                // With no callback URL, the out-of-band redirect value is sent.
                AddParameterIfMissing("redirect_uri", "urn:ietf:wg:oauth:2.0:oob");
              }
              else
              {
                AddParameterIfMissing("redirect_uri", callbackUrl);
              }
            }

            if (!StringUtil.IsNullOrEmpty(codeVerifier))
              AddParameterIfMissing("code_verifier", codeVerifier);
          }
          else if (grantType == 4)
          {
            // Refresh Token.
            if (StringUtil.IsNullOrEmpty(refreshToken))
              throw OAuthErrors.CreateException("OAuthException", "RefreshToken is required to refresh the access token.");

            AddParameterIfMissing("refresh_token", refreshToken);
            if (useHash)
              AddParameterIfMissing("hash", ComputeSha256Hex(clientSecret + '|' + refreshToken));
          }

          // When the grant type is excluded, the server has to infer the grant from the other
          // fields.
          if (IsGrantTypeIncluded())
          {
            switch (grantType)
            {
              case 0:
                AddParameterIfMissing("grant_type", "authorization_code");
                break;
              case 1:
                AddParameterIfMissing("grant_type", "password");
                break;
              case 3:
                AddParameterIfMissing("grant_type", "client_credentials");
                break;
              case 4:
                AddParameterIfMissing("grant_type", "refresh_token");
                break;
              case 5:
                // The web_server grant uses a "type" field instead of "grant_type".
                AddParameterIfMissing("type", "web_server");
                break;
              case 6:
                AddParameterIfMissing("grant_type", "urn:ietf:params:oauth:grant-type:saml1_1-bearer");
                // For SAML grants, the assertion is derived from the code and the "verifier"
                // connection property. This needs connection properties to be present.
                String assertionSaml = StringUtil.II(code, connectionProperties.dL("verifier"));
                AddParameterIfMissing("assertion", assertionSaml);
                break;
              case 7:
                AddParameterIfMissing("grant_type", "urn:ietf:params:oauth:grant-type:saml2-bearer");
                String assertionSaml2 = StringUtil.II(code, connectionProperties.dL("verifier"));
                AddParameterIfMissing("assertion", assertionSaml2);
                break;
              default:
                // Unsupported grant type.
                break;
            }
          }
        }

        //  application/x-www-form-urlencoded serialize parameters.
        ItemList<string> overriddenKeys = new ItemList<string>();
        for (int i = 0; i < parameters.f(); i++)
        {
          OAuthParameter parameter = (OAuthParameter)parameters.f(i);
          if (parameter.IsEncoded())
          {
            // Overrides are looked up by the encoded name, and their values are inserted as given
            // because they are already URL-encoded.
            string name = Encode(parameter.Name(), this.oauthVersion);
            body.Append(name);
            body.Append('=');
            string value;
            if (bodyOverrides.ContainsKey(name))
            {
              value = (string)bodyOverrides.T(name);
              // Do not duplicate key names.
              overriddenKeys.Add(name);
            }
            else
            {
              value = Encode(parameter.Value(), this.oauthVersion);
            }

            body.Append(value);
            body.Append('&');
          }
        }

        // bodyOverrides must not be null on the 2.0 path. Keys not matching an existing parameter
        // are appended verbatim.
        DictionaryEnumerator overrideKeys = bodyOverrides.C();
        while (overrideKeys.XtN())
        {
          String key = (String)overrideKeys.XtX();
          // Do not duplicate key names.
          if (!overriddenKeys.Contains(key))
          {
            body.Append(key);
            body.Append('=');

            // These values are already URL-encoded.
            body.Append(bodyOverrides.T(key));
            body.Append('&');
          }
        }

        // Drop the trailing & before assigning the
        // Content.
        if (body.GetLength() > 0)
        {
          // This drops the trailing "&".
          request.SetBody(StringSlicer.i(body, 0, body.GetLength() - 1));
        }
        else
        {
          request.SetBody("");
        }

        config.SetContentType("application/x-www-form-urlencoded");
      }

      // Make the request; allow exceptions to bubble up.
      try
      {
        Post(url, config, request);
      }
      finally
      {
        lastRequestBody = request.GetContentType();
        // The header is cleared only after a client-credentials request. This stops it carrying
        // over to later requests that use the same config object.
        if (grantType == 3)
        {
          config.SetAuthHeader("");
        }

        request.Reset();
      }
    }

    /// <summary>
    /// Posts a request to the request token URL.
    /// </summary>
    public void RequestRequestToken(string url)
    {
      if (StringUtil.IsNullOrEmpty(clientId))
        throw OAuthErrors.CreateException("OAuthException", "No client Id specified in ClientId property.");

      if (StringUtil.IsNullOrEmpty(clientSecret))
        throw OAuthErrors.CreateException("OAuthException", "No client secret specified in ClientSecret property.");

      if (StringUtil.IsNullOrEmpty(url))
      {
        throw OAuthErrors.CreateException("OAuthException", "No request token URL specified.");
      }

      // With no callback URL, OAuth 1.0 uses the out-of-band value "oob".
      if (StringUtil.IsNullOrEmpty(callbackUrl))
        AddParameterIfMissing("oauth_callback", "oob");
      else
        AddParameterIfMissing("oauth_callback", callbackUrl);

      HttpRequestConfig config = GetRequestConfig(connectionProperties, requestConfig);
      config.SetLogger(logger);
      HttpRequest request = new HttpRequest(config);
      request.SetPrimarySink(new NullRequestListener());

      try
      {
        // Post signs this request, because the request token step is only used with OAuth 1.0
        // parameters.
        Post(url, config, request);
      }
      finally
      {
        lastRequestBody = request.GetContentType();
        request.Reset();
      }
    }

    /// <summary>
    /// Builds and returns a URL that can be used to launch the browser for authorization.
    /// Supplied parameters override the default ones.
    /// </summary>
    /// <param name="url">URL of the authorization point (application).</param>
    public string BuildAuthorizationUrl(string url, ColumnIndex overrides)
    {
      if (StringUtil.IsNullOrEmpty(url))
        throw OAuthErrors.CreateException("OAuthException", "No authorization URL specified.");

      TextBuffer result = new TextBuffer();
      result.Append(url);
      // Parameters are joined with "?" unless the URL already has a query, and "&" in that case.
      result.Append(url.IndexOf('?') < 0 ? '?' : '&');

      // Create from supplied parameters.
      if (overrides.b() > 0)
      {
        DictionaryEnumerator keys = overrides.C();
        while (keys.XtN())
        {
          Object key = keys.XtX();
          string value = (string)overrides.T(key);
          if (key.Equals("token") || key.Equals("oauth_token"))
          {
            if (value.Equals("fromresponse"))
            {
              value = token;
            }
          }

          result.Append(key + "=");
          result.Append(Encode(value, this.oauthVersion));
          result.Append('&');
        }
      }
      else if (this.oauthVersion == 1)
      {
        // OAuth 1.0 needs the request token obtained earlier.
        if (StringUtil.IsNullOrEmpty(token))
          throw OAuthErrors.CreateException("OAuthException", "No token specified in Token property.");

        result.Append("oauth_token=");
        result.Append(Encode(token, this.oauthVersion));
      }
      else if (this.oauthVersion == 2)
      {
        if (StringUtil.IsNullOrEmpty(clientId))
          throw OAuthErrors.CreateException("OAuthException", "No client Id specified in ClientId property.");

        // Only the code, implicit and web_server grants go through a browser redirect.
        if (grantType != 0 && grantType != 2 && grantType != 5)
          throw OAuthErrors.CreateException("OAuthException", "Invalid authorization grant type.");

        AddParameterIfMissing("client_id", clientId);
        // The code grant asks for "code". The implicit and web_server grants ask for "token".
        AddParameterIfMissing("response_type", grantType == 0 ? "code" : "token");
        if (useRedirectUri)
        {
          if (StringUtil.IsNullOrEmpty(callbackUrl))
          {
            AddParameterIfMissing("redirect_uri", "urn:ietf:wg:oauth:2.0:oob");
          }
          else
          {
            AddParameterIfMissing("redirect_uri", callbackUrl);
          }
        }

        // Code challenge (PKCE).
        if (!StringUtil.IsNullOrEmpty(codeChallenge))
        {
          AddParameterIfMissing("code_challenge", codeChallenge);
          AddParameterIfMissing("code_challenge_method", codeChallengeMethod);
        }

        // Earlier parameters in the list, including response values, are skipped because they are
        // not marked encoded.
        for (int i = 0; i < parameters.f(); i++)
        {
          OAuthParameter parameter = (OAuthParameter)parameters.f(i);
          if (parameter.IsEncoded())
          {
            result.Append(Encode(parameter.Name(), this.oauthVersion));
            result.Append('=');
            result.Append(Encode(parameter.Value(), this.oauthVersion));
            result.Append('&');
          }
        }
      }

      // This removes the trailing separator. When no parameter was added, it strips a "&" appended
      // to an existing query.
      if (result.ToString().EndsWith("&"))
      {
        result.Truncate(result.GetLength() - 1);
      }

      // Give the URL back to the caller
      return result.ToString();
    }

    /// <summary>
    /// Requests an access token using the password grant type.
    /// </summary>
    public void RequestPasswordToken(string url, string username, string password, string requestedScope, ColumnIndex extraParameters, bool useBasicAuth)
    {
      // The user and password are cleared from the connection properties before the config is
      // built. They travel only in the form body.
      if (connectionProperties != null)
      {
        connectionProperties.cH("password", null);
        connectionProperties.cH("user", null);
      }
      HttpRequestConfig config = GetRequestConfig(connectionProperties, requestConfig);
      config.SetLogger(logger);
      config.GetSensitiveUrlParams().Add("client_id");
      config.GetSensitiveUrlParams().Add("client_secret");
      config.SetEncodeSensitivePostData(true);
      if (!config.GetSensitiveResponseAttributes().Contains("access_token"))
      {
        config.GetSensitiveResponseAttributes().Add("access_token");
      }

      if (!config.GetSensitiveResponseAttributes().Contains("refresh_token"))
      {
        config.GetSensitiveResponseAttributes().Add("refresh_token");
      }

      config.SetEncodeSensitiveAttributes(true);
      HttpRequest request = new HttpRequest(config);

      TextBuffer body = new TextBuffer();

      // A non-empty scope already in extraParameters wins over requestedScope. Otherwise the
      // caller's dictionary is changed to hold the requested scope.
      bool scopeMissing = (!extraParameters.ContainsKey("scope") || StringUtil.IsNullOrEmpty((string)extraParameters.T("scope")));

      if (!StringUtil.IsNullOrEmpty(requestedScope) && scopeMissing)
      {
        extraParameters.Y("scope", requestedScope);
      }

      // The username and password are always in the body, even when Basic auth carries the client
      // credentials.
      body.Append("grant_type=password&username=" + StringUtil.aQ(username) + "&password=" + StringUtil.aQ(password));
      if (useBasicAuth)
      {
        config.SetAuthHeader("Basic " + StringUtil.Mw(clientId + ':' + clientSecret));
      }
      else
      {
        if (!StringUtil.IsNullOrEmpty(clientId))
          body.Append("&client_id=").Append(StringUtil.aQ(clientId));
        if (!StringUtil.IsNullOrEmpty(clientSecret))
          body.Append("&client_secret=").Append(StringUtil.aQ(clientSecret));
      }

      DictionaryEnumerator keys = extraParameters.C();
      while (keys.XtN())
      {
        string key = (string)keys.XtX();
        // Extra keys are appended without encoding. Only their values are encoded.
        body.Append("&" + key + '=' + StringUtil.aQ((string)extraParameters.T(key)));
      }

      request.SetBody(body.ToString());
      config.SetContentType("application/x-www-form-urlencoded");

      try
      {
        Post(url, config, request);
      }
      finally
      {
        lastRequestBody = request.GetContentType();
        request.Reset();
      }
    }

    /// <summary>
    /// Sets the request body.
    /// </summary>
    public void SetRequestBody(string value)
    {
      requestBody = value;
    }

    /// <summary>
    /// Sets the content type.
    /// </summary>
    public void SetContentType(string value)
    {
      contentType = value;
    }

    /// <summary>
    /// Sets whether the client credentials are sent along with the assertion.
    /// </summary>
    public void SetSendClientCredentials(bool value)
    {
      this.sendClientCredentials = value;
    }

    /// <summary>
    /// Sets the assertion parameter name.
    /// </summary>
    public void SetAssertionType(string value)
    {
      assertionType = value;
    }

    /// <summary>
    /// Sets whether the redirect URI is sent.
    /// </summary>
    public void SetUseRedirectUri(bool value)
    {
      useRedirectUri = value;
    }

    /// <summary>
    /// Gets a request configuration suitable for the pre-authorization request.
    /// </summary>
    private HttpRequestConfig GetRequestConfig(ConnectionProperties2 properties, HttpRequestConfig config)
    {
      if (config != null)
      {
        // A config supplied at construction is reused for every request, so settings made on it
        // persist between calls.
        return config;
      }

      if (properties == null)
      {
        return null;
      }

      // When no pool key is set, a fixed one is used, so all OAuth requests from these properties
      // share one pool.
      if (properties.ds("connectionpoolkey") <= 0)
      {
        properties.cH("connectionpoolkey", "OAuthOputils");
      }

      return new HttpRequestConfig(properties, logger);
    }

    /// <summary>
    /// Returns the url-encoded value.
    /// </summary>
    /// <param name="value">String value</param>
    /// <param name="version">OAuth version the encoding is made for</param>
    /// <returns>String encoded value</returns>
    private static string Encode(string value, int version)
    {
      // OAuth 1.0 and 2.0 use different URL-encoding routines, so signatures and bodies depend on
      // the version chosen.
      if (version == 1)
      {
        return StringUtil.at(value);
      }

      return StringUtil.aQ(value);
    }
  }
}
