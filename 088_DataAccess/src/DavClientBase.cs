using System.Collections;
using System.Text;

namespace DataAccess
{
	// 090's CloudFileClient (the Box client): the members WebDavFileSystem calls, sent over ComponentBase's eX. Ids carry
	// the type prefix "f:" (file) or "d:" (folder), "d:0" the root, as the twin's.
	internal class DavClientBase : ComponentBase
	{
		private readonly ArrayList resources = new ArrayList();
		private string paginationMarker = "";

		public DavClientBase(object owner, object config) : base(owner, config) { }

		// 090's CloudFileClient.GetResources: the entries of the last listing or fetch
		public ArrayList E() { return resources; }

		// 090's CloudFileClient.GetPaginationMarker: the offset of the listing's next page, empty after the last one
		public string w() { return paginationMarker; }

		// 090's CloudFileClient.ListItems: one page of the folder's items, from the marker on
		public void D(string folderId)
		{
			if (string.IsNullOrEmpty(folderId)) folderId = "d:0";
			string url = ResourceUrl("/items", folderId) + "?fields=id,type,name,size,etag&limit=1000";
			if (paginationMarker.Length > 0) url += "&offset=" + paginationMarker;
			using var json = Send(url, 1, null, "");
			var root = json.RootElement;
			resources.Clear();
			foreach (var item in root.GetProperty("entries").EnumerateArray()) resources.Add(PropertyEntry.Parse(item));
			paginationMarker = "";
			if (root.TryGetProperty("offset", out var offset) && root.TryGetProperty("limit", out var limit) && root.TryGetProperty("total_count", out var total))
			{
				int next = offset.GetInt32() + limit.GetInt32();
				if (next > 0 && next < total.GetInt32()) paginationMarker = next.ToString();
			}
		}

		// 090's CloudFileClient.FetchResource: the item's metadata into entry
		public void D(string resourceId, PropertyEntry entry)
		{
			using var json = Send(ResourceUrl("", resourceId), 1, null, "");
			entry.CopyFrom(PropertyEntry.Parse(json.RootElement));
		}

		// 090's CloudFileClient.DeleteResource (folders with their contents)
		public new void k(string resourceId)
		{
			string url = ResourceUrl("", resourceId);
			if (resourceId.StartsWith("d:")) url += "?recursive=true";
			Send(url, 6, null, "")?.Dispose();
		}

		// 090's CloudFileClient.Download: the file's content into the response stream (vd)
		public void T(string fileId)
		{
			if (!fileId.StartsWith("f:")) throw new EdiException(607, "The specified resource is a folder and cannot be downloaded.");
			url = ResourceUrl("/content", fileId);
			eX(1);
		}

		// 090's CloudFileClient.CreateFile: uploads the request stream (vP) as a new file of the folder, returns its id
		public string b(string fileName, string parentId)
		{
			Required(fileName, "FileName");
			string boundary = "----" + System.Guid.NewGuid().ToString("N");
			var body = new System.IO.MemoryStream();
			void Write(string text) { byte[] bytes = Encoding.UTF8.GetBytes(text); body.Write(bytes, 0, bytes.Length); }
			Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"attributes\"\r\n\r\n");
			Write(System.Text.Json.JsonSerializer.Serialize(new { name = fileName, parent = new { id = StripPrefix(parentId) } }));
			Write("\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
			byte[] content = RequestStreamBytes();
			body.Write(content, 0, content.Length);
			Write("\r\n--" + boundary + "--\r\n");
			using var json = Send("https://upload.box.com/api/2.0/files/content", 2, body.ToArray(), "multipart/form-data; boundary=" + boundary);
			return PropertyEntry.Parse(json.RootElement.GetProperty("entries")[0]).J();
		}

		// 090's CloudFileClient.CreateFolder: a new folder of the parent, returns its id
		public string C(string folderName, string parentId)
		{
			Required(folderName, "FolderName");
			byte[] body = System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(new { name = folderName, parent = new { id = StripPrefix(parentId) } });
			using var json = Send("https://api.box.com/2.0/folders", 2, body, "application/json");
			return PropertyEntry.Parse(json.RootElement).J();
		}

