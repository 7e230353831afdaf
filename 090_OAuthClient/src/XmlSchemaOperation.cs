/*
 * Builds a schema script text for an XML table and either writes it to a file or returns it
 * base64-encoded. XmlTableOperation is called with this class as its callback, and each item it
 * fires adds one column and widens the per-attribute column widths. Only after that are the
 * header, column lines and method scripts appended to one shared buffer, with the widths used to
 * pad attributes into aligned columns. Exec closes any output stream afterwards. The file also
 * holds SchemaColumn2, the per-column record, and XmlValidatedOperation, which creates the error
 * table and ignores any failure in doing so.
 */
using System;
using MelmeTro;
using System.IO;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace OAuthClient {
	internal class XmlSchemaOperation : ProviderOperation, MelmeTro.MIRORELOperation, MelmeTro.MIRORELCallback {
		/// <summary>
		/// Filled in callback order by FireItem, and written in that order by WriteHeader.
		/// </summary>
		private ItemQueue<SchemaColumn2> columns = new ItemQueue<SchemaColumn2>();
		/// <summary>
		/// The longest cleaned value seen for each attribute in ColumnAttributes; Exec sets each to
		/// 0 first, and a width that stays 0 makes FormatAttribute leave that attribute out
		/// entirely.
		/// </summary>
		private VariableDictionary<string, int> columnWidths = new VariableDictionary<string, int>();
		/// <summary>
		/// The whole script is built here before any output is opened, so nothing is written if
		/// column discovery throws.
		/// </summary>
		private TextBuilder2 sb = new TextBuilder2();
		/// <summary>
		/// Becomes the op name in every generated call element.
		/// </summary>
		protected internal string OperationName = "xmlproviderGet";
		public XmlSchemaOperation() {
		}
		/// <summary>
		/// The attributes whose widths are measured; any attribute not listed here has a width of
		/// 0, so FormatAttribute would drop it.
		/// </summary>
		private static string[] ColumnAttributes = new string[] {"ColumnName", "DataTypeName", "References", "other:xPath", "other:valueFormat"};
		public void Exec(MelmeTro.MIRORELContext context) {
			Initialize(context);
			connection.Log(OperationKinds.CreateSchemaKeyword, "CreateSchema");
			foreach (string colAttr in ColumnAttributes) {
				columnWidths.Set(colAttr, 0);
			}
			// Both paths may open outputStream, and the finally block closes it even when
			// generation throws; errors from the close itself are ignored.
			try {
				if (StringUtil2.ParseBoolean(item.GetAttr("BackwardsCompatibilityMode"), false)) {
					ExecuteBackwardsCompatible(context);
				} else {
					ExecuteSchemaGeneration(context);
				}
			} finally {
				if(outputStream != null) {
					try {
						outputStream.Close();
					}
					catch(Exception) {}
				}
			}
		}

		/// <summary>
		/// Stays null when no file is written and the context has no file stream, in which case
		/// Write returns the text as FileData.
		/// </summary>
		private BinaryValue outputStream;

		/// <summary>
		/// Requires both a URI and an XPath, and writes the XPath as the RepeatElement with no key
		/// or references columns.
		/// </summary>
		public void ExecuteBackwardsCompatible(MelmeTro.MIRORELContext context) {
			ValidateItem(item, false);
			string method = StringUtil2.GetString(item.GetAttr("Method"), "GET").ToUpper();
			string data = item.GetAttr("Data");
			string contentType = item.GetAttr("ContentType");
			string tableName = item.GetAttr("TableName");
			
			bool writeFile = StringUtil2.ParseBoolean(item.GetAttr("WriteToFile"), true);
			string folderPath = connection.GetLocation();
			ValEnsure(writeFile, folderPath);
			item.SetAttr("table", tableName);

			// XmlTableOperation must finish here, because its FireItem callbacks fill columns and
			// columnWidths, which WriteHeader needs.
			context.Call(new XmlTableOperation(), item, this);
			if (columns.Count() == 0) {
				throw new MelmeTro.MIRORELException("XMLCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid XML document and that the XPath is correct.");
			}
			WriteHeader(tableName, false);
			// The URI value goes through FormatUris, while the RepeatElement value only goes
			// through EscapeValue.
			sb.Append("  <api:set attr=\"uri\" value=\"").Append(FormatUris(item.GetAttr("URI"))).Append("\" />\n\n");
            sb.Append("  <!-- Column XPaths are relative to a RepeatElement that splits the XML into rows. -->\n");
			sb.Append("  <api:set attr=\"RepeatElement\" value=\"").Append(EscapeValue(item.GetAttr("XPath"))).Append("\" />\n\n");
			WriteMethods(method, data, contentType);
			sb.Append("</api:script>");
			OpenOutput(tableName, writeFile, folderPath);
			Write(context, tableName);
		}

		/// <summary>
		/// Unlike the legacy path, XPath is optional here, keys and references are written, and the
		/// XPath and parent path prefer the context table info.
		/// </summary>
		public void ExecuteSchemaGeneration(MelmeTro.MIRORELContext context) {
			ValidateItem(item, true);
			string method = StringUtil2.GetString(item.GetAttr("Method"), "GET").ToUpper();
			string data = item.GetAttr("Data");
			string contentType = item.GetAttr("ContentType");
			string tableName = item.GetAttr("TableName");

			bool writeFile = StringUtil2.ParseBoolean(item.GetAttr("WriteToFile"), true);
			string folderPath = connection.GetLocation();
			ValEnsure(writeFile, folderPath);
			item.SetAttr("table", tableName);

			HashSet<string> generateSchemaOptions = new HashSet<string>();
			// Options are a comma-separated list compared after upper-casing, so "omitUri" matches
			// OMITURI; duplicates collapse in the set.
			string[] gso = StringUtil2.ConvertToStringArray(StringUtil2.GetString(item.GetAttr("generateschemaoptions"), "").ToUpper(), ",");
			for (int i = 0; i < gso.Length; i++) {
				generateSchemaOptions.Add(gso[i]);
			}
			if(generateSchemaOptions.Contains("XPATHOUTPUTPREFIX")) {
				item.SetAttr("xpathoutputprefix", "true");
			}

			context.Call(new XmlTableOperation(), item, this);
			if (columns.Count() == 0) {
				throw new MelmeTro.MIRORELException("XMLCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid XML document and that the XPath is correct.");
			}
			// Both stay null if the table lookup throws, and then the item's own XPath is written
			// and ParentTablePath is left out.
			string tableXPath = null;
			string tableParentTablePath = null;
			try {
				EvdeFen.Sql.TableInfo tableInfo = ProviderUtilities.GetContextTables(context, tableName, false);
				tableXPath = tableInfo.GetExtraInfo("xpath");
				tableParentTablePath = tableInfo.GetExtraInfo("parenttablepath");
			} catch(Exception) {}

			WriteHeader(tableName, true);

			// An XMLTABLE format writes XMLFormat in place of DataModel, so a script holds only
			// one of the two.
			if (StringUtil2.GetString(item.GetAttr("XMLFormat"), "XML").ToUpper().Equals("XMLTABLE")) {
				sb.Append("  <api:set attr=\"XMLFormat\" value=\"").Append(item.GetAttr("XMLFormat")).Append("\" />\n");
			} else {
				sb.Append("  <api:set attr=\"DataModel\" value=\"").Append(item.GetAttr("DataModel")).Append("\" />\n");
			}
			sb.Append("  <api:set attr=\"PushAttributes\" value=\"")
				.Append(StringUtil2.GetString(item.GetAttr("PushAttributes"), "false").ToLower())
				.Append("\" />\n");
			
			if(!generateSchemaOptions.Contains("OMITURI")) {
				sb.Append("  <api:set attr=\"URI\" value=\"").Append(FormatUris(item.GetAttr("URI"))).Append("\" />\n");
			}
			sb.Append("\n");
			if(!StringUtil2.IsEmptyOrNull(tableXPath)) {
				sb.Append("  <api:set attr=\"XPath\" value=\"").Append(tableXPath).Append("\" />\n");
			} else {
				sb.Append("  <api:set attr=\"XPath\" value=\"").Append(item.GetAttr("XPath")).Append("\" />\n");
			}
			if(!StringUtil2.IsEmptyOrNull(tableParentTablePath)) {
				sb.Append("  <api:set attr=\"ParentTablePath\" value=\"").Append(EscapeValue(tableParentTablePath)).Append("\" />\n");
			}
			sb.Append("\n");
			WriteMethods(method, data, contentType);
			sb.Append("</api:script>");
			OpenOutput(tableName, writeFile, folderPath);
			Write(context, tableName);
		}

		#region Utilities

		/// <summary>
		/// Column lines are padded with the widths collected during discovery, so it must run after
		/// the XmlTableOperation call.
		/// </summary>
		private void WriteHeader(string tableName, bool addKeyAndRefs) {
			sb.Append("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n\n");
            sb.Append("  <!-- See Column Definitions to specify column behavior and use XPaths to extract column values from XML. -->\n");
			sb.Append("  <api:info title=\"")
				.Append(cleanTableName(tableName))
				.Append("\" desc=\"Generated schema file.\" xmlns:other=\"http://apiscript.com/ns?v1\">\n"
					  + "    <!-- You can modify the name, type, and column size here. -->\n");
			foreach (SchemaColumn2 colInfo in columns) {
				WriteColumn(colInfo, addKeyAndRefs);
			}
			sb.Append("  </api:info>\n\n");
		}
		
		private void WriteColumn(SchemaColumn2 colInfo, bool addKeyAndRefs) {
			// Keys and references are written only in the non-legacy format, and only there is the
			// column name passed through ResolveKeyword.
			string colName = addKeyAndRefs ? StringUtil2.ResolveKeyword(colInfo.ColumnName, false, true) : colInfo.ColumnName;
			sb.Append("    <attr").Append(FormatAttribute("ColumnName", colName, "name"));
			sb.Append(FormatAttribute("DataTypeName", colInfo.DataTypeName, "xs:type"));
			// The trailing spaces make the true and false forms the same length, so later
			// attributes stay aligned.
			if(colInfo.IsReadOnly) {
				sb.Append(" readonly=\"true\"  ");
			} else {
				sb.Append(" readonly=\"false\" ");
			}
			// An empty non-key column gets twelve spaces, the same length as ' key="true" '.
			if(addKeyAndRefs) {
				if(colInfo.IsKey) {
					sb.Append(" key=\"true\" ");
				} else {
					sb.Append("            ");
				}
			}
			sb.Append(FormatAttribute("other:xPath", colInfo.XPath));
			sb.Append(FormatAttribute("other:valueFormat", colInfo.ValueFormat));
			if (addKeyAndRefs) {
				sb.Append(FormatAttribute("References", colInfo.References, "references"));
			}
			sb.Append(" />\n");
		}
		
		/// <summary>
		/// Only GET does any work; the POST, MERGE and DELETE scripts each throw a 500 error before
		/// pushing.
		/// </summary>
		private void WriteMethods(string method, string data, string contentType) {
			// Default GET
			sb.Append("  <!-- The GET method corresponds to SELECT. Here you can override the default processing of the SELECT statement. The results of processing are pushed to the schema's output. See SELECT Execution for more information. -->\n");
			sb.Append("  <api:script method=\"GET\">\n");
			sb.Append("    <api:set attr=\"method\" value=\"").Append(EscapeValue(method)).Append("\"/>\n");
			// Content type is written only alongside a request body; a content type without data
			// is dropped.
			if (!StringUtil2.IsEmptyOrNull(data)) {
				if (!StringUtil2.IsEmptyOrNull(contentType)) {
					sb.Append("    <api:set attr=\"contenttype\" value=\"").Append(EscapeValue(contentType)).Append("\"/>\n");
				}
				sb.Append("    <api:setc attr=\"data\">").Append(StringUtil2.Decode(data)).Append("</api:setc>\n");
			}
			sb.Append("    <api:call op=\"").Append(OperationName).Append("\">\n");
			sb.Append("      <api:push/>\n");
			sb.Append("    </api:call>\n");
			sb.Append("  </api:script>\n\n");
            sb.Append("  <!-- To add support for INSERTS please see the INSERT Execution page within the help for further information and examples. -->\n");
            sb.Append("  <api:script method=\"POST\">\n");
			sb.Append("    <api:set attr=\"method\" value=\"POST\"/>\n");
			sb.Append("    <api:call op=\"").Append(OperationName).Append("\">\n");
			sb.Append("      <api:throw code=\"500\" desc=\"Inserts are not currently supported.\"/>\n");
			sb.Append("      <api:push/>\n");
			sb.Append("    </api:call>\n");
			sb.Append("  </api:script>\n\n");
            sb.Append("  <!-- To add support for UPDATES please see the UPDATE Execution page within the help for further information and examples. -->\n");
            // The MERGE script sets the request method to PUT.
            sb.Append("  <api:script method=\"MERGE\">\n");
			sb.Append("    <api:set attr=\"method\" value=\"PUT\"/>\n");
			sb.Append("    <api:call op=\"").Append(OperationName).Append("\">\n");
			sb.Append("      <api:throw code=\"500\" desc=\"Updates are not currently supported.\"/>\n");
			sb.Append("      <api:push/>\n");
			sb.Append("    </api:call>\n");
			sb.Append("  </api:script>\n\n");
            sb.Append("  <!-- To add support for DELETES please see the DELETE Execution page within the help for further information and examples. -->\n");
			sb.Append("  <api:script method=\"DELETE\">\n");
			sb.Append("    <api:set attr=\"method\" value=\"DELETE\"/>\n");
			sb.Append("    <api:call op=\"").Append(OperationName).Append("\">\n");
			sb.Append("      <api:throw code=\"500\" desc=\"Deletes are not currently supported.\"/>\n");
			sb.Append("      <api:push/>\n");
			sb.Append("    </api:call>\n");
			sb.Append("  </api:script>\n\n");
		}
		
		/// <summary>
		/// With no stream, the text is base64-encoded into FileData; with a stream, it is written
		/// as UTF-8.
		/// </summary>
		private void Write(MelmeTro.MIRORELContext context, string tableName) {
			if (outputStream == null) {
				string content = StringUtil2.EncodeStringToBase64(sb.ToString());
				context.SetOutput("FileData", content);
			} else {
				FileLoader.WriteToOutputStream((System.IO.Stream)outputStream, sb.ToString(), "utf-8");
			}
			context.SetOutput("result", "Success");
			context.PushItem("Schema: " + tableName + ".rsd", "The schema was created.");
		}
		
		/// <summary>
		/// Applies StringUtil2.Decode twice; null or empty names are returned unchanged.
		/// </summary>
		private static string cleanTableName(string name) {
			if (StringUtil2.IsEmptyOrNull(name))
				return name;
			return StringUtil2.Decode(StringUtil2.Decode(name));
		}
		
		private static string EscapeValue(string text) {
			if (StringUtil2.IsEmptyOrNull(text)) {
				return text;
			}
			text = StringUtil2.Decode(text);
			// Backslashes are doubled before the brackets are escaped, so the backslashes added
			// for brackets are not doubled again; for example "a[1]" becomes "a\[1\]".
			text = text.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
			return text;
		}
		
		private string FormatAttribute(string prefix, string value) {
			return FormatAttribute(prefix, value, prefix);
		}
		
		/// <summary>
		/// Returns a leading space, then name="value", padded to the attribute's width. For a width
		/// of 8 and value "id" the result is ' name="id"' plus 6 spaces.
		/// </summary>
		private string FormatAttribute(string prefix, string value, string attrName) {
			int numSpaces = columnWidths.Get(prefix);
			// Zero width means no discovered column had this attribute, so it is left out of every
			// line.
			if (numSpaces == 0) {
				return "";
			}
			TextBuilder2 sb = new TextBuilder2(" ");
			value = cleanTableName(value);
			int valueLen;
			if (!StringUtil2.IsEmptyOrNull(value)) {
				if (prefix.Length > 0) {
					sb.Append(attrName).Append("=\"").Append(value).Append("\"");
				}
				valueLen = value.Length;
			} else {
				valueLen = 0;
				// An empty value is replaced by blanks as wide as the missing name plus '=""'
				// (name length + 3), which keeps the lines aligned.
				numSpaces += attrName.Length + 3;
			}
			for (int i = valueLen; i < numSpaces; i++) {
				sb.Append(" ");
			}
			return sb.ToString();
		}
		
		private string FormatUris(string text) {
			// Entries are split on the base class separator and joined again with commas.
			string[] locations = StringUtil2.ConvertToStringArray(text, uriSeparator);
			TextBuilder2 sb = new TextBuilder2();
			for (int i = 0; i < locations.Length; i++) {
				if (i > 0) {
					sb.Append(",");
				}
				if (PathResolver.IsLocalPath(locations[i])) {
					sb.Append(locations[i].Replace("\\", "/"));
				}
				else if(locations[i].StartsWith("file://")) {
					sb.Append("file://").Append(StringUtil2.Escape(locations[i].Substring(7)));
				}
				else {
					sb.Append(StringUtil2.Escape(locations[i]));
				}
			}
			return EscapeValue(sb.ToString());
		}
		
		private void OpenOutput(string tableName, bool writeFile, string folderPath) {
			// An explicit FileName overrides the default, which is the keyword-resolved table name
			// plus ".rsd".
			string fileName = StringUtil2.GetString(item.GetAttr("FileName"), StringUtil2.ResolveKeyword(tableName, false, true) + ".rsd");
			string path = StringUtil2.CreateURI(folderPath, fileName);
			if (writeFile) {
				outputStream = (BinaryValue)FileLoader.OpenOutputStream(context, path, 2, false);
			} else {
				// Without a file, a stream object supplied in the context under
				// "stream:FileStream" is used if present.
				outputStream = (BinaryValue)context.GetObject("stream:FileStream");
			}
		}
		
		/// <summary>
		/// The Location property is required only when writing to a file; the disk log entry is
		/// also made only in that case.
		/// </summary>
		private void ValEnsure(bool writeFile, string folderPath) {
			if (writeFile) {
				if (StringUtil2.IsEmptyOrNull(folderPath)) {
					throw ErrorFactory.Create("JSON", StringUtil2.Format("The connection property '{0}' must be specified.", "Location"));
				}
				connection.Log(OperationKinds.DiskIoKeyword, "CreateSchema");
			}
		}
		
		#endregion
		#region MIRORELKernel Interface
		public string Info() {
			return "";
		}
		#endregion
		
		#region MIRORELCallback Interface
		
		/// <summary>
		/// A URI is always required. An XPath is required only when shouldCheckXPath is false,
		/// which is the backwards-compatible path.
		/// </summary>
		private void ValidateItem(MelmeTro.MIRORELItem item, bool shouldCheckXPath) {
			if(StringUtil2.IsEmptyOrNull(item.GetAttr("uri"))) {
				throw new MelmeTro.MIRORELException("XMLConnection", "A URI must be specified using the connection property or procedure parameter.");
			}
			if(!shouldCheckXPath && StringUtil2.IsEmptyOrNull(item.GetAttr("xpath"))) {
				throw new MelmeTro.MIRORELException("XMLConnection", "When BackwardsCompatibilityMode=true, XPath must be specified using the connection property or procedure parameter.");
			}
		}
		
		/// <summary>
		/// One call per discovered column: it records the column and raises each attribute's width
		/// to the cleaned value length when that is larger.
		/// </summary>
		public void FireItem(MelmeTro.MIRORELItem item) {
			SchemaColumn2 colInfo = new SchemaColumn2();
			colInfo.ColumnName = item.GetAttr("ColumnName");
			colInfo.DataTypeName = item.GetAttr("DataTypeName");
			colInfo.IsReadOnly = StringUtil2.ParseBoolean(item.GetAttr("IsReadOnly"), false);
			colInfo.IsKey = StringUtil2.ParseBoolean(item.GetAttr("IsKey"), false);
			colInfo.XPath = item.GetAttr("other:xPath");
			colInfo.ValueFormat = item.GetAttr("other:valueFormat");
			colInfo.References = item.GetAttr("References");
			
			foreach (string colAttr in ColumnAttributes) {
				string val = item.GetAttr(colAttr);
				if (val != null) {
					int len = cleanTableName(val).Length;
					if (len > columnWidths.Get(colAttr)) {
						columnWidths.Set(colAttr, len);
					}
				}
			}
			columns.Add(colInfo);
		}
		#endregion
	}
	/// <summary>
	/// Plain holder of one discovered column's attributes; string fields start empty and both flags
	/// start false.
	/// </summary>
	internal sealed class SchemaColumn2 {
		internal bool IsReadOnly = false;
		internal bool IsKey = false;
		internal string ColumnName = "";
		internal string DataTypeName = "";
		internal string XPath = "";
		internal string ValueFormat = "";
		internal string References = "";
		public SchemaColumn2() {
		}
	}
	internal class XmlValidatedOperation : ProviderOperation, MelmeTro.MIRORELOperation {

		/// <summary>
		/// Any exception from Initialize or CreateErrorTable is ignored, so this operation never
		/// fails the caller.
		/// </summary>
		public void Exec(MelmeTro.MIRORELContext context) {
			try {
				Initialize(context);
                CreateErrorTable();
			} catch (System.Exception) {
			}
		}

		public string Info() {
			return "";
		}
	}}
