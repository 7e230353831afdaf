/*
 * Holds what one recorded exchange expects, filled in from a test file's directive line: line
 * ranges into the shared lines array, behaviour flags, and skip lists. Each range field stays -1
 * while unset. Once set, it is a 1-based line number in lines. Each Has check reports a section as
 * present when either end of its range is set.
 */
namespace DataAccess {

	internal sealed class ExpectedRequest {

		internal string[] lines = null;
		internal string postDataType = "xml";
		internal int requestHeadersStart = -1;
		internal int requestHeadersEnd = -1;
		internal int requestLinesStart = -1;
		internal int requestLinesEnd = -1;
		internal int responseHeadersStart = -1;
		internal int responseHeadersEnd = -1;
		internal int responseLinesStart = -1;
		internal int responseLinesEnd = -1;
		internal string statusCode = "";
		internal string validateUrl = "";
		private string httpMethod = "";
		internal bool ignoreOrder = false;
		internal bool encodeRequest = false;
		internal bool encodeResponse = false;
		internal bool fireDisconnect = false;
		internal bool normalizeNewlines = false;
		internal bool validateRequestHeaders = false;
		internal bool resetConnection = false;
		internal bool interrupted = false;
		internal bool fireTimeout = false;
		internal string responseFilePath = null;
		internal bool caseSensitive = true;
		internal bool incompleteResponse = false;
		/// <summary>
		/// Skip lists start empty, so prefix and membership checks against them match nothing until
		/// a directive replaces them.
		/// </summary>
		internal string[] skipHeaders = new string[0];
		internal string[] skipUrlParameters = new string[0];
		internal string[] skipRequestElements = new string[0];

		/// <summary>
		/// Request headers count only when a range is set and the validaterequestheaders directive
		/// was also given; a range alone is ignored.
		/// </summary>
		internal bool HasRequestHeaders() {
			return (requestHeadersStart > -1 || requestHeadersEnd > -1) && validateRequestHeaders;
		}


		internal bool HasRequestLines() {
			return requestLinesStart > -1 || requestLinesEnd > -1;
		}


		internal bool HasResponseHeaders() {
			return responseHeadersStart > -1 || responseHeadersEnd > -1;
		}


		internal bool HasResponseLines() {
			return responseLinesStart > -1 || responseLinesEnd > -1;
		}


		public string GetHttpMethod() {
			return httpMethod;
		}

		public void SetHttpMethod(string method) {
			httpMethod = method;
		}

	} // ExpectedRequest

} // DataAccess
