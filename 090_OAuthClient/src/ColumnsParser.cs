/*
 * Discovers the columns of a JSON table and emits one schema item per column. Exec turns the
 * inputs into settings, builds JsonStreamRow for the JSONROWS format or otherwise a
 * DocumentFlattener set up with the data model, repeat paths and excluded paths, and then runs
 * ExecuteRequest. Rows arriving at SinkContext or EndOperation go to ProcessRow, which fixes the
 * column list from the row keys, feeds each value to a TypeDetectionCache and aborts once more
 * than RowScanDepth rows are seen. Afterwards Exec may push generated key columns, and PushColumns
 * emits the names with their detected types and sizes.
 */
using System;
using System.ComponentModel;
using MelmeTro;

namespace OAuthClient
{
internal class ColumnsParser : DataRequestBase, MIRORELOperation, IContextReceiver, IOperationSink
{

	/// <summary>
	/// Cap on rows inspected for type detection; ProcessRow aborts the request on the row after
	/// this count, and zero or less means no cap. With 100, the 101st row triggers Abort.
	/// </summary>
	internal int RowScanDepth;

	/// <summary>
	/// 0 for DOCUMENT, 1 for FLATTENEDDOCUMENTS, 2 for RELATIONAL; here only mode 2 changes what
	/// Exec emits, by adding generated key columns.
	/// </summary>
	internal int DataModelMode;

	/// <summary>
	/// 0 for JSON, 1 for JSONROWS, 2 for LDJSON; mode 1 selects the JsonStreamRow parser and the
	/// alias fallback for column names, mode 2 puts the DocumentFlattener in LDJSON mode.
	/// </summary>
	internal int JsonFormatMode;

	/// <summary>
	/// Display names of the columns, null until ProcessRow or the JSONROWS fallback fills it;
	/// PushColumns emits nothing while it is null and may reorder it before emitting.
	/// </summary>
	internal string[] ColumnNames;

	/// <summary>
	/// Parallel to ColumnNames: for each column, the row key index its values are read from.
	/// Without exclusions entry i is simply i; with exclusions the kept keys are packed together
	/// but keep their original indexes here.
	/// </summary>
	internal int[] ColumnKeyIndexes;

	/// <summary>
	/// Counts every row passed to ProcessRow, including the one that triggers the abort.
	/// </summary>
	internal int RowsSeen;

	/// <summary>
	/// Per-column type and size state, created anew in Exec so each call starts detection over.
	/// </summary>
	private TypeDetectionCache typeCache;

	public string Info() {
		return "";
	}

