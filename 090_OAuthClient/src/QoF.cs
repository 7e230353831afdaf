/*
 * Runs pipeline operations against Google OAuth, Google People and Dropbox endpoints, reading
 * inputs from an MIRORELContext and emitting results with SetOutput and PushItem. The Google token
 * and authorization-URL operations build one OAuthSettings object per call:
 * OAuthAuthorizationUrlHelper.SetCommonParameters supplies the authorize URL, grant type, scope,
 * access_type and prompt for GetOAuthAuthorizationUrl and for the APP mode of
 * OAuthAccessTokenExecutor. The JWT path can first pass a service-account JSON key through
 * JwtCertificateLoader, which writes the private key and issuer into the same settings. The
 * Dropbox operations build JSON bodies, send them with DropboxRequestHandler, and register
 * themselves through hiv.WriteValue. LocalizedErrorMessages and DropboxErrorMessages act as
 * singleton text matchers for building exceptions.
 */
using MelmeTro;
using System;

namespace OAuthClient {
/// <summary>
/// Fetches the caller's Google People profile with a bearer token and reduces the reply to three
/// outputs: Emails, Name and PhotoUrl. Exec sends the GET request and streams the JSON reply with
/// this object as the item sink, and SinkContext builds the output item from the parsed fields.
/// </summary>
internal class GooglePeopleProfile : MIRORELOperation, IContextReceiver {
public string Info() {
    return null;
}

public void Exec(MIRORELContext context) {
    HttpRequestSettings settings = new HttpRequestSettings(context.GetInputItem(), ProviderUtilities.GetLogger(context));
    // The token input is placed after "Bearer " exactly as given; no check on it happens here, so
    // a missing token reaches the request as is.
    settings.SetAuthorization("Bearer " + context.GetInput("token"));
    settings.SetContentType("application/json");
    // Points the request settings at the JSON path holding the service's error text, so a failed
    // call can report that message.
    settings.GetErrorMessagePaths().Add("/json/error/message");
    // personFields limits the reply to email addresses, names and photos, which are the only
    // fields SinkContext reads.
    settings.SetUrl(profileUrl + StringUtil2.Tq("emailAddresses,names,photos"));
    HttpRequestProcessor processor = new HttpRequestProcessor(settings);
    ReceiverAdapter adapter = new ReceiverAdapter();
    string response = adapter.c(processor, "GET");
    JsonStream stream = new JsonStream(context);
    stream.SetKeyPrefix("/json");
    // Registering this object as the item sink is how parsed items reach SinkContext; the items
    // are parsed under the /json prefix set just above.
    stream.SetItemSink(this);
    stream.k(response, "/json");
}

/// <summary>
/// Copies the current output item into a vector item through Ji, then gives the output item a fresh
/// value list and key index, so the pushed item carries only the three outputs set here.
/// </summary>
public void SinkContext(MIRORELContext context) {
    MIRORELItem item = context.CreateItem();
    item.UseVectorItem(true);
    StringUtil2.Ji(context.GetOutputItem(), item, false);
    context.GetOutputItem().SetValues(new ItemList2());
    context.GetOutputItem().SetKeyIndex(new HeaderCollection());
    string emails = "";
    // Joins every email value with commas and no trailing comma. Example: values a@x and b@y give
    // "a@x,b@y"; one value gives just that value; no values leave emails as "". GetAttrCount is
    // evaluated again on each pass and in the last-index test.
    for (int index = 0; index < item.GetAttrCount("emailAddresses.value"); index++) {
        if (index != item.GetAttrCount("emailAddresses.value") - 1) {
            emails = emails + item.GetAttr("emailAddresses.value", index) + ",";
        } else {
            emails += item.GetAttr("emailAddresses.value", index);
        }
    }
    context.SetOutput("Emails", emails);
    // Name and PhotoUrl are read with the single-argument GetAttr, unlike the indexed reads used
    // for the emails above.
    context.SetOutput("Name", item.GetAttr("names.displayName"));
    context.SetOutput("PhotoUrl", item.GetAttr("photos.url"));
    context.PushItem();
}

/// <summary>
/// The base URL ends in "personFields=", so Exec appends the field list directly to it.
/// </summary>
private string profileUrl = "https://people.googleapis.com/v1/people/me?personFields=";
}
}

namespace OAuthClient {
/// <summary>
/// Gets a Google access token by passing a new OAuthAccessTokenExecutor to
/// GoogleJwtOperation.CallWithJsonKey, which receives the context.
/// </summary>
internal class GetOAuthAccessToken : MIRORELOperation {
public string Info() {
    return null;
}

public void Exec(MIRORELContext context) {
    GoogleJwtOperation.CallWithJsonKey(context, new OAuthAccessTokenExecutor());
}
}
}

