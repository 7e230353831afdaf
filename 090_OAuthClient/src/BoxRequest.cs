/*
 * Wraps one HTTP call to the Box 2.0 API. The constructor copies the context's input item and
 * passes that copy to EB with the status and error JSON paths. The three setters record the
 * endpoint, method and body, and Send builds the request from them and stores the reply and status
 * code. The setters must run before Send. GetResponseText must run after Send, because receiver is
 * null until Send assigns it. GetStatusCode returns 0 until Send has run.
 */
using MelmeTro;

namespace OAuthClient {
	internal class BoxRequest
	{
		private MIRORELContext context;

		private string body = "";
		private string method = "";
		private int statusCode;
		private MIRORELItem inputItem;
		private ReceiverAdapter receiver;
		private string url = "";
		public static string[] ErrorPaths = new string[]{"/json/message", "/json/context_info/errors/*/message"};

		public static string[] StatusPaths = new string[]{"/json/status"};

		public BoxRequest(MIRORELContext context)
		{
			this.context = context;
			inputItem = context.CreateItem();
			StringUtil2.Ji(this.context.GetInputItem(), inputItem, false);
			StringUtil2.EB(inputItem, BoxRequest.StatusPaths, BoxRequest.ErrorPaths);
		}

		public void Send()
		{
			HttpRequestSettings tp = new HttpRequestSettings(inputItem, ProviderUtilities.GetLogger(context));
			tp.SetAuthorization("Bearer " + inputItem.GetAttr("accesstoken"));
			tp.SetAccept("*/*");
			tp.SetHeader("Expect", "100-Continue");
			tp.SetHeader("Proxy-Connection", "Keep-Alive");
			tp.SetUrl(url);
			var AsUserId = context.GetInput("AsUserId");
			if(!StringUtil2.Tk(AsUserId))
				tp.SetHeader("As-User", AsUserId);
			receiver = new ReceiverAdapter();
			HttpRequestProcessor request = new HttpRequestProcessor(tp);
			request.B((IOutputStream)receiver);
			request.P(body);
			try
			{
				request.V(method);
			}
			finally
			{
                request.Y();
            }
			statusCode = request.ka();
		}

		public string GetResponseText()
		{
			return receiver.H();
		}

		public void SetEndpoint(string requestType)
		{
			url = "https://api.box.com/2.0/" + requestType;
		}

		public void SetMethod(string requestMethod)
		{
			method = requestMethod;
		}

		public void SetBody(string requestBody)
		{
			body = requestBody;
		}

		public int GetStatusCode()
		{
			return statusCode;
		}
	}
}