	public void Exec(MIRORELContext context) {
		EvdeFen.Sql.IDataConnection connection = (EvdeFen.Sql.IDataConnection) context.GetObject("connection");
		// Type detection allows decimals and ties strict parsing to the connection's
		// EnablePlatformDateTimeParsing property.
		TypeDetectionOptions connectionProperties = TypeDetectionOptions.WithLengthTracking();
		connectionProperties.AllowDecimal = true;
		connectionProperties.StrictParsing = StringUtil2.kd(connection.GetConnectionProperty("EnablePlatformDateTimeParsing"), true);
		this.typeCache = new TypeDetectionCache(connectionProperties);
		string typeDetectionScheme = StringUtil2.kq(context.GetInput("TypeDetectionScheme"), "rowscan");
		// UseRowScanTypes decides whether detected types stand; when false, ProcessRow resets
		// every column to string after each detection.
		UseRowScanTypes = StringUtil2.kC(typeDetectionScheme, "rowscan");
		// The value is upper-cased before comparison, so "relational" and "RELATIONAL" both give
		// mode 2; any other value throws.
		string dataModel = StringUtil2.kq(context.GetInput("DataModel"), "DOCUMENT").ToUpper();
		if (dataModel.Equals("DOCUMENT")) {
			DataModelMode = 0;
		} else if (dataModel.Equals("FLATTENEDDOCUMENTS")) {
			DataModelMode = 1;
		} else if (dataModel.Equals("RELATIONAL")) {
			DataModelMode = 2;
		} else {
			throw new MIRORELException("JSONStreamTableColumnsParser", "Invalid DataModel specified: " + dataModel);
		}
		string jsonFormat = StringUtil2.kq(context.GetInput("JSONFormat"), "JSON").ToUpper();
		if (jsonFormat.Equals("JSON")) {
			JsonFormatMode = 0;
		} else if (jsonFormat.Equals("JSONROWS")) {
			JsonFormatMode = 1;
		} else if (jsonFormat.Equals("LDJSON")) {
			JsonFormatMode = 2;
		} else {
			throw new MIRORELException("JSONStreamTableColumnsParser", "Invalid JSONFormat specified: " + jsonFormat);
		}

		// Maps each of the three error-detection inputs that is present to its input name; only
		// the JSONROWS branch hands this map to its parser.
		HeaderCollection vErrorDetailsColumns = new HeaderCollection();
		if (!StringUtil2.Tk(context.GetInput("resultcodexpath"))) {
			vErrorDetailsColumns.t(context.GetInput("resultcodexpath"), "resultcodexpath");
		}
		if (!StringUtil2.Tk(context.GetInput("resultsuccesscode"))) {
			vErrorDetailsColumns.t(context.GetInput("resultsuccesscode"), "resultsuccesscode");
		}
		if (!StringUtil2.Tk(context.GetInput("errormsgxpath"))) {
			vErrorDetailsColumns.t(context.GetInput("errormsgxpath"), "errormsgxpath");
		}
		RowScanDepth = StringUtil2.kW(context.GetInput("RowScanDepth"), 100);
		// Only the first character of the pathdelimiter input is kept.
		PathDelimiter = StringUtil2.kq(context.GetInput("pathdelimiter"), ".") [0];
		ParentTableName = context.GetInput("parenttablename");
		KeyColumnName = StringUtil2.kq(context.GetInput("keycolumnname"), "_id");
		ColumnPrefixDelimiter = StringUtil2.kq(context.GetInput("columnprefixdelimiter"), ":");

		// Set true once at least one repeatelement input exists in the JSON branch; it decides
		// whether the generated key column for this table is pushed in relational mode.
		bool validRows = false;
		if (JsonFormatMode == 1) {
			// JSONROWS Parser
			xmlSink = new JsonStreamRow(context);
			xmlSink.SetItemHandler(this);
			xmlSink.SetColumnMap(vErrorDetailsColumns);

			xmlSink.SetRowElement(context.GetInput("columnspath"));
			xmlSink.SetColumnNameVector(context.GetInput("columnnamepath"));
			xmlSink.SetColumnRepeatElement(context.GetInput("rowvaluepath"));
			xmlSink.SetValuePath(context.GetInput("rowspath"));
			xmlSink.AddValueKey(StringUtil2.kq(context.GetInput("qualifycolumns"), "none"));
			xmlSink.AddValueIndex(StringUtil2.kW(context.GetInput("dropprefixcount"), 0));
			xmlSink.SetValueLevel(StringUtil2.kW(context.GetInput("flattenrowlimit"), 0));

			xmlSink.Initialize();
		} else {
			// JSON Parser
			jsonSink = new DocumentFlattener(context);
			jsonSink.SetItemSink(this);
			jsonSink.N(false);
			jsonSink.i(PathDelimiter);
			jsonSink.SetStructure(StringUtil2.kq(context.GetInput("qualifycolumns"), "none"));
			jsonSink.r(StringUtil2.kW(context.GetInput("dropprefixcount"), 0));
			jsonSink.j(StringUtil2.kW(context.GetInput("flattenrowlimit"), 0));
			jsonSink.SetEmitOnClose(StringUtil2.kd(context.GetInput("pushrowsfornullrepeat"), true));
			((DocumentFlattener) jsonSink).SetStructureMode(false);
			((DocumentFlattener) jsonSink).SetStructure(dataModel);
			((DocumentFlattener) jsonSink).SetAddKeys(StringUtil2.kd(context.GetInput("pushkeycolumn"), true));
			((DocumentFlattener) jsonSink).SetKeyColumnName(KeyColumnName);
			((DocumentFlattener) jsonSink).SetPageMarker(StringUtil2.kq(context.GetInput("prefixcolumns"), "NONE"));
			((DocumentFlattener) jsonSink).SetDelimiter(ColumnPrefixDelimiter);
			((DocumentFlattener) jsonSink).SetKeyPrefix(ParentTableName);
			((DocumentFlattener) jsonSink).SetPath(StringUtil2.kq(context.GetInput("parenttablepath"), ""));
			((JsonStreamFlatten) ((DocumentFlattener) jsonSink)).SetMaxDepth(StringUtil2.kW(context.GetInput("FlattenArrays"), 0));
			((DocumentFlattener) jsonSink).SetFlattenObjects(StringUtil2.kd(context.GetInput("FlattenObjects"), true));
			((DocumentFlattener) jsonSink).SetObjectMode(StringUtil2.kq(context.GetInput("tableidentificationoptions"), ""));
			((DocumentFlattener) jsonSink).SetValueRootName(StringUtil2.kq(context.GetInput("roottablename"), "json"));
			((DocumentFlattener) jsonSink).SetDefaultName(StringUtil2.kq(context.GetInput("acceptcontenttype"), ""));

			if (JsonFormatMode == 2) {
				jsonSink.SetParserMode("LDJSON");
			}

			// Repeat paths first, then sub-repeat paths, all handed to ParseFragment after the
			// exclusions are worked out.
			ItemList<string> streamTablePaths = new ItemList<string>();
			for (int x = 0; x < context.GetInputItem().GetAttrCount("repeatelement"); x++) {
				validRows = true;
				streamTablePaths.Add(context.GetInput("repeatelement", x));

				// Only when pushrepeatelementname is set and the repeat path ends in
				// PercentMarker, its path key is recorded in RepeatElementPaths with the
				// next-to-last entry of StringUtil2.LP's result as the name; PushColumns later
				// treats columns whose flattened path ends in "[nameElement]" as those element
				// names.
				if (StringUtil2.kd(context.GetInput("pushrepeatelementname"), false) && StringUtil2.kq(context.GetInput("repeatelement", x), "").EndsWith(JsonStreamCore.PercentMarker)) {
					string repeatElement = JsonStreamCore.ToPathKey(context.GetInput("repeatelement", x));
					string[] pathComponents = StringUtil2.LP(repeatElement, '/');

					RepeatElementPaths.t(repeatElement, pathComponents[pathComponents.Length - 2]);
				}
			}

			for (int x = 0; x < context.GetInputItem().GetAttrCount("subrepeatelement"); x++) {
				streamTablePaths.Add(context.GetInput("subrepeatelement", x));
			}

			if (RepeatElementPaths.c() > 0) {
				jsonSink.P(RepeatElementPaths);
			}

			// Built on the first exclude path and reused for the rest; when there are no
			// repeatelement inputs the path key of "/" is used as the parent.
			ItemList<string> repeatAndSubrepeatPaths = new ItemList<string>();
			this.ExcludedColumnPaths = new ItemList<string>();

			for (int x = 0; x < context.GetInputItem().GetAttrCount("excludecolumnpaths"); x++) {
				string excludeColumnPath = JsonStreamCore.ToPathKey(context.GetInput("excludecolumnpaths", x));
				string excludeColumnPathPrefix = excludeColumnPath;
				if (repeatAndSubrepeatPaths.yC() == 0) {
					for (int i = 0; i < context.GetInputItem().GetAttrCount("repeatelement"); i++) {
						repeatAndSubrepeatPaths.Add(JsonStreamCore.ToPathKey(context.GetInput("repeatelement", i)));
					}
					if (repeatAndSubrepeatPaths.yC() == 0) {
						repeatAndSubrepeatPaths.Add(JsonStreamCore.ToPathKey("/"));
					}

					for (int i = 0; i < context.GetInputItem().GetAttrCount("subrepeatelement"); i++) {
						repeatAndSubrepeatPaths.Add(JsonStreamCore.ToPathKey(context.GetInput("subrepeatelement", i)));
					}
				}

				// Makes the exclude path relative to the first parent path, in list order, that it
				// starts with. An exact match leaves nothing to exclude; otherwise the offset
				// parentPath.Length + 1 skips the parent and the character after it, so with a
				// parent of length 11 the rest starts at index 12. When no parent matches, the
				// full path is kept.
				using (ItemEnumerator<string> pathEnumerator = repeatAndSubrepeatPaths.a()) {
					while (pathEnumerator.MoveNext()) {
						string parentPath = pathEnumerator.Current;
						if (excludeColumnPath.StartsWith(parentPath)) {
							if (excludeColumnPath.Length == parentPath.Length) {
								excludeColumnPathPrefix = null;
								break;
							}else{
								excludeColumnPathPrefix = StringHelper.S(excludeColumnPath, parentPath.Length + 1);
								break;
							}
						}
					}
				}

				// The relative path is normalized with PathDelimiter, given a trailing "." when it
				// ends in PercentMarker, and stored for ProcessRow to match row keys against.
				if (!StringUtil2.Tk(excludeColumnPathPrefix)) {
					string qualifiedPrefix = OutputFlattener.NormalizePath(excludeColumnPathPrefix, PathDelimiter);
					if (qualifiedPrefix.EndsWith(JsonStreamCore.PercentMarker)) {
						qualifiedPrefix = qualifiedPrefix + ".";
					}
					qualifiedPrefix = StringUtil2.JE(qualifiedPrefix, "*", "%");
					this.ExcludedColumnPaths.Add(qualifiedPrefix);
				}
			}

			// ParseFragment is given the table paths only after every parser setting above is in
			// place.
			jsonSink.ParseFragment(streamTablePaths);
		}

		// The request runs after the parser setup; an error stored in pendingError is rethrown
		// here, before any schema item is emitted.
		ExecuteRequest(context, context.GetInput("uri", 0));
		if (pendingError != null) {
			throw pendingError;
		}

		// JSONROWS fallback: when no row built ColumnNames but StartOperation gathered aliases,
		// the column names come from those aliases and each is seeded as a string column in the
		// type cache.
		if (JsonFormatMode == 1 && ColumnNames == null && ColumnAliases.V() > 0) {
			ColumnNames = new string[ColumnAliases.V()];
			int i = 0;
			AttributeEnumerator aliasEnumerator = ColumnAliases.W();
			while (aliasEnumerator.nwb()) {
				string columnName = ColumnAliases.N((string) aliasEnumerator.nwm());
				ColumnNames[i] = columnName;
				typeCache.DetectType(columnName, "string");
				i++;
			}
		}

		bool generateKeyColumn = StringUtil2.kd(context.GetInput("pushkeycolumn"), true);
		// Relational JSON output with no discovered columns, when generateKeyColumn holds, still
		// gets key columns: the table's own KeyColumnName when repeat elements were given, and a
		// parent reference key named ParentTableName + KeyColumnName, so "orders" with "_id" gives
		// "orders_id".
		if (JsonFormatMode != 1 && DataModelMode == 2 && ColumnNames == null && generateKeyColumn) {
			if (validRows) {
				context.SetOutput("@isschema", "true");
				context.SetOutput("TableName", context.GetInput("TableName"));
				context.SetOutput("Required", "false");
				context.SetOutput("IsReadOnly", "false");
				context.SetOutput("Description", "This is a generated column, no description is available.");
				context.SetOutput("IsKey", "true");
				context.SetOutput("ColumnName", KeyColumnName);
				context.SetOutput("DataTypeName", "string");
				context.PushItem();
			}

			if (!StringUtil2.Tk(ParentTableName)) {
				context.SetOutput("@isschema","true");
				context.SetOutput("TableName",context.GetInput("TableName"));
				context.SetOutput("Required","false");
				context.SetOutput("IsReadOnly","false");
				context.SetOutput("Description","This is a generated column, no description is available.");
				context.SetOutput("IsKey","true");
				context.SetOutput("ColumnName",ParentTableName + KeyColumnName);
				context.SetOutput("DataTypeName","string");
				context.PushItem();
			}
		}

		PushColumns(context);
	}