namespace OAuthClient {
/// <summary>
/// Gets a Google access token by one of three routes: a signed JWT assertion, the GCP instance
/// metadata service, or a standard OAuth 2.0 exchange in Web or APP mode. Exec fills one
/// OAuthSettings object, hands it to OAuthSignatureBuilder, then reads the token, the refresh token
/// and the extra token parameters back from it. The instance-metadata route returns early with its
/// own outputs.
/// </summary>
internal class OAuthAccessTokenExecutor : GoogleJwtOperation, MIRORELOperation {
public string Info() {
    return null;
}

public void Exec(MIRORELContext context) {
    a = context;
    string accessToken, refreshToken;
    bool useJwt = StringUtil2.kd(context.GetInput("oauth_use_jwt"), false);
    string authScheme = context.GetInput("AuthScheme");
    IConnection connection = (IConnection)(context.GetObject("connection"));
    bool usePkce = StringUtil2.kC(authScheme, "OAuthPKCE");
    // The client id and secret are checked only when oauth_use_jwt is off; if either fails the Tk
    // test, the exception is thrown before any settings are built or any request is sent.
    if ((StringUtil2.Tk(context.GetInput("client_id")) || StringUtil2.Tk(context.GetInput("client_secret"))) && !(useJwt)) {
        throw LocalizedErrorMessages.CreateException("GetOAuthAccessTokenException", "Both the OAuth Client Id and Client Secret must be specified.", new object[] {});
    }
    if (StringUtil2.V()) {
        StringUtil2.Eh(context, null);
    }
    // Settings are created from the context stored in the inherited field just above, so that
    // field assignment has to happen first.
    OAuthSettings settings = OAuthSettings.CreateFromContext(a);
    settings.Version("2.0");
    settings.SuccessMessage("Google Authorization Successful!");
    settings.FailureMessage("Google Authorization Failed!");
    if (StringUtil2.kd(context.GetInput("hiderequestfromlogfile"), true)) {
        settings.HideRequestFromLog(true);
    }
    HeaderCollection tokenParams;
    // JWT route: all signing inputs go into settings, and the token URL and the audience are both
    // the Google v3 token endpoint, with RSA-SHA256 as the signature algorithm.
    if (useJwt) {
        int validityTime = StringUtil2.kW(context.GetInput("jwt_validity_time"), 3600);
        settings.JwtValidityTime(validityTime);
        settings.JwtCertStorePassword(context.GetInput("jwt_cert_store_password"));
        settings.JwtCertSubject(context.GetInput("jwt_cert_subject"));
        settings.JwtSubject(context.GetInput("jwt_subject"));
        settings.AccessTokenUrl("https://www.googleapis.com/oauth2/v3/token");
        settings.JwtAudience("https://www.googleapis.com/oauth2/v3/token");
        settings.JwtSignatureAlgorithm("RSA-SHA256");
        settings.JwtIssuedAt(connection.bb("OfflineTestJWTTick", 0));
        // The scope set on the connection takes precedence. The scope input is used only when the
        // connection value fails the Tk test, and JwtScope is set only when the resulting value
        // passes it, so an empty result leaves the JWT with no scope claim.
        string scope = connection.GetConnectionProperty("scope");
        if (StringUtil2.Tk(scope)) {
            scope = context.GetInput("scope");
        }
        if (!StringUtil2.Tk(scope)) {
            settings.JwtScope(scope);
        }
        // With use_google_json_key set, jwt_cert_store holds a service-account JSON key, either as
        // inline text (store type PEMKEY_BLOB) or as a file reference. The loader sets the store
        // type, the store and the issuer itself. Without the flag, the store type and store inputs
        // pass straight into settings.
        if (StringUtil2.kd(context.GetInput("use_google_json_key"), false)) {
            bool isBlob = StringUtil2.kC(context.GetInput("jwt_cert_store_type"), "PEMKEY_BLOB");
            JwtCertificateLoader loader = new JwtCertificateLoader(settings, context.GetInput("jwt_cert_store"), isBlob);
            loader.Load();
        } else {
            settings.JwtCertStoreType(context.GetInput("jwt_cert_store_type"));
            settings.JwtCertStore(context.GetInput("jwt_cert_store"));
        }
        OAuthSignatureBuilder.B(settings, context, true);
    } else {
        // GCPInstanceAccount skips the OAuth exchange entirely. It requests a token from the
        // instance metadata server, which requires the Metadata-Flavor: Google header, and returns
        // after pushing authtoken and expires_in, so no refresh_token is output on this route.
        if (StringUtil2.kC(authScheme, "GCPInstanceAccount")) {
            HttpRequestSettings request = new HttpRequestSettings(context.GetInputItem(), ProviderUtilities.GetLogger(context));
            request.SetUrl("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/default/token");
            request.SetContentType("application/json");
            request.SetAccept("application/json");
            request.SetHeader("Metadata-Flavor", "Google");
            // Marks the token fields of the reply as sensitive response attributes, with
            // sensitive-attribute encoding switched on.
            request.SetEncodeSensitiveAttributes(true);
            request.SetSensitiveResponseAttributes("access_token,refresh_token");
            HttpRequestProcessor processor = new HttpRequestProcessor(request, true);
            try {
                string response = new EventAdapter().x(processor);
                FormattedFileParser parser = new FormattedFileParser();
                parser.u(true);
                parser.E(response);
                parser.x();
                parser.OU("/json/access_token");
                accessToken = StringUtil2.LV(parser.dp(), true);
                parser.OU("/json/expires_in");
                string expiresIn = StringUtil2.LV(parser.dp(), true);
                context.SetOutput("authtoken", accessToken);
                context.SetOutput("expires_in", expiresIn);
                context.PushItem("Google authentication", null);
                return;
            } catch (FilterCondition) {
                throw;
            } catch (Exception ex) {
                throw new MIRORELException("CoreException", StringUtil2.wZ(ex));
            } finally {
                try {
                    processor.Y();
                } catch (Exception) {
                }
            }
        }
        // The Web and APP modes share this token endpoint. The instance route has already
        // returned, and the JWT route never reaches this line.
        settings.AccessTokenUrl("https://accounts.google.com/o/oauth2/token");
        // authmode is upper-cased before the comparison, so "app", "App" and "APP" all select APP
        // mode; any other value, including the "Web" fallback passed to kq, takes the Web branch.
        string authMode = StringUtil2.kq(context.GetInput("authmode"), "Web").ToUpper();
        // PKCE turns on the settings flag with SHA256 as the challenge method, before either mode
        // builds its request.
        if (usePkce) {
            settings.IsActive(true);
            settings.PkceMethod("SHA256");
        }
        if (authMode.Equals("APP")) {
            OAuthAuthorizationUrlHelper.SetCommonParameters(settings, context);
            string callbackUrl = context.GetInput("callback_url");
            if (StringUtil2.Tk(callbackUrl)) {
                callbackUrl = "http://127.0.0.1/";
            }
            settings.CallbackUrl(callbackUrl);
            OAuthSignatureBuilder.k(settings, context, true, 1);
        } else {
            // Web mode expects an authorization code or a refresh token from an earlier step, plus
            // the redirect_uri that was used when the authorization URL was built.
            settings.Verifier(context.GetInput("code"));
            settings.RefreshToken(context.GetInput("refreshToken"));
            settings.CallbackUrl(context.GetInput("redirect_uri"));
            if (usePkce) {
                // The verifier travels in ExtraData, the same field GetOAuthAuthorizationUrl
                // outputs as pkceverifier, so the caller passes that output back here as
                // PKCEVerifier. A verifier that fails the Tk test stops the call before the token
                // request.
                settings.ExtraData(context.GetInput("PKCEVerifier"));
                if (StringUtil2.Tk(settings.ExtraData())) {
                    throw LocalizedErrorMessages.CreateException("GetOAuthAccessTokenException", "A PKCEVerifier is required when calling the GetOAuthAccessToken procedure with the OAuthPKCE AuthScheme.", new object[] {});
                }
            }
            OAuthSignatureBuilder.k(settings, context, true, 0);
        }
    }
    // These reads come after the OAuthSignatureBuilder call in whichever branch ran; that call
    // populates the token values in settings.
    accessToken = settings.Token();
    refreshToken = settings.RefreshToken();
    tokenParams = settings.TokenParams();
    // Token parameter keys are lower-cased before matching, so "Refresh_Token" or "EXPIRES_IN" in
    // the reply still map to the refresh_token and expires_in outputs. Other keys are ignored.
    if (tokenParams != null && tokenParams.c() > 0) {
        AttributeEnumerator enumerator = tokenParams.E();
        while (enumerator.nwb()) {
            string key = (string) (enumerator.nwm());
            key = key.ToLower();
            if (key.Equals("refresh_token")) {
                context.SetOutput("refresh_token", (string) tokenParams.k(key));
            }
            if (key.Equals("expires_in")) {
                context.SetOutput("expires_in", (string) tokenParams.k(key));
            }
        }
    }
    // Only the JWT route treats a missing access token as an error. The message includes the JWT
    // scope, since a wrong or badly separated scope list is the cause the message names.
    if (StringUtil2.Tk(accessToken) & useJwt) {
        throw LocalizedErrorMessages.CreateException("GetOAuthAccessTokenException", "No access token received. Check that your scopes correct and space-separated. Current scopes: '{0}'", new object[] {settings.JwtScope()});
    }
    // The Web and APP modes output authtoken even when it is empty; refresh_token is output below
    // only when the settings value passes the Tk test, and that can overwrite a value taken from
    // the token parameters.
    context.SetOutput("authtoken", accessToken);
    if (!StringUtil2.Tk(refreshToken)) {
        context.SetOutput("refresh_token", refreshToken);
    }
    context.PushItem("Google authentication", null);
}
}
}

