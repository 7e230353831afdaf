/*
 * Creates or updates a Box shared link on a file, folder or web link. Exec picks the endpoint from
 * ItemType and turns the shared-link attributes of the output item into a JSON body through
 * AddSharedLinkValue. It sends that body and hands the reply's /json/shared_link node to a parser,
 * with this object as the sink. SinkContext strips all attributes outside outputFields, and then
 * Exec sets Success and pushes the item. Exec must set itemType and isCollaboratorsAccess before
 * the field loop, because AddSharedLinkValue reads them.
 */
using System;
using MelmeTro;

namespace OAuthClient {
	internal class CreateSharedLinkOperation : MIRORELOperation, IItemReceiver {
		private readonly string filesUrl = "https://api.box.com/2.0/files/";
		private readonly string foldersUrl = "https://api.box.com/2.0/folders/";
		private readonly string webLinksUrl = "https://api.box.com/2.0/web_links/";

		private string[] inputFields = new string[]{
			"access", "password", "unshared_at", "permissions", "can_download", "can_preview"
		};

		private string[] outputFields = new string[]{
			"url", "download_url", "effective_access", "is_password_enabled", "unshared_at", "download_count", "preview_count"
		};

		private string itemType;
		private bool isCollaboratorsAccess;

		/// <summary>
		/// A can_preview path, or a can_download path that is not for a bookmark or collaborators
		/// access, is rewritten under /json/shared_link/permissions with value type r. Every other
		/// path is written as given with type v. For example, /json/shared_link/can_preview becomes
		/// /json/shared_link/permissions/can_preview.
		/// </summary>
		private void AddSharedLinkValue(XPathTreeBuilder builder, string path, string value)
		{
			if (StringUtil2.Tk(value))
				return;
			string permission = null;
			if (path.Contains("can_download") && !StringUtil2.kC(itemType, "bookmark") && !isCollaboratorsAccess) {
				permission = "can_download";
			} else if (path.Contains("can_preview")) {
				permission = "can_preview";
			}
			if(!StringUtil2.Tk(permission))
				builder.AddPath("/json/shared_link/permissions/" + permission, value, JsonValueType.r);
			else
				{ builder.AddPath(path, value, JsonValueType.v); }
		}

		public void Exec(MIRORELContext context)
		{
			MIRORELItem inputItem = context.CreateItem();
			StringUtil2.Ji(context.GetInputItem(), inputItem, false);
			XPathTreeBuilder builder = new XPathTreeBuilder();
			builder.AddPath("/json", "shared_link", JsonValueType.t);
			HttpRequestSettings tp = new HttpRequestSettings(inputItem, ProviderUtilities.GetLogger(context));
			tp.SetAuthorization("Bearer " + inputItem.GetAttr("accesstoken"));
			// The item id and all shared-link fields come from the output item, while AsUserId and
			// ItemType come from the inputs.
			string attr = context.GetOutputItem().GetAttr("ItemId");
			string input = context.GetInput("AsUserId");
			itemType = context.GetInput("ItemType");
			string url;
			if (StringUtil2.kC(itemType, "folder")) {
				url = foldersUrl;
			} else if (StringUtil2.kC(itemType, "bookmark")) {
				url = webLinksUrl;
		    } else {
				url = filesUrl;
		    }
			url += attr;
			tp.SetUrl(url);
			isCollaboratorsAccess = StringUtil2.kC(context.GetOutputItem().GetAttr("access"), "collaborators");
			if (!StringUtil2.Tk(input))
				tp.SetHeader("As-User", input);
			foreach (string text in inputFields) {
				// When access is collaborators, can_download is left out of the body entirely.
				if (!StringUtil2.kC(text, "can_download") || !isCollaboratorsAccess)
					AddSharedLinkValue(builder, "/json/shared_link/" + text, context.GetOutputItem().GetAttr(text));
			}
			tp.SetAcceptEncoding("application/json");
			ReceiverAdapter callback = new ReceiverAdapter();
			HttpRequestProcessor request = new HttpRequestProcessor(tp);
			request.B((IOutputStream)callback);
			request.P(builder.ToString());
			try {
				request.H();
			} finally {
				request.Y();
		    }
			JsonItemParser parser = new JsonItemParser(context);
			parser.SetItemSink(this);
			parser.ParseAtPath(callback.H(), "/json/shared_link");
			context.SetOutput("Success", "True");
			context.PushItem();
		}

		public string Info()
		{
			return null;
		}

		public void SinkItems(ItemList<MIRORELItem> items)
		{
		}

		/// <summary>
		/// Removes every output attribute whose name matches no entry of outputFields, so the
		/// pushed item carries only the link details.
		/// </summary>
		public void SinkContext(MIRORELContext context)
		{
			foreach (string value in context.GetOutputItem().ListAttrs())
			{
				bool flag = false;
				foreach (string text in outputFields)
				{
					if (StringUtil2.kC(value, text))
					{
						flag = true;
						break;
					}
				}
				if (!flag)
					context.GetOutputItem().ClearAttrs(value);
			}
		}
	}
}
