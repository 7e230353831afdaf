/*
 * Implements three file operations against the Box API and a set of per-item transforms run by a
 * pipeline operation. UpdateFileOperation sends a PUT to files/{id} with a JSON body built only
 * from the inputs that were supplied. UploadFileOperation2 and UploadFileVersionOperation both
 * hand off to UploadCore, which sends a multipart request with an attributes part and a file part,
 * then copies the first returned entry's id, version id, etag and hash to the output.
 * TransformPipelineOperation picks ItemTransformBase subclasses by operation kind and calls
 * ReceiveError on each before running its inner operation. It then routes each fired item through
 * FireItem and calls ClearErrorContext on each transform at the end. CsvParseOperation forwards
 * character ranges to a CsvParser built from the context's inputs.
 */
using System;

namespace OAuthClient
{
	/// <summary>
	/// Holds the inputs in fields between Exec and BuildRequestBody, and holds the response status
	/// between Exec and SinkContext, so an instance serves one Exec at a time.
	/// </summary>
	internal class UpdateFileOperation : MelmeTro.MIRORELOperation, IItemReceiver
	{
		/// <summary>
		/// SinkContext emits output only when this is 200, so it must be set before the response is
		/// parsed.
		/// </summary>
		private int statusCode;

		private string newName;

		private string description;

		private string parentId;

		private string canDownload;

		private string tags;

		/// <summary>
		/// Stays null unless the tags input fails the Tk check; BuildRequestBody skips tags when it
		/// is null or has no entries.
		/// </summary>
		private string[] tagList;

		public void Exec(MelmeTro.MIRORELContext context)
		{
			// The file id only goes into the endpoint path, while every other input is kept for
			// the body.
			string _FileID = context.GetInput("FileID");
			this.newName = context.GetInput("NewName");
			this.parentId = context.GetInput("Parent");
			this.description = context.GetInput("description");
			this.canDownload = context.GetInput("CanDownload");
			this.tags = context.GetInput("tags");
			// Check for required values
			if (StringUtil2.Tk(_FileID))
			{
				// Raised when StringUtil2.Tk holds for FileID, before any request is built.
				throw ErrorMessages.CreateException("Box | UpdateResource", "Column {0} is required", new object[] {"FileID"});
			}

			// Additional required value check, Update parameters or none of them will be changed
			if (StringUtil2.Tk(this.newName) && StringUtil2.Tk(this.parentId) && StringUtil2.Tk(this.description) && StringUtil2.Tk(this.canDownload) && StringUtil2.Tk(this.tags))
			{
				// BuildRequestBody adds a field only for inputs that fail the Tk check, so when
				// all five pass it the body would carry no field and the operation stops here
				// instead.
				throw new MelmeTro.MIRORELException("UpdateFile", "At least 1 parameter needs to be specified to execute this operation!");
			}

			if (!StringUtil2.Tk(this.tags))
			{
				// StringUtil2.LN is given the tags input and a comma, and its result becomes
				// tagList, whose entries BuildRequestBody writes in order.
				this.tagList = StringUtil2.LN(this.tags, ",");
			}

			BoxRequest _WebClient = new BoxRequest(context);
			_WebClient.SetMethod("PUT");
			_WebClient.SetEndpoint("files/" + _FileID);
			// The body is built only after tagList is set, because BuildRequestBody reads it.
			_WebClient.SetBody(this.BuildRequestBody());
			_WebClient.Send();

			// Read before this object is made the parser's sink, so that SinkContext sees the
			// status of this request.
			this.statusCode = _WebClient.GetStatusCode();
			JsonItemParser _JDoc = new JsonItemParser(context);
			_JDoc.SetItemSink(this);
			_JDoc.ParseJson(_WebClient.GetResponseText());
		}

		/// <summary>
		/// Adds one JSON path per supplied input, so fields left out keep their server values. Each
		/// value is passed through JsonEscape and wrapped in quotes, so every field, can_download
		/// included, is written as a JSON string. For NewName "a.txt" and Parent "7", the body gets
		/// /json/name "a.txt" and /json/parent/id "7".
		/// </summary>
		private String BuildRequestBody()
		{
			JsonPathWriter jsonBuilder = new JsonPathWriter();

			if (!StringUtil2.Tk(this.newName))
			{
				// The value is escaped and then wrapped in quotes.
				jsonBuilder.AddPathWithType("/json/name", "\"" + StringUtil2.JsonEscape(this.newName) + "\"", JsonValueType.v);
			}

			if (!StringUtil2.Tk(this.description))
			{
				jsonBuilder.AddPathWithType("/json/description", "\"" + StringUtil2.JsonEscape(this.description) + "\"", JsonValueType.v);
			}

			if (!StringUtil2.Tk(this.parentId))
			{
				jsonBuilder.AddPathWithType("/json/parent/id", "\"" + StringUtil2.JsonEscape(this.parentId) + "\"", JsonValueType.v);
			}

			if (!StringUtil2.Tk(this.canDownload))
			{
				jsonBuilder.AddPathWithType("/json/permissions/can_download", "\"" + StringUtil2.JsonEscape(this.canDownload) + "\"", JsonValueType.v);
			}

			if (this.tagList != null && tagList.Length > 0)
			{
				// index gives the array position in each path, so tags keep their input order:
				// /json/tags[0], /json/tags[1], and so on.
				var index = 0;
				foreach (String tag in tagList)
				{
					jsonBuilder.AddPathWithType("/json/tags["+index+"]", "\"" + StringUtil2.JsonEscape(tag) + "\"", JsonValueType.v);
					index++;
				}
			}

			return jsonBuilder.ToString();
		}

		public string Info()
		{
			return null;
		}

		public void SinkContext(MelmeTro.MIRORELContext context)
		{
			// A non-200 status pushes nothing. On 200, every output attribute except id (compared
			// through kC) is cleared, Success is set and the item is pushed.
			if (this.statusCode == 200)
			{
				string[] attributes = context.GetOutputItem().ListAttrs();
				for (int index = 0; index < attributes.Length; index++)
				{
					if (!StringUtil2.kC(attributes[index], "id"))
					{
						context.GetOutputItem().ClearAttrs(attributes[index]);
					}
				}

				context.SetOutput("Success", "true");
				context.PushItem();
			}
		}