namespace OAuthClient {
/// <summary>
/// Acts as the authorization-URL operation by passing a GetOAuthAuthorizationUrl to
/// GoogleJwtOperation.CallWithJsonKey, and holds the static helpers that fill the shared Google
/// authorization settings for that operation and for APP-mode token retrieval.
/// </summary>
internal class OAuthAuthorizationUrlHelper : MIRORELOperation {
internal static byte[] KeyBytes;
public string Info() {
    return null;
}

public void Exec(MIRORELContext context) {
    GoogleJwtOperation.CallWithJsonKey(context, new GetOAuthAuthorizationUrl());
}

/// <summary>
/// Sets OAuth 2.0, the Google authorize URL, redirect_uri as the callback, and the grant type, then
/// adds the scope, access_type and prompt token parameters. It must run before
/// OAuthSignatureBuilder uses the settings.
/// </summary>
public static void SetCommonParameters(OAuthSettings settings, MIRORELContext context) {
    IConnection connection = (IConnection)(context.GetObject("connection"));
    settings.Version("2.0");
    settings.AuthorizeUrl("https://accounts.google.com/o/oauth2/auth");
    settings.CallbackUrl(context.GetInput("redirect_uri"));
    // response_type is lower-cased and compared with "code"; "CODE" selects the code grant, and
    // any other value, such as "token", selects the implicit grant.
    if (StringUtil2.kq(context.GetInput("response_type"), "code").ToLower().Equals("code")) {
        settings.GrantType("code");
    } else {
        settings.GrantType("implicit");
    }
    // Same precedence as on the JWT route: the connection's scope wins, the scope input fills in
    // only when the connection value fails the Tk test, and no scope parameter is added when both
    // fail it.
    string scope = connection.GetConnectionProperty("scope");
    if (StringUtil2.Tk(scope)) {
        scope = context.GetInput("scope");
    }
    if (!StringUtil2.Tk(scope)) {
        settings.TokenParams().t("scope", scope);
    }
    // prompt is lower-cased, and select_account gains " consent". Example: input "SELECT_ACCOUNT"
    // becomes "select_account consent", while "none" or "consent" pass through unchanged.
    string prompt = StringUtil2.kq(context.GetInput("prompt"), "select_account").ToLower();
    if (prompt.Equals("select_account")) {
        prompt += " consent";
    }
    // access_type is lower-cased, so "OFFLINE" is sent as "offline".
    settings.TokenParams().t("access_type", StringUtil2.kq(context.GetInput("access_type"), "online").ToLower());
    settings.TokenParams().t("prompt", prompt);
}

/// <summary>
/// Applies the common parameters first and then asks OAuthSignatureBuilder.q for the URL, so the
/// scope, prompt and access type are in place when the URL is produced.
/// </summary>
public static string BuildAuthorizationUrl(OAuthSettings settings, MIRORELContext context) {
    SetCommonParameters(settings, context);
    return OAuthSignatureBuilder.q(settings, context, true);
}
}
}

namespace OAuthClient {
/// <summary>
/// Builds the Google authorization URL the user must visit. It validates the inputs, optionally
/// enables PKCE, outputs the url, and in PKCE mode also outputs the verifier the caller needs later
/// for the token exchange.
/// </summary>
internal class GetOAuthAuthorizationUrl : MIRORELOperation {
public string Info() {
    return null;
}

public void Exec(MIRORELContext context) {
    ValidateInputs(context.GetInputItem());
    OAuthSettings settings = OAuthSettings.CreateFromContext(context);
    bool usePkce = StringUtil2.kC(context.GetInput("AuthScheme"), "OAuthPKCE");
    if (usePkce) {
        settings.IsActive(true);
        settings.PkceMethod("SHA256");
    }
    // The verifier is read from ExtraData only after the URL is built, and it is output only in
    // PKCE mode; it is the value the token executor later expects as PKCEVerifier.
    context.SetOutput("url", OAuthAuthorizationUrlHelper.BuildAuthorizationUrl(settings, context));
    if (usePkce) {
        context.SetOutput("pkceverifier", settings.ExtraData());
    }
    context.PushItem();
}

/// <summary>
/// client_id and scope are validated only by name. response_type, access_type and prompt also carry
/// a default and a comma-separated allowed list. The input is only checked here and never
/// rewritten; SetCommonParameters applies its own defaults later.
/// </summary>
private static void ValidateInputs(MIRORELItem input) {
    new AttributeValidator("client_id").Validate(input);
    new AttributeValidator("scope").Validate(input);
    new AttributeValidator("response_type", "code", "CODE,TOKEN").Validate(input);
    new AttributeValidator("access_type", "online", "ONLINE,OFFLINE").Validate(input);
    new AttributeValidator("prompt", "SELECT_ACCOUNT", "NONE,CONSENT,SELECT_ACCOUNT").Validate(input);
}

/// <summary>
/// Checks one input attribute. Built with only a name, it has no default and no allowed list; built
/// with three arguments, it holds a default that only decides whether a missing value is an error,
/// plus the list of values the attribute may take.
/// </summary>
private sealed class AttributeValidator {
    private string attributeName;
    private string defaultValue;
    private string allowedValues;
    public AttributeValidator(string name) {
        attributeName = name;
    }

    public AttributeValidator(string name, string defaultVal, string allowed) {
        attributeName = name;
        defaultValue = defaultVal;
        allowedValues = allowed;
    }

    /// <summary>
    /// When the value fails the Tk test, error 300 "required" is raised only if defaultValue also
    /// fails it. A value that passes is compared with each allowed entry, and only when an allowed
    /// list is present.
    /// </summary>
    public void Validate(MIRORELItem input) {
        string value = input.GetAttr(attributeName);
        if (StringUtil2.Tk(value)) {
            if (StringUtil2.Tk(defaultValue)) {
                throw new MIRORELException("300", StringUtil2.ui("The attribute {0} is required by GetOAuthAuthorizationURL.", attributeName));
            }
        } else if (!StringUtil2.Tk(allowedValues)) {
            bool found = false;
            // Each entry that EY yields from the allowed list is compared with kC, and the loop
            // stops at the first match. Example: access_type is checked against ONLINE and
            // OFFLINE. With no match, error 300 lists the attribute and the whole allowed string.
            foreach (string allowed in StringUtil2.EY(allowedValues, true, ",")) {
                if (StringUtil2.kC(value, allowed)) {
                    found = true;
                    break;
                }
            }
            if (!found) {
                throw new MIRORELException("300", StringUtil2.ut("The operation GetOAuthAuthorizationURL expects one of the following as a value for the attribute '{0}'. The eligible values are: {1}", new string[] {attributeName, allowedValues}));
            }
        }
    }
}
}
}

