/*
 * Shared base for the JSON query operations, covering item setup, JSONPath rewriting, row mapping
 * and row pumping. Initialize takes the connection, query and parameters from the context and
 * copies the input attributes into WorkItem, so it must run before any other instance method. The
 * static helpers rewrite "repeatelement" attributes so they point at a vertically flattened child
 * table, and they reject nested JSONPaths under the document data model. RunDocumentQuery and
 * RunMappedQuery turn each column's xPath into mapping attributes on the item and apply filters.
 * They then either call a get operation directly with the caller's callback or start an iterator,
 * register it in the state store and push its rows through PumpIterator.
 */
using System;
using System.Xml.XPath;
using System.Data;
using System.Collections.Generic;

namespace OAuthClient {
	internal class JsonProviderBase {
		protected internal MelmeTro.MIRORELContext Context;
		protected internal MelmeTro.MIRORELItem WorkItem;
		protected internal IConnection Connection;
		protected internal EvdeFen.Sql.SqlParser Query;
		protected internal EvdeFen.Sql.QueryParameterCollection Parameters;
		protected internal MelmeTro.MIRORELIterator Iterator;
		protected internal ItemList<string> Uris;
		/// <summary>
		/// Default list separator for URIs; Initialize replaces it with the "uriseparator"
		/// attribute when that attribute is set.
		/// </summary>
		protected internal string UriSeparator = ",";
		protected internal char WildcardChar = '*';
		protected internal ItemList2 PendingValues = new ItemList2();
		/// <summary>
		/// When true, queries hand the item to context.Call with the caller's callback instead of
		/// creating an iterator and pumping rows.
		/// </summary>
		protected internal bool IsDirectCall;
		/// <summary>
		/// Created on the first direct call that has a column set, then reused by later calls on
		/// this instance.
		/// </summary>
		protected internal PagingHelper Mapper;
		/// <summary>
		/// One static table named "ErrorInfo", shared by every instance, that holds the URIs which
		/// failed to load.
		/// </summary>
		protected internal static EvdeFen.Sql.SqlTable ErrorTable = EvdeFen.Sql.SqlTable.CreateBuilder("ErrorInfo").Build();
		/// <summary>
		/// Order matters here: input attributes are copied into WorkItem first and connection
		/// settings applied after, so the separator can come from either source.
		/// </summary>
		protected internal void Initialize(MelmeTro.MIRORELContext context) {
			this.Context=context;
			this.Connection=(IConnection)context.GetObject("connection");
			this.Query=(EvdeFen.Sql.SqlParser)context.GetObject("query");
			this.Parameters=(EvdeFen.Sql.QueryParameterCollection)context.GetObject("parameters");
			this.WorkItem=context.CreateItem();
			StringUtil2.CopyAttributes(context.GetInputItem(),this.WorkItem,false);
			ConnectionSettingsApplier.ApplyConnectionSettings(context,this.WorkItem);
			UriSeparator =StringUtil2. Coalesce(this.WorkItem.GetAttr("uriseparator"),UriSeparator);
		}
		protected internal static void ValidateNestedPathList(ItemList<string> paths,string dataModel) {
			OAuthClient.JsonProviderBase.ValidateNestedPaths(paths.ToArray(typeof(string)),dataModel);
		}
		/// <summary>
		/// Runs only for the DOCUMENT model (case-insensitive) and only with two or more paths.
		/// Each path is compared with a kept "previous" path, and a prefix relation in either
		/// direction throws. For example, "$.a" followed by "$.a.b" throws, and so does "$.a.b"
		/// followed by "$.a".
		/// </summary>
		protected internal static void ValidateNestedPaths(string[] paths,string dataModel) {
			if(!dataModel.ToUpper().Equals("DOCUMENT") || paths.Length <= 1) { return;}
			string previous="";
			for(int i=0;i < paths.Length;i++) {
				if(i == 0) {
					previous=paths[i];
					continue;
				}
				int previousLength=previous.Length;
				int currentLength=paths[i].Length;
				// Paths of the same length cannot be prefixes of each other, so they are skipped
				// and previous stays unchanged.
				if(previousLength==currentLength) { continue;}
				if(previousLength < currentLength) {
					if(!paths[i].StartsWith(previous)) { continue;}
					throw new MelmeTro.MIRORELException("JSONProviderOpsCore","Nested JSONPaths cannot be specified when using the Document Data Model.");
				}
				// The current path is shorter here. It counts as nested if the longer previous
				// path starts with it; otherwise it becomes the new comparison path.
				if(previous.StartsWith(paths[i])) {
					throw new MelmeTro.MIRORELException("JSONProviderOpsCore","Nested JSONPaths cannot be specified when using the Document Data Model.");
				}
				previous=paths[i];
			}
		}
		/// <summary>
		/// Prefers "metadatadiscoveryuri" and falls back to the first "uri" value. The result may
		/// be null or empty when neither attribute is set.
		/// </summary>
		protected internal static string GetMetadataUri(MelmeTro.MIRORELItem item) {
			string uri=item.GetAttr("metadatadiscoveryuri");
			if(StringUtil2.IsNullOrEmpty(uri) && item.GetAttrCount("uri") > 0) { uri=item.GetAttr("uri",0);}
			return uri;
		}
		/// <summary>
		/// An explicit "roottablename" wins. Otherwise a non-HTTP(S) URI gives its file name
		/// without the last extension, for example "C:\data\people.json" becomes "people". The
		/// final fallback is "JSONData".
		/// </summary>
		protected internal static string GetTableName2(MelmeTro.MIRORELItem item,string uri) {
			if(StringUtil2.IsNullOrEmpty(uri)) {
				uri=OAuthClient.JsonProviderBase.GetMetadataUri(item);
			}
			string tableName=item.GetAttr("roottablename");
			if(!StringUtil2.IsNullOrEmpty(uri) && !uri.ToLower().StartsWith("http://") && !uri.ToLower().StartsWith("https://") && StringUtil2.IsNullOrEmpty(tableName)) {
				// Backslashes are normalised first so that Windows and URL-style paths both split
				// on "/".
				string[] segments=StringUtil2.Split(uri.Replace("\\","/"),'/');
				int segmentCount=segments.Length;
				if(segmentCount > 0) {
					string fileName=segments[segmentCount - 1];
					int dotIndex=fileName.LastIndexOf('.');
					if(dotIndex >= 0) {
						tableName=StringHelper.Substring(fileName,0,dotIndex);
					}
					else {
						tableName=fileName;
					}
				}
			}
			return StringUtil2.Coalesce(tableName,"JSONData");
		}
		/// <summary>
		/// Rewrites the item's repeat elements so they target verticalTable beneath the path that
		/// ends in parentTable, and returns that matched path. Existing "repeatelement" attributes
		/// take priority over jsonPath. If neither is present, nothing changes and "" is returned.
		/// </summary>
		protected internal static string ApplyVerticalTable(MelmeTro.MIRORELItem item,string jsonPath,string rootTableName,string parentTable,string verticalTable,string dataModel) {
			string matchedPath="";
			bool isRelational=dataModel.ToUpper().Equals("RELATIONAL");
			bool hasVertical=!StringUtil2.IsNullOrEmpty(verticalTable);
			bool parentIsRoot=false;
			if(hasVertical) {
				// When the parent is the root table (case-insensitive), the bare path "$." also
				// counts as a match.
				parentIsRoot=StringHelper.EqualsIgnoreCase(parentTable,rootTableName);
			}
			int repeatCount=item.GetAttrCount("repeatelement");
			if(repeatCount > 0) {
				ItemList<string> paths=new ItemList<string>();
				for(int j=0;j < repeatCount;j++) {
					// The test and the split both read the j-th "repeatelement" value.
					// Every parts entry is compared against the vertical table, and the last match
					// becomes matchedPath.
					if(StringUtil2.Coalesce(item.GetAttr("repeatelement",j),"").IndexOf(";")>0) {
						string[] parts=StringUtil2.SplitTokens(item.GetAttr("repeatelement",j),true,";");
						foreach(string part in parts) {
							if(hasVertical) {
								// Example: parentTable "orders", verticalTable "items" and part
								// "$.store.orders" give "$.store.orders.items", while "$." gives
								// "$.items" with no extra dot. Parts that don't match are dropped
								// when a vertical table is set.
								if(part.EndsWith("." + parentTable) || part.EndsWith("/" + parentTable) || (parentIsRoot && part.Equals("$."))) {
									matchedPath=part;
									string separator=((!part.EndsWith(".") && !part.EndsWith("/"))?".":"");
									paths.Add(part + separator + verticalTable);
								}
							}
							else {
								paths.Add(part);
							}
						}
					} else {
						string path=item.GetAttr("repeatelement",j);
						if(hasVertical) {
							if(path.EndsWith("." + parentTable) || path.EndsWith("/" + parentTable) || (parentIsRoot && path.Equals("$."))) {
								matchedPath=path;
								string separator2=((!path.EndsWith(".") && !path.EndsWith("/"))?".":"");
								paths.Add(path + separator2 + verticalTable);
							}
						}
						else {
							paths.Add(path);
						}
					}
				}
				// The collected paths replace every earlier "repeatelement" value and are
				// re-indexed from 0.
				OAuthClient.JsonProviderBase.ValidateNestedPathList(paths,dataModel);
				item.ClearAttrs("repeatelement");
				for(int k=0;k < paths.Size();k++) {
					item.SetAttr("repeatelement",paths.Get(k),k);
				}
				paths.Clear();
			}
			else if(!StringUtil2.IsNullOrEmpty(jsonPath)) {
				string[] pathList=StringUtil2.SplitTokens(jsonPath,true,";");
				OAuthClient.JsonProviderBase.ValidateNestedPaths(pathList,dataModel);
				string verticalPrefix="";
				if(hasVertical) {
					// Only the first candidate that ends in the parent table is used. Its extended
					// form becomes the prefix for keeping deeper paths.
					string[] candidates=pathList;
					foreach(string candidate in candidates) {
						if(candidate.EndsWith("." + parentTable) || candidate.EndsWith("/" + parentTable) || (parentIsRoot && candidate.Equals("$."))) {
							matchedPath=candidate;
							string separator3=((!candidate.EndsWith(".") && !candidate.EndsWith("/"))?".":"");
							verticalPrefix=candidate + separator3 + verticalTable;
							break;
						}
					}
				}
				// index counts only the paths actually written, so kept values stay contiguous
				// from 0.
				int index=0;
				for(int l2=0;l2 < pathList.Length;l2++) {
					string path=pathList[l2];
					if(hasVertical) {
						// The matched path gets the vertical table appended. Any other path is
						// dropped in the relational model, when no prefix was found, or when it
						// doesn't start with that prefix.
						if(path.Equals(matchedPath)) {
							string separator4=((!path.EndsWith(".") && !path.EndsWith("/"))?".":"");
							path+=separator4 + verticalTable;
						}
						else if(isRelational || verticalPrefix.Length==0 || !path.StartsWith(verticalPrefix)) {
							path=null;
						}
					}
					if(path != null) {
						item.SetAttr("repeatelement",path,index);
						index++;
					}
				}
				// Throws when a vertical table was requested but no path survived the filtering.
				if(index==0 && !StringUtil2.IsNullOrEmpty(verticalTable)) {
					throw new MelmeTro.MIRORELException("JSONGet","Invalid vertical table specified for the provided JSONPaths.  The vertical table must start with the last element in the JSONPath.");
				}
			}
			return matchedPath;
		}
		/// <summary>
		/// Builds document-model mapping attributes from the row source's columns or parameters,
		/// then runs the get operation.
		/// </summary>
		public void RunDocumentQuery(MelmeTro.MIRORELContext context,OAuthClient.JsonRowSource rowSource,MelmeTro.MIRORELItem item,MelmeTro.MIRORELCallback callback) {
			for(int j=0;j < item.GetAttrCount("RepeatElement");j++) {
				string repeat=StringUtil2.Coalesce(item.GetAttr("RepeatElement",j),"");
				if(!StringUtil2.IsNullOrEmpty(repeat)) {
					item.SetAttr("repeatelement",repeat,j);
				}
			}
			// appendSlash controls how relative column paths are joined to the first repeat
			// element, e.g. "/root/item" + "/" + "name".
			string repeatElement=StringUtil2.Coalesce(item.GetAttr("RepeatElement",0),"");
			bool appendSlash=false;
			if(!repeatElement.EndsWith("/")) {
				appendSlash=true;
			}
			// A trailing "/" is stripped, and the values are stored as numbered attributes
			// "subrepeatelement#1", "#2" and so on.
			for(int k=0;k < item.GetAttrCount("SubRepeatElement");k++) {
				string subRepeat=StringUtil2.Coalesce(item.GetAttr("SubRepeatElement",k),"");
				if(!StringUtil2.IsNullOrEmpty(subRepeat) && subRepeat.LastIndexOf("/")==subRepeat.Length - 1) {
					subRepeat=StringHelper.Substring(subRepeat,0,subRepeat.Length - 1);
				}
				item.SetAttr("subrepeatelement#" + (k + 1),subRepeat);
			}
			int columnCount=rowSource.GetRowCount();
			for(int l=0;l < columnCount;l++) {
				string xPath=StringUtil2.Coalesce(rowSource.GetAttribute(l,"other:xPath"),"");
				// Index handling is on when "indexxpathnodes" is missing, and otherwise follows
				// its boolean value with true as the default.
				if(StringUtil2.IsNullOrEmpty(item.GetAttr("indexxpathnodes")) || StringUtil2.ParseBool(item.GetAttr("indexxpathnodes"),true)) {
					int openBracket=xPath.IndexOf('[');
					int closeBracket=xPath.IndexOf(']');
					// For example "items[2]/name" or "items[i]/name" sets "indexparentnodes" to
					// TRUE.
					if(openBracket > 0 && openBracket < closeBracket) {
						string indexText=StringHelper.Substring(xPath,openBracket + 1,closeBracket);
						if(StringUtil2.IsInteger(indexText) || indexText.ToLower().Equals("i")) {
							item.SetAttr("indexparentnodes","TRUE");
						}
					}
					else if(openBracket == 0 && xPath.Length > 2 && StringUtil2.IsDigit(StringHelper.Substring(xPath,1,2))) {
						appendSlash=false;
					}
				}
				string columnName=rowSource.GetValue(l);
				if(xPath.Length > 0) {
					int openBrace=xPath.IndexOf('{');
					int closeBrace=xPath.IndexOf('}');
					// A leading "{name}" is replaced by the item attribute of that name.
					// "{base}/id" becomes value + "/id", and "{base}" alone becomes value + "/" +
					// column name. If the attribute is empty, xPath is left as written.
					if(openBrace == 0 && openBrace < closeBrace) {
						string variableName=StringHelper.Substring(xPath,openBrace + 1,closeBrace);
						string variableValue=item.GetAttr(variableName);
						if(!StringUtil2.IsNullOrEmpty(variableValue)) {
							if(closeBrace!=xPath.Length - 1) {
								xPath=variableValue + StringHelper.Substring(xPath,closeBrace + 1);
							}
							else {
								xPath=variableValue;
								if(!xPath.EndsWith("/")) {
									xPath+="/";
								}
								xPath+=columnName;
							}
						}
					}
					else if(!xPath.StartsWith("/")) { xPath=repeatElement + (appendSlash?"/":"") + xPath;}
				}
				else { xPath=repeatElement + (appendSlash ?"/":"") + columnName;}

				// The value format chooses which pair of "#"-suffixed attributes receives this
				// column's path and name. Any format other than delimited or aggregate uses the
				// element map.
				string valueFormat=StringUtil2.Coalesce(rowSource.GetAttribute(l,"other:valueformat"),"").ToLower();
				if(valueFormat.Equals("delimited")) {
					item.SetAttr("delimitedpath#",xPath);
					item.SetAttr("delimitedname#",columnName);
				} else if(valueFormat.Equals("aggregate")) {
					item.SetAttr("aggregatepath#",xPath);
					item.SetAttr("aggregatename#",columnName);
				} else {
					item.SetAttr("elementmappath#",xPath);
					item.SetAttr("elementmapname#",columnName);
				}
			}
			// Only row sources built from columns have a column set, so filters and paging are
			// skipped for parameter-based sources.
			if(rowSource.GetColumnSet() != null) {
				OAuthClient.JsonBodyEditor.ApplyDefaultFilters(this.Query,rowSource.GetColumnSet(),item);
				if(this.IsDirectCall) {
					if(this.Mapper == null) {
						this.Mapper=new PagingHelper(item,this.Query);
					}
					Mapper.Apply(item,context);
				}
			}
			if(this.IsDirectCall) {
				context.Call(new JsonGetOperation(),item,callback);
				return;
			}
			// pagesize defaults to 1000. The iterator queue holds five pages, and its timeout
			// comes from the connection's "timeout" property, defaulting to 60.
			int pageSize=StringUtil2.ParseInt(item.GetAttr("pagesize"),1000);
			this.Iterator=(MelmeTro.MIRORELIterator)context.Iterate(new JsonGetOperation(), item);
			this.Iterator.SetOverflowPolicy(1);
			this.Iterator.SetTimeout(this.Connection.GetIntProperty("timeout",60));
			this.Iterator.SetQueueSize(pageSize*5);
			// The iterator is registered under "iteratorid" so later calls can reach it.
			// PumpIterator then pushes the first page.
			StateStore2 stateStore=(StateStore2)context.GetObject("statestore");
			IteratorHolder holder=new IteratorHolder();
			holder.Iterator=this.Iterator;
			stateStore.Put(item.GetAttr("iteratorid"),holder);
			this.PumpIterator(item,pageSize,stateStore);
		}
		public void RunSimpleQuery(MelmeTro.MIRORELContext context,OAuthClient.JsonRowSource rowSource,MelmeTro.MIRORELItem item,MelmeTro.MIRORELCallback callback) {
			this.RunMappedQuery(context,null,rowSource,item,callback);
		}
		/// <summary>
		/// Works like RunDocumentQuery, but collects the paths in a map keyed by lowercased column
		/// name, supports the JSONROWS format and expands nested columns. Duplicate names keep the
		/// last path.
		/// </summary>
		public void RunMappedQuery(MelmeTro.MIRORELContext context,ItemQueue<string> nestedColumns,OAuthClient.JsonRowSource rowSource,MelmeTro.MIRORELItem item,MelmeTro.MIRORELCallback callback) {
			bool isJsonRows=StringUtil2.Coalesce(item.GetAttr("jsonformat"),"JSON").ToUpper().Equals("JSONROWS");
			for(int j=0;j < item.GetAttrCount("RepeatElement");j++) {
				string repeat=StringUtil2.Coalesce(item.GetAttr("RepeatElement",j),"");
				if(!StringUtil2.IsNullOrEmpty(repeat)) {
					item.SetAttr("repeatelement",repeat,j);
				}
			}
			string repeatElement=StringUtil2.Coalesce(item.GetAttr("RepeatElement",0),"");
			bool appendSlash=false;
			if(!repeatElement.EndsWith("/")) {
				appendSlash=true;
			}
			int columnCount=rowSource.GetRowCount();
			VariableDictionary<string,string> pathMap=new VariableDictionary<string,string>();
			for(int k=0;k < columnCount;k++) {
				string xPath=StringUtil2.Coalesce(rowSource.GetAttribute(k,"other:xPath"),"");
				bool pushElementName=StringUtil2.ParseBool(rowSource.GetAttribute(k,"other:pushElementName"),false);
				string columnName=rowSource.GetValue(k);
				// Columns whose type code is 7 are also listed under "currencyname#".
				if(rowSource.GetColumnType(k)==7) {
					item.SetAttr("currencyname#",columnName);
				}
				// In JSONROWS format, xPath is used exactly as given, or the column name when it
				// is empty, without joining it to the repeat element.
				if(isJsonRows) {
					if(StringUtil2.IsNullOrEmpty(xPath)) { xPath=columnName;}
				} else {
					if(xPath.Length > 0) {
						int openBrace=xPath.IndexOf('{');
						int closeBrace=xPath.IndexOf('}');
						if(openBrace == 0 && openBrace < closeBrace) {
							string variableName=StringHelper.Substring(xPath,openBrace + 1,closeBrace);
							string variableValue=item.GetAttr(variableName);
							if(!StringUtil2.IsNullOrEmpty(variableValue)) {
								if(closeBrace!=xPath.Length - 1) {
									xPath=variableValue + StringHelper.Substring(xPath,closeBrace + 1);
								}
								else {
									xPath=variableValue;
									if(!xPath.EndsWith("/")) {
										xPath+="/";
									}
									xPath+=columnName;
								}
							}
						}
						else if(!xPath.StartsWith("/")) { xPath=repeatElement + (appendSlash?"/":"") + xPath;}
					}
					else { xPath=repeatElement + (appendSlash?"/":"") + columnName;}
				}
				// Columns with pushElementName get their own mapping attributes and stay out of
				// the path map.
				if(pushElementName) {
					item.SetAttr("repeatnameelementmappath#",xPath);
					item.SetAttr("repeatnameelementmapname#",columnName.ToLower());
				}
				else { pathMap.Put(columnName.ToLower(),xPath);}
				if(nestedColumns == null) { continue;}
				// For example, column "address" with xPath "/r/address" and nested column
				// "address.lines.0" gives "/r/address/lines[0]": numeric segments become indexes
				// and other segments become child steps.
				foreach(string nestedColumn in nestedColumns) {
					if(nestedColumn.StartsWith(columnName + ".") && !pathMap.ContainsKey(nestedColumn)) {
						string nestedPath=xPath;
						string[] segments=StringUtil2.SplitTokens(nestedColumn,true,".");
						for(int l2=1;l2 < segments.Length;l2++) {
							if(StringUtil2.IsInteger(segments[l2])) { nestedPath=nestedPath + "[" + segments[l2] + "]";}
							else { nestedPath=nestedPath + "/" + segments[l2];}
						}
						pathMap.Put(nestedColumn.ToLower(),nestedPath);
					}
				}
			}
			AttributeEnumerator keys=pathMap.GetKeys();
			while(keys.HasMoreElements()) {
				string key=(string)keys.NextElement();
				// JSONROWS mappings are written to WorkItem, while the other mappings go on the
				// passed item.
				if(isJsonRows) {
					this.WorkItem.SetAttr("rowcolumnmapname#",pathMap.Get(key));
					this.WorkItem.SetAttr("rowcolumnmapalias#",key);
				} else {
					item.SetAttr("elementmappath#",pathMap.Get(key));
					item.SetAttr("elementmapname#",key);
				}
			}
			if(rowSource.GetColumnSet() != null) {
				OAuthClient.JsonBodyEditor.ApplyQueryFilters(this.Query,rowSource.GetColumnSet(),item,this.Uris);
				if(this.IsDirectCall) {
					if(this.Mapper == null) {
						this.Mapper=new PagingHelper(item,this.Query);
					}
					if(isJsonRows) {
						this.Mapper.SetPagingParams(item,context,isJsonRows,this.WorkItem);
					}
					else {
						this.Mapper.ApplyPaging(item,context,isJsonRows);
					}
				}
			}

			// The operation receives Uris as set by ResolveUris.
			JsonGetOperation2 getOperation=new JsonGetOperation2();
			getOperation.SetUris(this.Uris);
			if(this.IsDirectCall) {
				context.Call(getOperation,item,callback);
				return;
			}
			int pageSize=StringUtil2.ParseInt(item.GetAttr("pagesize"),1000);
			this.Iterator=(MelmeTro.MIRORELIterator)context.Iterate(getOperation, item);
			this.Iterator.SetOverflowPolicy(1);
			this.Iterator.SetQueueSize(pageSize*5);
			this.Iterator.SetTimeout(this.Connection.GetIntProperty("timeout",60));
			StateStore2 stateStore=(StateStore2)context.GetObject("statestore");
			IteratorHolder holder=new IteratorHolder();
			holder.Iterator=this.Iterator;
			// The guard holding the operation is stored under "getop" next to the iterator, and
			// both entries are removed if pumping fails.
			ReleaseGuard guard=new ReleaseGuard(getOperation);
			stateStore.Put(item.GetAttr("iteratorid"),holder);
			stateStore.Put("getop",guard);
			this.PumpIterator(item,pageSize,stateStore);
		}
		/// <summary>
		/// Pushes up to maxRows more rows from the existing iterator. No state store is passed, so
		/// a failure here leaves the stored entries in place.
		/// </summary>
		public int PushRows(MelmeTro.MIRORELItem item,int maxRows) {
			return this.PumpIterator(item,maxRows,null);
		}
		/// <summary>
		/// Returns the number of rows pushed. The first HasNext blocks (-1) until a row arrives or
		/// the iterator ends, and after each pushed row it only polls (0). For example, with
		/// maxRows 2 it pushes two rows, sleeps 1 ms and stops. An empty poll before the limit
		/// sleeps 1 ms and then waits with blocking again.
		/// </summary>
		public int PumpIterator(MelmeTro.MIRORELItem item,int maxRows,StateStore2 stateStore) {
			int count=0;
			bool waitForever=true;
			try {
				while(true) {
					if(this.Iterator.HasNext(waitForever ? -1 : 0)) {
						count++;
						this.Iterator.Push(this.Context);
						waitForever=false;
						if(count < maxRows && !this.Iterator.IsFinished()) {
							continue;
						}
					}
					System.Threading.Thread.Sleep(1);
					if (count < maxRows && !this.Iterator.IsFinished())
					{
						waitForever = true;
						continue;
					}
					break;
				}
			}
			catch (MelmeTro.MIRORELException) {
				string iteratorId=item.GetAttr("iteratorid");
				if(stateStore!=null && !StringUtil2.IsNullOrEmpty(iteratorId)) {
					stateStore.Remove(iteratorId);
					stateStore.Remove("getop");
				}
				throw;
			}
			return count;
		}
		/// <summary>
		/// Any error is wrapped in the provider exception type and only its message is kept.
		/// </summary>
		public void DropErrorTable() {
			try {
				this.Connection.GetBulkRowsManager().DropTable(ErrorTable);
			}
			catch(System.Exception ex) {
				throw new MelmeTro.MIRORELException("",ex.Message);
			}
		}
		/// <summary>
		/// The error table is always dropped first and is only recreated when there are failed
		/// URIs. Each row pairs a URI with the error message at the same index.
		/// </summary>
		public void WriteErrorRows(OAuthClient.JsonGetOperation2 getOperation) {
			try {
				DropErrorTable();
				if(getOperation == null || getOperation.GetFailedUris()==null || getOperation.GetFailedUris().Size()==0) { return;}
				BulkRowsManager bulkRows=this.Connection.GetBulkRowsManager();
				EvdeFen.Sql.ColumnInfo[] columns=new EvdeFen.Sql.ColumnInfo[]
				{
					new EvdeFen.Sql.ColumnInfo("URI",16,2000),new EvdeFen.Sql.ColumnInfo("Description",16,2000)
				};
				bulkRows.CreateTableIfMissing(OAuthClient.JsonProviderBase.ErrorTable,columns);
				for(int i=0;i < getOperation.GetFailedUris().Size();i++) {
					ItemList2 row=new ItemList2();
					row.Add(getOperation.GetFailedUris().Get(i));
					row.Add(getOperation.GetErrorMessages().Get(i));
					bulkRows.ApplyUpdate(OAuthClient.JsonProviderBase.ErrorTable,row);
				}
			}
			catch(System.Exception ex) {
				throw new MelmeTro.MIRORELException("",ex.Message);
			}
		}
		/// <summary>
		/// Fills Uris, writes the first one to "uri" at index 0 and returns whether there are
		/// multiple targets.
		/// </summary>
		public bool ResolveUris(MelmeTro.MIRORELContext context,MelmeTro.MIRORELItem item) {
			this.Uris=PathResolver.ListItemFiles(context,item,this.UriSeparator,this.WildcardChar);
			bool hasMultiple=PathResolver.HasMultipleTargets(item,this.Uris,this.UriSeparator,this.WildcardChar);
			if(this.Uris.Size() > 0){ item.SetAttr("uri",this.Uris.Get(0),0);}
			return hasMultiple;
		}
	}
	/// <summary>
	/// Holds a reference to the get operation in the state store; ReleaseState drops that
	/// reference.
	/// </summary>
	internal sealed class ReleaseGuard : IStorage {
		internal OAuthClient.JsonGetOperation2 Results;
		public ReleaseGuard(OAuthClient.JsonGetOperation2 results) {
			this.Results=results;
		}
		public void ReleaseState() {
			this.Results=null;
		}
	}
}
