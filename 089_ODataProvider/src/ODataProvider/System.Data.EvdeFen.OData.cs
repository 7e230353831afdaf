namespace ODataProvider {
internal class Translator : IStringResolver {
    // error message for an invalid url in the data URL
    public static readonly string InvalidUrlMessage = "The url must begin with http:// or https://";

    private static Translator instance;

    private KeyValueMap<string, string> messages;

    static Translator() {
        instance = new Translator();
    }
    // init error message localization
    private Translator() {
        messages = new KeyValueMap<string, string>();
        messages.N(InvalidUrlMessage, "");
    }

    // source: the source of the message
    // message: the system message to look for a localized message
    public string ResolveString(string source, string message) {
        string result = message;
        // Search for the localized message. If not found, 
        // return the system message.
        if (source.Equals(ErrorBuilder.T)) {
            string localized = messages.N(message);
            if (!StringUtil.Nm(localized)) {
                result = localized;
            }
        }
        return result;
    }

    // Accessing localized system messages. Returns the localized
    // message for the given error code.
    public static ConnectorException Localize(string source, string message, params object[] args) {
        return ErrorBuilder.N((IStringResolver)instance, source, message, args);
    }
}
} // end of "namespace ODataProvider"