namespace OAuthClient {
/// <summary>
/// Translates the fixed English messages used in this document's Google operations into Japanese
/// when the requested culture is Messages.AlternateCulture. The static CreateException helpers pass
/// the singleton Instance to Messages as the matcher.
/// </summary>
internal class LocalizedErrorMessages : ITextMatcher {
private VariableDictionary<string, string> translations;
/// <summary>
/// Keys are the exact English message texts, including placeholders such as {0}; the client
/// id/secret text thrown by OAuthAccessTokenExecutor is one of them.
/// </summary>
protected internal LocalizedErrorMessages() {
    translations = new VariableDictionary<string, string>();
    translations.S("If you are using OAuth, you must provide the authtoken. If you are using client login, you must provide the email and password.", "OAuthを使用する場合、authtokenを指定する必要があります。クライアントログインを使用する場合、Emailとパスワードを指定する必要があります。");
    translations.S("Authentication failed. Reenter your credentials.", "認証に失敗しました。認証情報を再入力してください。");
    translations.S("Authentication failed: {0}", "認証に失敗しました：{0}");
    translations.S("The Google service type must be specified for client login.", "クライアントログインにGoogleサービスのタイプを指定する必要があります。");
    translations.S("Both the OAuth Client Id and Client Secret must be specified.", "OAuthClientIdおよびOAuthClientSecretの両方を指定する必要があります。");
    translations.S("The token is expired. Tokens are valid for 3600 seconds.", "トークンの有効期限が切れています。有効期限は3600秒です。");
}

/// <summary>
/// Returns the text unchanged unless culture equals AlternateCulture and the lookup yields a value
/// that passes the Tk test. culture must not be null, since Equals is called on it.
/// </summary>
public string MatchText(string culture, string text) {
    string result = text;
    if (culture.Equals(Messages.AlternateCulture)) {
        string translated = translations.N(text);
        if (!StringUtil2.Tk(translated)) {
            result = translated;
        }
    }
    return result;
}

/// <summary>
/// Wraps Messages.CreateException with this matcher; args fill the message placeholders.
/// </summary>
public static MIRORELException CreateException(string source, string message, params object[] args) {
    return Messages.CreateException(Instance, source, message, args);
}

/// <summary>
/// Like CreateException, but also passes cause to Messages.BuildException, so the original
/// exception is handed on with the message.
/// </summary>
public static MIRORELException CreateExceptionWithCause(Exception cause, string source, string message, params object[] args) {
    return Messages.BuildException(Instance, source, message, cause, args);
}

/// <summary>
/// Created when the type is first used and shared by every caller of the static factories.
/// </summary>
public static LocalizedErrorMessages Instance = new LocalizedErrorMessages();
}
}

namespace OAuthClient {
/// <summary>
/// Checks a Google service-account JSON key and copies its private key and client email into
/// OAuthSettings as a PEM key blob and the JWT issuer.
/// </summary>
internal class JwtCertificateLoader {
private OAuthSettings settings;
private string certificate;
private bool isBlob;
public JwtCertificateLoader(OAuthSettings oauthSettings, string cert, bool blob) {
    settings = oauthSettings;
    certificate = cert;
    isBlob = blob;
}

/// <summary>
/// Runs in this order: require the certificate input, get the JSON text (inline when isBlob,
/// otherwise through Z), parse it, check the fields, then write settings. Settings change only
/// after every check has passed, so a failed load leaves them as they were.
/// </summary>
public void Load() {
    if (StringUtil2.Tk(certificate)) {
        throw LocalizedErrorMessages.CreateException("GetOAuthAccessTokenException", "The OAuthJWTCert must be specified.", new object[] {});
    }
    string content;
    FormattedFileParser parser;
    string keyType, privateKey, clientEmail;
    if (isBlob) {
        content = certificate;
    } else {
        try {
            content = StringUtil2.Z(certificate);
        } catch (Exception ex) {
            // Failures while reading the key source are wrapped with the "Could not open" message
            // and keep the original exception as the cause.
            throw LocalizedErrorMessages.CreateExceptionWithCause(ex, "GetOAuthAccessTokenException", "Could not open JWT certificate file: {0}", new object[] {StringUtil2.wZ(ex)});
        }
    }
    parser = new FormattedFileParser();
    parser.u(true);
    parser.E(content);
    try {
        parser.x();
    } catch (Exception ex) {
        // Parse failures get the separate "Could not read" message, so problems with opening the
        // source and with its content stay apart.
        throw LocalizedErrorMessages.CreateExceptionWithCause(ex, "GetOAuthAccessTokenException", "Could not read JWT certificate file: {0}", new object[] {StringUtil2.wZ(ex)});
    }
    // Presence of all three paths is checked before any of them is read; a value that is present
    // but fails the Tk test is caught by the second check below with the same message.
    if (!parser.OT("/json/type") || !parser.OT("/json/private_key") || !parser.OT("/json/client_email")) {
        throw LocalizedErrorMessages.CreateException("GetOAuthAccessTokenException", "The JWT key file must contain a type, a private_key and a client_email.", new object[] {});
    }
    parser.OU("/json/type");
    keyType = StringUtil2.LV(parser.dp(), true);
    parser.OU("/json/private_key");
    privateKey = StringUtil2.LV(parser.dp(), true);
    parser.OU("/json/client_email");
    clientEmail = StringUtil2.LV(parser.dp(), true);
    if (StringUtil2.Tk(keyType) || StringUtil2.Tk(privateKey) || StringUtil2.Tk(clientEmail)) {
        throw LocalizedErrorMessages.CreateException("GetOAuthAccessTokenException", "The JWT key file must contain a type, a private_key and a client_email.", new object[] {});
    }
    // Only keys whose type is service_account are accepted; any other type is named in the error.
    if (!StringUtil2.kC(keyType, "service_account")) {
        throw LocalizedErrorMessages.CreateException("GetOAuthAccessTokenException", "Expected JWT key to be for a service account. Got a {0} key instead.", new object[] {keyType});
    }
    // Because the store type is fixed to PEMKEY_BLOB here, the jwt_cert_store_type input does not
    // reach settings on this route.
    settings.JwtCertStoreType("PEMKEY_BLOB");
    settings.JwtCertStore(privateKey);
    settings.JwtIssuer(clientEmail);
}
}
}