	/// <summary>
	/// Both row callbacks go through ProcessRow, so a row counts toward RowScanDepth whichever
	/// callback delivers it.
	/// </summary>
	public void SinkContext(MIRORELContext context) {
		ProcessRow(context);
	}

	/// <summary>
	/// Records the JsonStreamRow.DefaultColumnName attribute in ColumnAliases under its lower-cased
	/// form, which ProcessRow and the JSONROWS fallback in Exec consult for display names.
	/// </summary>
	public void StartOperation(MIRORELContext context) {
		string pathComponent = context.GetOutputItem().GetAttr(JsonStreamRow.DefaultColumnName);
		if (!StringUtil2.Tk(pathComponent)) {
			ColumnAliases.S(pathComponent.ToLower(), pathComponent);
		}
	}

	public void EndOperation(MIRORELContext context) {
		ProcessRow(context);
	}

	/// <summary>
	/// The column layout is fixed from the first row and rebuilt only when a later row has more
	/// keys than there are names, so a wider row replaces a list built from a narrower one.
	/// </summary>
	private void ProcessRow(MIRORELContext context) {
		RowsSeen++;
		if (RowScanDepth > 0 && RowsSeen > RowScanDepth) {
			Abort();
			return;
		}
		MIRORELItem frow = context.GetOutputItem();
		if (ColumnNames == null || ColumnNames.Length < frow.GetKeyIndex().c()) {
			// Exclusion filter: the parent key column is always kept, because the loop breaks
			// before any test; any other key is dropped on the first excluded path that matches it
			// by either StringUtil2 test, the second test getting the excluded path with a
			// trailing "." ensured.
			if (ExcludedColumnPaths.yC() > 0) {
				ItemList<string> includedColumns = new ItemList<string>();
				AttributeEnumerator keyEnumerator = StringUtil2.jd(frow.GetKeyIndex());
				while (keyEnumerator.nwb()) {
					string s1 = (string) keyEnumerator.nwm();
					bool isKeyColumn = StringHelper.i(s1, ParentTableName + KeyColumnName);
					using (ItemEnumerator<string> excludedEnumerator = ExcludedColumnPaths.a()) {
						while (excludedEnumerator.MoveNext()) {
							string s = excludedEnumerator.Current;
							if (isKeyColumn) {
								break;
							}
							if (StringUtil2.kC(s, s1)) {
								s1 = null;
								break;
							} else if (StringUtil2.EE(s.EndsWith(".") ? s : s + ".", s1)) {
								s1 = null;
								break;
							}
						}
					}
					if (s1 != null) {
						includedColumns.Add(s1);
					}
				}
				// Kept keys are packed into consecutive slots, so dropping b from keys a, b, c
				// leaves two slots that still point at the row indexes of a and c.
				ColumnNames = new string[includedColumns.yC()];
				ColumnKeyIndexes = new int[includedColumns.yC()];
				for (int index = 0; index < includedColumns.yC(); index++) {
					ColumnNames [index] = ColumnAliases.ContainsKey(includedColumns.bf(index)) ? ColumnAliases.N(includedColumns.bf(index)) : includedColumns.bf(index);
					ColumnKeyIndexes [index] = (int) frow.GetKeyIndex().k(includedColumns.bf(index));
				}
			} else {
				// Without exclusions each key lands in the slot given by its own index, so the
				// arrays mirror the row's key order.
				ColumnNames = new string[frow.GetKeyIndex().c()];
				ColumnKeyIndexes = new int[frow.GetKeyIndex().c()];
				AttributeEnumerator keyEnumerator = StringUtil2.jd(frow.GetKeyIndex());
				while (keyEnumerator.nwb()) {
					string s = (string) keyEnumerator.nwm();
					int i = (int) frow.GetKeyIndex().k(s);
					ColumnNames [i] = ColumnAliases.ContainsKey(s) ? ColumnAliases.N(s) : s;
					ColumnKeyIndexes [i] = i;
				}
			}
		}

		// Every scanned row feeds DetectType again for every column, not only the first row.
		for (int i = 0; i < ColumnNames.Length; i++) {
			// A column with more than one value in a row is forced to string, and the first
			// position where that happened is remembered in ColumnOrdinals.
			if (frow.GetAttrCount(ColumnKeyIndexes [i]) > 1) {
				if (!ColumnOrdinals.ContainsKey(ColumnNames[i])) {
					ColumnOrdinals.S(ColumnNames[i], i);
				}
				typeCache.SetType(ColumnNames[i], "string");
			}

			string value = frow.GetAttr(ColumnKeyIndexes[i], 0);
			bool isQuoted = false;
			// Surrounding double quotes are looked at only while the column is not already string;
			// the range 1 to valueLen - 1 passed to StringHelper.S lies between them, and isQuoted
			// marks the value for the check below.
			if (!StringUtil2.Tk(value) && !typeCache.GetTypeName(ColumnNames[i]).Equals("string")) {
				int valueLen = value.Length;
				if (valueLen > 0 && value[0] == '"' && value[valueLen - 1] == '"') {
					value = StringHelper.S(value, 1, valueLen - 1);
					isQuoted = true;
				}

			}

			// A quoted number stays string: for "\"42\"", if the inner text is detected as
			// integer, isQuoted still forces string. The same reset applies to every column when
			// row-scan typing is off.
			string columnType = typeCache.DetectType(ColumnNames[i], value);
			bool isNumber = columnType.Equals("integer") || columnType.Equals("long") || columnType.Equals("double") || columnType.Equals("boolean") || columnType.Equals("decimal");
			if (!UseRowScanTypes || (isQuoted && isNumber)) {
				typeCache.SetType(ColumnNames[i], "string");
			}
		}
	}

