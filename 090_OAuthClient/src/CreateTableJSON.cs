/*
 * Builds the table rows of a JSON metadata listing, pushing one output item per table. Exec reads
 * the catalog and schema names and stops unless ProviderUtilities.IsTableType holds. It then
 * either emits one compatibility row, or resolves candidate URIs and lets TryMetadataUris run
 * EmitSchemaRows on them. EmitSchemaRows takes one of four paths: JSONROWS prefix paths, a single
 * table named by the TableName property, one table per path in the relational model, or one
 * top-level document table.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using MelmeTro;
using EvdeFen.Sql;
using EvdeFen.Sql.MIROREL;

namespace OAuthClient {
	internal class JsonSysTablesOperation : JsonProviderBase, MIRORELOperation {
		/// <summary>
		/// Set from ResolveUris; only JSONROWS rows and top-level document rows then carry
		/// other:pusherrorsinresultset TRUE.
		/// </summary>
		internal bool pushErrors;
		/// <summary>
		/// These are filled at the start of Exec and copied into every row.
		/// </summary>
		internal string catalogName;
		internal string schemaName;

		#region MIRORELServiceProvider Interface

		public string Info() {
			return "";
		}

		public void Exec(MIRORELContext context) {

			Initialize(context);

			catalogName = Connection.GetCatalogName();
			schemaName = Connection.GetSchemaName();

			if(!ProviderUtilities.IsTableType(Context))
				return;

			// In BackwardsCompatibilityMode no document is read. The first entry from
			// PathResolver.ListChildren, or null when it returns null, becomes other:uri.
			if (StringUtil2.kd(WorkItem.GetAttr("BackwardsCompatibilityMode"), false)) {
				string[] filteredUris = PathResolver.ListChildren(WorkItem.GetAttr("URI", 0), Context, WorkItem, true);
				EmitTableRow(context, (filteredUris != null ? filteredUris[0] : null));
			}

			else
			{
				pushErrors = ResolveUris(Context, WorkItem);
				TryMetadataUris(context);
			}
		}

		/// <summary>
		/// Pushes at most one row. The row takes the TableName property's value when that value
		/// fails StringUtil2.Tk. Otherwise it is named JSONData and is pushed only if the item's
		/// uri fails Tk.
		/// </summary>
		public void EmitTableRow(MIRORELContext context, string pushedDownUri) {
			if (!StringUtil2.Tk(Connection.GetConnectionProperty("TableName"))) {
				Context.SetOutput("BaseCatalogName", catalogName);
				Context.SetOutput("BaseSchemaName", schemaName);
				Context.SetOutput("tablename", Connection.GetConnectionProperty("TableName"));
				Context.SetOutput("TableType", "TABLE");
				Context.SetOutput("other:uri", pushedDownUri);
				Context.PushItem();
			} else {
				if (!StringUtil2.Tk(WorkItem.GetAttr("uri"))) {
					Context.SetOutput("BaseCatalogName", catalogName);
					Context.SetOutput("BaseSchemaName", schemaName);
					Context.SetOutput("tablename", "JSONData");
					Context.SetOutput("TableType", "TABLE");
					Context.SetOutput("other:uri", pushedDownUri);
					Context.PushItem();
				}
			}
		}

		public void TryMetadataUris(MIRORELContext context) {

			// Use the metadatadiscoveryuri if set
			if(StringUtil2.Tk(WorkItem.GetAttr("metadatadiscoveryuri"))) {
				ILogger L = ProviderUtilities.GetLogger(Context);
				Exception lastException = null;

				// Each URI is written into the item's uri attribute, which EmitSchemaRows reads,
				// and then tried in order. The first call that returns ends the method; a failing
				// URI is logged when a logger exists and skipped.
				using (IEnumerator<string> uriItr = Uris.a()) {
					while (uriItr.MoveNext()) {
						string uri = uriItr.Current;
						WorkItem.SetAttr("uri", uri);

						try {
							EmitSchemaRows(context);
							return;
						}
						catch (Exception ex) { 
							lastException = ex;
							if (L != null) {
								L.Log(LogLevel.Error, LogCategory.MetaSchema.WithDetail("JSONValidation"), uri + " is not a valid JSON resource.");
								L.Log(LogLevel.Error, LogCategory.MetaSchema.WithDetail("JSONValidation"), ex);
							}
							continue;
						}
					}
				}

				// Reached only when no URI succeeded. With no URIs at all, lastException is null
				// and the error has no cause.
				if (lastException != null)
					throw new MIRORELException("TABLES", "Unable to find any valid JSON resource for supplied URI: " + StringUtil2.wZ(lastException), lastException);
				else
					throw new MIRORELException("TABLES", "Unable to find any valid JSON resource for supplied URI.");
			}

			else {
				// Here metadatadiscoveryuri becomes the only uri tried, and errors from
				// EmitSchemaRows propagate unchanged.
				WorkItem.SetAttr("uri", WorkItem.GetAttr("metadatadiscoveryuri"));
				EmitSchemaRows(context);
			}
		}

		public void EmitSchemaRows(MIRORELContext context) {

			string tbName = GetTableName2(WorkItem, null);
			// JSONROWS parses no document. Each jsonpath entry goes, by its prefix, to one output
			// column; a later entry with the same prefix replaces an earlier one, and an
			// unprefixed entry sets rowspath. The substring offsets 7, 11, 4 and 9 are the lengths
			// of the prefixes.
			if (StringUtil2.kq(Connection.GetConnectionProperty("JSONFormat"), "JSON").ToUpper().Equals("JSONROWS")) {
				if (StringUtil2.Tk(WorkItem.GetAttr("JSONPath")))
					throw new MIRORELException("JSONSysTables", "A JSONPath value must be specified when using the " + Connection.GetConnectionProperty("JSONFormat").ToUpper() + " JSONFormat.");
				Context.SetOutput("BaseCatalogName", catalogName);
				Context.SetOutput("BaseSchemaName", schemaName);
				using (IEnumerator<string> itr = QD_parseJSONPath(WorkItem.GetAttr("jsonpath")).a()) {
					while (itr.MoveNext()) {
						string path = itr.Current;
						if (path.StartsWith("column:")) {
							Context.SetOutput("columnspath", QD_convertPathToJSONPath(path.Substring(7)));
						} else if (path.StartsWith("columnname:")) {
							Context.SetOutput("columnnamepath", QD_convertPathToJSONPath(path.Substring(11)));
						} else if (path.StartsWith("row:")) {
							Context.SetOutput("rowspath", QD_convertPathToJSONPath(path.Substring(4)));
						} else if (path.StartsWith("rowvalue:")) {
							Context.SetOutput("rowvaluepath", QD_convertPathToJSONPath(path.Substring(9)));
						} else {
							Context.SetOutput("rowspath", QD_convertPathToJSONPath(path));
						}
					}
				}
				Context.SetOutput("jsonformat", Connection.GetConnectionProperty("JSONFormat").ToUpper());
				Context.SetOutput("tablename", tbName);
				Context.SetOutput("TableType", "TABLE");
				if (pushErrors)
					Context.SetOutput("other:pusherrorsinresultset", "TRUE");
				Context.PushItem();
			} else {
				// Outside JSONROWS a uri is required, and no row is pushed when the first uri
				// passes Tk.
				if (StringUtil2.Tk(WorkItem.GetAttr("uri", 0)))
					return;
				string origuri = WorkItem.GetAttr("uri", 0);

				// RELATIONAL gives one table per path; any other DataModel gives one document
				// table.
				bool relational = StringUtil2.kq(Connection.GetConnectionProperty("DataModel"), "DOCUMENT").ToUpper().Equals("RELATIONAL");
				string pathsep = StringUtil2.kq(Connection.GetConnectionProperty("PathSeparator"), "_");
				StringBuilder jsonpaths = new StringBuilder();
				TablesParser jsonParser = new TablesParser();

				ItemList<string> jsonpathlist;

				// When jsonpath passes Tk, the paths come from the repeatelement of each item the
				// TablesParser feed yields. Otherwise TablesParser runs with a callback that
				// discards items, and jsonpath is read after the call.
				if (StringUtil2.Tk(WorkItem.GetAttr("jsonpath"))) {
					jsonpathlist = new ItemList<string>();
					foreach (MIRORELItem item in Context.GetFeed(jsonParser, WorkItem, null)) {
						string rattr = item.GetAttr("repeatelement");
						jsonpathlist.Add(rattr);
						if (jsonpaths.Length > 0)
							jsonpaths.Append(";");
						jsonpaths.Append(QD_convertPathToJSONPath(rattr));
					}
				} else {
					Context.Call(jsonParser, WorkItem, new NullItemCallback());
					jsonpathlist = QD_parseJSONPath(WorkItem.GetAttr("jsonpath"));
					using (IEnumerator<string> itr = jsonpathlist.a()) {
						while (itr.MoveNext()) {
							string path = itr.Current;
							if (jsonpaths.Length > 0)
								jsonpaths.Append(";");
							jsonpaths.Append(QD_convertPathToJSONPath(path));
						}
					}
				}

				ValidateNestedPathList(jsonpathlist, Connection.GetConnectionProperty("DataModel"));

				string tablename = Connection.GetConnectionProperty("TableName");

				// A non-relational model with TableName failing Tk pushes one row under that name
				// and skips name generation.
				if (!relational && !StringUtil2.Tk(tablename)) {
					Context.SetOutput("BaseCatalogName", catalogName);
					Context.SetOutput("BaseSchemaName", schemaName);
					Context.SetOutput("tablename", tablename);
					Context.SetOutput("TableType", "TABLE");
					Context.SetOutput("other:metadatadiscoveryuri", origuri);
					if (jsonpaths.Length > 0)
						Context.SetOutput("other:jsonpath", jsonpaths.ToString());
					Context.PushItem();
					return;
				} else if (relational) {
					// r_JsonPath_TableName is keyed by the generated table name and holds its json
					// path; r_TableName_JsonPath only tracks names already taken. A name starts
					// from the last path part. While it is taken, it gains the next part up joined
					// by pathsep, and the older path's name is lengthened the same way.
					VariableDictionary<string, string> r_JsonPath_TableName = new VariableDictionary<string, string>();
					VariableDictionary<string, string> r_TableName_JsonPath = new VariableDictionary<string, string>();
					int i;
					for (i = 0; i < jsonpathlist.yC(); i++) {

						string jsonPath = jsonpathlist.bf(i);

						string[] jsonPathArr = StringUtil2.EY(jsonPath, true, "/");
						int currentIndex = jsonPathArr.Length - 1;
						string newTableName = StringUtil2.JE(jsonPathArr[currentIndex], ".", pathsep);

						bool isParentChild = false;
						bool hasChildDups = false;

						// Check for Parent_Child
						if (newTableName.Equals(JsonStreamCore.PercentMarker)) {
							// A trailing PercentMarker marks a parent-child path, so the name
							// comes from the part before it.
							currentIndex--;
							newTableName = jsonPathArr[currentIndex];
							isParentChild = true;
						}
						// The first item in the path is a duplicate
						if (currentIndex == 0 && r_JsonPath_TableName.ContainsKey(newTableName)) {
							// Example: if items and items2 are both taken, loc reaches 3 and the
							// name becomes items3.
							int loc = 2;
							while (r_JsonPath_TableName.ContainsKey(newTableName + loc.ToString()))
								loc++;
							newTableName = newTableName + loc.ToString();
						}
						// Special case for root paths
						if (jsonPath.Equals("/json")) {
							newTableName = tbName;
						}
						// The loop stops once the name is free or the first part of the path is
						// reached.
						while (r_TableName_JsonPath.ContainsKey(newTableName) && currentIndex > 0) {
							r_TableName_JsonPath.S(newTableName, "");
							if (r_JsonPath_TableName.ContainsKey(newTableName)) {
								// Replace the record of the older jsonpath to include the extra name node
								string oldjsonPath = r_JsonPath_TableName.N(newTableName);
								if (oldjsonPath.Equals(jsonPath))
									break;

								string[] oldjsonPathArr = StringUtil2.EY(oldjsonPath, true, "/");
								int oldcurrentIndex = oldjsonPathArr.Length - 1;
								string oldnewTableName = oldjsonPath.Equals("/json") ? newTableName : oldjsonPathArr[oldcurrentIndex];
								if (oldnewTableName.Equals(JsonStreamCore.PercentMarker)) {
									oldcurrentIndex--;
									if (oldcurrentIndex > 0)
										oldnewTableName = oldjsonPathArr[oldcurrentIndex];
									hasChildDups = true;
								}
								// The older name grows until it is longer than the new one or its
								// path runs out. PercentMarker parts are joined with _child_
								// instead of pathsep.
								while (oldnewTableName.Length <= newTableName.Length && oldcurrentIndex > 0) {
									oldcurrentIndex--;
									if (oldcurrentIndex == 0)
										break;
									if (oldjsonPathArr[oldcurrentIndex].Equals(JsonStreamCore.PercentMarker)) {
										oldnewTableName = oldjsonPathArr[oldcurrentIndex] + "_child_" + oldnewTableName;
									} else {
										oldnewTableName = oldjsonPathArr[oldcurrentIndex] + pathsep + oldnewTableName;
									}
								}
								if (!isParentChild && hasChildDups && r_JsonPath_TableName.ContainsKey(oldnewTableName))
									oldnewTableName = oldnewTableName + "_child";
								r_JsonPath_TableName.r(newTableName);
								r_JsonPath_TableName.S(oldnewTableName, oldjsonPath);
								r_TableName_JsonPath.S(oldnewTableName, "");
							}
							currentIndex = currentIndex - 1;

							if (currentIndex > 0)
								newTableName = jsonPathArr[currentIndex] + pathsep + newTableName;
						}
						// A parent-child name that is still taken gets _child. A remaining clash
						// at the root gets a numeric suffix, as shown earlier.
						if (isParentChild && r_JsonPath_TableName.ContainsKey(newTableName))
							newTableName = newTableName + "_child";
						if (currentIndex == 0 && r_JsonPath_TableName.ContainsKey(newTableName)) {
							int loc = 2;
							while (r_JsonPath_TableName.ContainsKey(newTableName + loc.ToString()))
								loc++;
							newTableName = newTableName + loc.ToString();
						}
						r_TableName_JsonPath.S(newTableName, "");
						r_JsonPath_TableName.S(newTableName, jsonPath);

					}
					r_TableName_JsonPath.Clear();

					// parenttablelist maps each json path back to its table name, so the parent
					// path found later can be named.
					VariableDictionary<string, string> parenttablelist = new VariableDictionary<string, string>();
					AttributeEnumerator itr3 = r_JsonPath_TableName.W();
					while (itr3.nwb()) {
						string tmpstr = (string)itr3.nwm();
						parenttablelist.S(r_JsonPath_TableName.N(tmpstr), tmpstr);
					}

					itr3 = r_JsonPath_TableName.W();
					while (itr3.nwb()) {
						string tmpstr = (string)itr3.nwm();
						string jsonpath = r_JsonPath_TableName.N(tmpstr);

						Context.SetOutput("BaseCatalogName", catalogName);
						Context.SetOutput("BaseSchemaName", schemaName);
						Context.SetOutput("tablename", tmpstr);
						Context.SetOutput("TableType", "TABLE");
						Context.SetOutput("other:metadatadiscoveryuri", origuri);
						Context.SetOutput("other:jsonpath", QD_convertPathToJSONPath(jsonpath));
						StringBuilder subTableList = new StringBuilder();

						string linkTable = "";

						// Every longer path under the current table goes into other:excludepaths,
						// and the longest path above it becomes the parent. Example: for /json/a,
						// /json/a/b is excluded and /json is the parent, while /json/ab is
						// neither.
						using (IEnumerator<string> itr = jsonpathlist.a()) {

							while (itr.MoveNext()) {
								string path = itr.Current;
								if (path.Equals(jsonpath))
									continue;

								if (path.StartsWith(jsonpath + "/")) {
									if (subTableList.Length > 0)
										subTableList.Append(";");
									subTableList.Append(path);
								} else if (jsonpath.StartsWith(path + "/")) {
									// found parent table..
									if (path.Length > linkTable.Length)
										linkTable = path;
								}
							}
						}
						Context.SetOutput("other:excludepaths", subTableList.ToString());
						if (parenttablelist.ContainsKey(linkTable))
							Context.SetOutput("other:parenttablename", parenttablelist.N(linkTable));
						Context.SetOutput("other:parenttablepath", QD_convertPathToJSONPath(linkTable));
						Context.PushItem();
					}
					return;
				} else {
					// Starting from the first path, shortest moves only to a later path that is a
					// prefix of its current value.
					string shortest = "";
					using (IEnumerator<string> itr = jsonpathlist.a()) {
						while (itr.MoveNext()) {
							string path = itr.Current;
							if (shortest.Length == 0)
								shortest = path;
							else if (shortest.StartsWith(path)) {
								shortest = path;
							}
						}
					}


					string topLevelTableName = tbName;
					if (!StringUtil2.Tk(shortest)) {
						// The name is the last part of shortest, or the part before a trailing
						// PercentMarker, or tbName at the root. Example: /json/store/book gives
						// book, and /json gives tbName.
						int pos = shortest.LastIndexOf('/');
						topLevelTableName = shortest.Substring(pos + 1);
						if (topLevelTableName.Equals(JsonStreamCore.PercentMarker)) {
							shortest = shortest.Substring(0, pos);
							pos = shortest.LastIndexOf('/');
							if (pos > 0)
								topLevelTableName = shortest.Substring(pos + 1);
							else
								topLevelTableName = tbName;
						} else if (shortest.Equals("/json")) {
							topLevelTableName = tbName;
						}

					}
					Context.SetOutput("BaseCatalogName", catalogName);
					Context.SetOutput("BaseSchemaName", schemaName);
					Context.SetOutput("tablename", StringUtil2.JE(topLevelTableName, ".", pathsep));
					Context.SetOutput("TableType", "TABLE");
					Context.SetOutput("other:metadatadiscoveryuri", origuri);
					if (pushErrors)
						Context.SetOutput("other:pusherrorsinresultset", "TRUE");
					if (jsonpaths.Length > 0)
						Context.SetOutput("other:jsonpath", jsonpaths.ToString());
					Context.PushItem();
				}
			}
		}

		/// <summary>
		/// Entries keep first-seen order, and duplicates are dropped after conversion. Under
		/// JSONROWS, a prefix ending in a colon before $ or / is kept as written, and only the rest
		/// goes through JsonStreamCore.ToPathKey.
		/// </summary>
		private ItemList<string> QD_parseJSONPath(string jsonPath) {
			string[] paths = StringUtil2.EY(jsonPath, true, ";");
			ItemList<string> pathList = new ItemList<string>();
			for (int i = 0; i < paths.Length; i++) {
				string modifiedPath;
				//SQL-2240: Recognize the prefix tags specified in the JSONRows method
				if (StringUtil2.kq(Connection.GetConnectionProperty("JSONFormat"), "JSON").ToUpper().Equals("JSONROWS")) {
					if ((paths[i].IndexOf(":$")) > (0))
						modifiedPath = paths[i].Substring(0, paths[i].IndexOf(":$") + 1).ToString() + JsonStreamCore.ToPathKey(paths[i].Substring(paths[i].IndexOf(":$") + 1));
					else if ((paths[i].IndexOf(":/")) > (0)) {
						modifiedPath = paths[i].Substring(0, paths[i].IndexOf(":/") + 1) + JsonStreamCore.ToPathKey(paths[i].Substring(paths[i].IndexOf(":/") + 1));
					} else {
						modifiedPath = JsonStreamCore.ToPathKey(paths[i]);
					}
				} else
					modifiedPath = JsonStreamCore.ToPathKey(paths[i]);

				if (!pathList.Contains(modifiedPath)) pathList.Add(modifiedPath);

			}

			return pathList;
		}

		/// <summary>
		/// Example: /json gives $., and the empty string gives the empty string. When the path has
		/// a dot past its first character, the parts are rebuilt with / and a part holding a dot is
		/// bracketed, so a.b becomes [a.b], before JE is applied.
		/// </summary>
		private string QD_convertPathToJSONPath(string path) {
			if (path.Equals("/json"))
				return "$.";
			string val = path.StartsWith("/json") ? path.Substring(5) : path;
			if (val.Length == 0)
				return "";
			if (path.IndexOf('.') > 0) {
				string[] arr = StringUtil2.LN(val, "/");
				val = "";
				for (int i = 0; i < arr.Length; i++) {
					if (arr[i].Length == 0)
						continue;
					val += "/";
					if (arr[i].IndexOf(".") >= 0) {
						val += "[" + arr[i] + "]";
					} else {
						val += arr[i];
					}
				}
			}
			return "$" + StringUtil2.JE(val, "/", ".");
		}
		#endregion
	}
	internal sealed class NullItemCallback : MIRORELCallback {
		#region MIRORELCallback Interface

		public void FireItem(MIRORELItem item) { }
		#endregion
	}
}