namespace OAuthClient {
/// <summary>
/// Revokes a Google OAuth token. The request is authorized with the token input, and the token to
/// revoke is appended to the revoke URL.
/// </summary>
internal class RevokeOAuthToken : MIRORELOperation {
public string Info() {
    return null;
}

public void Exec(MIRORELContext context) {
    HttpRequestSettings settings = new HttpRequestSettings(context.GetInputItem(), ProviderUtilities.GetLogger(context));
    settings.SetAuthorization("Bearer " + context.GetInput("token"));
    settings.SetContentType("application/json");
    settings.GetErrorMessagePaths().j(0, "/json/error");
    settings.GetErrorMessagePaths().j(1, "/json/error_description");
    // TokenToRevoke is required. The value "thistoken" (matched through kC) revokes the same token
    // used for authorization; any other value is appended to the URL as given.
    string tokenToRevoke = context.GetInput("tokenToRevoke");
    if (!StringUtil2.Tk(tokenToRevoke)) {
        if (StringUtil2.kC(tokenToRevoke, "thistoken")) {
            settings.SetUrl(revokeUrl + context.GetInput("token"));
        } else {
            settings.SetUrl(revokeUrl + tokenToRevoke);
        }
    } else {
        throw LocalizedErrorMessages.CreateException("RevokeTokenException", "The attribute TokenToRevoke is required.", new object[] {});
    }
    // Success is set only after the request call returns without throwing, so a failed revoke
    // surfaces as an exception instead of Success=false.
    new HttpRequestProcessor(settings).a();
    context.SetOutput("Success", "true");
    context.PushItem();
}

private string revokeUrl = "https://oauth2.googleapis.com/revoke?token=";
}
}

namespace OAuthClient {
/// <summary>
/// Asks Dropbox for the status of an asynchronous sharing job and pushes a single Status attribute
/// taken from the reply's .tag field.
/// </summary>
internal class CheckDropboxJobStatus : MIRORELOperation, IItemReceiver {
/// <summary>
/// Holds the context of Exec so SinkContext pushes to it rather than to the context it receives.
/// </summary>
private MIRORELContext currentContext;
public void Exec(MIRORELContext context) {
    currentContext = context;
    string jobId = context.GetInput("JobId");
    JsonPathWriter writer = new JsonPathWriter();
    // The body holds only the async_job_id, taken from the JobId input.
    writer.AddPathWithType("/json/async_job_id", jobId, JsonNodeKind<EmptyMarker>.F);
    DropboxRequestHandler handler = new DropboxRequestHandler(context);
    handler.H(writer.ToString(), "https://api.dropboxapi.com/2/sharing/check_job_status");
    handler.hiv.WriteValue(this);
    handler.j("post");
}

public string Info() {
    return null;
}

/// <summary>
/// Takes .tag from the output item and then clears every attribute and the key index, so the pushed
/// item carries only Status. Example: a parsed .tag of "complete" yields Status=complete.
/// </summary>
public void SinkContext(MIRORELContext context) {
    MIRORELItem item = currentContext.GetOutputItem();
    string status = item.GetAttr(".tag");
    item.ClearAttrs("*");
    item.GetKeyIndex().Clear();
    item.SetAttr("Status", status);
    currentContext.PushItem();
}

public void SinkItems(ItemList<MIRORELItem> items) {
}
}
}

namespace OAuthClient {
/// <summary>
/// Copies Dropbox files or folders, either one from_path/to_path pair through the single-copy
/// endpoint or many pairs through the batch endpoint, and pushes success=true when the handler
/// reports 200.
/// </summary>
internal class CopyDropboxItems : MIRORELOperation, IItemReceiver {
private bool allowOwnershipTransfer;
private bool autoRename;
private string fromPath;
private string toPath;
private string pathsAggregate;
internal IConnection connection;
public string Info() {
    return null;
}

/// <summary>
/// The batch route is chosen whenever ObjectPathsAggregate passes the Tk test; in that case
/// from_path, to_path and allow_ownership_transfer are read but not sent. autorename goes into both
/// bodies.
/// </summary>
public void Exec(MIRORELContext context) {
    fromPath = context.GetInput("from_path");
    toPath = context.GetInput("to_path");
    autoRename = StringUtil2.kd(context.GetInput("autorename"), false);
    allowOwnershipTransfer = StringUtil2.kd(context.GetInput("allow_ownership_transfer"), false);
    pathsAggregate = context.GetInput("ObjectPathsAggregate");
    connection = (IConnection)(context.GetObject("connection"));
    json.AddPath("/json/autorename", StringUtil2.Tc(autoRename).ToLower());
    if (!StringUtil2.Tk(pathsAggregate)) {
        // A name ending in #TEMP refers to a table that the connection queries for from_path and
        // to_path columns; any other value is inserted under /json/entries as supplied.
        if (pathsAggregate.EndsWith("#TEMP")) {
            RowSource rows;
            try {
                rows = connection.Tb().S(EvdeFen.Sql.SqlTable.CreateBuilder(pathsAggregate).Build());
            } catch (Exception ex) {
                // Query failures are wrapped in TimeParseException with the original exception
                // inside.
                throw new TimeParseException(ex);
            }
            // A result with no fields adds no entries; the batch request is still sent, with
            // autorename alone.
            if (rows.GetFieldCount() > 0) {
                int fromOrdinal = rows.GetOrdinal("from_path");
                int toOrdinal = rows.GetOrdinal("to_path");
                int index = 0;
                while (rows.MoveNext()) {
                    string from = rows.GetString(fromOrdinal);
                    string to = rows.GetString(toOrdinal);
                    // Each row becomes one indexed entry. Example: two rows produce entries[0] and
                    // entries[1], each with its own from_path and to_path.
                    json.AddPath("/json/entries[" + index + "]/from_path", StringUtil2.Ew(from));
                    json.AddPath("/json/entries[" + index + "]/to_path", StringUtil2.Ew(to));
                    index++;
                }
            }
        } else {
            json.AddPath("/json/entries", pathsAggregate);
        }
        SendRequest(json.ToString(), context, "https://api.dropboxapi.com/2/files/copy_batch_v2");
        return;
    }
    json.AddPath("/json/allow_ownership_transfer", StringUtil2.Tc(allowOwnershipTransfer).ToLower());
    json.AddPath("/json/from_path", StringUtil2.Ew(fromPath));
    json.AddPath("/json/to_path", StringUtil2.Ew(toPath));
    SendRequest(json.ToString(), context, "https://api.dropboxapi.com/2/files/copy_v2");
}

/// <summary>
/// Sends the body as a POST with this object as receiver. Success is pushed only when the handler's
/// result equals 200; otherwise nothing is pushed.
/// </summary>
private void SendRequest(string body, MIRORELContext context, string url) {
    DropboxRequestHandler handler = new DropboxRequestHandler(context);
    handler.H(body, url);
    handler.hiv.WriteValue(this);
    handler.j("post");
    if (handler.v.ka() == 200) {
        context.SetOutput("success", "true");
        context.PushItem();
    }
}

public void SinkContext(MIRORELContext context) {
}

public void SinkItems(ItemList<MIRORELItem> items) {
}

/// <summary>
/// Both branches of Exec write into this single writer, and the body is taken from it just before
/// sending.
/// </summary>
private JsonPathWriter json = new JsonPathWriter();
}
}

