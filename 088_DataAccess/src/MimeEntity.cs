/*
 * Models one MIME body part. It holds header values (content type, disposition, transfer encoding,
 * content id and their parameters) together with a body. The body can be raw bytes, a file path
 * kept in TextContent, a DataStream, or content loaded on demand from an owning MultipartMessage.
 * Incoming header lines are parsed into these fields by LoadHeaders. GetHeaders rebuilds header
 * lines from the fields when the stored list is empty. A static table maps file extensions to a
 * content type and transfer encoding. When a file name or data is set without a known type, the
 * type and encoding are inferred from it.
 */
namespace DataAccess {
	using System;
	using System.IO;
	using System.Collections;
	using System.Text;
	using System.Security.Cryptography;
	using System.Net.Sockets;
	using System.Net.Security;
	using System.Security.Cryptography.X509Certificates;

	internal class MimeEntity : CloneableBase {
		/// <summary>
		/// EncodingIndex is a position in this array. The rest of the class relies on index 1 being
		/// quoted-printable, 2 base64 and 5 uuencode.
		/// </summary>
		private static string[] transferEncodings = {
  "7bit",
  "quoted-printable",
  "base64",
  "8bit",
  "binary",
  "uuencode"
 };

		/// <summary>
		/// Besides these characters, SanitizeFileName also replaces control characters 0 to 31.
		/// </summary>
		private static char[] invalidFileNameChars = {
  '\\',
  '/',
  '"',
  ':',
  '?',
  '*',
  '<',
  '>',
  '|'
 };

		/// <summary>
		/// Maps a lower-case extension to a pair: content type first, then transfer encoding.
		/// </summary>
		private static Hashtable mimeTypes;

		protected internal DataStream DataSource;

		protected internal ObjectList2 headers = new ObjectList2();

		protected internal ObjectList2 ExtraHeaders = new ObjectList2();

		protected internal string ContentType = "";

		protected internal string ContentTypeParams = "";

		protected internal string ContentId = "";

		protected internal string Disposition = "";

		protected internal string DispositionParams = "";

		protected internal string TransferEncoding = "";

		protected internal string FileName = "";

		protected internal string Name = "";

		protected internal string TextContent = "";

		protected internal string Boundary = "";

		protected internal DataStream Output;

		public byte[] Data = Defaults2.EmptyBytes;

		public int EncodingIndex = -1;

		/// <summary>
		/// False means the body still sits in the owner and is read on first access by
		/// EnsureLoaded.
		/// </summary>
		protected internal bool IsLoaded = true;

		public long StartOffset = -1L;

		/// <summary>
		/// Reports the body length while the part is unloaded. After loading it becomes the length
		/// of Data.
		/// </summary>
		public long CachedLength = -1L;

		public long EndOffset = -1L;

		public long PartLength = -1L;

		protected internal string Charset = "";

		private MultipartMessage owner;

		private bool isText;

