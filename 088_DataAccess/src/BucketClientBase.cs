using System.Collections;
using System.Text;

namespace DataAccess
{
	// 090's B2ApiClient (the Backblaze B2 native API v2 client): the members BucketFileSystem calls, sent over ComponentBase's
	// eX; the account is authorized with the application key on the first call
	internal class BucketClientBase : ComponentBase
	{
		// 090's B2ApiClient settings: the application key id and key
		public string ApplicationKeyId = "", ApplicationKey = "";
		private string apiUrl = "", downloadUrl = "", authToken = "", accountId = "";
		private string delimiter = "", namePrefix = "", startFileName = "", nextVersionMarker = "";
		private int lastListKind = -1;
		private readonly ArrayList buckets = new ArrayList(), files = new ArrayList();

		public BucketClientBase(object owner, object config) : base(owner, config) { }

		// 090's B2ApiClient.SetDelimiter / SetNamePrefix / SetStartFileName and its reads (ResetReader: the next file name of
		// the listing, CurrentName: the next version marker), empty after the last page
		public void a(string value) { delimiter = value ?? ""; }

		public void q(string value) { namePrefix = value ?? ""; }

		public void b(string value) { startFileName = value ?? ""; }

		public string b() { return startFileName; }

		public string z() { return nextVersionMarker; }

		// 090's B2ApiClient bucket and file lists
		public ArrayList x() { return buckets; }

		public ArrayList E() { return files; }

		// 090's B2ApiClient.ParentPath: the account's buckets
		public void pp()
		{
			System.Text.Json.JsonElement json = Api("b2_list_buckets", new System.Collections.Generic.Dictionary<string, object> { ["accountId"] = accountId });
			buckets.Clear();
			foreach (System.Text.Json.JsonElement bucket in json.GetProperty("buckets").EnumerateArray())
				buckets.Add(new BucketEntry(bucket.GetProperty("bucketName").GetString(), bucket.GetProperty("bucketId").GetString()));
		}

		// 090's B2ApiClient.ListFileNames / ListFileVersions: one page of the bucket's files (names) or versions
		public void w(string bucketId) { ListFiles(0, Required(bucketId, "BucketId")); }

		public void T(string bucketId) { ListFiles(2, Required(bucketId, "BucketId")); }

		// 090's B2ApiClient.CreateBucket: a private bucket when no type is given; its id
		public string Y(string bucketName, string bucketType)
		{
			var body = new System.Collections.Generic.Dictionary<string, object> { ["accountId"] = Authorized(), ["bucketName"] = Required(bucketName, "BucketName"),
				["bucketType"] = string.IsNullOrEmpty(bucketType) ? "allPrivate" : bucketType };
			return Api("b2_create_bucket", body).GetProperty("bucketId").GetString();
		}

		// 090's B2ApiClient.DeleteBucket
		public new void k(string bucketId)
		{
			Api("b2_delete_bucket", new System.Collections.Generic.Dictionary<string, object> { ["accountId"] = Authorized(), ["bucketId"] = Required(bucketId, "BucketId") });
		}

		// 090's B2ApiClient.CancelLargeFile
		public void i(string fileId) { Api("b2_cancel_large_file", new System.Collections.Generic.Dictionary<string, object> { ["fileId"] = Required(fileId, "MultipartFileId") }); }

		// 090's B2ApiClient.DeleteFileVersion: the version's name is read first (b2_get_file_info)
		public void R(string fileId)
		{
			var id = new System.Collections.Generic.Dictionary<string, object> { ["fileId"] = Required(fileId, "FileId") };
			string fileName = Api("b2_get_file_info", id).GetProperty("fileName").GetString();
			Api("b2_delete_file_version", new System.Collections.Generic.Dictionary<string, object> { ["fileName"] = fileName, ["fileId"] = fileId });
		}

