/*
 * Prepares the working item for column discovery on one JSON table and calls a parser with itself
 * as callback, and FireItem adds catalog and schema outputs to each result. Exec chooses a
 * backwards-compatible path or the sys-table path. The latter handles three cases: the JSONROWS
 * format, the document data model and the relational data model.
 */
using System;

namespace OAuthClient {
	internal class JsonSysTablesOperation2 : OAuthClient.JsonProviderBase, MelmeTro.MIRORELOperation, MelmeTro.MIRORELCallback {
		internal string CatalogName;
		internal string SchemaName;
		public string Info() {
			return "";
		}
		/// <summary>
		/// Initialize has to run first, because Connection and WorkItem are read right after it.
		/// </summary>
		public void Exec(MelmeTro.MIRORELContext context) {
			this.Initialize(context);
			this.CatalogName=this.Connection.GetCatalogName();
			this.SchemaName=this.Connection.GetSchemaName();
			if(StringUtil2.ParseBool(this.WorkItem.GetAttr("BackwardsCompatibilityMode"),false)) { this.RunBackwardsCompatible(context);}
			else { this.RunSysTableQuery(context);}
		}
		/// <summary>
		/// Each JSONPath becomes an indexed repeat element. A local URI is replaced by the JSON or
		/// TXT file that matches the "tablename" input, when one is found.
		/// </summary>
		public void RunBackwardsCompatible(MelmeTro.MIRORELContext context) {
			this.WorkItem.SetAttr("getallrepeatelementtags","TRUE");
			if(!StringUtil2.IsNullOrEmpty(this.WorkItem.GetAttr("jsonpath"))) {
				int index=0;
				string[] paths=StringUtil2.SplitTokens(this.WorkItem.GetAttr("jsonpath"),true,";");
				foreach(string path in paths) {
					this.WorkItem.SetAttr("repeatelement",path,index);
					index++;
				}
			}
			if(PathResolver.IsLocalPath(this.WorkItem.GetAttr("URI"))) {
				string tableUri=PathResolver.FindMatchingTableUri(this.Context,this.WorkItem,"JSON,TXT",this.Context.GetInput("tablename"));
				if(!StringUtil2.IsNullOrEmpty(tableUri)) { this.WorkItem.SetAttr("URI",tableUri);}
			}
			this.Context.Call(new GetColumnsOperation(),this.WorkItem,this);
		}
		public void RunSysTableQuery(MelmeTro.MIRORELContext context) {
			string tableName=StringUtil2.Coalesce(this.WorkItem.GetAttr("tablename"),"");
			// The JSONROWS format requires a JSONPath. Path settings from the table definition are
			// copied when the lookup succeeds, and lookup failures are ignored.
			if(StringUtil2.Coalesce(this.WorkItem.GetAttr("JSONFormat"),"JSON").ToUpper().Equals("JSONROWS")) {
				if(StringUtil2.IsNullOrEmpty(this.WorkItem.GetAttr("JSONPath"))) {
					throw new MelmeTro.MIRORELException("JSONSysTableColumns","A JSONPath value must be specified when using the " + this.WorkItem.GetAttr("JSONFormat").ToUpper() + " JSONFormat.");
				}
				try {
					EvdeFen.Sql.TableInfo tableInfo=ProviderUtilities.GetContextTables(context,tableName,false);
					this.WorkItem.SetAttr("jsonformat",tableInfo.GetExtraInfo("jsonformat"));
					this.WorkItem.SetAttr("columnspath",tableInfo.GetExtraInfo("columnspath"));
					this.WorkItem.SetAttr("columnnamepath",tableInfo.GetExtraInfo("columnnamepath"));
					this.WorkItem.SetAttr("rowspath",tableInfo.GetExtraInfo("rowspath"));
					this.WorkItem.SetAttr("rowvaluepath",tableInfo.GetExtraInfo("rowvaluepath"));
				}
				catch(System.Exception) {
				}

				// Without a "columnspath", each JSONPath is read by its prefix. Paths without a
				// prefix set "rowspath", and the last such path wins.
				if(StringUtil2.IsNullOrEmpty(this.WorkItem.GetAttr("columnspath"))) {
					string[] paths=StringUtil2.SplitList(this.WorkItem.GetAttr("jsonpath"),";");
					for(int i=0;i < paths.Length;i++) {
						string path=paths[i];
						// Each prefix is removed by its own length, so "column:$.cols" gives "$.cols".
						if(path.StartsWith("column:")) { this.WorkItem.SetAttr("columnspath",StringHelper.Substring(path,7));}
						else if(path.StartsWith("columnname:")) { this.WorkItem.SetAttr("columnnamepath",StringHelper.Substring(path,11));}
						else if(path.StartsWith("row:")) { this.WorkItem.SetAttr("rowspath",StringHelper.Substring(path,4));}
						else if(path.StartsWith("rowvalue:")) { this.WorkItem.SetAttr("rowvaluepath",StringHelper.Substring(path,9));}
						else { this.WorkItem.SetAttr("rowspath",path);}
					}
				}
				this.WorkItem.SetAttr("jsonformat","JSONROWS");
				this.Context.Call(new ColumnsParser(),this.WorkItem,this);
			}
			else {
				string metadataUri=this.WorkItem.GetAttr("metadatadiscoveryuri");
				// The data model defaults to DOCUMENT when the connection leaves it unset.
				bool isRelational=StringUtil2.Coalesce(this.Connection.GetConnectionProperty("DataModel"),"DOCUMENT").ToUpper().Equals("RELATIONAL");
				string jsonPath=null;
				if(!isRelational) {
					string parentTable="";
					string childTable="";
					// For example, "orders.items" gives parent "orders" and child "items". A name
					// without a dot leaves both empty, so the repeat elements are kept as they
					// are.
					int dotIndex=tableName.IndexOf('.');
					if(dotIndex > 0) {
						parentTable=StringHelper.Substring(tableName,0,dotIndex);
						childTable=StringHelper.Substring(tableName,dotIndex + 1);
					}
					try {
						EvdeFen.Sql.TableInfo tableInfo=ProviderUtilities.GetContextTables(context,(!StringUtil2.IsNullOrEmpty(parentTable)) ? parentTable : tableName,false);
						metadataUri=tableInfo.GetExtraInfo("metadatadiscoveryuri");
						StringUtil2.ParseBool(tableInfo.GetExtraInfo("pusherrorsinresultset"),false);
						jsonPath=tableInfo.GetExtraInfo("jsonpath");
					}
					catch(Exception) {
					}
					if(StringUtil2.IsNullOrEmpty(jsonPath)) { jsonPath=this.WorkItem.GetAttr("jsonpath");}
					if(StringUtil2.IsNullOrEmpty(metadataUri)) {
						this.ResolveUris(this.Context,this.WorkItem);
						metadataUri=this.WorkItem.GetAttr("uri",0);
					}
					string rootTableName=OAuthClient.JsonProviderBase.GetTableName2(this.WorkItem,metadataUri);
					OAuthClient.JsonProviderBase.ApplyVerticalTable(this.WorkItem,jsonPath,rootTableName,parentTable,childTable,StringUtil2.Coalesce(this.Connection.GetConnectionProperty("DataModel"),"DOCUMENT"));
				}
				else {
					string excludePaths=null;
					string parentTableName=null;
					string parentTablePath=null;
					string parentTable="";
					string lastPart="";
					string verticalTable="";
					string middlePart="";
					// For example, "a.b.c" gives last part "c", parent "a", vertical table "b.c"
					// and middle part "b". The definition is looked up by the last part.
					int lastDot=tableName.LastIndexOf('.');
					bool found=false;
					if(lastDot > 0) {
						lastPart=StringHelper.Substring(tableName,lastDot + 1);
						int firstDot=tableName.IndexOf('.');
						parentTable=StringHelper.Substring(tableName,0,firstDot);
						verticalTable=StringHelper.Substring(tableName,firstDot + 1);
						if(firstDot < lastDot) { middlePart=StringHelper.Substring(tableName,firstDot + 1,lastDot);}
					}
					try {
						EvdeFen.Sql.TableInfo tableInfo=ProviderUtilities.GetContextTables(context,(!StringUtil2.IsNullOrEmpty(lastPart)) ? lastPart : tableName,false);
						metadataUri=tableInfo.GetExtraInfo("metadatadiscoveryuri");
						StringUtil2.ParseBool(tableInfo.GetExtraInfo("pusherrorsinresultset"),false);
						jsonPath=tableInfo.GetExtraInfo("jsonpath");
						excludePaths=tableInfo.GetExtraInfo("excludepaths");
						parentTableName=tableInfo.GetExtraInfo("parenttablename");
						parentTablePath=tableInfo.GetExtraInfo("parenttablepath");
						this.WorkItem.SetAttr("repeatelement",jsonPath);
						if(!StringUtil2.IsNullOrEmpty(excludePaths)) {
							string[] excluded=StringUtil2.SplitList(excludePaths,";");
							for(int j=0;j < excluded.Length;j++) {
								this.WorkItem.SetAttr("excludecolumnpaths",excluded[j],j);
							}
						}
						this.WorkItem.SetAttr("parenttablename",parentTableName);
						this.WorkItem.SetAttr("parenttablepath",parentTablePath);
						found=true;
					}
					catch(System.Exception) {
					}
					// When the table has no definition path but the name has a parent, the
					// parent's JSONPath is flattened vertically instead.
					if(StringUtil2.IsNullOrEmpty(jsonPath) && !StringUtil2.IsNullOrEmpty(parentTable)) {
						try {
							EvdeFen.Sql.TableInfo parentInfo=ProviderUtilities.GetContextTables(context,parentTable,false);
							metadataUri=parentInfo.GetExtraInfo("metadatadiscoveryuri");
							StringUtil2.ParseBool(parentInfo.GetExtraInfo("pusherrorsinresultset"),false);
							jsonPath=parentInfo.GetExtraInfo("jsonpath");
						}
						catch(System.Exception) {
						}
						if(StringUtil2.IsNullOrEmpty(jsonPath)) { jsonPath=this.WorkItem.GetAttr("jsonpath");}
						if(StringUtil2.IsNullOrEmpty(jsonPath)) {
							throw new MelmeTro.MIRORELException("JSONGet","Vertically flattening tables defined in RSD files is not permitted.  A JSONPath must be specified to vertically flatten this table.");
						}
						if(StringUtil2.IsNullOrEmpty(metadataUri)) {
							this.ResolveUris(this.Context,this.WorkItem);
							metadataUri=this.WorkItem.GetAttr("uri",0);
						}
						string rootTableName=OAuthClient.JsonProviderBase.GetTableName2(this.WorkItem,metadataUri);
						string matchedPath=OAuthClient.JsonProviderBase.ApplyVerticalTable(this.WorkItem,jsonPath,rootTableName,parentTable,verticalTable,StringUtil2.Coalesce(this.Connection.GetConnectionProperty("DataModel"),"DOCUMENT"));
						// With a middle part, the parent path is the matched path plus "." +
						// middle part, for example "$.a" + ".b".
						this.WorkItem.SetAttr("parenttablepath",(!StringUtil2.IsNullOrEmpty(middlePart))?(matchedPath + "." + middlePart):matchedPath);
					}
					else if(!found) {
						return;
					}
				}
				// Both data models must end up with at least one repeat element; otherwise the
				// table cannot be identified.
				if(this.WorkItem.GetAttrCount("repeatelement")==0) {
					throw new MelmeTro.MIRORELException("JSON","Unable to identify table.  Ensure that the table name and JSONPath are set correctly.");
				}
				if(StringUtil2.IsNullOrEmpty(metadataUri)) {
					this.ResolveUris(this.Context,this.WorkItem);
					metadataUri=this.WorkItem.GetAttr("uri",0);
				}
				// A single metadata URI is set for the parser, and all repeat element tags are
				// requested.
				this.WorkItem.SetAttr("uri",metadataUri);
				this.WorkItem.SetAttr("getallrepeatelementtags","TRUE");
				this.Context.Call(new ColumnsParser(),this.WorkItem,this);
			}
		}
		/// <summary>
		/// Called for each parsed item. It sets the base catalog and schema outputs before pushing.
		/// </summary>
		public void FireItem(MelmeTro.MIRORELItem item) {
			this.Context.SetOutput("BaseCatalogName",this.CatalogName);
			this.Context.SetOutput("BaseSchemaName",this.SchemaName);
			this.Context.PushItem();
		}
	}
}