		// 090's CloudFileClient.CopyFile: copies the item into the parent under the new name, returns the copy's id
		public string Y(string resourceId, string parentId, string newName)
		{
			byte[] body = System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(new { name = newName, parent = new { id = StripPrefix(parentId) } });
			using var json = Send(ResourceUrl("/copy", resourceId), 2, body, "application/json");
			return PropertyEntry.Parse(json.RootElement).J();
		}

		// 090's CloudFileClient.RefreshResource: sends the name of the item's entry in E() as its metadata update
		public new void J(string resourceId)
		{
			PropertyEntry entry = null;
			foreach (PropertyEntry candidate in resources) if (candidate.J() == (string.IsNullOrEmpty(resourceId) ? "d:0" : resourceId)) entry = candidate;
			if (entry == null) throw new EdiException(604, "Could not find an item in the Resources collection property with the specified resource Id.");
			byte[] body = System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(new { name = entry.z() });
			Send(ResourceUrl("", entry.J()), 5, body, "application/json")?.Dispose();
		}

		// TransferClient.SplitPath (src/TransferClient.cs, out of the build) for WebDavFileSystem's calls: its body (uY, the text from an index, as Substring);
		// drop this nested class once TransferClient.cs builds
		protected internal static class TransferClient
		{
			public static void SplitPath(string path, ByteBuffer2 head, ByteBuffer2 tail, bool fromStart)
			{
				head.M(path);
				if (fromStart && head.uq("/")) head.S(1);
				int slash = fromStart ? head.uC("/") : head.uT("/");
				if (slash > -1)
				{
					if (slash < head.k() - 1) tail.M(head.f().Substring(slash + 1));
					head.h(0, slash);
					return;
				}
				if (!fromStart)
				{
					tail.M(head.f());
					head.M("");
				}
			}
		}

		// 090's CloudFileClient.BuildResourceUrl
		private static string ResourceUrl(string suffix, string resourceId)
		{
			if (resourceId == null || resourceId.Length < 3 || !(resourceId.StartsWith("f:") || resourceId.StartsWith("d:")))
				throw new EdiException(604, "Invalid resource Id; missing resource type prefix (\"f:\" or \"d:\").");
			return (resourceId.StartsWith("f:") ? "https://api.box.com/2.0/files/" : "https://api.box.com/2.0/folders/") + resourceId.Substring(2) + suffix;
		}

		// 090's CloudFileClient.StripIdPrefix: an empty parent is the root
		private static string StripPrefix(string id) { return string.IsNullOrEmpty(id) ? "0" : id.Length > 2 && id[1] == ':' ? id.Substring(2) : id; }

		// 090's CloudFileClient.ExecuteRequest: the request over eX, the JSON of the answer (null for none)
		private System.Text.Json.JsonDocument Send(string requestUrl, int action, byte[] body, string type)
		{
			url = requestUrl;
			ces = body;
			contentType = type;
			try { eX(action); }
			finally { ces = null; contentType = ""; }
			return responseBody.Length > 0 ? System.Text.Json.JsonDocument.Parse(responseBody) : null;
		}
	}

	// 090's CloudResource: an item of the store, its id with the type prefix
	internal sealed class PropertyEntry
	{
		private string id = "", name = "";

		// 090's CloudResource.GetId / GetName / SetName
		public string J() { return id; }

		public string z() { return name; }

		public void b(string value) { name = value ?? ""; }

		// 090's CloudResource.CopyFrom
		public void CopyFrom(PropertyEntry other) { id = other.id; name = other.name; }

		// 090's CloudFileClient.ParseResource: an item of the JSON answer
		internal static PropertyEntry Parse(System.Text.Json.JsonElement item)
		{
			var entry = new PropertyEntry();
			string type = item.TryGetProperty("type", out var t) ? t.GetString() : "";
			entry.id = (type == "file" ? "f:" : "d:") + item.GetProperty("id").GetString();
			entry.name = item.TryGetProperty("name", out var n) ? n.GetString() ?? "" : "";
			return entry;
		}
	}
}