		static MimeEntity() {
			mimeTypes = new Hashtable();
			DictionaryHelper.Put(mimeTypes, "avi", new string[2] {
   "video/avi",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "bmp", new string[2] {
   "image/bmp",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "com", new string[2] {
   "application/octet-stream",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "css", new string[2] {
   "text/css",
   transferEncodings[1]
  });
			DictionaryHelper.Put(mimeTypes, "doc", new string[2] {
   "application/msword",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "exe", new string[2] {
   "application/octet-stream",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "gif", new string[2] {
   "image/gif",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "gz", new string[2] {
   "application/gzip",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "htm", new string[2] {
   "text/html",
   transferEncodings[1]
  });
			DictionaryHelper.Put(mimeTypes, "html", new string[2] {
   "text/html",
   transferEncodings[1]
  });
			DictionaryHelper.Put(mimeTypes, "jpg", new string[2] {
   "image/jpeg",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "jpeg", new string[2] {
   "image/jpeg",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "mid", new string[2] {
   "audio/midi",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "midi", new string[2] {
   "audio/midi",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "mjpg", new string[2] {
   "video/x-motion-jpeg",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "mov", new string[2] {
   "video/quicktime",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "mp2", new string[2] {
   "audio/mpeg",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "mp3", new string[2] {
   "audio/mpeg",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "mpeg", new string[2] {
   "video/mpeg",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "mpg", new string[2] {
   "video/mpeg",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "pdf", new string[2] {
   "application/pdf",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "png", new string[2] {
   "image/png",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "ppt", new string[2] {
   "application/mspowerpoint",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "sgm", new string[2] {
   "text/sgml",
   transferEncodings[1]
  });
			DictionaryHelper.Put(mimeTypes, "sgml", new string[2] {
   "text/sgml",
   transferEncodings[1]
  });
			DictionaryHelper.Put(mimeTypes, "swf", new string[2] {
   "application/x-shockwave-flash",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "tar", new string[2] {
   "application/x-tar",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "tif", new string[2] {
   "image/tiff",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "tiff", new string[2] {
   "image/tiff",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "txt", new string[2] {
   "text/plain",
   transferEncodings[1]
  });
			DictionaryHelper.Put(mimeTypes, "wav", new string[2] {
   "audio/wav",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "wma", new string[2] {
   "audio/x-ms-wma",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "wmv", new string[2] {
   "video/x-ms-wmv",
   transferEncodings[2]
  });
			DictionaryHelper.Put(mimeTypes, "xml", new string[2] {
   "text/xml",
   transferEncodings[1]
  });
			DictionaryHelper.Put(mimeTypes, "zip", new string[2] {
   "application/x-compressed",
   transferEncodings[2]
  });
		}

		public MimeEntity(DataStream source) {
			InitSource(source);
		}

		public MimeEntity(string headerText, byte[] data) : this(headerText, -1, data) {}

		public MimeEntity(string headerText, int encodingIndex, byte[] data) {
			// The default text/plain is set before the headers, so a Content-Type header can
			// replace it. Afterwards SetEncodingIndex overrides any parsed
			// Content-Transfer-Encoding; for example, an index of -1 leaves TransferEncoding
			// empty. SetData only infers a type when both the type and the encoding are empty.
			SetContentType("text/plain");
			LoadHeaderText(headerText);
			this.SetEncodingIndex(encodingIndex);
			SetData(data);
		}

		public MimeEntity() : this(true, null) {}

		/// <summary>
		/// An owning message supplies the text flag and the default charset. It is also the source
		/// that EnsureLoaded reads from while IsLoaded is false.
		/// </summary>
		public MimeEntity(bool loaded, MultipartMessage message) {
			IsLoaded = loaded;
			owner = message;
			if (message != null) {
				SetIsText(message.GetAutoJapaneseCharset());
				Charset = message.GetCharset();
			}
		}

		public ObjectList2 GetExtraHeaders() {
			return ExtraHeaders;
		}

		public bool IsText() {
			return isText;
		}

		public void SetIsText(bool value) {
			isText = value;
		}

		public string GetBoundary() {
			return Boundary;
		}

		public void SetBoundary(string value) {
			Boundary = value != null ? value : "";
		}

		public void SetDisposition(string value) {
			// Only a ';' after the first character splits the value. "attachment; filename=a.txt"
			// yields "attachment" and the parameter "filename=a.txt", while a value starting with
			// ';' is kept whole.
			int separator = value.IndexOf(";", StringComparison.Ordinal);
			if (separator > 0) {
				Disposition = StringUtil2.Substring(value, 0, separator);
				ParseDispositionParams(StringUtil2.SubstringFrom(value, separator + 1));
			} else {
				Disposition = value;
			}
		}

		public string GetDisposition() {
			return Disposition;
		}

		/// <summary>
		/// The filename and name parameters are unquoted into their own fields. The filename is
		/// also sanitized when the owner asks for it. Every other parameter is appended to
		/// DispositionParams, separated by "; ".
		/// </summary>
		public void ParseDispositionParams(string value) {
			this.DispositionParams = "";
			ObjectList2 parameters = OptionPair.ParseParameters(value);
			for (int i = 0; i < parameters.Count; i++) {
				OptionPair pair = (OptionPair)parameters[i];
				if (pair.MatchesKey("filename")) {
					this.FileName = HeaderParser2.Unquote(pair.GetValue());
					this.FileName = this.CheckFileName(this.FileName);
				} else if (pair.MatchesKey("name")) {
					Name = HeaderParser2.Unquote(pair.GetValue());
				} else {
					if (this.DispositionParams.Length > 0) {
						this.DispositionParams += "; ";
					}
					this.DispositionParams += pair.ToString();
				}
			}
		}

		private string CheckFileName(string fileName) {
			if (owner == null || !owner.GetSanitizeFilename()) {
				return fileName;
			}
			return SanitizeFileName(fileName);
		}

		/// <summary>
		/// Replaces each control character and each listed character with '_' and leaves the length
		/// unchanged. For example, "a/b:c.txt" becomes "a_b_c.txt".
		/// </summary>
		public static string SanitizeFileName(string fileName) {
			TextBuilder builder = new TextBuilder(fileName);
			for (int i = 0; i < builder.Length(); i++) {
				char ch = builder.CharAt(i);
				bool invalid = false;
				if (ch >= '\0' && ch <= '\x001f') {
					invalid = true;
				}
				if (!invalid) {
					for (int k = 0; k < invalidFileNameChars.Length; k++) {
						if (invalidFileNameChars[k] == ch) {
							invalid = true;
							break;
						}
					}
				}
				if (invalid) {
					builder.SetCharAt(i, '_');
				}
			}
			return builder.ToText();
		}

		public string GetDispositionParams() {
			return BuildDispositionParams();
		}

		public void SetContentId(string value) {
			this.ContentId = value;
		}

		public string GetContentId() {
			return this.ContentId;
		}

		public virtual void SetContentType(string value) {
			int separator = value.IndexOf(";", StringComparison.Ordinal);
			if (separator > 0) {
				ContentType = StringUtil2.Substring(value, 0, separator);
				SetTypeParams(StringUtil2.SubstringFrom(value, separator + 1));
			} else {
				ContentType = value;
			}
		}

		public string GetContentType() {
			return ContentType;
		}

		public string GetTypeParams() {
			return BuildContentTypeParams();
		}

		/// <summary>
		/// Resets ContentTypeParams and Charset, but not Boundary or Name, which keep their old
		/// values when the parameter is missing. A charset parameter is both kept in
		/// ContentTypeParams and copied to Charset. CRLF sequences are removed from a folded
		/// boundary.
		/// </summary>
		public void SetTypeParams(string value) {
			ContentTypeParams = "";
			Charset = "";
			ObjectList2 parameters = OptionPair.ParseParameters(value);
			for (int i = 0; i < parameters.Count; i++) {
				OptionPair pair = (OptionPair)parameters[i];
				if (pair.MatchesKey("name")) {
					Name = HeaderParser2.Unquote(pair.GetValue());
				} else if (pair.MatchesKey("boundary")) {
					Boundary = pair.GetValue();
					if (Boundary.Contains("\r\n")) {
						Boundary = Boundary.Replace("\r\n", "");
					}
				} else {
					if (ContentTypeParams.Length > 0) {
						ContentTypeParams += "; ";
					}
					ContentTypeParams += pair.ToString();
					if (pair.MatchesKey("charset")) {
						Charset = pair.GetValue();
					}
				}
			}
		}

		public void SetEncodingIndex(int index) {
			EncodingIndex = index;
			// Any index outside the table leaves TransferEncoding empty.
			this.TransferEncoding = index >= 0 && index < transferEncodings.Length ? transferEncodings[index] : "";
		}

		public int GetEncodingIndex() {
			return EncodingIndex;
		}

		/// <summary>
		/// Surrounding spaces and one trailing ';' are removed before the value is matched
		/// case-insensitively. "x-uuencode" and "x-uue" map to index 5 while the stored text keeps
		/// the original spelling. A value that matches nothing leaves the index at -1.
		/// </summary>
		public void SetTransferEncoding(string value) {
			value = value.Trim();
			if (value.EndsWith(";", StringComparison.Ordinal)) {
				value = StringUtil2.Substring(value, 0, value.Length - 1).Trim();
			}
			this.TransferEncoding = value;
			EncodingIndex = -1;
			if (StringUtil2.EqualsIgnoreCase("x-uuencode", value) || StringUtil2.EqualsIgnoreCase("x-uue", value)) {
				EncodingIndex = 5;
				return;
			}
			for (int i = 0; i < transferEncodings.Length; i++) {
				if (StringUtil2.EqualsIgnoreCase(transferEncodings[i], value)) {
					EncodingIndex = i;
					break;
				}
			}
		}

		public string GetTransferEncoding() {
			return this.TransferEncoding;
		}

		public virtual void SetFileName(string fileName) {
			ApplyFileName(fileName);
		}

		/// <summary>
		/// The type is inferred only when no content type is set and the name has a dot. For
		/// example, "Report.PDF" is looked up as "pdf" and gives application/pdf with base64. An
		/// unknown extension gives application/octet-stream and leaves the encoding alone.
		/// DispositionParams is cleared in every case.
		/// </summary>
		private void ApplyFileName(string fileName) {
			this.FileName = fileName;
			int dot = fileName.LastIndexOf('.');
			if (ContentType.Length == 0 && dot > -1) {
				try {
					string extension = StringUtil2.SubstringFrom(fileName, dot + 1).ToLower(System.Globalization.CultureInfo.InvariantCulture);
					string[] entry;
					if ((entry = (string[])DictionaryHelper.Get(mimeTypes, extension)) != null) {
						SetContentType(entry[0]);
						SetTransferEncoding(entry[1]);
					} else {
						SetContentType("application/octet-stream");
					}
				} catch (Exception) {}
			}
			this.DispositionParams = "";
		}

		public virtual string GetFileName() {
			return this.FileName;
		}

		public virtual void SetName(string value) {
			Name = value;
		}

		public string GetName() {
			return Name;
		}

		public void SetHeaders(ObjectList2 list) {
			ApplyHeaders(list, true);
		}

		public void ApplyHeaders(ObjectList2 list, bool parse) {
			this.LoadHeaders(list, parse, false);
		}

		/// <summary>
		/// Clears both lists first. Only when parse is true do the four Content-* headers update
		/// the fields. With parse false the lines are stored and the fields keep their current
		/// values.
		/// </summary>
		public void LoadHeaders(ObjectList2 list, bool parse, bool keepMimeVersion) {
			ExtraHeaders.Clear();
			headers.Clear();
			for (int i = 0; i < list.Count; i++) {
				CommandLine2 header = (CommandLine2)list[i];
				bool keep = true;
				if (header.Matches("Content-Type")) {
					if (parse) {
						SetContentType(header.GetText());
					}
				} else if (header.Matches("Content-ID")) {
					if (parse) {
						SetContentId(header.GetText());
					}
				} else if (header.Matches("Content-Disposition")) {
					if (parse) {
						SetDisposition(header.GetText());
					}
				} else if (header.Matches("Content-Transfer-Encoding")) {
					if (parse) {
						SetTransferEncoding(header.GetText());
					}
				} else if (!header.Matches("MIME-Version") | keepMimeVersion) {
					keep = true;
				}
				if (keep) {
					headers.Add(header);
				} else {
					ExtraHeaders.Add(header);
				}
			}
		}

		/// <summary>
		/// Header lines are generated from the fields only when the list is empty. After
		/// LoadHeaders has stored lines, later field changes do not show up here.
		/// </summary>
		public ObjectList2 GetHeaders() {
			if (headers.Count == 0) {
				BuildHeaders();
			}
			return headers;
		}

		public void LoadHeaderText(string text) {
			ObjectList2 list = new ObjectList2();
			HeaderParser2.ParseHeaders(list, text);
			SetHeaders(list);
		}

		public string GetHeaderText() {
			return HeaderParser2.FormatHeaders(GetHeaders());
		}

		public void SetText(string value) {
			SetTextContent(value, false);
		}

		/// <summary>
		/// Treats the value as a file path. Setting it discards any byte data along with the type
		/// and encoding that went with it. When forced, or when neither type nor encoding is set,
		/// the part becomes a base64 attachment named after the file, and its type comes from the
		/// file's extension.
		/// </summary>
		public void SetTextContent(string value, bool force) {
			if (value == null) {
				TextContent = "";
				return;
			}
			TextContent = value;
			if (Data.Length != 0) {
				Data = Defaults2.EmptyBytes;
				this.TransferEncoding = "";
				ContentType = "";
			}
			if (force || this.TransferEncoding.Length == 0 && ContentType.Length == 0) {
				string fileName = new PathHelper(value).GetFileName();
				this.SetEncodingIndex(2);
				SetName(fileName);
				SetDisposition("attachment");
				ApplyFileName(fileName);
			}
		}

		public string GetTextContent() {
			EnsureLoaded(true);
			return TextContent;
		}

		/// <summary>
		/// Setting bytes over a file-path body clears the name, disposition, file name, type and
		/// encoding. If the type and encoding are both empty, the bytes are scanned from the end. A
		/// control character other than CR, LF or TAB makes the part application/octet-stream with
		/// base64. Otherwise a byte above '~' selects quoted-printable, and plain ASCII selects
		/// base64, both as text/plain.
		/// </summary>
		public void SetData(byte[] value) {
			Data = value != null ? value : Defaults2.EmptyBytes;
			if (TextContent.Length != 0) {
				SetName("");
				SetDisposition("");
				SetFileName("");
				this.TransferEncoding = "";
				ContentType = "";
			}
			if (this.TransferEncoding.Length == 0 && ContentType.Length == 0) {
				bool highBytes = false;
				bool binary = false;
				for (int i = Data.Length - 1; i >= 0; i--) {
					char ch = (char)Data[i];
					if (ch < ' ' && ch != '\r' && ch != '\n' && ch != '\t') {
						highBytes = false;
						binary = true;
						break;
					}
					if (ch > '~') {
						highBytes = true;
					}
				}
				this.SetEncodingIndex(highBytes ? 1 : 2);
				ContentType = binary ? "application/octet-stream" : "text/plain";
			}
			IsLoaded = true;
		}

		public byte[] GetData() {
			return LoadData();
		}

		public byte[] LoadData() {
			EnsureLoaded(false);
			return Data;
		}

		/// <summary>
		/// Asks the owner to write this part's content, marks the part loaded, takes the owner's
		/// charset if none is set, and then detaches the owner. After that, owner-based options
		/// such as boundary quoting and file-name sanitizing no longer apply.
		/// </summary>
		private void EnsureLoaded(bool asText) {
			if (!IsLoaded && owner != null) {
				owner.WritePart(this, asText);
				IsLoaded = true;
				if (StringUtil2.IsNullOrEmpty(Charset)) {
					Charset = owner.GetCharset();
				}
				owner = null;
				StartOffset = 0L;
				this.CachedLength = Data.Length;
			}
		}

		/// <summary>
		/// An unloaded part reports the cached length. A loaded part checks, in order, the stream's
		/// length (0 if that throws), the length of the file at the TextContent path, the byte
		/// count, and a positive cached length.
		/// </summary>
		public int GetDataLength() {
			if (!IsLoaded) {
				return (int)this.CachedLength;
			}
			int length;
			if (DataSource != null) {
				try {
					length = DataSource.GetLength();
				} catch (Exception) {
					length = 0;
				}
			} else {
				if (TextContent.Length > 0) {
					return ((int)new PathHelper(TextContent).GetLength());
				}
				if (Data != null && Data.Length != 0) {
					return Data.Length;
				}
				if (this.CachedLength > 0L) {
					return (int)this.CachedLength;
				}
				return 0;
			}
			return length;
		}

		public void SetDataSource(DataStream source) {
			DataSource = source;
		}

		public void InitSource(DataStream source) {
			DataSource = source;
			// A stream body defaults to base64 unless an encoding is already set.
			if (this.TransferEncoding.Length == 0) {
				this.SetEncodingIndex(2);
			}
		}

		/// <summary>
		/// Forces the body to load before writing, and rethrows IO failures as a ProtocolException
		/// with code 304.
		/// </summary>
		public void WriteTo(DataStream output) {
			this.Output = output;
			try {
				output.Write(LoadData());
			} catch (IOException ex) {
				throw new ProtocolException(304, "Cannot write to file: " + ProtocolException.GetMessage(ex));
			}
		}

		/// <summary>
		/// Parameters come out in a fixed order: boundary, name, then the rest. For example,
		/// boundary "b1", name "x.txt" and "charset=utf-8" give boundary="b1"; name="x.txt";
		/// charset=utf-8. The boundary is left unquoted only when the owner asks for it.
		/// </summary>
		protected internal virtual string BuildContentTypeParams() {
			TextBuilder builder = new TextBuilder();
			if (Boundary.Length > 0) {
				if (owner != null && owner.GetDontQuoteBoundary()) {
					builder.Append("boundary=" + Boundary);
				} else {
					builder.Append("boundary=\"" + Boundary + "\"");
				}
			}
			if (Name.Length > 0) {
				if (builder.Length() > 0) {
					builder.Append("; ");
				}
				builder.Append("name=\"" + Name + "\"");
			}
			if (ContentTypeParams.Length > 0) {
				if (builder.Length() > 0) {
					builder.Append("; ");
				}
				builder.Append(ContentTypeParams);
			}
			return builder.ToText();
		}

		protected internal virtual string BuildDispositionParams() {
			string name = Name;
			string fileName = this.FileName;
			TextBuilder builder = new TextBuilder();
			if (name.Length > 0) {
				builder.Append("name=\"" + name + "\"");
			}
			if (fileName.Length > 0) {
				if (builder.Length() > 0) {
					builder.Append("; ");
				}
				builder.Append("filename=\"" + fileName + "\"");
			}
			if (this.DispositionParams.Length > 0) {
				if (builder.Length() > 0) {
					builder.Append("; ");
				}
				builder.Append(this.DispositionParams);
			}
			return builder.ToText();
		}

		/// <summary>
		/// Lines are emitted as Content-Id, Content-Disposition, Content-Type and
		/// Content-Transfer-Encoding, each only when its value is non-empty, followed by
		/// ExtraHeaders.
		/// </summary>
		protected internal virtual void BuildHeaders() {
			headers.Clear();
			string contentId = this.GetContentId();
			if (contentId.Length > 0) {
				headers.Add(new CommandLine2("Content-Id", contentId));
			}
			string disposition = GetDisposition();
			string contentType;
			string encoding;
			if (disposition.Length > 0) {
				string dispositionParams = GetDispositionParams();
				if (dispositionParams.Length > 0) {
					disposition = disposition + "; " + dispositionParams;
				}
				headers.Add(new CommandLine2("Content-Disposition", disposition));
			}
			contentType = this.GetContentType();
			if (contentType.Length > 0) {
				string typeParams = GetTypeParams();
				if (typeParams.Length > 0) {
					contentType = contentType + "; " + typeParams;
				}
				headers.Add(new CommandLine2("Content-Type", contentType));
			}
			encoding = this.GetTransferEncoding();
			if (encoding.Length > 0) {
				headers.Add(new CommandLine2("Content-Transfer-Encoding", encoding));
			}
			for (int i = 0; i < ExtraHeaders.Count; i++) {
				CommandLine2 header = (CommandLine2)ExtraHeaders[i];
				headers.Add(header);
			}
		}

		public DataStream GetDataSource() {
			return DataSource;
		}

		public override object Clone() {
			// MemberwiseClone makes a shallow copy, so the clone shares the header lists, the Data
			// array and the data source with the original.
			return MemberwiseClone();
		}

		/// <summary>
		/// Returns the charset. When the charset is empty and the part is marked as text, the
		/// charset is detected from the loaded bytes instead. This can trigger loading from the
		/// owner.
		/// </summary>
		public override string GetBodyText() {
			if (StringUtil2.IsNullOrEmpty(Charset) && IsText()) {
				byte[] data = LoadData();
				if (data != null && data.Length != 0) {
					return StringUtil2.DetectCharset(data);
				}
			}
			return Charset;
		}

		public void SetCharset(string value) {
			Charset = value;
		}

		public static string[] GetMimeTypesForFile(string fileName) {
			if (StringUtil2.IsNullOrEmpty(fileName)) {
				return null;
			}
			// With no dot, the whole name is used as the key. The extension is not lower-cased
			// here, unlike in ApplyFileName.
			int dot = fileName.LastIndexOf(".", StringComparison.Ordinal);
			string extension = StringUtil2.SubstringFrom(fileName, dot + 1);
			return (string[])DictionaryHelper.Get(mimeTypes, extension);
		}
	}
}
