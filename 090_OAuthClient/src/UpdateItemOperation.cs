/*
 * Renames or moves a Box file or folder. Exec writes the newName and newParentId values into a
 * JSON body, checks ItemType and ItemId, and sends the body to the item's API URL. It parses the
 * reply at /json with this object as the sink, and SinkContext reduces each row to Success, Id and
 * ParentId.
 */
using System;
using MelmeTro;

namespace OAuthClient {
	internal class UpdateItemOperation : MIRORELOperation, IItemReceiver {
		public static string[] ErrorPaths = new string[]{"/json/message", "/json/context_info/errors/*/message"};
		public static string[] StatusPaths = new string[]{"/json/status"};
		private JsonPathWriter jsonWriter = new JsonPathWriter();

		public string Info()
		{
			return null;
		}

		public void Exec(MIRORELContext context)
		{
			MIRORELItem inputItem = context.CreateItem();
			StringUtil2.Ji(context.GetInputItem(), inputItem, false);
			StringUtil2.EB(inputItem, UpdateItemOperation.ErrorPaths, UpdateItemOperation.StatusPaths);
			JsonItemParser parser = new JsonItemParser(context);
			parser.SetItemSink(this);
			string itemType = inputItem.GetAttr("ItemType");
			string itemId = inputItem.GetAttr("ItemId");
			string newName = inputItem.GetAttr("newName");
			string newParentId = inputItem.GetAttr("newParentId");
			if (!StringUtil2.Tk(newName))
				jsonWriter.AddPath("/json/name", StringUtil2.Ew(newName));
			if (!StringUtil2.Tk(newParentId))
				jsonWriter.AddPath("/json/parent/id", StringUtil2.Ew(newParentId));
			if (StringUtil2.Tk(itemType) || !StringUtil2.ET(new string[]{"files", "folders"}, itemType, true))
				throw ErrorMessages.CreateException("500", "ItemType is required and the allowed values are Files and Folders", Array.Empty<object>());
			if (StringUtil2.Tk(itemId))
				throw ErrorMessages.CreateException("500", "Column {0} is required", new object[]{"ItemId"});
			string url = "https://api.box.com/2.0/" + itemType.ToLower() + "/" + itemId;
			HttpRequestSettings qdx = new HttpRequestSettings(inputItem, ProviderUtilities.GetLogger(context));
			qdx.SetAuthorization("Bearer " + inputItem.GetAttr("accesstoken"));
			qdx.SetUrl(url);
			qdx.SetAccept("*/*");
			ReceiverAdapter receiver = new ReceiverAdapter();
			HttpRequestProcessor request = new HttpRequestProcessor(qdx);
			request.B((IOutputStream)receiver);
			request.P(jsonWriter.ToString());
			try
			{
				request.a();
			}
			finally
			{
                request.Y();
            }
			parser.ParseAtPath(receiver.H(), "/json");
		}

		/// <summary>
		/// parent_id and id are read before ClearAttrs wipes the row, then written back as ParentId
		/// and Id next to Success.
		/// </summary>
		public void SinkContext(MIRORELContext context)
		{
			MIRORELItem outputItem = context.GetOutputItem();
			string attr = outputItem.GetAttr("parent_id");
			string attr2 = outputItem.GetAttr("id");
			outputItem.ClearAttrs("*");
			context.SetOutput("Success", "true");
			context.SetOutput("Id", attr2);
			context.SetOutput("ParentId", attr);
			context.PushItem();
		}

		public void SinkItems(ItemList<MIRORELItem> items)
		{
		}
	}
}