	/// <summary>
	/// Emits the schema: sorts the names if the sorttablecolumns input asks, clears the output
	/// item, works out which flattened paths are parents of other columns, then pushes one item per
	/// column and optionally a resource URI column.
	/// </summary>
	private void PushColumns(MIRORELContext context) {
		if (ColumnNames == null) {
			return;
		}
		if (StringUtil2.kd(context.GetInput("sorttablecolumns"), true)) {
			bool sortByOrdinal = StringUtil2.kd(context.GetInput("sorttablecolumnsordinal"), false);
			ColumnNames = StringUtil2.uq(ColumnNames, sortByOrdinal);
		}
		bool pushedPrefixedKeyColumns = false;
		if (jsonSink != null) {
			pushedPrefixedKeyColumns = ((DocumentFlattener) jsonSink).GetPathMap().V() > 0;
		}
		bool pushedRemappedColumnNames = false;
		if (jsonSink != null) {
			pushedRemappedColumnNames = ((DocumentFlattener) jsonSink).GetAliases().V() > 0;
		}

		// Cleared so values from the scanned rows are not carried into the schema items.
		context.GetOutputItem().GetKeyIndex().Clear();
		context.GetOutputItem().GetValues().Clear();

		ItemList<string> columnPaths = new ItemList<string>();
		VariableDictionary<string, string> columnPathPrefixMapping = new VariableDictionary<string, string>();

		// Collects each prefix of a column's path that ends before a '/', up to its last '/'.
		// Starting from an empty builder, "/a/b/c" adds "", "/a" and "/a/b", so a column whose own
		// path is "/a/b" counts as a parent and is typed string below. A path whose only '/' is at
		// index 0 adds nothing.
		TextBuilder2 pathBuilder = new TextBuilder2();
		if (jsonSink != null) {
			for (int i = 0; i < ColumnNames.Length; i++) {
				string path;
				// A flattened path ending in "[nameElement]" marks an element-name column; those
				// 13 characters are cut off before normalizing.
				if (RepeatElementPaths.c() > 0 && StringUtil2.kq(jsonSink.GetFlattenedValues().N(ColumnNames[i]), "").EndsWith("[nameElement]")) {
					string temp = jsonSink.GetFlattenedValues().N(ColumnNames[i]);
					path = NormalizePath(StringHelper.S(temp, 0, temp.Length - 13));
				} else {
					path = NormalizePath(jsonSink.GetFlattenedValues().N(ColumnNames[i]));
				}
				pathBuilder.t(0);
				int lastIndex = path.LastIndexOf('/');
				if (lastIndex != 0) {
					for (int j = 0; j <= lastIndex; j++) {
						char c = path[j];
						if (c == '/') {
							columnPathPrefixMapping.S(pathBuilder.ToString(), "");
						}
						pathBuilder.nwd(c);
					}
				}
			}
		}


			for (int i = 0; i < ColumnNames.Length; i++) {
				context.GetOutputItem().UseVectorItem(true);
				string col = StringUtil2.JE(ColumnNames[i], " ", "_");
				col = StringUtil2.JE(col, "*", "" + PathDelimiter);
				// Every pushed item repeats the table-level attributes; the column-specific ones
				// follow.
				context.SetOutput("@isschema", "true");
				context.SetOutput("TableName", context.GetInput("TableName"));
				context.SetOutput("Required", "false");
				context.SetOutput("IsReadOnly", "false");
				context.SetOutput("Description", "This is a generated column, no description is available.");
				bool isKey = false;
				string xPath = null;
				if (jsonSink != null) {
					// When prefixed key columns exist, the part of col up to and including its
					// last ColumnPrefixDelimiter is swapped for its entry in GetPathMap, keeping
					// the rest of the name.
					if (pushedPrefixedKeyColumns) {
						int colInd = col.LastIndexOf(ColumnPrefixDelimiter) + 1;
						string colPrefix = StringHelper.S(col, 0, colInd);
						if (((DocumentFlattener) jsonSink).GetPathMap().ContainsKey(colPrefix)) {
							colPrefix = ((DocumentFlattener) jsonSink).GetPathMap().N(colPrefix);
							col = colPrefix + StringHelper.S(col, colInd);
						}
					}
					if (RepeatElementPaths.c() > 0 && StringUtil2.kq(jsonSink.GetFlattenedValues().N(ColumnNames[i]), "").EndsWith("[nameElement]")) {
						string temp = jsonSink.GetFlattenedValues().N(ColumnNames[i]);
						xPath = NormalizePath(StringHelper.S(temp, 0, temp.Length - 13));
						context.SetOutput("other:pushElementName", "true");
					} else {
						xPath = NormalizePath(jsonSink.GetFlattenedValues().N(ColumnNames[i]));
					}

					// Key flags: a name in GetKeyNames is a key as is, a name in GetAliases is a
					// key renamed to its alias, and anything else is not a key.
					if (((DocumentFlattener) jsonSink).GetKeyNames().Contains(ColumnNames[i])) {
						context.SetOutput("IsKey", "true");
						isKey = true;
					} else if (pushedRemappedColumnNames && ((DocumentFlattener) jsonSink).GetAliases().ContainsKey(ColumnNames[i])) {
						col = ((DocumentFlattener) jsonSink).GetAliases().N(ColumnNames[i]);
						context.SetOutput("IsKey", "true");
						isKey = true;
					} else {
						context.SetOutput("IsKey", "false");
					}

					// Foreign-key columns reference the parent table's key or, without a parent
					// table name, the table named by the column minus its KeyColumnName suffix:
					// "orders_id" with "_id" gives "[orders].[_id]".
					if (((DocumentFlattener) jsonSink).GetKeyColumnList().Contains(ColumnNames[i])) {
						if (!StringUtil2.Tk(ParentTableName)) {
							context.SetOutput("References", QualifiedReference(ParentTableName, KeyColumnName));
						} else {
							context.SetOutput("References", QualifiedReference(ColumnNames[i].Substring(0, ColumnNames[i].Length - KeyColumnName.Length), KeyColumnName));
						}
						isKey = true;
					}
				} else if (xmlSink != null) {
					xPath = ColumnNames[i];
				}

				// A column whose path is a prefix of another column's path is treated as a
				// container and typed string below.
				bool inColumnPathPrefixMapping = jsonSink != null && columnPathPrefixMapping.ContainsKey(xPath);

				context.SetOutput("other:xPath", xPath);
				if (jsonSink != null && ((DocumentFlattener) jsonSink).IsEscaped()) {
					if (col.IndexOf("~bs~") >= 0) {
						col = StringUtil2.JE(col, "~bs~", "" + PathDelimiter);

					}
					if (col.IndexOf("~fs~") >= 0) {
						col = StringUtil2.JE(col, "~fs~", "" + PathDelimiter);
					}
				}
				col = StringUtil2.Y(columnPaths, col, true);
				context.SetOutput("ColumnName", col);

				string dataType;
				string columnLengthAtt;

				// Keys and container columns are always string; other columns take the detected
				// type, with currency reported as decimal.
				if (isKey || inColumnPathPrefixMapping) {
					dataType = "string";
				} else {
					dataType = typeCache.GetTypeName(ColumnNames[i]);
				}

				// Size attribute by type: string uses ColumnSize; decimal, boolean, date and
				// datetime get none; every other type uses NumericPrecision, filled from the type
				// cache.
				columnLengthAtt = "NumericPrecision";

				if (dataType.Equals("currency")) {
					dataType = "decimal";
				}

				if (dataType.Equals("decimal")) {
					columnLengthAtt = null;
				}

				context.SetOutput("DataTypeName", dataType);

				if (dataType.Equals("string")) {
					columnLengthAtt = "ColumnSize";
				} else if (dataType.Equals("boolean") || dataType.Equals("date") || dataType.Equals("datetime")) {
					columnLengthAtt = null;
				}

				if (columnLengthAtt != null) {
					context.SetOutput(columnLengthAtt, "" + typeCache.GetSize(ColumnNames[i]));
				}

				context.PushItem();
			}

		// Optionally adds a read-only column named ResourceUriColumn; the attributes left from the
		// last column are cleared first so none carry over.
		if (StringUtil2.kd(context.GetInput("includeresourcecolumns"), false)) {
			context.GetOutputItem().UseVectorItem(true);
			context.GetOutputItem().ClearAttrs("*");
			context.SetOutput("@isschema", "true");
			context.SetOutput("ColumnName", ResourceUriColumn);
			context.SetOutput("TableName", context.GetInput("TableName"));
			context.SetOutput("Required", "false");
			context.SetOutput("IsReadOnly", "true");
			context.SetOutput("Description", "The URI of the XML Resource.");
			context.PushItem();
		}
	}

