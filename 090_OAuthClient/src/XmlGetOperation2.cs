/*
 * Runs an XML-backed query for one item, either resuming a cursor saved in the context's state
 * store or starting a new read. The fresh-read paths differ by case: with no parsed SQL the URIs
 * are read directly through XmlGetOperation3, a stored procedure maps its filtered parameter list,
 * and a table statement maps that table's columns. Before a table read, repeat-element and
 * parent-path attributes are set from the table name, the data model and context table info. The
 * class is also the callback for every produced row, so FireItem shares the pushResults and
 * cacheEnabled state set by the Execute methods.
 */
using EvdeFen.Sql;
using System.Collections.Generic;
using System;
using MelmeTro;
using System.Text;

namespace OAuthClient {
	/// <summary>
	/// Fields such as item, context, sqlParser, connection, uris, iterator, cacheEnabled and
	/// documentCache come from the ProviderOperation base, so Initialize must run before either
	/// Execute method uses them.
	/// </summary>
	internal class XmlGetOperation2 : ProviderOperation, MelmeTro.MIRORELOperation, MelmeTro.MIRORELCallback {
		/// <summary>
		/// True for non-DML statements; while false, FireItem has not yet emitted the affected-rows
		/// item, and the Execute methods push one themselves if it is still false after mapping
		/// ends.
		/// </summary>
		private bool pushResults = false;

		public string Info() {
			return "";
		}

		public void Exec(MelmeTro.MIRORELContext context) {
			// Initialize has to come first because the BackwardsCompatibilityMode check reads the
			// item it sets up.
			Initialize(context);
			if (StringUtil2.ParseBoolean(item.GetAttr("BackwardsCompatibilityMode"), false)) {
				ExecuteLegacy(context);
			} else {
				ExecuteQuery(context);
			}
		}

