namespace ODataProvider {
internal class ResponseReader {
    // The paths to the error code in the response
    protected internal ItemList<string> PrimaryKeys;
    // The paths to the error message in the response
    protected internal ItemList<string> SecondaryKeys;
    // The error rules to match against the response
    protected internal ItemList<FilterRule> ErrorRules;
    // The handler for the xml response
    private ComponentWrapper xmlReader;
    // The handler for the json response
    private JsonReader jsonReader;
    // The http status code of the response.
    private int statusCode;
    // The last error code found in the response
    private string errorCode;
    private bool joinAllValues;
    // A member for the error message
    private SqlStringBuilder message = new SqlStringBuilder();
    // A list of retrieved error messages to filter repetitions
    internal ItemList<string> SeenTexts = new ItemList<string>();
    // The charset of the response
    private string charset = "utf-8";
    public ResponseReader(string contentType, RequestConfig config) {
        if (!StringUtil.Nm(contentType)) {
            string[] parts = StringUtil.TO(contentType, true, ";");
            string found = null;
            // return the last charset specified in the 
            // server header
            for (int i = 0; i < parts.Length; i++) {
                if (parts[i].StartsWith("charset")) {
                    string[] pair = StringUtil.TO(parts[i], true, "=");
                    if (pair.Length == 2) {
                        found = pair[1];
                    }
                }
            }
            if (!StringUtil.Nm(found)) {
                charset = found;
            }
            contentType = StringUtil.NU(contentType);
            if (contentType.IndexOf("json") > -1) {
                // Consuming a json response
                jsonReader = new JsonReader();
                jsonReader.X(true);
                jsonReader.N("CacheContent=False");
                jsonReader.N("Charset=" + charset);
            }
            else if (contentType.IndexOf("xml") > -1) {
                // Consuming an xml response
                xmlReader = new ComponentWrapper();
                xmlReader.SetBlocking(true);
                xmlReader.FindValue("CacheContent=False");
                xmlReader.FindValue("Charset=" + charset);
            }
        }
        // Load config data
        LoadConfig(config);
    }

    // retrieve the error message
    public string GetOutput() {
        return message.ToString();
    }

    // Parses the response bytes and returns the matched error rule,
    // or null if none matched
    public FilterRule ParseBytes(byte[] buffer, int offset, int count) {
        try {
            string text = StringUtil.TN(buffer, offset, count, charset);
            if (jsonReader != null) {
                jsonReader.d(text);
            }
            else if (xmlReader != null) {
                xmlReader.SetValue(text);
            }
            // neither a json nor an xml response
            else {
                // do not return a error
                return null;
            }
            return this.ParseResponse();
        }
        catch (System.Exception) {
            // the json/xml response may be unreadable
            // fall through
        }
        return null;
    }

    // Read in a HTTP status code. Return an error if the status code
    // is a known error.
    public FilterRule GetStatusError(int status) {
        FilterRule error = null;
        if (status == 429) {
            error = new FilterRule("429", "HTTP 429: Too many requests");
        }
        else if (status == 502) {
            error = new FilterRule("502", "HTTP 502: Bad Gateway");
        }
        else if (status == 503) {
            error = new FilterRule("503", "HTTP 503: Service Unavailable");
        }
        else if (status == 504) {
            error = new FilterRule("504", "HTTP 504: Gateway Timeout");
        }
        else if (status == 524) {
            error = new FilterRule("524", "HTTP 524: A Timeout Occurred");
        }
        statusCode = status;
        return error;
    }

    // Consume a json or xml response
    private FilterRule ParseResponse() {
        if (jsonReader != null) {
            return this.ParseJsonResponse();
        }
        else if (xmlReader != null) {
            return ParseXmlResponse();
        }
        // no json/xml response
        return null;
    }

    // Consume a json response
    // returns null if no rule matched, otherwise, the error
    private FilterRule ParseJsonResponse() {
        FilterRule match = null;
        for (int i = 0; i < ErrorRules.y(); i++) {
            FilterRule rule = ErrorRules.C(i);
            if (jsonReader.W(rule.A())) {
                jsonReader.S(rule.A());
                string value = StringUtil.Nd(jsonReader.A(), true);
                if (StringUtil.TL(rule.H(), "CONTAINS")) {
                    if (!value.Contains(rule.E())) {
                        continue;
                    }
                    // Accept the rule as the match result if the condition is a
                    // CONTAINS condition and the value contains it.
                    match = rule;
                    break;
                }
                else if (value.Equals(rule.E())) {
                    // Accept the rule as the match result if
                    // the condition is an EQUAL TO condition and the value is
                    // the same
                    match = rule;
                    break;
                }
            }
        }
        for (int i = 0; i < PrimaryKeys.y(); i++) {
            // Searching for the error code in the path
            string path = PrimaryKeys.C(i);
            if (jsonReader.W(path)) {
                jsonReader.S(path);
                string code = jsonReader.d() == 5 ? null : StringUtil.Nd(jsonReader.A(), true);
                if (!StringUtil.Nm(code)) {
                    if (message.W() > 0) {
                        message.nz(0, "[" + code + "] ");
                    }
                    else {
                        message.OGI("[" + code + "] ");
                    }
                    // save the error code to include in the
                    // error on return
                    errorCode = code;
                }
            }
        }
        for (int i = 0; i < this.SecondaryKeys.y(); i++) {
            // Searching for the error message in the path
            string path = this.SecondaryKeys.C(i);
            if (jsonReader.W(path)) {
                jsonReader.S(path);
                string text = StringUtil.Nd(jsonReader.A(), true);
                if (StringUtil.Nm(text)) {
                    text = joinAllValues ? JoinValues(jsonReader) : FindFirstValue(jsonReader);
                }
                // Prevent the same message 
                // from being repeated
                if (!StringUtil.Nm(text) && !SeenTexts.Contains(text)) {
                    // simple attempts to keep to sentence structure with 
                    // period endings.
                    message.OGI(text + (text.EndsWith(".") ? " " : ". "));
                    SeenTexts.Add(text);
                }
            }
        }
        if (match != null) {
            // use the error code if present, otherwise
            // the code of the matched rule
            string code = errorCode;
            if (StringUtil.Nm(code)) {
                code = match.d();
            }
            // Initialize a new error with the error code and the
            // collected message, based on the matched rule.
            FilterRule error = new FilterRule(code, message.ToString());
            error.i(match);
            return error;
        }
        // no match
        return null;
    }