		/// <summary>
		/// Has no body, so item lists handed to this receiver are dropped.
		/// </summary>
		public void SinkItems(ItemList<MelmeTro.MIRORELItem> items)
		{
		}
	}

	/// <summary>
	/// Uploads a new file by sending the fixed upload URL to UploadCore with isUpdate false.
	/// </summary>
	internal class UploadFileOperation2 : MelmeTro.MIRORELOperation, IItemReceiver
	{
		public void Exec(MelmeTro.MIRORELContext context)
		{
			IConnection connection = (IConnection) context.GetObject("connection");
			// connection.D gets the disk I/O keyword and the operation name only when a FilePath
			// input is given, that is, when content will be loaded from a path.
			if (!StringUtil2.Tk(context.GetInput("FilePath")))
			{
				connection.D(OperationKinds.DiskIoKeyword, "UploadFile");
			}

			const string URI = "https://upload.box.com/api/2.0/files/content";
			JsonItemParser _JDoc = new JsonItemParser(context);
			_JDoc.SetItemSink(this);
			// The parser is built here with this object as its sink, so UploadCore parses the
			// response with the calling operation's SinkContext.
			UploadCore(context, URI, false, _JDoc);
		}

		/// <summary>
		/// Shared by both upload operations; isUpdate picks the input rules. A new file uses
		/// FileName, ParentId and CreatedAt. A new version uses NewName and may send IfMatch. Both
		/// paths read ModifiedAt, AsUserId and Hash, send one multipart request, and read only the
		/// first entry under /json/entries/ for the outputs.
		/// </summary>
		public static void UploadCore(MelmeTro.MIRORELContext context, String uri, bool isUpdate, JsonItemParser _JDoc)
		{
			MelmeTro.MIRORELItem connectionItem = context.CreateItem();
			// The connection item starts as a copy made by Ji from the input item, so the
			// accesstoken read below comes from the inputs.
			StringUtil2.Ji(context.GetInputItem(), connectionItem, false);
			connectionItem.SetAttr("timeout", "0");
			string _FilePath = context.GetInput("FilePath");
			// Stream content given by the caller; it is used only when the Tk check holds for
			// FilePath.
			BinaryValue header = (BinaryValue) context.GetObject("stream:Content");
			string _FileName;
			XPathTreeBuilder attributesBody = new XPathTreeBuilder();

			if (isUpdate)
			{
				// A version upload needs either a path or a content stream.
				if (StringUtil2.Tk(_FilePath) && header == null)
				{
					throw ErrorMessages.CreateException("Box | UploadFile", "FilePath or Content must be specified to upload file.", new object[0]);
				}

				// NewName renames the file along with the new version and goes into the attributes
				// only when it fails the Tk check.
				_FileName = StringUtil2.kq(context.GetInput("NewName"), "");
				if (!StringUtil2.Tk(_FileName))
				{
					attributesBody.AddPath("/json/name", _FileName, JsonValueType.v);
				}
			}
			else
			{
				_FileName = StringUtil2.kq(context.GetInput("FileName"), "");
				// A new upload needs FilePath, or else both Content and FileName; Content without
				// FileName is rejected here too.
				if (StringUtil2.Tk(_FilePath) && (header == null || StringUtil2.Tk(_FileName)))
				{
					throw new MelmeTro.MIRORELException("500",
						"FilePath, or FileName and Content must be specified to upload file.");
				}

				if (StringUtil2.Tk(_FileName) && !StringUtil2.Tk(_FilePath))
				{
					// With a path but no FileName, the name is taken from the path through
					// PathSeparatorHolder.j.
					_FileName = new PathSeparatorHolder(_FilePath).j();
				}

				string _ParentId = StringUtil2.kq(context.GetInput("ParentId"), "0");
				DateParser _CreatedAt = StringUtil2.Ec(context.GetInput("CreatedAt"), (DateParser) null, (string) null);

				// A new file always gets name and parent id in its attributes, while
				// content_created_at is added only when CreatedAt yields a DateParser.
				attributesBody.AddPath("/json/name", _FileName, JsonValueType.v);
				attributesBody.AddPath("/json/parent/id", _ParentId, JsonValueType.v);
				if (_CreatedAt != null)
				{
					attributesBody.AddPath("/json/content_created_at", _CreatedAt.W(null, true), JsonValueType.v);
				}
			}
			// Applies to both kinds of upload; content_modified_at is written only when a
			// DateParser results.
			DateParser _ModifiedAt = StringUtil2.u(context.GetInput("ModifiedAt"), (DateParser) null, (string) null, true);
			if (_ModifiedAt != null)
			{
				attributesBody.AddPath("/json/content_modified_at", _ModifiedAt.W(null, true), JsonValueType.v);
			}

			HttpRequestSettings webClient = new HttpRequestSettings(connectionItem, ProviderUtilities.GetLogger(context));
			webClient.SetUrl(uri);
			// The connection item's accesstoken is sent as a Bearer token.
			webClient.SetAuthorization("Bearer " + connectionItem.GetAttr("accesstoken"));
			webClient.SetAccept("*/*");
			// Expect 100-Continue asks the server to accept the headers before the multipart body
			// is sent.
			webClient.SetHeader("Expect", "100-Continue");
			webClient.SetHeader("Timeout", "0");
			webClient.SetHeader("Proxy-Connection", "Keep-Alive");
			string asUserId = context.GetInput("AsUserId");
			if (!StringUtil2.Tk(asUserId))
			{
				// As-User is added only when AsUserId is given, so requests without it carry no
				// such header.
				webClient.SetHeader("As-User", asUserId);
			}

			string fileSha1 = context.GetInput("Hash");
			if (!StringUtil2.Tk(fileSha1))
			{
				// The Hash input is forwarded unchanged as the content-md5 header.
				webClient.SetHeader("content-md5", fileSha1);
			}

			string ifMatch = context.GetInput("IfMatch");
			// if-match is added only for version uploads, so IfMatch has no effect on a new file.
			if (isUpdate && !StringUtil2.Tk(ifMatch))
			{
				webClient.SetHeader("if-match", ifMatch);
			}

			HttpRequestProcessor mimeBuilder = new HttpRequestProcessor(webClient);
			// The attributes JSON must be added before the file part.
			mimeBuilder.D("attributes", attributesBody.ToString());
			// The file part comes from the Content stream when the Tk check holds for FilePath,
			// and from FileLoader.l reading the path otherwise.
			BinaryValue fileContent = StringUtil2.Tk(_FilePath) ? header : (BinaryValue) FileLoader.l(context, _FilePath, 2);
			mimeBuilder.N("file", _FileName, StringUtil2.k(fileContent));

			string respString;
			try
			{
				EventAdapter httpUtil = new EventAdapter();
				respString = httpUtil.c(mimeBuilder, "upload");
			}
			finally
			{
				// mimeBuilder.Y sits in finally, so it runs whether the send succeeds or throws.
				mimeBuilder.Y();
			}

			// All output attributes are cleared before parsing, so nothing from an earlier item
			// stays in the output.
			context.GetOutputItem().ClearAttrs("*");

			_JDoc.ParseAtPath(respString, "/json/entries/");

			// Every output field is read from the first parsed item, bf(0); any further entries do
			// not reach the output.
			context.SetOutput("ID", _JDoc.GetItems().bf(0).GetAttr("id"));

			context.SetOutput("VersionID", _JDoc.GetItems().bf(0).GetAttr("file_version_id"));

			context.SetOutput("Etag", _JDoc.GetItems().bf(0).GetAttr("etag"));

			context.SetOutput("Hash", _JDoc.GetItems().bf(0).GetAttr("file_version_sha1"));

			context.SetOutput("Success", "true");
			context.PushItem();
		}

