namespace ODataProvider {
    // 088's ICodecOptions (ProxyRequestBuilder's options, cast there to the HttpDownloader's IHttpContext): the options
    // BufferedCodecAdapter hands to HttpSession, so a SessionSettings, HttpSession's listener; it adds no member
    internal interface CodecOptions : SessionSettings {
    }
}