		// 090's B2ApiClient.DeleteFileVersions: every version of exactly that name, in reverse of the listed order
		public void i(string bucketId, string fileName)
		{
			Required(bucketId, "BucketId");
			Required(fileName, "FileName");
			var ids = new System.Collections.Generic.List<string>();
			string nextName = fileName, nextId = null;
			do
			{
				var query = new System.Collections.Generic.Dictionary<string, object> { ["bucketId"] = bucketId, ["prefix"] = fileName, ["startFileName"] = nextName };
				if (nextId != null) query["startFileId"] = nextId;
				System.Text.Json.JsonElement json = Api("b2_list_file_versions", query);
				foreach (System.Text.Json.JsonElement file in json.GetProperty("files").EnumerateArray())
					if (file.GetProperty("fileName").GetString() == fileName) ids.Add(file.GetProperty("fileId").GetString());
				nextName = Text(json, "nextFileName");
				nextId = Text(json, "nextFileId");
			}
			while (!string.IsNullOrEmpty(nextName));
			for (int index = ids.Count - 1; index >= 0; index--)
				Api("b2_delete_file_version", new System.Collections.Generic.Dictionary<string, object> { ["fileName"] = fileName, ["fileId"] = ids[index] });
		}

		// 090's B2ApiClient.DownloadFileByName: the file's content into the response stream (vd)
		public void U(string bucketName, string fileName)
		{
			Authorized();
			Request(FileUrl(Required(bucketName, "BucketName"), Required(fileName, "FileName")), 1, null, authToken, null);
		}

		// 090's B2ApiClient.TryProbeFile: whether the file answers a HEAD request
		public bool a(string bucketName, string fileName)
		{
			Authorized();
			try { Request(FileUrl(bucketName, fileName), 3, null, authToken, null); return true; }
			catch (EdiException) { return false; }
		}

		// 090's B2ApiClient.UploadFile (its simple upload): the request stream's (vP) bytes with their SHA-1, to an upload URL of
		// the bucket; the new file's id
		public string V(string bucketId, string fileName)
		{
			var uploadUrl = Api("b2_get_upload_url", new System.Collections.Generic.Dictionary<string, object> { ["bucketId"] = Required(bucketId, "BucketId") });
			byte[] body = RequestStreamBytes();
			string headers = "X-Bz-File-Name: " + Encode(Required(fileName, "FileName")) + "\r\nX-Bz-Content-Sha1: "
				+ System.Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(body)).ToLowerInvariant() + "\r\n";
			return Request(uploadUrl.GetProperty("uploadUrl").GetString(), 2, body, uploadUrl.GetProperty("authorizationToken").GetString(), headers, "b2/x-auto")
				.GetProperty("fileId").GetString();
		}

		// 090's B2ApiClient.CopyFile: the copy's id (the source's metadata copied)
		public string f(string sourceFileId, string destinationBucketId, string destinationFileName)
		{
			var body = new System.Collections.Generic.Dictionary<string, object> { ["sourceFileId"] = Required(sourceFileId, "SrcFileId"),
				["fileName"] = Required(destinationFileName, "DestFileName"), ["metadataDirective"] = "COPY" };
			if (!string.IsNullOrEmpty(destinationBucketId)) body["destinationBucketId"] = destinationBucketId;
			return Api("b2_copy_file", body).GetProperty("fileId").GetString();
		}

		// TransferClient.SplitPath for BucketFileSystem's calls, as DavClientBase's (TransferClient.cs is out of the build);
		// drop it once TransferClient.cs builds
		protected internal static class TransferClient
		{
			public static void SplitPath(string path, ByteBuffer2 head, ByteBuffer2 tail, bool fromStart) { DavClientBase.TransferClient.SplitPath(path, head, tail, fromStart); }
		}

		// 090's B2ApiClient.ListFiles: kind 0 names, 2 versions; a page resumes the last listing of the same kind from its
		// marker, else starts over
		private void ListFiles(int kind, string bucketId)
		{
			bool resume = lastListKind == kind && (kind == 2 ? nextVersionMarker.Length > 0 : startFileName.Length > 0);
			var query = new System.Collections.Generic.Dictionary<string, object> { ["bucketId"] = bucketId };
			if (namePrefix.Length > 0) query["prefix"] = namePrefix;
			if (delimiter.Length > 0) query["delimiter"] = delimiter;
			if (resume && kind == 0) query["startFileName"] = startFileName;
			if (resume && kind == 2)
			{
				string[] marker = nextVersionMarker.Split("<#[|]#>");
				query["startFileName"] = marker[0];
				if (marker.Length == 2) query["startFileId"] = marker[1];
			}
			System.Text.Json.JsonElement json = Api(kind == 0 ? "b2_list_file_names" : "b2_list_file_versions", query);
			files.Clear();
			foreach (System.Text.Json.JsonElement file in json.GetProperty("files").EnumerateArray())
				files.Add(new ListingEntry(Text(file, "fileName"), Text(file, "fileId"), Text(file, "action")));
			if (kind == 0) startFileName = Text(json, "nextFileName") ?? "";
			else
			{
				string nextName = Text(json, "nextFileName"), nextId = Text(json, "nextFileId");
				nextVersionMarker = nextName == null ? "" : nextId == null ? nextName : nextName + "<#[|]#>" + nextId;
			}
			lastListKind = kind;
		}