		/// <summary>
		/// Keeps only id (compared through kC) on the output item and clears every other attribute.
		/// </summary>
		public void SinkContext(MelmeTro.MIRORELContext context)
		{
			var attributes = context.GetOutputItem().ListAttrs();
			foreach (String attribute in attributes)
			{
				if (!StringUtil2.kC(attribute, "id"))
				{
					context.GetOutputItem().ClearAttrs(attribute);
				}
			}
		}

		/// <summary>
		/// Has no body, so item lists handed to this receiver are dropped.
		/// </summary>
		public void SinkItems(ItemList<MelmeTro.MIRORELItem> items)
		{
		}

		public string Info()
		{
			return null;
		}
	}

	/// <summary>
	/// Uploads a new version of an existing file: it requires FileId, puts it into the content URL
	/// and calls UploadCore with isUpdate true.
	/// </summary>
	internal class UploadFileVersionOperation : MelmeTro.MIRORELOperation, IItemReceiver
	{
		public void Exec(MelmeTro.MIRORELContext context)
		{
			IConnection connection = (IConnection) context.GetObject("connection");
			if (!StringUtil2.Tk(context.GetInput("FilePath")))
			{
				connection.D(OperationKinds.DiskIoKeyword, "UploadFileVersion");
			}

			string _FileId = context.GetInput("FileId");
			if (StringUtil2.Tk(_FileId))
			{
				// Raised before any upload work when the Tk check holds for FileId.
				throw new MelmeTro.MIRORELException("500", "FileId is required.");
			}

			// JE receives the URL template, the {file_id} token and the FileId input.
			string uri = StringUtil2.JE("https://upload.box.com/api/2.0/files/{file_id}/content", "{file_id}", _FileId);
			JsonItemParser _JDoc = new JsonItemParser(context);
			_JDoc.SetItemSink(this);
			UploadFileOperation2.UploadCore(context, uri, true, _JDoc);
		}

		public string Info()
		{
			return null;
		}

		public void SinkItems(ItemList<MelmeTro.MIRORELItem> items)
		{
		}

		public void SinkContext(MelmeTro.MIRORELContext context)
		{
			// Unlike the other SinkContext methods, this one compares with string.Equals, an exact
			// ordinal match against "id".
			var atributtes = context.GetOutputItem().ListAttrs();
			for (int index = 0; index < atributtes.Length; index++)
			{
				if (!atributtes[index].Equals("id"))
				{
					context.GetOutputItem().ClearAttrs(atributtes[index]);
				}
			}
		}
	}

	/// <summary>
	/// Maps query parameters onto item columns. On the first item it builds parameterMap from that
	/// item's key index, the table's columns and the query statement; on every item it maps
	/// ordinals through that map.
	/// </summary>
	internal class MirrorQueryTransform : ItemTransformBase
	{
		private ColumnInfoCollection columns = new ColumnInfoCollection();

		private HeaderCollection parameterMap;

		/// <summary>
		/// Reset in ReceiveError, so parameters are mapped once per execution, on the first item.
		/// </summary>
		private bool mapped;

		private EvdeFen.Sql.SqlParser query;

		public override void ReceiveError(MelmeTro.MIRORELContext context)
		{
			string tableName = context.GetInput("transform:tableName");
			this.query = (EvdeFen.Sql.SqlParser) context.GetObject("query");
			this.columns = ProviderUtilities.GetContextColumnSet(context, tableName);
			this.parameterMap = new HeaderCollection();
			this.mapped = false;
		}

		public override void ReceiveItemError(MelmeTro.MIRORELItem item)
		{
			if (mapped == false)
			{
				// The first item's key index is taken as the layout of every later item.
				ProviderUtilities.MapParameters((HeaderCollection) item.GetKeyIndex(), this.columns, this.query.GetStatement(), this.parameterMap, "other:mirror");
				this.mapped = true;
			}

			ProviderUtilities.MapOrdinals((HeaderCollection) item.GetKeyIndex(), (ItemList2) item.GetValues(), this.parameterMap);
		}
	}

	/// <summary>
	/// Base class for the transforms that a TransformPipelineOperation applies
	/// to every item produced by its inner operation.
	/// </summary>
	internal abstract class ItemTransformBase : IErrorReceiver
	{
		/// <summary>
		/// Returned by HasWarnings; when true, FireItem stops passing the item to later transforms
		/// once this one has been applied.
		/// </summary>
		private bool isGroupingOperation;

		/// <summary>
		/// Returned by HasNotices; when true, FireItem does not push an item this transform was
		/// applied to.
		/// </summary>
		private bool overridePushItem;

		/// <summary>
		/// Applies the transform to an item
		/// </summary>
		public abstract void ReceiveItemError(MelmeTro.MIRORELItem item);

