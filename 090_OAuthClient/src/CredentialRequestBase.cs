/*
 * Base class for AWS temporary-credential requests; subclasses implement ExecuteRequest. Prepare
 * must run first. It builds Request with retry error paths, content types and sensitive response
 * attributes, resolves the region, points the URL at the STS endpoint and adds an x-amz-date
 * header using the stored Timestamp. SendQuery then sends a body and parameters through
 * HttpRequestProcessor. When asked, it fills AccessKeyId, SecretAccessKey, SessionToken and
 * Expiration from the response. rootName, set by SetRootName, decides whether that response is
 * read as JSON or as XML.
 */
using System;
namespace OAuthClient {
#pragma warning disable format
using MelmeTro;
#pragma warning restore format

internal abstract class CredentialRequestBase {
    string rootName;

    protected internal string AccessKeyId;

    protected internal string SecretAccessKey;

    protected internal string SessionToken;

    protected internal string Expiration;

    protected internal HttpRequestSettings Request;

    protected internal string PayloadHash;

    protected internal DateParser Timestamp;

    public abstract void ExecuteRequest(IConnection connection, MIRORELItem item);

    public void Prepare(IConnection connection, MIRORELItem item) {
        MIRORELItem retryItem = ItemFactory.CreateEmptyItem();
        StringUtil2.EB(retryItem, AmazonErrorPaths.ErrorMessagePaths, AmazonErrorPaths.ErrorCodePaths);
        Request = new HttpRequestSettings(item, connection.GetLogger());
        Request.SetAccept("application/xml");
        Request.SetContentType("application/x-www-form-urlencoded; charset=utf-8");
        Request.ConfigureRetry(retryItem);
        ConfigureParameters(Request);
        // PayloadHash receives the region from GetRegion and is then passed as the region argument
        // to GetStsEndpoint.
        PayloadHash = StringUtil2.kq(GetRegion(item), "");
        Request.SetUrl(GetStsEndpoint(item, PayloadHash));
        Timestamp = DateParser.D();
        Request.SetHeader("x-amz-date", Timestamp.nQp("yyyyMMdd'T'HHmmssZ"));
    }

    public void ConfigureParameters(HttpRequestSettings settings) {
        settings.SetEncodeSensitivePostData(true);
        settings.SetEncodeSensitiveAttributes(true);
        settings.GetSensitiveResponseAttributes()
        .Add("AccessKeyId");
        settings.GetSensitiveResponseAttributes()
        .Add("SecretAccessKey");
        settings.GetSensitiveResponseAttributes()
        .Add("SessionToken");
    }

    /// <summary>
    /// parameters is a flat list of names and values: even indexes hold names and the next index
    /// holds their values. A pair is sent only when its value passes the check. The processor is
    /// released in finally even if sending or parsing throws.
    /// </summary>
    public string SendQuery(HttpRequestSettings settings, string method, string body, ItemList<string> parameters, bool parseCredentials) {
        HttpRequestProcessor processor = null;
        try {
            processor = new HttpRequestProcessor(settings);
            if (!StringUtil2.Tk(body)) {
                processor.P(body);
            }

            if (parameters != null) {
                for (int index = 0; index < parameters.yC(); index = index + 2) {
                    string name = parameters.bf(index);
                    string value = parameters.bf(index + 1);
                    if (!StringUtil2.Tk(value)) {
                        processor.D(name, value);
                    }
                }
            }

            string response = new EventAdapter().c(processor, StringUtil2.kq(method, "POST"));
            if (parseCredentials) {
                ParseCredentials(response);
            }

            return response;
        } finally {
            if (processor != null) {
                processor.Y();
            }
        }
    }