	/// <summary>
	/// Wraps both names in brackets, so ("orders", "_id") gives "[orders].[_id]".
	/// </summary>
	private string QualifiedReference(string table, string key) {
		return "[" + table + "].[" + key + "]";
	}

	/// <summary>
	/// Returns the path unchanged when it holds no '.' and escaping is off. Otherwise rebuilds it
	/// from the components StringUtil2.EY returns, writing '/' before each and bracketing any
	/// component that holds a '.' or, with escaping on, an escape token; a component "b.c" becomes
	/// "[b.c]".
	/// </summary>
	private string NormalizePath(string path) {
		if (path.IndexOf('.') < 0 && jsonSink != null && !((DocumentFlattener) jsonSink).IsEscaped()) {
			return path;
		}
		TextBuilder2 vNormed = new TextBuilder2();
		string[] components = StringUtil2.EY(path, true, "/");
		for (int i = 0; i < components.Length; i++) {
			vNormed.nwd("/");
			bool vNamed = false;
			if (jsonSink != null && ((DocumentFlattener) jsonSink).IsEscaped()) {
				if (components[i].IndexOf("~bs~") >= 0) {
					components [i] = StringUtil2.JE(components[i], "~bs~", "\\");
					vNamed = true;
				}
				if (components [i].IndexOf("~fs~") >= 0) {
					components [i] = StringUtil2.JE(components[i], "~fs~", "/");
					vNamed = true;
				}
			}
			if (components [i].IndexOf('.') >= 0) {
				vNamed = true;
			}
			if (vNamed) {
				vNormed.nwd("[").nwd(components [i]).nwd("]");
			}else{
				vNormed.nwd(components [i]);
			}
		}
		return vNormed.ToString();
	}