		/// <summary>
		/// By default a transform neither stops the chain nor holds back the push.
		/// </summary>
		public ItemTransformBase() : this(false, false)
		{
		}

		/// <summary>
		/// Creates a transform object
		/// </summary>
		public ItemTransformBase(bool isGroupingOperation, bool overridePushItem)
		{
			this.isGroupingOperation = isGroupingOperation;
			this.overridePushItem = overridePushItem;
		}

		/// <summary>
		/// Called at the end of the execution of the query
		/// </summary>
		public virtual void ClearErrorContext(MelmeTro.MIRORELContext context)
		{
		}

		/// <summary>
		/// Called at the beginning of the execution of the query
		/// </summary>
		public virtual void ReceiveError(MelmeTro.MIRORELContext context)
		{
		}

		/// <summary>
		/// Called every time a row is received from the document
		/// </summary>
		public virtual void ReceiveErrorItem(MelmeTro.MIRORELItem item)
		{
		}

		/// <summary>
		/// Tells whether the transform is applied to the current item or not
		/// </summary>
		public virtual bool HasErrors()
		{
			// By default the transform is applied to every item.
			return true;
		}

		public virtual bool HasWarnings()
		{
			return this.isGroupingOperation;
		}

		public virtual bool HasNotices()
		{
			return this.overridePushItem;
		}
	}

	/// <summary>
	/// Turns the first item into an index from column names to positions and attaches that index to
	/// every item. With header off, HasErrors is false and the transform is never applied.
	/// </summary>
	internal class HeaderRowsTransform : ItemTransformBase
	{
		/// <summary>
		/// Reset to false in ReceiveError. While true, positions beyond the index are added under
		/// GetExtraColumnName.
		/// </summary>
		protected internal bool fillMissingColumns = false;

		private bool hasHeader;

		private bool pushDummyRow;

		private bool isHeaderRow;

		private HeaderCollection columnIndex;

		private HeaderCollection nameCounts;

		private bool respectCase;

		public override void ReceiveError(MelmeTro.MIRORELContext context)
		{
			this.hasHeader = StringUtil2.kd(context.GetInput("header"), false);
			this.pushDummyRow = StringUtil2.kd(context.GetInput("transform:pushdummy"), false);
			this.columnIndex = new HeaderCollection();
			this.nameCounts = new HeaderCollection();
			this.fillMissingColumns = false;
			this.respectCase = StringUtil2.kd(context.GetInput("transform:respectcase"), false);
		}

		public override void ReceiveItemError(MelmeTro.MIRORELItem item)
		{
			// An index returning 0 from c() means no row has been seen yet, so this item is the
			// header row.
			if (this.columnIndex.c() == 0)
			{
				isHeaderRow = true;
				int i = 0;

				// rows@next is special and gets column 0 in a normal result set.
				this.columnIndex.t("rows@next", i++);

				// Because rows@next takes position 0, header values start at position 1: for
				// "Name","Age" with respectCase off, name gets 1 and age gets 2.
				foreach (Object o in item.GetValues())
				{
					Object obj = o;
					if (obj is string)
					{
						obj = StringUtil2.Uj(StringUtil2.UV((string) obj));
					}

					if (obj == null || (obj is string && ((string) obj).Length == 0))
					{
						// A null or empty header cell gets GetDefaultColumnName for its position,
						// a list value adds one column per entry, and any other value is cast to
						// string.
						AddColumn(GetDefaultColumnName(i), i++);
					}
					else if (obj is ItemList2)
					{
						foreach (string valueItem in (ItemList2) obj)
						{
							AddColumn(valueItem, i++);
						}
					}
					else
					{
						AddColumn((string) obj, i++);
					}
				}
			}
			else
			{
				isHeaderRow = false;
				// Any data row clears pushDummyRow, so ClearErrorContext writes the dummy row only
				// when the header was the sole row.
				pushDummyRow = false;
			}

			// In case the number of columns is increased abruptly in the middle
			if (this.columnIndex.c() < item.GetValues().Count && fillMissingColumns == true)
			{
				// Runs only when fillMissingColumns is set and the item has more values than
				// columnIndex.c(); each position from c() up to the value count is added.
				for (int i = this.columnIndex.c(); i < item.GetValues().Count; i++)
				{
					AddColumn(GetExtraColumnName(i), i);
				}
			}

			// Every item, the header included, gets the same columnIndex object.
			item.SetKeyIndex(this.columnIndex);
		}

		protected internal virtual string GetExtraColumnName(int i)
		{
			return null;
		}

		/// <summary>
		/// Names are lowercased unless respectCase is set, while nameCounts is always keyed by the
		/// lowercased name. A repeated name goes into columnIndex under MakeUniqueName with the
		/// number read from nameCounts, and both the base name and the new name are recorded in
		/// nameCounts.
		/// </summary>
		private void AddColumn(string s1, int index)
		{
			if (!respectCase)
			{
				s1 = s1.ToLower();
			}

			if (nameCounts.ContainsKey(s1.ToLower()))
			{
				int posn = (int) nameCounts.k(s1.ToLower());
				String sDummy = MakeUniqueName(s1, posn);
				this.columnIndex.t(sDummy, index);
				this.nameCounts.t(s1.ToLower(), posn + 1);
				this.nameCounts.t(sDummy.ToLower(), posn + 1);
			}
			else
			{
				this.columnIndex.t(s1, index);
				this.nameCounts.t(s1.ToLower(), 1);
			}
		}

		private string MakeUniqueName(string s, int index)
		{
			// Appends the number as text, so "id" with 1 gives "id1".
			return s + index;
		}

		protected internal virtual string GetDefaultColumnName(int i)
		{
			return "";
		}

		public override bool HasErrors()
		{
			// Applied only when the header input is on.
			return hasHeader;
		}

		public override bool HasNotices()
		{
			// While the current item is the header row it is not pushed.
			return isHeaderRow;
		}

		public override bool HasWarnings()
		{
			// While the current item is the header row, later transforms do not see it.
			return isHeaderRow;
		}

		public override void ClearErrorContext(MelmeTro.MIRORELContext context)
		{
			// The dummy row gets one "a" per index entry, rows@next included: a header of
			// "Name","Age" gives three values.
			if (pushDummyRow)
			{
				ItemList2 d = new ItemList2();
				for (int i = 0; i < this.columnIndex.Count; i++)
				{
					d.Add("a");
				}

				context.GetOutputItem().SetValues(d);
			}
		}
	}