		public void ExecuteLegacy(MelmeTro.MIRORELContext context) {
			// The id ties the saved cursor to this connection key; it is also written to the item
			// so the read started below stores its cursor under the same id.
			string iteratorId = "XML-" + ProviderUtilities.GetConnectionKey(context, item);
			item.SetAttr("iteratorid", iteratorId);

			// Paging defaults to on only for a parsed statement that is not SELECT, SELECT INTO or
			// a stored procedure; with no parser it defaults to off, and enablepaging overrides
			// either default.
			bool defaultPageValue = sqlParser != null && sqlParser.GetStatementType() != StatementType.SELECT
				&& sqlParser.GetStatementType() != StatementType.SELECTINTO
				&& !sqlParser.IsStoredProcedure();
			cacheEnabled = StringUtil2.ParseBoolean(item.GetAttr("enablepaging"), defaultPageValue);
			// A null entry means no earlier call left a cursor, which leads into the fresh-read
			// branch.
			ResultSetCursor state = (ResultSetCursor)((StateStore2)context.GetObject("statestore")).Get(iteratorId);
			if (state != null) {
				iterator = state.Iterator;
			} else {
				iterator = null;
			}
			// A saved cursor is resumed only when paging is off; with paging on, the query is
			// always run again.
			if (iterator != null && !cacheEnabled) {
				if (iterator.HasNext()) {
					PushIterator(this.context, item, iterator);
				} else {
					iterator.End();
				}
			} else {
				item.SetAttr("usevectoritems", "TRUE");
				// Keeps any caller value and writes "FALSE" only when none was given.
				item.SetAttr("getallrepeatelementtags", StringUtil2.GetString(item.GetAttr("getallrepeatelementtags"), "FALSE"));
				// Rows are pushed as they are read only when paging is off; with paging on they
				// are held back.
				if (cacheEnabled) {
					item.SetAttr("pushrowsnext", "FALSE");
				} else {
					item.SetAttr("pushrowsnext", "TRUE");
				}
				// Each ';'-separated XPath becomes an indexed repeatelement, for example
				// "/a/b;/a/c" gives index 0 "/a/b" and index 1 "/a/c"; explicit repeatelement
				// attributes always take priority.
				if (item.GetAttrCount("repeatelement") == 0 && !StringUtil2.IsEmptyOrNull(item.GetAttr("xpath"))) {
					int repeatIndex = 0;
					foreach (string xpath in StringUtil2.ConvertToStringArray(item.GetAttr("xpath"), true, ";")) {
						item.SetAttr("repeatelement", xpath, repeatIndex);
						repeatIndex++;
					}
				}
				// Without a parsed statement the URIs are read directly, as in ExecuteQuery.
				if (sqlParser == null) {
					XmlGetOperation3 operation = new XmlGetOperation3();
					operation.SetUris(uris);
					this.context.Call(operation, item, this);
				} else if (sqlParser.IsStoredProcedure()) {
					ColumnSource resultsInfo = GetProcedureResultColumns();
					ApplyAggregateSplits(item, resultsInfo);
					ExecuteWithMappings(this.context, resultsInfo, item, this, !cacheEnabled);
				} else {
					SqlTable statementTable = sqlParser.GetStatement().GetTable();
					{
						string tableName = statementTable.GetName();
						// For a local URI, the URI is swapped for the target resolved from the
						// table name, and the original stays if nothing resolves.
						if (PathResolver.IsLocalPath(item.GetAttr("uri"))) {
							string schemaLocation = PathResolver.GetTargetUri(this.context, tableName);
							if (!StringUtil2.IsEmptyOrNull(schemaLocation)) {
								item.SetAttr("uri", schemaLocation);
							}
						}
						ColumnSource resultsInfo = new ColumnSource(ProviderUtilities.FetchColumns((IDataConnection)connection, statementTable.GetCatalog(), statementTable.GetSchema(), statementTable.GetName()));
						ApplyAggregateSplits(item, resultsInfo);
						item.SetAttr("query:table", statementTable.GetName());
						// INSERT, UPDATE, UPSERT and DELETE report an affected-row count rather
						// than rows, which FireItem relies on through pushResults.
						bool isDml = sqlParser.GetStatementType() == StatementType.INSERT
							|| sqlParser.GetStatementType() == StatementType.UPDATE
							|| sqlParser.GetStatementType() == StatementType.UPSERT
							|| sqlParser.GetStatementType() == StatementType.DELETE;
						this.pushResults = !isDml;
						ExecuteWithMappings(this.context, resultsInfo, item, this, !cacheEnabled);
						// Still false means no row reached FireItem during mapping, so one item
						// with @affectedrows=1 is pushed here to make sure the caller gets a
						// count.
						if (!pushResults) {
							this.context.SetOutput("@affectedrows", "1");
							this.context.PushItem();
						}
					}
				}
			}
		}

		/// <summary>
		/// Each column whose valueformat is "aggregate" (in any case) adds its lower-cased XPath
		/// and lower-cased name to splitaggregatepath and splitaggregatename; both are appended
		/// together, so the two lists stay paired by position.
		/// </summary>
		private void ApplyAggregateSplits(MelmeTro.MIRORELItem item, ColumnSource resultsInfo) {
			for (int i = 0; i < resultsInfo.GetCount(); i++) {
				string valueFormat = StringUtil2.GetString(resultsInfo.GetOption(i, "other:valueformat"), "").ToLower();
				if (valueFormat.Equals("aggregate")) {
					string xpath = StringUtil2.GetString(resultsInfo.GetOption(i, "other:xPath"), "").ToLower();
					string columnName = resultsInfo.GetName(i);
					item.AppendAttr("splitaggregatepath", xpath);
					item.AppendAttr("splitaggregatename", columnName.ToLower());
				}
			}
		}