    /// <summary>
    /// One branch reads JSON under "/json/": if both Code and Message are present it throws with
    /// them, and SessionToken falls back to the "Token" field. The other branch reads XML; for
    /// rootName "AssumeRole" the key path is
    /// "/AssumeRoleResponse/AssumeRoleResult/Credentials/AccessKeyId". Every field except the JSON
    /// session token throws when missing.
    /// </summary>
    void ParseCredentials(string response) {
        if (StringUtil2.Tk(rootName)) {
            var json = new FormattedFileParser();
            json.u(true);
            json.E(response);
            json.x();
            string root = "/json/";
            if (json.OT(root + "Code") && json.OT(root + "Message")) {
                string code = ReadValue(json, root + "Code", null);
                string message = ReadValue(json, root + "Message", null);
                throw LocalizedMessages.CreateException(code, message, System.Array.Empty<object>());
            }

            AccessKeyId = ReadValue(json, root + "AccessKeyId", "Unable to retrieve the AccessKeyID.");
            SecretAccessKey = ReadValue(json, root + "SecretAccessKey", "Unable to retrieve the SecretAccessKey.");
            Expiration = ReadValue(json, root + "Expiration", "Unable to retrieve the Expiration time.");
            SessionToken = StringUtil2.kq(ReadValue(json, root + "SessionToken", null), ReadValue(json, root + "Token", null));
            if (StringUtil2.Tk(SessionToken)) {
                throw new MelmeTro.MIRORELException("", "Unable to retrieve the SessionToken.");
            }
        } else {
            var xml = new StreamClient();
            xml.SetBlocking(true);
            xml.Append(response);
            string root = "/" + rootName + "Response/" + rootName + "Result/Credentials/";
            AccessKeyId = ReadValue(xml, root + "AccessKeyId", "Unable to retrieve the AccessKeyID.");
            SecretAccessKey = ReadValue(xml, root + "SecretAccessKey", "Unable to retrieve the SecretAccessKey.");
            SessionToken = ReadValue(xml, root + "SessionToken", "Unable to retrieve the SessionToken.");
            Expiration = ReadValue(xml, root + "Expiration", "Unable to retrieve the Expiration time.");
        }
    }

    /// <summary>
    /// Returns the value at path from either parser type. When path is absent, it throws with
    /// errorMessage if that message passes the check, and otherwise returns an empty string.
    /// Callers pass null for optional fields.
    /// </summary>
    static string ReadValue(object document, string path, string errorMessage) {
        if (document is StreamClient) {
            var xml = (StreamClient)document;
            if (xml.Contains(path)) {
                xml.SetTitle(path);
                return StringUtil2.LV(xml.GetHint(), true);
            }
        } else if (document is FormattedFileParser) {
            var json = (FormattedFileParser)document;
            if (json.OT(path)) {
                json.OU(path);
                return StringUtil2.LV(json.dp(), true);
            }
        }

        if (!StringUtil2.Tk(errorMessage)) {
            throw new MelmeTro.MIRORELException("", errorMessage);
        }

        return "";
    }

    /// <summary>
    /// Reads the Region attribute. When the ToRegionAlias result for it passes the check, the value
    /// is treated as an alias and resolved to a code, for example "Oregon" gives "us-west-2".
    /// ResolveRegion throws for names outside RegionDomains.
    /// </summary>
    public static string GetRegion(MIRORELItem item) {
        string region = item.GetAttr("Region");
        if (StringUtil2.Tk(AwsSigner.ToRegionAlias(region))) {
            region = AwsSigner.ResolveRegion(region);
        }

        return region;
    }

    public static string GetStsEndpoint(MIRORELItem item, string region) { return StringUtil2.kq(item.GetAttr("STSEndpointOverride"), "https://sts." + AwsSigner.BuildEndpointHost(region) + "/"); }

    public static string GetRoleSessionName(MIRORELItem item) { return StringUtil2.kq(item.GetAttr("_role_session_name"), "EvdeFen_" + StringUtil2.q()); }

    public void SetRootName(string name) { rootName = name; }

    public string GetAccessKeyId() { return AccessKeyId; }

    public string GetSecretAccessKey() { return SecretAccessKey; }

    public string GetSessionToken() { return SessionToken; }

    public string GetExpiration() { return Expiration; }
}
}