	/// <summary>
	/// Name of the optional resource URI column; static, so every instance shares it.
	/// </summary>
	public static string ResourceUriColumn = "_ResourceURI";

	/// <summary>
	/// Set in Exec from TypeDetectionScheme; when false every detected type is overwritten with
	/// string.
	/// </summary>
	internal bool UseRowScanTypes = true;

	/// <summary>
	/// First character of the pathdelimiter input, used when normalizing excluded paths and
	/// building column names.
	/// </summary>
	internal char PathDelimiter = '.';

	/// <summary>
	/// Replaced by a new list in the JSON branch of Exec; ProcessRow filters keys against it, while
	/// the JSONROWS branch leaves it as created here.
	/// </summary>
	internal ItemList<string> ExcludedColumnPaths = new ItemList<string>();

	/// <summary>
	/// Parent table name from the parenttablename input; combined with KeyColumnName it names the
	/// parent reference key column.
	/// </summary>
	internal string ParentTableName = "";

	internal string KeyColumnName = "";

	internal string ColumnPrefixDelimiter = ":";

	/// <summary>
	/// Filled in Exec from the repeat paths ending in PercentMarker; PushColumns consults it before
	/// looking for the "[nameElement]" suffix.
	/// </summary>
	internal HeaderCollection RepeatElementPaths = new HeaderCollection();

	/// <summary>
	/// First column index at which each multi-valued column was seen, written only by ProcessRow.
	/// </summary>
	internal VariableDictionary<string, int> ColumnOrdinals = new VariableDictionary<string, int>();

	/// <summary>
	/// Aliases recorded by StartOperation under lower-cased keys; ProcessRow uses them for display
	/// names when a key is present.
	/// </summary>
	internal VariableDictionary<string, string> ColumnAliases = new VariableDictionary<string, string>();
}
}