		public void ExecuteQuery(MelmeTro.MIRORELContext context) {
			string iteratorId = "XML-" + ProviderUtilities.GetConnectionKey(context, item);
			item.SetAttr("iteratorid", iteratorId);

			// Same paging default as the legacy path: on only for parsed statements that are
			// neither SELECT, SELECT INTO nor stored procedures.
			bool defaultPageValue = sqlParser != null && sqlParser.GetStatementType() != StatementType.SELECT
				&& sqlParser.GetStatementType() != StatementType.SELECTINTO
				&& !sqlParser.IsStoredProcedure();
			cacheEnabled = StringUtil2.ParseBoolean(item.GetAttr("enablepaging"), defaultPageValue);
			ResultSetCursor state = (ResultSetCursor)((StateStore2)context.GetObject("statestore")).Get(iteratorId);
			if (state != null) {
				iterator = state.Iterator;
			} else {
				iterator = null;
			}
			if (iterator != null && !cacheEnabled) {
				if (iterator.HasNext()) {
					PushIterator(this.context, item, iterator);
				} else {
					// When a resumed cursor is exhausted, errors gathered by the reader that
					// produced it are written out, provided the state still holds that reader.
					iterator.End();
					XmlGetOperation3 source = state.Source;
					if (source != null) {
						WriteErrors(source);
					}
				}
			} else {
				if (cacheEnabled) {
					item.SetAttr("pushrowsnext", "FALSE");
				} else {
					item.SetAttr("pushrowsnext", "TRUE");
					// Only on the streaming path can read errors be pushed into the result set,
					// and only when ResolveUris returns true.
					if (ResolveUris(this.context, item)) {
						item.SetAttr("pusherrorsinresultset", "TRUE");
					}
				}
				if (sqlParser == null) {
					XmlGetOperation3 operation = new XmlGetOperation3();
					operation.SetUris(uris);
					this.context.Call(operation, item, this);
				} else if (sqlParser.IsStoredProcedure()) {
					// The repeat elements are expanded from xpath only for stored procedures here;
					// table reads get them from ApplyRepeatElements below.
					if (item.GetAttrCount("repeatelement") == 0 && !StringUtil2.IsEmptyOrNull(item.GetAttr("xpath"))) {
						int repeatIndex = 0;
						foreach (string xpath in StringUtil2.ConvertToStringArray(item.GetAttr("xpath"), true, ";")) {
							item.SetAttr("repeatelement", xpath, repeatIndex);
							repeatIndex++;
						}
					}
					ColumnSource resultInfo = GetProcedureResultColumns();
					ApplyAggregateSplits(item, resultInfo);
					ExecuteWithMappings(this.context, resultInfo, item, this, !cacheEnabled);
				} else {
					string dataModel;
					bool isStarSchema;
					// An item-level datamodel overrides the connection's DataModel property; both
					// fall back to DocumentModel, and only a value equal to RelationalModel,
					// compared after upper-casing, selects the star-schema branch.
					if (!StringUtil2.IsEmptyOrNull(item.GetAttr("datamodel"))) {
						dataModel = StringUtil2.GetString(item.GetAttr("datamodel"), DocumentModel);
						isStarSchema = dataModel.ToUpper().Equals(RelationalModel);
					} else {
						dataModel = StringUtil2.GetString(connection.GetConnectionProperty("DataModel"), DocumentModel);
						isStarSchema = dataModel.ToUpper().Equals(RelationalModel);
					}
					SqlTable statementTable = sqlParser.GetStatement().GetTable();
					item.SetAttr("query:table", statementTable.GetName());
					if(StringUtil2.GetString(item.GetAttr("xmlformat"), "XML").ToUpper().Equals("XMLTABLE")) {
						EvdeFen.Sql.TableInfo tableInfo;
						// MIRORELExceptions pass through unchanged and any other failure is
						// wrapped in TimeParseException.
						try {
							tableInfo = ProviderUtilities.GetContextTables(context, statementTable.GetName(), true);
						} catch(MIRORELException) {
							throw;
						} catch(Exception e) {
							throw new TimeParseException(e);
						}
						ApplyTableInfo(item, tableInfo);
					} else if (isStarSchema) {
						string factCatalog = "";
						string factSchema = "";
						string factTable = "";
						string factName = "";

						// The name is split by its first and last dots: "a.b.c" gives factCatalog
						// "a", factTable "b.c", factSchema "c" and factName "b", while "a.b" gives
						// catalog "a", table "b", schema "b" and an empty factName. A name with no
						// dot, or one starting with a dot, leaves all four empty.
						int fsDotLoc = statementTable.GetName().LastIndexOf('.');
						if (fsDotLoc > 0) {
							factSchema = statementTable.GetName().Substring(fsDotLoc + 1);
							int idx = statementTable.GetName().IndexOf('.');
							factCatalog = statementTable.GetName().Substring(0, idx);
							factTable = statementTable.GetName().Substring(idx + 1);
							if (idx < fsDotLoc) {
								factName = statementTable.GetName().Substring(idx + 1, fsDotLoc - idx - 1);
							}
						}
						string startpath = null;
						string parentTablePath = null;
						// The lookup uses the last name segment when there is one; if it fails,
						// startpath and parentTablePath simply stay null.
						try {
							EvdeFen.Sql.TableInfo tableInfo = ProviderUtilities.GetContextTables(context, !StringUtil2.IsEmptyOrNull(factSchema)
							                                                 ? factSchema
							                                                 : statementTable.GetName(), true);
							startpath = tableInfo.GetExtraInfo("xpath");
							parentTablePath = tableInfo.GetExtraInfo("parenttablepath");
							// A start path that already ends with the last segment is treated as
							// addressing the table itself, so the catalog and table parts are
							// cleared and the simple branch below is taken.
							if(startpath != null && !StringUtil2.IsEmptyOrNull(factSchema) && startpath.EndsWith(factSchema)) {
								factCatalog = "";
								factTable = "";
							}
						} catch (Exception) { }
						// For a dotted name with no start path, the XPath comes from the catalog's
						// table info, then from the item, and an error is raised if both are
						// empty.
						if (!StringUtil2.IsEmptyOrNull(factCatalog) && StringUtil2.IsEmptyOrNull(startpath)) {
							try {
								startpath = ProviderUtilities.GetContextTables(context, factCatalog, false).GetExtraInfo("xpath");
							} catch(Exception) {}
							if(StringUtil2.IsEmptyOrNull(startpath)) {
								startpath = item.GetAttr("xpath");
							}
							if (StringUtil2.IsEmptyOrNull(startpath)) {
								throw new MIRORELException("XMLGet", "Vertically flattening tables defined in RSD files is not permitted.  A XPath must be specified to vertically flatten this table.");
							}
							// The parent path from ApplyRepeatElements gets ".factName" appended
							// when the name had a middle segment.
							string parentPath = ApplyRepeatElements(item, startpath, factCatalog, factTable, dataModel);
							item.SetAttr("parenttablepath", StringUtil2.IsEmptyOrNull(factName)
							          ? parentPath
							          : parentPath + "." + factName);
						} else {
							if(StringUtil2.IsEmptyOrNull(startpath)) {
								startpath = item.GetAttr("xpath");
							}
							// A parent path recorded for the table is copied to the item only when
							// present; otherwise any existing item value is kept.
							if (!StringUtil2.IsEmptyOrNull(parentTablePath)) {
								item.SetAttr("parenttablepath", parentTablePath);
							}
							ApplyRepeatElements(item, startpath, factCatalog, factTable, dataModel);
						}
					} else {
						string factCatalog = "";
						string factTable = "";
						// Only the first dot splits here, so "orders.items.x" gives catalog
						// "orders" and table "items.x".
						int dotLoc = statementTable.GetName().IndexOf('.');
						if (dotLoc > 0) {
							factCatalog = statementTable.GetName().Substring(0, dotLoc);
							factTable = statementTable.GetName().Substring(dotLoc + 1);
						}
						// Set only when the context-table lookup succeeds, and used below to
						// choose between the two error messages.
						bool foundTable = false;
						string xpath = null;
						try {
							xpath = ProviderUtilities.GetContextTables(context, !StringUtil2.IsEmptyOrNull(factCatalog)
							                         ? factCatalog : statementTable.GetName(), false).GetExtraInfo("xpath");
							foundTable = true;
						} catch (Exception) {}
						if(StringUtil2.IsEmptyOrNull(xpath)) {
							xpath = item.GetAttr("xpath");
						}
						// A table name without a dot may go on with an empty XPath, but a dotted
						// name always needs one.
						if(!StringUtil2.IsEmptyOrNull(factCatalog)) {
							if (!foundTable && StringUtil2.IsEmptyOrNull(xpath)) {
								throw new MIRORELException("XMLGet", "Invalid vertical table specified for the provided XPaths.  The vertical table must start with the last element in the XPath.");
							} else if (StringUtil2.IsEmptyOrNull(xpath)) {
								throw new MIRORELException("XMLGet", "Vertically flattening tables defined in RSD files is not permitted.  A XPath must be specified to vertically flatten this table.");
							}
						}
						{
							ApplyRepeatElements(item, xpath, factCatalog, factTable, dataModel);
						}
					}
					// For SELECT, only column names with a dot after the first character are
					// collected and handed to the table mapping.
					ItemQueue<string> columnNameSet = new ItemQueue<string>();
					if (sqlParser.GetStatementType() == StatementType.SELECT) {
						foreach (SqlColumn column in sqlParser.GetSelect().GetColumns()) {
							if(column.GetColumnName().IndexOf('.') > 0) {
								columnNameSet.Add(column.GetColumnName());
							}
						}
					}
					bool isDml = sqlParser.GetStatementType() == StatementType.INSERT || sqlParser.GetStatementType() == StatementType.UPDATE
						|| sqlParser.GetStatementType() == StatementType.UPSERT || sqlParser.GetStatementType() == StatementType.DELETE;
					this.pushResults = !isDml;
					{
						EvdeFen.Sql.ColumnInfo[] resultSetColumns = ProviderUtilities.FetchColumns((IDataConnection)connection, statementTable.GetCatalog(), statementTable.GetSchema(), statementTable.GetName());

						ExecuteTableMapping(this.context, columnNameSet, new ColumnSource(resultSetColumns), item, this, !cacheEnabled);
					}

					if (!pushResults) {
						this.context.SetOutput("@affectedrows", "1");
						this.context.PushItem();
					}
				}
			}
		}
		