	/// <summary>
	/// Collects the columns whose iscurrency extra info passes kd, then rewrites each value in
	/// those columns through nE.
	/// </summary>
	internal class CurrencyColumnFormatter : ItemTransformBase
	{
		private ItemList<string> currencyColumns = new ItemList<string>();

		private string tableName;

		public override void ReceiveError(MelmeTro.MIRORELContext context)
		{
			var columns = ProviderUtilities.GetContextColumns(context, this.tableName);
			foreach (EvdeFen.Sql.ColumnInfo column in columns)
			{
				if (StringUtil2.kd(column.GetExtraInfo("iscurrency"), false))
				{
					currencyColumns.Add(column.GetColumnName());
				}
			}
		}

		public override void ReceiveItemError(MelmeTro.MIRORELItem item)
		{
			using (ItemEnumerator<string> iterator = currencyColumns.a())
			{
				while (iterator.MoveNext())
				{
					var column = iterator.Current;

					// Values for which the Tk check holds are left unchanged.
					if (StringUtil2.Tk(item.GetAttr(column)))
					{
						continue;
					}

					var stringValue = item.GetAttr(column);
					item.SetAttr(column, StringUtil2.nE(stringValue));
				}
			}
		}
	}

	/// <summary>
	/// Picks columns whose data type code is 7, 8 or 15 and passes each of their values through JE
	/// with "%" and an empty string.
	/// </summary>
	internal class TrimPercentColumns : ItemTransformBase
	{
		private ItemList<string> textColumns = new ItemList<string>();

		public override void ReceiveError(MelmeTro.MIRORELContext context)
		{
			var columns = ProviderUtilities.GetContextColumns(context, context.GetInput("tablename"));
			foreach (EvdeFen.Sql.ColumnInfo column in columns)
			{
				var dataTypeName = column.GetDataType();
				if (dataTypeName == 7 || dataTypeName == 8 || dataTypeName == 15)
				{
					textColumns.Add(column.GetColumnName());
				}
			}
		}

		public override void ReceiveItemError(MelmeTro.MIRORELItem item)
		{
			using (ItemEnumerator<string> iterator = textColumns.a())
			{
				while (iterator.MoveNext())
				{
					var column = iterator.Current;

					string value = item.GetAttr(column);
					// Values for which the Tk check holds are left unchanged.
					if (!StringUtil2.Tk(value))
					{
						item.SetAttr(column, StringUtil2.JE(value, "%", ""));
					}
				}
			}
		}
	}

	/// <summary>
	/// Infers column types from the first rows and pushes one metadata item per column when the
	/// query ends. Each sampled item feeds typeCache and records name-to-position in both
	/// directions. ClearErrorContext emits the primary key first, then the remaining columns by
	/// position or by typeCache's keys.
	/// </summary>
	internal class ColumnMetadataTransform : ItemTransformBase 
	{
		/// <summary>
		/// Passed to StringUtil2.Y whenever useSimpleNames is set.
		/// </summary>
		private readonly ItemList<string> usedNames = new ItemList<string>();

		private TypeDetectionCache typeCache;

		private VariableDictionary<int, string> namesByPosition;

		private int rowScanDepth;

		private int rowCount;

		private string tableName;

		private string primaryKey;

		private bool useSimpleNames;

		private string typeDetectionScheme;

		private VariableDictionary<string, int> positionsByName;

		private bool orderByPosition;

		/// <summary>
		/// Passing true for overridePushItem means FireItem does not push sampled rows, so only the
		/// metadata items are output.
		/// </summary>
		public ColumnMetadataTransform() : base(false, true)
		{
		}

		public override void ReceiveError(MelmeTro.MIRORELContext context)
		{
			TypeDetectionOptions settings = new TypeDetectionOptions();
			settings.AllowPercent = StringUtil2.kd(context.GetInput("PercentageToDecimal"), false);

			string culture = context.GetInput("culture");
			if (!StringUtil2.Tk(culture))
			{
				settings.CultureName = culture;
			}

			string preferredDateFormats = ((EvdeFen.Sql.IDataConnection)context.GetObject("connection")).GetConnectionProperty("PreferredDateFormats");
			if (!StringUtil2.Tk(preferredDateFormats))
			{
				settings.DateFormats = StringUtil2.Lj(preferredDateFormats, true);
			}

			// The detection settings (percent, culture, preferred date formats) are fixed here
			// before any row is sampled.
			this.typeCache = new TypeDetectionCache(settings);

			this.rowScanDepth = StringUtil2.kW(context.GetInput("RowScanDepth"), 100);
			this.rowCount = 0;
			this.tableName = context.GetInput("TableName");
			this.useSimpleNames = StringUtil2.kd(context.GetInput("UseSimpleNames"), false);
			this.primaryKey = StringUtil2.kq(context.GetInput("PrimaryKey"), "");
			this.typeDetectionScheme = context.GetInput("TypeDetectionScheme");
			this.namesByPosition = new VariableDictionary<int, string>();
			this.positionsByName = new VariableDictionary<string, int>();
		}

		public override void ReceiveErrorItem(MelmeTro.MIRORELItem item)
		{
			// Counted for every row before HasErrors is asked, so the first row counts as 1.
			this.rowCount++;
		}

		public override void ReceiveItemError(MelmeTro.MIRORELItem item)
		{
			// Only attributes present in the item's key index, and for which Tk does not hold, are
			// recorded and passed to DetectType.
			foreach (string name in item.ListAttrs())
			{
				if (item.GetKeyIndex().ContainsKey(name) && !StringUtil2.Tk(name))
				{
					var pos = (int) item.GetKeyIndex()[name];
					positionsByName.S(name, pos);
					namesByPosition.S(pos, name);
					typeCache.DetectType(name, item.GetAttr(name));
				}
			}
		}

		public override bool HasErrors()
		{
			// With a depth of 100, rows 1 to 100 are sampled and row 101 is not; a depth of -1
			// samples every row.
			return (this.rowCount <= this.rowScanDepth || rowScanDepth == -1);
		}

