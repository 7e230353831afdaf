/*
 * Turns a failed request's exception, message and HTTP status into one error text. It throws a
 * FilterRule carrying the status code as a string when that text matches known connection-failure
 * patterns or caller-supplied fatal texts. ThrowIfFatal first calls ResolveErrorMessage to pick
 * the base text, then GetHostName to add an "Unable to connect to" prefix. It returns normally
 * when nothing matches.
 */
namespace ODataProvider {
internal class ConnectionErrors {
    // Analyze the exception and create an error 
    // message
    public static string ResolveErrorMessage(System.Exception exception, string message, string statusMessage, int statusCode) {
        string result = message;
        // The caller's message wins; the exception is only consulted when StringUtil.Nm holds for
        // that message.
        if (exception != null && StringUtil.Nm(result)) {
            // For code 301 the HTTP status decides the text: status 404 yields statusMessage,
            // while status 200 yields StringUtil.CJ(exception).
            if (exception is ErrorCodeException && ((ErrorCodeException) exception).K() == 301) {
                if (statusCode < 200 || statusCode > 299) {
                    // anything but an OK or like http status is set as an error
                    result = statusMessage;
                }
                else {
                    result = StringUtil.CJ(exception);
                }
            }
            else {
                result = StringUtil.CJ(exception);
            }
        }
        return result;
    }

    // Return the host and port from the rest endpoint 
    // if present
    // Note: Don't return the path. The server host should 
    // be enough for the message prefix.
    public static string GetHostName(string url) {
        if (StringUtil.Nm(url)) {
            return null;
        }
        try {
            HostEndpoint endpoint = new HostEndpoint(url);
            string host = endpoint.v();
            // R() returning -1 means no port, so the result is the bare host; port 8080 gives
            // "host:8080".
            if (endpoint.R() != -1) {
                // set the port number if given
                host = host + ":" + endpoint.R();
            }
            return host;
        }
        catch (System.Exception) {
            // Any failure to parse the url yields null, which ThrowIfFatal treats as no host and
            // so adds no prefix.
            return null;
        }
    }

    // check for the error type and throw an error
    // for connection failures.
    public static void ThrowIfFatal(System.Exception exception, string message, string url, int statusCode, 
        string statusMessage, bool checkConnection, string[] fatalTexts) {
            string resolved = ResolveErrorMessage(exception, message, statusMessage, statusCode);
            // Falls back to statusMessage when StringUtil.Nm holds for the resolved text.
            string fullMessage = !StringUtil.Nm(resolved) ? resolved : statusMessage;
            string host = GetHostName(url);
            // The Contains test keeps the host from being named twice when the server text already
            // mentions it.
            if (!StringUtil.Nm(host) && !fullMessage.Contains(host)) {
                fullMessage = "Unable to connect to " + host + ". " + fullMessage;
            }
            if (checkConnection) {
                // search in the message for known connection failure text
                if (resolved.Contains("Action impossible while not connected.")) {
                    throw new FilterRule(statusCode + "", fullMessage);
                }
                else if (resolved.StartsWith("Timeout")) {
                    throw new FilterRule(statusCode + "", fullMessage);
                }
                else if (resolved.StartsWith("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond")) {
                    throw new FilterRule(statusCode + "", fullMessage);
                }
                else if (resolved.Contains("Connection failed: An existing connection was forcibly closed") || fullMessage.StartsWith("Connection failed: Connection reset by peer")) {
                    throw new FilterRule(statusCode + "", fullMessage);
                }
                else if (fullMessage.Contains("Remote host disconnected during SSL negotiation")) {
                    throw new FilterRule(statusCode + "", fullMessage);
                }
                else if (fullMessage.StartsWith("Connection Closed") || fullMessage.StartsWith("Connection closed")) {
                    throw new FilterRule(statusCode + "", fullMessage);
                }
                else if (fullMessage.Contains("An established connection was aborted by the software in your host machine")) {
                    throw new FilterRule(statusCode + "", fullMessage);
                }
                else if (statusCode == 504) {
                    // The 504 branch builds its own text without the host prefix, appending
                    // resolved only when present.
                    SqlStringBuilder builder = new SqlStringBuilder();
                    builder.OGI("HTTP protocol error. 504 GATEWAY_TIMEOUT. ");
                    if (!StringUtil.Nm(resolved)) {
                        builder.OGI(resolved);
                    }
                    throw new FilterRule(statusCode + "", builder.ToString());
                }
                else if (exception != null && exception is ErrorCodeException) {
                    ErrorCodeException codeException = (ErrorCodeException) exception;
                    // The error codes are known to be connection level
                    // problems, not http protocol level problems.
                    if (codeException.K() == 276 || codeException.K() == 163 || codeException.K() == 164 || codeException.K() == 165 || codeException.K() == 10035 || codeException.K() == 10052 || codeException.K() == 10054 || codeException.K() == 10060 || codeException.K() == 32000) {
                        string text = resolved;
                        // The text comes from resolved first, then statusMessage (skipped when
                        // StringUtil.TL matches it against "OK"), then StringUtil.CJ(exception),
                        // and finally gets the host prefix.
                        if (StringUtil.Nm(text) && !StringUtil.TL(statusMessage, "OK")) {
                            text = statusMessage;
                        }
                        if (StringUtil.Nm(text)) {
                            text = StringUtil.CJ(exception);
                        }
                        if (!StringUtil.Nm(host)) {
                            text = "Unable to connect to " + host + ". " + text;
                        }
                        throw new FilterRule(statusCode + "", text);
                    }
                }
            }
            // Fatal texts are checked even when checkConnection is false, matched against
            // resolved, and the first hit throws with fullMessage.
            if (fatalTexts != null) {
                foreach (string text in fatalTexts) {
                    if (resolved.Contains(text)) {
                        throw new FilterRule(statusCode + "", fullMessage);
                    }
                }
            }
        }
}
}