		/// <summary>
		/// Resolves the procedure name, raising an error when none can be found, then takes the
		/// parameter list from the connection for its catalog, schema and name and builds the
		/// column source from it.
		/// </summary>
		private ColumnSource GetProcedureResultColumns() {
			SqlTable table;
			try {
				table = sqlParser.GetStoredProcedureName();
			} catch (MIRORELException) {
				throw;
			} catch (Exception e) {
				throw new MIRORELException("JSON", StringUtil2.GetErrorMessage(e), e);
			}
			if (table == null) {
				throw new MIRORELException("JSON", "Could not determine result columns for stored procedure");
			}
			ProcedureParameterList results = connection.q(table.GetCatalog(), table.GetSchema(), table.GetName());
			// The index moves forward only when an entry is kept, because removing an entry shifts
			// the later entries down; only entries with parameter type 6 remain.
			int i = 0;
			while (i < results.GetCount()) {
				if (results.GetParamTypeAt(i) != 6) {
					results.Remove(results.GetParameterInfo(i));
				} else {
					i++;
				}
			}
			return new ColumnSource(results);
		}
		
		/// <summary>
		/// Called once for each produced row, both during the Execute methods and when a resumed
		/// cursor pushes rows.
		/// </summary>
		public void FireItem(MelmeTro.MIRORELItem item) {
			// With paging on, the document cache is asked whether the row is extra, and such rows
			// are passed to SetFalseFieldFor before being pushed.
			if (cacheEnabled && documentCache != null && documentCache.IsExtra(item)) {
				documentCache.SetFalseFieldFor(item);
			}
			// For DML only the first fired row goes into this block: its attributes are saved into
			// a new item (keeping its vector setting), an @affectedrows=1 item is pushed, and the
			// saved attributes are copied into the context's output item. A row that already has
			// @affectedrows skips the extra push.
			if (!pushResults) {
				if (StringUtil2.IsEmptyOrNull (item.GetAttr ("@affectedrows"))) {
					MelmeTro.MIRORELItem outItem = context.CreateItem ();
					if (item.IsVectorItem ()) {
						outItem.UseVectorItem (true);
					}
					StringUtil2.CopyItem (item, outItem, false);
					context.SetOutput ("@affectedrows", "1");
					context.PushItem ();
					StringUtil2.CopyItem (outItem, context.GetOutputItem (), false);
				}
				// Setting this also tells the Execute methods that no fallback affected-rows item
				// is needed.
				pushResults = true;
			}
			context.PushItem ();
		}
	}
}
