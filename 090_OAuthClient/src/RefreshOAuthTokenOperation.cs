/*
 * Exchanges a refresh token for new Box tokens. Exec posts a form body with grant_type
 * refresh_token, the refresh token and the client id and secret to access_token_url. It marks
 * these values and the returned tokens as sensitive on the request settings, then parses the JSON
 * reply at /json with this object as the sink. SinkContext copies access_token, refresh_token and
 * expires_in into the output and pushes one item per parsed row.
 */
using System;
using MelmeTro;

namespace OAuthClient {
	internal class RefreshOAuthTokenOperation : MIRORELOperation, IItemReceiver
	{
		public void Exec(MIRORELContext context)
		{
			string accessTokenUrl = context.GetInput("access_token_url");
			string refreshToken = context.GetInput("refresh_token");
			string clientId = context.GetInput("client_id");
			string clientSecret = context.GetInput("client_secret");
			string BodyString = "grant_type=refresh_token&refresh_token=" + refreshToken + "&client_id=" + clientId + "&client_secret=" + clientSecret;
			HttpRequestSettings tp = new HttpRequestSettings(context.GetInputItem(), ProviderUtilities.GetLogger(context));
			tp.GetSensitiveUrlParams().Add("client_id");
			tp.GetSensitiveUrlParams().Add("client_secret");
			tp.GetSensitiveUrlParams().Add("refresh_token");
			tp.GetSensitiveUrlParams().Add("code");
			tp.SetEncodeSensitivePostData(true);
			// The Contains checks keep access_token and refresh_token from being listed twice when
			// the settings already name them.
			if (!tp.GetSensitiveResponseAttributes().Contains("access_token"))
				tp.GetSensitiveResponseAttributes().Add("access_token");
			if (!tp.GetSensitiveResponseAttributes().Contains("refresh_token"))
				tp.GetSensitiveResponseAttributes().Add("refresh_token");
			tp.SetEncodeSensitiveAttributes(true);
			tp.SetAccept("application/json");
			HttpRequestProcessor callback = new HttpRequestProcessor(tp);
			callback.P(BodyString);
			tp.SetUrl(accessTokenUrl);
			string response = new ReceiverAdapter().c(callback, "POST");
			JsonItemParser parser = new JsonItemParser(context);
			parser.SetItemSink(this);
			parser.ParseAtPath(response, "/json");
		}
		public string Info()
		{
			return null;
		}

		public virtual void SinkItems(ItemList<MIRORELItem> items)
		{
		}

		public virtual void SinkContext(MIRORELContext context)
		{
			MIRORELItem outputItem = context.GetOutputItem();
			context.SetOutput("OAuthAccessToken", outputItem.GetAttr("access_token"));
			context.SetOutput("OAuthRefreshToken", outputItem.GetAttr("refresh_token"));
			string attr = outputItem.GetAttr("expires_in");
			// A missing expires_in becomes an empty ExpiresIn rather than null.
			context.SetOutput("ExpiresIn", (attr == null) ? "" : attr);
			context.PushItem();
		}
	}
}