		private static string Text(System.Text.Json.JsonElement json, string name)
		{
			return json.TryGetProperty(name, out System.Text.Json.JsonElement value) && value.ValueKind == System.Text.Json.JsonValueKind.String ? value.GetString() : null;
		}

		// the file name URL-encoded with its slashes kept, as B2 takes it
		private static string Encode(string name) { return string.Join("/", System.Array.ConvertAll(name.Split('/'), System.Uri.EscapeDataString)); }

		private string FileUrl(string bucketName, string fileName) { return downloadUrl + "/file/" + Encode(bucketName) + "/" + Encode(fileName); }

		// 090's B2ApiClient.ReadInt (Authorize), done once: b2_authorize_account with the key id and key as Basic credentials;
		// the account id
		private string Authorized()
		{
			if (authToken.Length > 0) return accountId;
			if (string.IsNullOrEmpty(ApplicationKeyId)) throw new EdiException(202, "The ApplicationKeyId property must be set before calling this method.");
			if (string.IsNullOrEmpty(ApplicationKey)) throw new EdiException(202, "The ApplicationKey property must be set before calling this method.");
			string basic = "Basic " + System.Convert.ToBase64String(Encoding.UTF8.GetBytes(ApplicationKeyId + ":" + ApplicationKey));
			System.Text.Json.JsonElement json = Request("https://api.backblazeb2.com/b2api/v2/b2_authorize_account", 1, null, basic, null);
			apiUrl = Text(json, "apiUrl");
			downloadUrl = Text(json, "downloadUrl");
			if (apiUrl == null || downloadUrl == null) throw new EdiException(600, "The server's response did not include the required information.");
			accountId = Text(json, "accountId") ?? "";
			authToken = Text(json, "authorizationToken") ?? "";
			return accountId;
		}

		// an API call of the account (090's B2ApiClient.BuildApiUrl + its request): its parameters as a JSON body
		private System.Text.Json.JsonElement Api(string name, System.Collections.Generic.Dictionary<string, object> parameters)
		{
			Authorized();
			return Request(apiUrl + "/b2api/v2/" + name, 2, System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(parameters), authToken, null, "application/json");
		}

		// a request over eX with the given Authorization; the JSON of the answer (an empty object for none)
		private System.Text.Json.JsonElement Request(string requestUrl, int action, byte[] body, string token, string headers, string type = "")
		{
			string savedHeaders = otherHeaders, savedAuthorization = authorization;
			url = requestUrl;
			ces = body;
			contentType = type;
			authorization = token;
			if (headers != null) otherHeaders = headers;
			try { eX(action); }
			finally { ces = null; contentType = ""; otherHeaders = savedHeaders; authorization = savedAuthorization; }
			if (downloadUrl.Length > 0 && requestUrl.StartsWith(downloadUrl + "/file/")) return default;
			return responseBody.Length > 0 ? System.Text.Json.JsonDocument.Parse(responseBody).RootElement.Clone() : System.Text.Json.JsonDocument.Parse("{}").RootElement.Clone();
		}
	}

	// 090's B2ApiClient bucket entry: its name (V) and id (x)
	internal sealed class BucketEntry
	{
		private readonly string name, id;

		public BucketEntry(string name, string id) { this.name = name ?? ""; this.id = id ?? ""; }

		public string V() { return name; }

		public string x() { return id; }
	}

	// 090's B2ApiClient file entry: its name (n), id (U) and action (S: "upload", "start" for an unfinished large file, ...)
	internal sealed class ListingEntry
	{
		private readonly string name, id, action;

		public ListingEntry(string name, string id, string action) { this.name = name ?? ""; this.id = id ?? ""; this.action = action ?? ""; }

		public string n() { return name; }

		public string U() { return id; }

		public string S() { return action; }
	}
}