		public override void ClearErrorContext(MelmeTro.MIRORELContext context)
		{
			// The output item is sampled too when it holds values, so those values count toward
			// detection before columns are emitted.
			if (context.GetOutputItem().GetValues().Count > 0)
			{
				ReceiveItemError(context.GetOutputItem());
			}

			if (!StringUtil2.Tk(this.primaryKey))
			{
				// The primary key column is emitted first at position 1. If no sample saw it, a
				// detector typed "string" is made for it, so the key is still listed.
				TypeDetector primaryKeyCol = typeCache.GetCache().N(this.primaryKey);
				if (primaryKeyCol == null)
				{
					primaryKeyCol = new TypeDetector(this.primaryKey);
					primaryKeyCol.SetTypeFromName("string");
				}

				PushColumn(context, primaryKeyCol, 1);
			}

			if (this.orderByPosition)
			{
				for (int i = 0; i < namesByPosition.V(); i++)
				{
					string val = namesByPosition.N(i);
					// rows@next and the primary key are skipped here because the key was already
					// emitted.
					if (!StringUtil2.kC(val, "rows@next") && !StringUtil2.kC(val, this.primaryKey) && val != null)
					{
						PushColumn(context, typeCache.GetCache().N(val), i);
					}
				}
			}
			else
			{
				foreach (string key in StringUtil2.wc(typeCache.GetKeys().S()))
				{
					if (!StringUtil2.kC(key, "rows@next") && !StringUtil2.kC(key, this.primaryKey))
					{
						PushColumn(context, typeCache.GetCache().N(key), positionsByName.N(key));
					}
				}
			}
		}

		private void PushColumn(MelmeTro.MIRORELContext ctx, TypeDetector column, int i)
		{
			this.EmitColumn(ctx, column, i, true);
		}

		/// <summary>
		/// Writes the metadata of one detected column to the output item and,
		/// if requested, pushes it.
		/// </summary>
		protected internal virtual void EmitColumn(MelmeTro.MIRORELContext context, TypeDetector column, int position,
			bool pushItem)
		{
			// Clears the output item first, so no attributes carry over from the previous column.
			context.GetOutputItem().ClearAttrs(null);

			string columnName = useSimpleNames ? StringUtil2.Y(this.usedNames, StringUtil2.Ec(column.GetText()), true) : column.GetText();
			// A TypeDetectionScheme of "none" (through kC) forces every column to string.
			string columnType = StringUtil2.kC(this.typeDetectionScheme, "none") ? "string" : column.GetTypeName();

			if (StringUtil2.kC(columnName, this.primaryKey))
			{
				context.SetOutput("ColumnName", columnName);
				// A column matching the primary key always gets ordinal 1, whatever position was
				// passed in.
				position = 1;
				context.SetOutput("IsKey", "true");
			}
			else
			{
				context.SetOutput("IsKey", "false");
			}

			context.SetOutput("Ordinal", position + "");
			context.SetOutput("other:Ordinal", position + "");
			context.SetOutput("ColumnName", columnName);
			context.SetOutput("TableName", tableName);
			context.SetOutput("other:internalname", column.GetText());

			if (StringHelper.i(columnType, "unknown"))
			{
				// An unknown type becomes string, and currency becomes decimal with
				// other:iscurrency set to true.
				columnType = "string";
			}
			else if (StringHelper.i(columnType, "currency"))
			{
				columnType = "decimal";
				context.SetOutput("other:iscurrency", "true");
			}

			context.SetOutput("DataTypeName", columnType);
			context.SetOutput("IsReadOnly", "false");
			context.SetOutput("Description", "autogenerated.");

			if (pushItem)
			{
				context.PushItem();
			}
		}
	}

	/// <summary>
	/// Holds back items with no attributes unless showemptyrows is set. Because it is built as a
	/// grouping transform, an empty item also stops the chain, so later transforms never see it.
	/// </summary>
	internal class EmptyRowFilter : ItemTransformBase
	{
		// Tells whether the row is empty or not. If so, there's no need to send it
		// over, so the transform will control that behaviour.
		protected internal bool isEmptyRow;

		protected internal bool showEmptyRows;

		public EmptyRowFilter() : base(true, true)
		{
		}

		public override void ReceiveError(MelmeTro.MIRORELContext context)
		{
			this.showEmptyRows = StringUtil2.kd(context.GetInput("showemptyrows"), false);
		}

		public override void ReceiveErrorItem(MelmeTro.MIRORELItem item)
		{
			// Set for each item before HasErrors is asked, so the result always refers to the
			// current item.
			isEmptyRow = item.ListAttrs().Length == 0;
		}

		public override void ReceiveItemError(MelmeTro.MIRORELItem item)
		{
			// NO OP
		}

		public override bool HasErrors()
		{
			return (isEmptyRow == true) && !this.showEmptyRows;
		}

		public override bool HasNotices()
		{
			// An empty row that is filtered is also not pushed.
			return HasErrors();
		}
	}

	/// <summary>
	/// Remembers the key of the last item seen on a full page. At the end it rewrites the url input
	/// and hands it to the page provider so the next request starts from that key.
	/// </summary>
	internal class PageTransform : ItemTransformBase
	{
		internal bool hasMorePages = true;

		private string lastKey;

		private string keyAttribute;

		private string urlParam;

		private static string PageSizeInput = "transform:pageSize";

		private int pageSize;

		private int rowCount;

		public override void ReceiveError(MelmeTro.MIRORELContext context)
		{
			this.keyAttribute = StringUtil2.kq(context.GetInput("KeyAttr"), "Id");
			this.urlParam = context.GetInput("UrlParam");
			this.rowCount = 0;
			this.pageSize = StringUtil2.kW(context.GetInput(PageSizeInput), -1);
			// isSingleRow turns paging off before the first row.
			this.hasMorePages = !StringUtil2.kd(context.GetInput("isSingleRow"), false);
		}

		public override void ReceiveErrorItem(MelmeTro.MIRORELItem item)
		{
			// True once the row count reaches pageSize: with pageSize 50 it becomes true at row
			// 50. Any pageSize below 1 makes it true from the first row.
			this.hasMorePages = (++this.rowCount) >= this.pageSize;
		}