namespace OAuthClient {
/// <summary>
/// Creates Dropbox folders, one path or a batch, then pushes one Id item for each metadata id
/// collected from the reply. Exec builds the body and keeps it in fields, SendRequest posts it, and
/// SinkContext gathers the ids that SendRequest then emits.
/// </summary>
internal class CreateDropboxFolders : MIRORELOperation, IItemReceiver {
private MIRORELContext context;
private bool isBatch;
private string requestBody;
public string Info() {
    return null;
}

public void Exec(MIRORELContext operationContext) {
    context = operationContext;
    JsonPathWriter writer = new JsonPathWriter();
    bool autoRename = StringUtil2.kd(operationContext.GetInput("autorename"), false);
    bool forceAsync = StringUtil2.kd(operationContext.GetInput("forceasync"), false);
    string path = operationContext.GetInput("path");
    string pathsAggregate = operationContext.GetInput("ObjectPathsAggregate");
    // isBatch and requestBody carry the chosen route from Exec to SendRequest, which takes no
    // arguments.
    isBatch = !StringUtil2.Tk(pathsAggregate);
    if (isBatch) {
        writer.AddPath("/json/autorename", StringUtil2.nY(StringUtil2.Tc(autoRename)));
        writer.AddPath("/json/force_async", StringUtil2.nY(StringUtil2.Tc(forceAsync)));
        // As with the other Dropbox batch operations, a #TEMP name is read as a table with a path
        // column, and any other value goes under /json/paths as supplied.
        if (StringUtil2.EA(pathsAggregate, "#TEMP", true)) {
            IConnection connection = (IConnection)(operationContext.GetObject("connection"));
            RowSource rows;
            try {
                rows = connection.Tb().S(EvdeFen.Sql.SqlTable.CreateBuilder(pathsAggregate).Build());
            } catch (Exception ex) {
                throw new TimeParseException(ex);
            }
            if (rows.GetFieldCount() > 0) {
                int pathOrdinal = rows.GetOrdinal("path");
                int index = 0;
                while (rows.MoveNext()) {
                    string folderPath = rows.GetString(pathOrdinal);
                    // Each row becomes one indexed path. Example: three rows give paths[0] to
                    // paths[2].
                    writer.AddPath("/json/paths[" + index + "]", StringUtil2.Ew(folderPath));
                    index++;
                }
            }
        } else {
            writer.AddPath("/json/paths", pathsAggregate);
        }
        requestBody = writer.ToString();
    } else {
        // The single-folder body is assembled by hand from autorename and the path passed through
        // Ew; force_async is not included.
        requestBody = "{\n \"autorename\": " + StringUtil2.nY(StringUtil2.Tc(autoRename)) + ",\n    \"path\": " + StringUtil2.Ew(path) + "\n}";
    }
    SendRequest();
}

private void SendRequest() {
    DropboxRequestHandler handler = new DropboxRequestHandler(context);
    // isBatch picks the batch endpoint or the single-folder endpoint.
    handler.H(requestBody, isBatch ? "https://api.dropboxapi.com/2/files/create_folder_batch" : "https://api.dropboxapi.com/2/files/create_folder_v2");
    handler.hiv.WriteValue(this);
    handler.j("post");
    // On 200, the key index is cleared and one item is pushed for each collected id that passes
    // the Tk test, so a batch of three folders can push three items.
    if (handler.v.ka() == 200) {
        context.GetOutputItem().GetKeyIndex().Clear();
        using (ItemEnumerator<string> enumerator = folderIds.a()) {
            while (enumerator.MoveNext()) {
                string id = enumerator.Current;
                if (!StringUtil2.Tk(id)) {
                    context.SetOutput("Id", id);
                    context.PushItem();
                }
            }
        }
    }
}

/// <summary>
/// Every attribute whose name matches metadata_id through EA adds its value to folderIds. Other
/// attributes are ignored.
/// </summary>
public void SinkContext(MIRORELContext operationContext) {
    MIRORELItem item = operationContext.GetOutputItem();
    foreach (string attr in item.ListAttrs()) {
        if (StringUtil2.EA(attr, "metadata_id", true)) {
            folderIds.Add(item.GetAttr(attr));
        }
    }
}

public void SinkItems(ItemList<MIRORELItem> items) {
}

private ItemList<string> folderIds = new ItemList<string>();
}
}

namespace OAuthClient {
/// <summary>
/// Permanently deletes Dropbox paths, either one path or every row of an aggregate table. Unless
/// ForceDelete is set, each path must first appear in the DeletedResources table.
/// </summary>
internal class PermanentlyDeleteDropboxFiles : MIRORELOperation {
private IConnection connection;
private bool forceDelete;
public void Exec(MIRORELContext context) {
    string aggregateInput = "ObjectPathAggregate";
    string aggregate = context.GetInput(aggregateInput);
    connection = (IConnection)(context.GetObject("connection"));
    forceDelete = StringUtil2.kd(context.GetInput("ForceDelete"), false);
    // Without an aggregate, only the path input is deleted. With one, each row's path goes through
    // the same check and delete, so each successful delete pushes its own Success item.
    if (StringUtil2.Tk(aggregate)) {
        DeletePath(context.GetInput("path"), forceDelete, context);
        return;
    }
    RowSource rows;
    try {
        rows = connection.Tb().S(EvdeFen.Sql.SqlTable.CreateBuilder(aggregate).Build());
    } catch (Exception ex) {
        throw new TimeParseException(ex);
    }
    if (rows.GetFieldCount() > 0) {
        int pathOrdinal = rows.GetOrdinal("path");
        while (rows.MoveNext()) {
            string path = rows.GetString(pathOrdinal);
            DeletePath(path, forceDelete, context);
        }
    }
}

/// <summary>
/// A non-forced delete queries DeletedResources for the path and doubles any single quote for the
/// SQL literal; for example, O'Brien becomes O''Brien. Each returned row that matches through En
/// sends a delete, and no match raises the not-found error.
/// </summary>
private void DeletePath(string path, bool force, MIRORELContext context) {
    if (!(force)) {
        bool found = false;
        string escapedPath = (path ?? "").Replace("'", "''");
        foreach (MIRORELItem item in PipelineHelpers.q("SELECT Path FROM DeletedResources WHERE Path='" + escapedPath + "'", connection)) {
            if (StringUtil2.En(item.GetAttr("path"), path, true)) {
                found = true;
                SendDelete(path, context);
            }
        }
        if (!(found)) {
            throw DropboxErrorMessages.CreateException("500", "Path that was requested for permanent deletion was not found.", new object[] {});
        }
    } else {
        SendDelete(path, context);
    }
}

/// <summary>
/// Posts the path to the permanent-delete endpoint and pushes Success=True when the handler's
/// result equals 200.
/// </summary>
private void SendDelete(string path, MIRORELContext context) {
    DropboxRequestHandler handler = new DropboxRequestHandler(context);
    handler.H("{\"path\":" + StringUtil2.Ew(path) + "}", "https://api.dropboxapi.com/2/files/permanently_delete");
    handler.hiv.WriteValue(this);
    ((StreamTransportBase) (handler.hiv)).D(false);
    try {
        handler.j("post");
        if (handler.v.ka() == 200) {
            context.SetOutput("Success", "True");
            context.PushItem();
        }
    } catch (InternalException) {
        throw DropboxErrorMessages.CreateException("500", "Path that was requested for permanent deletion was not found.", new object[] {});
    }
}

public string Info() {
    return null;
}
}
}

