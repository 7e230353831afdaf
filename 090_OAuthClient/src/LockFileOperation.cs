/*
 * Locks a Box file by sending a JSON lock object to the file's endpoint. Exec checks FileId and
 * builds the type, optional expires_at and is_download_prevented fields under /json/lock.
 * SendLockRequest also serves UnlockFileOperation, which sends a null lock through it. On success
 * it replaces all output attributes with Success=true.
 */
using System;
using MelmeTro;

namespace OAuthClient {
	internal class LockFileOperation : MIRORELOperation
	{
		public string Info()
		{
			return null;
		}

		public void Exec(MIRORELContext context)
		{
			string fileId = context.GetInput("FileId");
			if (StringUtil2.Tk(fileId))
				throw new MIRORELException("", "FileId is required.");
            string expiresAt = context.GetInput("ExpiresAt");
			bool preventDownload = StringUtil2.kd(context.GetInput("PreventDownload"), false);
			JsonPathWriter writer = new JsonPathWriter();
			writer.AddPathWithType("/json/lock/type", "lock", JsonNodeKind<EmptyMarker>.F);
			if (!StringUtil2.Tk(expiresAt)) {
				// An ExpiresAt value is parsed and rewritten with the pattern
				// yyyy-MM-dd'T'HH:mm:ssZ. Without one, the lock carries no expires_at field.
				string expiresAtText = DateParser.F(expiresAt).zf().nQp("yyyy-MM-dd'T'HH:mm:ssZ");
				writer.AddPathWithType("/json/lock/expires_at", expiresAtText, JsonNodeKind<EmptyMarker>.F);
			}
			writer.AddPathWithType("/json/lock/is_download_prevented", StringUtil2.Tc(preventDownload).ToLower(), JsonNodeKind<EmptyMarker>.m);
            LockFileOperation.SendLockRequest(writer.ToString(), context, fileId);
		}

		/// <summary>
		/// Callers check fileId first, and body must already be complete JSON. The output item is
		/// cleared only after the request returns, so a failing request leaves the output untouched
		/// and the exception propagates after Y runs.
		/// </summary>
		public static void SendLockRequest(string body, MIRORELContext context, string fileId)
		{
			string url = "https://api.box.com/2.0/files/" + fileId;
			HttpRequestSettings tp = new HttpRequestSettings(context.GetInputItem(), ProviderUtilities.GetLogger(context));
			tp.SetAccept("application/json");
			tp.SetAuthorization("Bearer " + context.GetInput("accesstoken"));
			string AsUserId = context.GetInput("AsUserId");
			if (!StringUtil2.Tk(AsUserId))
				tp.SetHeader("As-User", AsUserId);
			tp.SetUrl(url);
			HttpRequestProcessor request = new HttpRequestProcessor(tp);
			try
			{
				request.P(body);
				request.H();
			}
			finally
			{
                request.Y();
            }
			context.GetOutputItem().ClearAttrs("*");
			context.GetOutputItem().SetAttr("Success", "true");
			context.PushItem();
		}
	}
}