    // return the first non-empty value below the current path
    private static string FindFirstValue(JsonReader reader) {
        string value = null;
        string path = reader.P();
        for (int i = 0; i < reader.N(); i++) {
            reader.S(path + "/[" + (i + 1) + "]");
            if (!StringUtil.Nm(reader.A())) {
                value = reader.A();
            }
            else {
                value = FindFirstValue(reader);
            }
            // return the first match
            if (!StringUtil.Nm(value)) {
                break;
            }
        }
        // restore path for next test
        reader.S(path);
        return value;
    }

    // return all values below the current path joined together
    private static string JoinValues(JsonReader reader) {
        SqlStringBuilder builder = new SqlStringBuilder();
        string path = reader.P();
        for (int count = reader.N(), i = 0; i < count; i++) {
            reader.S(path + "/[" + (i + 1) + "]");
            if (!StringUtil.Nm(reader.A())) {
                builder.OGI(reader.A()).OGI(" ");
            }
            else {
                builder.OGI(JoinValues(reader));
            }
        }
        // restore path for next test
        reader.S(path);
        return builder.ToString();
    }

    // Consume an xml response
    // return null if no rule matched; otherwise, the error
    private FilterRule ParseXmlResponse() {
        FilterRule match = null;
        for (int i = 0; i < ErrorRules.y(); i++) {
            FilterRule rule = ErrorRules.C(i);
            if (xmlReader.TryParseValue(rule.A())) {
                xmlReader.SetEndpoint(rule.A());
                string value = StringUtil.Nd(xmlReader.GetServerName(), true);
                if (StringUtil.TL(rule.H(), "CONTAINS")) {
                    if (!value.Contains(rule.E())) {
                        continue;
                    }
                    match = rule;
                    break;
                }
                else if (value.Equals(rule.E())) {
                    match = rule;
                    break;
                }
            }
        }
        for (int i = 0; i < PrimaryKeys.y(); i++) {
            // Searching for the error code in the path
            string path = PrimaryKeys.C(i);
            // The XML node name may contain an @ attribute
            string node = path;
            string attribute = null;
            // Distinguish the node name from the attribute
            if (path.IndexOf('@') > -1 && path.IndexOf('@') < path.Length - 1) {
                node = path.Substring(0, path.IndexOf('@'));
                attribute = path.Substring(path.IndexOf('@') + 1);
            }
            if (xmlReader.TryParseValue(node)) {
                xmlReader.SetEndpoint(node);
                // attribute was specified, read the attribute
                // value instead of the node value
                string code = "";
                if (attribute != null) {
                    code = StringUtil.rN(xmlReader.ResolveValue(attribute));
                }
                else {
                    code = StringUtil.rN(xmlReader.GetServerName());
                }
                if (!StringUtil.Nm(code)) {
                    if (message.W() > 0) {
                        message.nz(0, "[" + code + "] ");
                    }
                    else {
                        message.OGI("[" + code + "] ");
                    }
                    // save the error code to include in the
                    // error on return
                    errorCode = code;
                }
            }
        }
        for (int i = 0; i < this.SecondaryKeys.y(); i++) {
            // Searching for the error message in the path
            string path = this.SecondaryKeys.C(i);
            if (xmlReader.TryParseValue(path)) {
                // The XML node name may contain an @ attribute
                string node = path;
                string attribute = null;
                if (path.IndexOf('@') > -1 && path.IndexOf('@') < path.Length - 1) {
                    node = path.Substring(0, path.IndexOf('@'));
                    attribute = path.Substring(path.IndexOf('@') + 1);
                }
                if (xmlReader.TryParseValue(node)) {
                    xmlReader.SetEndpoint(node);
                    // attribute was specified, read the attribute
                    // value instead of the node value
                    string text = "";
                    if (attribute != null) {
                        text = StringUtil.rN(xmlReader.ResolveValue(attribute));
                    }
                    else {
                        text = StringUtil.rN(xmlReader.GetServerName());
                    }
                    // Prevent the same message 
                    // from being repeated
                    if (!StringUtil.Nm(text) && !SeenTexts.Contains(text)) {
                        message.OGI(text + (text.EndsWith(".") ? " " : ". "));
                        SeenTexts.Add(text);
                    }
                }
            }
        }
        return match;
    }

    // Load the error paths and rules from the request config.
    private void LoadConfig(RequestConfig config) {
        PrimaryKeys = config.GetErrorCodePaths();
        this.SecondaryKeys = config.GetErrorMessagePaths();
        ErrorRules = config.GetErrorRetryRules();
    }
    // HTTP internal server error status code
    protected internal static readonly string InternalServerErrorCode = "500";
}
} // end of "namespace ODataProvider"
