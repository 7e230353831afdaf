// What GoogleStorageStore's MetadataTokenFetcher (CloudStorageStore.cs) asks the GCE metadata server with, like its readable
// twin 088's GoogleStorageConnector and ProviderHelpers.CreateHttpSettings: HashUtil.WA, the HTTP settings of a
// connection that the request reads (its time-out and logger; the metadata server is reached directly, no proxy); MetadataRequest, a request made
// over those settings (the settings are read when it is sent, so a URL set afterwards counts); y, the request sent
// with a method, its body given back as text (a status that is not a success throws the HTTP error with its code).
using System;
using System.Net.Http;

namespace ODataProvider {
    internal partial class MetadataRequest {
        internal readonly RequestConfig Config;

        public MetadataRequest(RequestConfig config) { Config = config; }
    }

    internal static class MetadataRequestSender {
        public static string y(this HttpClient client, MetadataRequest request, string method) {
            RequestConfig config = request.Config;
            if (config.GetTimeout() > 0) {
                client.Timeout = TimeSpan.FromSeconds(config.GetTimeout());
            }
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), config.GetUrl());
            ArgumentList headers = config.BuildHeaders();
            foreach (System.Collections.Generic.KeyValuePair<object, object> header in headers) {
                if (!message.Headers.TryAddWithoutValidation(header.Key.ToString(), header.Value == null ? "" : header.Value.ToString()) && message.Content != null) {
                    message.Content.Headers.TryAddWithoutValidation(header.Key.ToString(), header.Value == null ? "" : header.Value.ToString());
                }
            }
            using (HttpResponseMessage response = client.Send(message)) {
                string text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode) {
                    throw new ProtocolException((int)response.StatusCode, "HTTP protocol error. " + (int)response.StatusCode + " " + response.ReasonPhrase);
                }
                return text;
            }
        }
    }

    internal static partial class HashUtil {
        public static RequestConfig WA(ODataConnection2 connection) {
            RequestConfig settings = new RequestConfig();
            settings.SetLogger(connection.GetLogger());
            settings.SetTimeout(StringUtil.Tk(connection.GetConnectionProperty("Timeout"), settings.GetTimeout()));
            return settings;
        }
    }
}