		public override void ReceiveItemError(MelmeTro.MIRORELItem item)
		{
			// Runs only for rows where HasErrors is true, that is, once the count has reached
			// pageSize, so lastKey comes from the last such row.
			this.lastKey = item.GetAttr(this.keyAttribute);
		}

		public override void ClearErrorContext(MelmeTro.MIRORELContext context)
		{
			string url = context.GetInput("url");
			if (!StringUtil2.Tk(this.lastKey))
			{
				// The key replaces the value after "&param=" in the URL. For
				// "...?a=1&start=5&x=2" with param "start" and key 9, the result is
				// "...?a=1&start=9&x=2".
				string urlParam = "&" + this.urlParam + "=";
				int posn = url.IndexOf(urlParam);
				string newUrl = "";
				if (posn > 0)
				{
					int end = url.IndexOf('&', posn + urlParam.Length);
					newUrl = StringHelper.S(url, 0, posn + urlParam.Length) + this.lastKey + (end >= 0 ? url.Substring(end) : "");
				}
				else
				{
					// When "&param=" is missing, it is appended with the key, so "...?a=1" with
					// param "start" and key 9 becomes "...?a=1&start=9".
					newUrl = url + urlParam + this.lastKey;
				}

				((IPageRequest) context.GetObject("pageprovider")).nQe(newUrl);
			}
		}

		public override bool HasErrors()
		{
			return this.hasMorePages;
		}
	}

	/// <summary>
	/// Handles columns of data type code 6, keyed by their lowercased other:OutputName when one is
	/// set and by their lowercased column name otherwise. Each value for which Tk does not hold is
	/// read with long.Parse, passed to DateParser.S and written back as text.
	/// </summary>
	internal class UnixTimeFormatter : ItemTransformBase
	{
		private ItemQueue<string> dateColumns = new ItemQueue<string>();

		public override void ReceiveError(MelmeTro.MIRORELContext context)
		{
			string tableName = context.GetInput("query:table");
			ColumnInfoCollection _schema = ProviderUtilities.GetContextColumnSet(context, tableName);
			foreach (EvdeFen.Sql.ColumnInfo _c in _schema.GetColumnArray())
			{
				String _cName = _c.GetColumnName();
				int _cType = _c.GetDataType();
				String _outputName = _c.GetExtraInfo("other:OutputName");

				if (_cType == 6)
				{
					this.dateColumns.Add(StringUtil2.Tk(_outputName) ? _cName.ToLower() : _outputName.ToLower());
				}
			}
		}

		public override void ReceiveItemError(MelmeTro.MIRORELItem item)
		{
			foreach (string attr in this.dateColumns)
			{
				string val = item.GetAttr(attr);
				if (!StringUtil2.Tk(val))
				{
					// A value long.Parse cannot read throws a FormatException, which stops
					// processing of the item.
					val = DateParser.S(long.Parse(val), true).ToString();
				}

				// The value is written back even when left unchanged.
				item.SetAttr(attr, val);
			}
		}
	}

	internal partial class TransformPipelineOperation : MelmeTro.MIRORELOperation, MelmeTro.MIRORELCallback
	{
		protected internal MelmeTro.MIRORELContext context;
		private OperationKind operationKind;
		/// <summary>
		/// Each code maps to a transform type and to the operation kind it serves; transformCodes
		/// lists the codes in the order their transforms are added.
		/// </summary>
		private readonly VariableDictionary<int, Type> transformTypes = new VariableDictionary<int, Type>();
		private readonly VariableDictionary<int, OperationKind> transformKinds = new VariableDictionary<int, OperationKind>();
		private readonly ItemQueue<int> transformCodes = new ItemQueue<int>();
		private MelmeTro.MIRORELOperation innerOperation;

		/// <summary>
		/// Filled by PrepareOperations; its order is the order in which FireItem visits the
		/// transforms.
		/// </summary>
		private readonly ItemList<IErrorReceiver> transformList = new ItemList<IErrorReceiver>();

		private bool copyItemToOutput;

		public TransformPipelineOperation()
		{
		}

		/// <summary>
		/// The order of calls matters. Transforms are chosen first, and each gets ReceiveError
		/// before the inner operation runs. Items pass through FireItem during RunInner, and
		/// ClearErrorContext runs after it, so end-of-query output such as column metadata or a
		/// dummy row follows all the items.
		/// </summary>
		public virtual void Exec(MelmeTro.MIRORELContext context)
		{
			this.context = context;
			PrepareOperations();
			using (ItemEnumerator<IErrorReceiver> iterator = this.transformList.a())
			{
				while (iterator.MoveNext())
					iterator.Current.ReceiveError(this.context);
			}

			RunInner();
			using (ItemEnumerator<IErrorReceiver> iterator = this.transformList.a())
			{
				while (iterator.MoveNext())
					iterator.Current.ClearErrorContext(context);
			}
		}

		public virtual void RunInner()
		{
			if (innerOperation == null)
			{
				throw ConnectionErrorFactory.g("You must override this method.", new Object[] { });
			}

			// This object is passed as the callback.
			this.context.Call(this.innerOperation, this.context.GetInputItem(), this);
		}

		/// <summary>
		/// Each transform first sees the item through ReceiveErrorItem. If HasErrors is true, the
		/// transform is applied; HasNotices then marks the item as not to be pushed, and
		/// HasWarnings ends the loop so later transforms do not see it. An empty row therefore
		/// stops at EmptyRowFilter.
		/// </summary>
		public void FireItem(MelmeTro.MIRORELItem item)
		{
			bool overidePushingItem = false;
			using (ItemEnumerator<IErrorReceiver> iterator = this.transformList.a())
			{
				while (iterator.MoveNext())
				{
					IErrorReceiver transform = iterator.Current;
					transform.ReceiveErrorItem(item);
					if (transform.HasErrors())
					{
						transform.ReceiveItemError(item);
						if (transform.HasNotices())
						{
							overidePushingItem = true;
						}

						if (transform.HasWarnings())
						{
							break;
						}
					}
				}
			}

			// here is where the item push should occur
			if (!overidePushingItem)
			{
				if (this.copyItemToOutput)
				{
					// When copyitemtooutputitem is set, the item and the output item go to
					// PipelineHelpers.i before the push.
					PipelineHelpers.i(item, this.context.GetOutputItem());
				}

				this.context.PushItem();
			}
		}

