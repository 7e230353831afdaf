// The pieces of the driver's connection errors that no part holds, as ConnectionErrors uses them:
// FilterRule, the error thrown for a failed connection (the HTTP status code as text and the
// message; a ConnectorException, as ResponseMatcher gives it back, see FilterRule.Retry.cs); HostEndpoint, the host (v) and port (R, -1 when the URL gives none) of a service URL;
// ErrorCodeException.K, the code that GetErrorCode also gives.
using System;

namespace ODataProvider {
    internal partial class FilterRule : ConnectorException {
        public FilterRule(string code, string message) : base(code, message) { }
    }

    internal sealed class HostEndpoint {
        private readonly Uri uri;

        public HostEndpoint(string url) { uri = new Uri(url); }

        public string v() { return uri.Host; }

        public int R() { return uri.IsDefaultPort ? -1 : uri.Port; }
    }

    internal partial class ErrorCodeException {
        public int K() { return GetErrorCode(); }
    }
}