namespace OAuthClient {
/// <summary>
/// Deletes Dropbox items, either the path input through the single-delete endpoint or a batch of
/// entries built from ObjectPathsAggregate, and pushes success=true when the handler reports 200.
/// </summary>
internal class DeleteDropboxItems : MIRORELOperation, IItemReceiver {
private string path;
private string pathsAggregate;
private IConnection connection;
private JsonPathWriter json;
public string Info() {
    return null;
}

public void Exec(MIRORELContext context) {
    path = context.GetInput("path");
    pathsAggregate = context.GetInput("ObjectPathsAggregate");
    connection = (IConnection)(context.GetObject("connection"));
    // The writer is created only on the batch route; a #TEMP table gives one entries[i]/path per
    // row, and any other aggregate is inserted under /json/entries as supplied.
    if (!StringUtil2.Tk(pathsAggregate)) {
        json = new JsonPathWriter();
        if (pathsAggregate.EndsWith("#TEMP")) {
            RowSource rows;
            try {
                rows = connection.Tb().S(EvdeFen.Sql.SqlTable.CreateBuilder(pathsAggregate).Build());
            } catch (Exception ex) {
                throw new TimeParseException(ex);
            }
            if (rows.GetFieldCount() > 0) {
                int pathOrdinal = rows.GetOrdinal("path");
                int index = 0;
                while (rows.MoveNext()) {
                    string entryPath = rows.GetString(pathOrdinal);
                    json.AddPath("/json/entries[" + index + "]/path", StringUtil2.Ew(entryPath));
                    index++;
                }
            }
        } else {
            json.AddPath("/json/entries", pathsAggregate);
        }
        SendRequest(json.ToString(), context, "https://api.dropboxapi.com/2/files/delete_batch");
        return;
    }
    // The single-delete body is built directly from the path passed through Ew.
    SendRequest("{\"path\": " + StringUtil2.Ew(path) + "}", context, "https://api.dropboxapi.com/2/files/delete_v2");
}

private void SendRequest(string body, MIRORELContext context, string url) {
    DropboxRequestHandler handler = new DropboxRequestHandler(context);
    handler.H(body, url);
    handler.hiv.WriteValue(this);
    handler.j("post");
    if (handler.v.ka() == 200) {
        context.SetOutput("success", "true");
        context.PushItem();
    }
}

public void SinkContext(MIRORELContext context) {
}

public void SinkItems(ItemList<MIRORELItem> items) {
}
}
}