		public void PrepareOperations()
		{
			// The kind comes from the _op input only when it is still UNDEFINED.
			if (this.operationKind == OperationKind.UNDEFINED)
			{
				this.SetOperationKind(this.context.GetInputItem().GetAttr("_op"));
			}

			foreach (int mapCode in this.transformCodes)
			{
				// A transform is added when its code's kind equals the current kind, IsApplicable
				// holds, and PipelineHelpers.a returns false for the current list and that type.
				if (Equals(this.transformKinds.N(mapCode), this.operationKind) && this.IsApplicable(this.operationKind))
				{
					object[] transforms = this.transformList.S();
					if (!PipelineHelpers.a(transforms, this.transformTypes.N(mapCode)))
					{
						this.transformList.Add((IErrorReceiver) PipelineHelpers.g(this.transformTypes.N(mapCode)));
					}
				}
			}

			this.copyItemToOutput = StringUtil2.kd(this.context.GetInput("copyitemtooutputitem"), false);
		}

		private bool IsApplicable(OperationKind e)
		{
			// Read transforms are left out when the context has a pass-through query; every other
			// kind is always applicable.
			return !e.Equals(OperationKind.READ) || !ProviderUtilities.HasPassThroughQuery(context);
		}

		/// <summary>
		/// Maps select, insert, update, listviews, listtables and listcolumns, each compared
		/// through En with true, to their kinds; any other value gives UNDEFINED.
		/// </summary>
		public void SetOperationKind(string operation)
		{
			if (StringUtil2.En(operation, "select", true))
			{
				this.operationKind = OperationKind.READ;
			}
			else if (StringUtil2.En(operation, "insert", true))
			{
				this.operationKind = OperationKind.CREATE;
			}
			else if (StringUtil2.En(operation, "update", true))
			{
				this.operationKind = OperationKind.UPDATE;
			}
			else if (StringUtil2.En(operation, "listviews", true))
			{
				this.operationKind = OperationKind.LIST_VIEWS;
			}
			else if (StringUtil2.En(operation, "listtables", true))
			{
				this.operationKind = OperationKind.LIST_TABLES;
			}
			else if (StringUtil2.En(operation, "listcolumns", true))
			{
				this.operationKind = OperationKind.LIST_COLUMNS;
			}
			else
			{
				this.operationKind = OperationKind.UNDEFINED;
			}
		}

		public string Info()
		{
			return "";
		}
	}

	/// <summary>
	/// Applied until an item links its key index to the table's columns through other:internalname;
	/// after that, isLinked makes HasErrors false for later items.
	/// </summary>
	internal class TableLinkTransform : ItemTransformBase
	{
		protected internal ColumnInfoCollection tableKeyInfo;

		protected internal bool isLinked;

		private bool alwaysApply;

		protected internal string tableName;

		public override void ReceiveError(MelmeTro.MIRORELContext context)
		{
			tableName = context.GetInput("transform:tableName");
			tableKeyInfo = ProviderUtilities.GetConnectionColumnSet((EvdeFen.Sql.IDataConnection) (IConnection) context.GetObject("connection"), tableName);
		}

		public override void ReceiveItemError(MelmeTro.MIRORELItem item)
		{
			ProviderUtilities.MapColumnsByExtra((HeaderCollection) item.GetKeyIndex(), this.tableKeyInfo, "other:internalname");
			isLinked = true;
		}

		public override bool HasErrors()
		{
			if (this.alwaysApply)
			{
				return true;
			}

			return !isLinked;
		}
	}

	/// <summary>
	/// Adapts a character stream to CsvParser. Initialize builds the parser from the delimiter,
	/// quote and comment inputs, WriteChars feeds it, and Finish closes it. String and row writes
	/// are ignored.
	/// </summary>
	internal class CsvParseOperation : CsvOperationBase2
	{
		private CsvParser parser;

		public CsvParseOperation(MelmeTro.MIRORELContext context, IMessageSink sink) : base(context)
		{
			if (sink != null)
			{
				parser.SetOutput(sink);
			}
		}

		public override void WriteString(string element)
		{
			//NO OP, not the Concern of this Stream Handler
		}

		public override void Initialize(MelmeTro.MIRORELContext context)
		{
			string delim = StringUtil2.kq(context.GetInput("Delimiter"), ",");
			bool trimSpaces = StringUtil2.kd(context.GetInput("TrimSpaces"), false);
			string rowDelimiter = context.GetInput("RowDelimiter");
			string qc = StringUtil2.kq(context.GetInput("QuoteChar"), "\"");
			// A QuoteChar of NONE is replaced by the null character, the same value used as the
			// default escape character.
			if (StringUtil2.kC(StringUtil2.kq(context.GetInput("QuoteChar"), "\""), "NONE"))
			{
				qc = "\0";
			}

			string qec = StringUtil2.kq(context.GetInput("QuoteEscapeChar"), "\0");
			bool ic = StringUtil2.kd(context.GetInput("IgnoreCommentsAtStartOfFile"), true);

			// The parser is built only once, so later Initialize calls keep the first settings.
			if (parser == null)
			{
				parser = new CsvParser(new ContextRowWriter(context), delim, trimSpaces, rowDelimiter);
				parser.SetAllowComments(ic);
				// Only the first character of QuoteChar and QuoteEscapeChar is used.
				parser.SetQuoteChar(qc[0]);
				parser.SetEscapeChar(qec[0]);
			}
		}

		public override void WriteValue(object o)
		{
			// A message sink passed in as a value redirects the parser's output.
			if (o is IMessageSink)
			{
				parser.SetOutput((IMessageSink) o);
			}
		}

		public override void WriteRow()
		{
			//IGNORING
		}

		/// <summary>
		/// Passes a range of characters on to the CSV parser.
		/// </summary>
		public override void WriteChars(char[] ch, int start, int length)
		{
			// Initialize must have run first, so that parser exists.
			parser.WriteCharRange(ch, start, length);
		}

		public override void Finish()
		{
			try
			{
				parser.CloseText();
			}
			catch (Exception ex)
			{
				// Parse failures reach the caller as an MIRORELException with code 300 that wraps the
				// original exception.
				throw new MelmeTro.MIRORELException("300", StringUtil2.wZ(ex), ex);
			}
		}
	}
}