namespace OAuthClient {
/// <summary>
/// Downloads a Dropbox file, or a folder as zip, by id, revision or path. The content goes to a
/// temp file in DownloadTo, to a supplied stream, or into FileData. The dropbox-api-result header
/// is then parsed to learn the file name, and the temp file takes that name after the path check.
/// </summary>
internal class DownloadDropboxFile : MIRORELOperation, IItemReceiver {
private string fileName;
private bool asZip;
public void Exec(MIRORELContext context) {
    string tempFile = "";
    IConnection connection = (IConnection)(context.GetObject("connection"));
    asZip = StringUtil2.kd(context.GetInput("AsZip"), false);
    string downloadTo = context.GetInput("DownloadTo");
    if (!StringUtil2.Tk(downloadTo)) {
        // DownloadTo gets a trailing separator, unless it already ends with one, so the file name
        // can be appended directly; the temp name adds a zip or tmp extension to that folder.
        downloadTo = StringUtil2.EA(downloadTo.Trim(), PathSeparatorHolder.q(), true) ? downloadTo : downloadTo + PathSeparatorHolder.q();
        tempFile = "EvdeFen" + StringUtil2.q() + (asZip ? ZipExtension : TempExtension);
        tempFile = downloadTo + tempFile;
    }
    BinaryValue fileStream = (BinaryValue)(context.GetObject("stream:FileStream"));
    if (!StringUtil2.Tk(downloadTo)) {
        connection.D(OperationKinds.DiskIoKeyword, context.GetInput("operationname"));
    }
    string id = context.GetInput("Id");
    string revision = context.GetInput("Revision");
    // A revision passes the Ef check against "rev:" as it is or gets that prefix added, so both
    // forms reach the API argument.
    if (!StringUtil2.Tk(revision)) {
        revision = StringUtil2.Ef(revision, "rev:", true) ? revision : "rev:" + revision;
    }
    string path = context.GetInput("Path");
    string apiArg = BuildApiArg(id, revision, path);
    // Zip mode uses the download_zip endpoint; otherwise the plain download endpoint.
    string url = "https://content.dropboxapi.com/2/files/download" + (asZip ? "_zip" : "");
    DropboxRequestHandler handler = new DropboxRequestHandler(context);
    handler.hiv.WriteValue(this);
    ((StreamTransportBase) (handler.hiv)).D(false);
    handler.PrepareRequest(url);
    handler.Q.SetHeader("Dropbox-API-Arg", apiArg);
    // The content goes to the temp file when DownloadTo was given, otherwise to the FileStream
    // object when present; with neither, the bytes are left to the adapter for the FileData
    // output.
    if (!StringUtil2.Tk(tempFile)) {
        handler.Q.SetFallbackBody((BinaryValue)(FileLoader.F(context, tempFile, 2)));
    } else if (fileStream != null) {
        handler.Q.SetFallbackBody(fileStream);
    }
    handler.nQy(apiArg);
    ReceiverAdapter adapter = new ReceiverAdapter();
    handler.v.B(adapter);
    string metadata;
    byte[] fileData;
    try {
        handler.v.k();
    } catch (Exception ex) {
        if (StringUtil2.cT(tempFile)) {
            StringUtil2.ch(tempFile);
        }
        if (StringUtil2.En(handler.v.kj(), "text/plain", true)) {
            throw new MIRORELException("", "[" + handler.v.ka() + "] " + adapter.H());
        }
        throw new MIRORELException("", StringUtil2.wZ(ex));
    } finally {
        if (handler.Q.GetFallbackBody() != null) {
            try {
                handler.Q.GetFallbackBody().nyK();
            } catch (Exception) {
            }
        }
    }
    // The metadata must be parsed before the path check, because SinkContext sets fileName during
    // ParseMetadata.
    metadata = (string)(handler.v.i().k("dropbox-api-result"));
    ParseMetadata(context, connection, metadata);
    if (!StringUtil2.Tk(downloadTo)) {
        // The returned name must resolve strictly inside DownloadTo. Example: a name of "../x"
        // leaves the folder, so the download is refused with an error naming it.
        if (!IsInsideFolder(downloadTo, downloadTo + fileName)) {
            if (StringUtil2.cT(tempFile)) {
                StringUtil2.ch(tempFile);
            }
            throw DropboxErrorMessages.CreateException("", "The file name returned for the download is not valid: {0}", new object[] {fileName});
        }
        if (StringUtil2.cT(downloadTo + fileName)) {
            StringUtil2.ch(downloadTo + fileName);
        }
        PathSeparatorHolder localFile = new PathSeparatorHolder(tempFile);
        localFile.q(new PathSeparatorHolder(downloadTo + fileName));
    }
    // FileData is output only when the adapter holds a non-empty byte array; Success=true is
    // pushed in every case that reaches here.
    fileData = adapter.g();
    if (fileData != null && fileData.Length != 0) {
        context.SetOutput("FileData", StringUtil2.EL(fileData));
    }
    context.SetOutput("Success", "true");
    context.PushItem();
}

/// <summary>
/// Resolves both paths with GetFullPath and requires the file path to be strictly longer and to
/// start with the folder path under ordinal, case-sensitive comparison. Example: folder /d/out/
/// with file /d/out/a.txt is true, while /d/out/../b.txt resolves to /d/b.txt and is false.
/// </summary>
private static bool IsInsideFolder(string folder, string file) {
    string basePath = System.IO.Path.GetFullPath(folder);
    string fullPath = System.IO.Path.GetFullPath(file);
    return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.Ordinal);
}

/// <summary>
/// Picks one path value in the order revision, id, path. Revision and id are written with node kind
/// F. A plain path is escaped, wrapped in quotes and written with kind iah. With none of them, an
/// error is thrown.
/// </summary>
private string BuildApiArg(string id, string revision, string path) {
    JsonPathWriter writer = new JsonPathWriter();
    writer.SetKeepEmpty(false);
    if (!StringUtil2.Tk(revision)) {
        writer.AddPathWithType("/json/path", revision, JsonNodeKind<EmptyMarker>.F);
    } else if (!StringUtil2.Tk(id)) {
        writer.AddPathWithType("/json/path", id, JsonNodeKind<EmptyMarker>.F);
    } else if (!StringUtil2.Tk(path)) {
        path = "\"" + JsonStringEscaper.EscapeJson(path) + "\"";
        writer.AddPathWithType("/json/path", path, JsonNodeKind<EmptyMarker>.iah);
    } else {
        throw DropboxErrorMessages.CreateException("", "You must specify either the Id, Revision, or Path of the document to download in order to use this procedure.", new object[] {});
    }
    return writer.ToString();
}

/// <summary>
/// Maps each DownloadFile procedure parameter that has an other:internalname entry from
/// root/internalname to the parameter name. Example: internalname "name" in zip mode maps
/// /json/metadata/name. The metadata is then parsed at that root with this object as sink.
/// </summary>
private void ParseMetadata(MIRORELContext context, IConnection connection, string metadata) {
    ProcedureParameterList parameters = connection.q("", "", "DownloadFile");
    string root = asZip ? "/json/metadata" : "/json";
    HeaderCollection nameMap = new HeaderCollection();
    for (int index = 0; index < parameters.D(); index++) {
        string internalName = parameters.GetExtraInfoByIndex(index, "other:internalname");
        if (!StringUtil2.Tk(internalName)) {
            string parameterName = parameters.GetParameterNameAt(index);
            nameMap.t(root + "/" + internalName, parameterName);
        }
    }
    JsonItemParser parser = new JsonItemParser(context);
    parser.SetNameMap(nameMap);
    parser.SetUseVectorItems(true);
    parser.SetRepeatOrder(false);
    parser.SetItemSink(this);
    parser.ParseAtPath(metadata, root);
}

public string Info() {
    return null;
}

/// <summary>
/// fileName is the name attribute, plus ".zip" in zip mode. Example: "reports" becomes
/// "reports.zip".
/// </summary>
public void SinkContext(MIRORELContext context) {
    fileName = context.GetOutputItem().GetAttr("name") + (asZip ? ".zip" : "");
}

public void SinkItems(ItemList<MIRORELItem> items) {
}

/// <summary>
/// Extension of the temp file in a normal download; a zip download uses ZipExtension below.
/// </summary>
private static string TempExtension = ".tmp";

private static string ZipExtension = ".zip";
}
}

namespace OAuthClient {
/// <summary>
/// Text matcher for Dropbox error messages under Messages.AlternateCulture. Every registered
/// translation in the constructor is an empty string. The constructor is private, so Instance is
/// the only object of this type created here.
/// </summary>
internal class DropboxErrorMessages : ITextMatcher {
private VariableDictionary<string, string> translations;
private DropboxErrorMessages() {
    translations = new VariableDictionary<string, string>();
    translations.S("Column {0} is required", "");
    translations.S("Operator {0} not supported", "");
    translations.S("The query field is not specified. When selecting files/folders without an Id, a query or a name to search by is required.", "");
    translations.S("When specifying the {0} you should also specify a search term.", "");
}

/// <summary>
/// Returns the text unchanged unless culture equals AlternateCulture and the lookup result passes
/// the Tk test; culture must not be null.
/// </summary>
public string MatchText(string culture, string text) {
    string result = text;
    if (culture.Equals(Messages.AlternateCulture)) {
        string translated = translations.N(text);
        if (!StringUtil2.Tk(translated)) {
            result = translated;
        }
    }
    return result;
}

public static MIRORELException CreateException(string source, string message, params object[] args) {
    return Messages.CreateException(Instance, source, message, args);
}

public static DropboxErrorMessages Instance = new DropboxErrorMessages();
}
}

namespace OAuthClient {
/// <summary>
/// Escapes text for a JSON string literal, producing only printable ASCII output.
/// </summary>
internal class JsonStringEscaper {
public static string EscapeJson(string text) {
    TextBuilder2 builder = new TextBuilder2();
    for (int index = 0; index < text.Length; index++) {
        char ch = text[index];
        if (ch == '"' || ch == '\\') {
            builder.nwd('\\').nwd(ch);
        } else if (ch >= ' ' && ch <= '~') {
            builder.nwd(ch);
        } else {
            builder.nwd("\\u");
            builder.nwd(string.Format("{0:x4}", (int)ch));
        }
    }
    return builder.ToString();
}

private static object syncRoot = new object();
}
}
