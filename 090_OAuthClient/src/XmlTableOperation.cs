/*
 * Produces output rows for one named XML table by preparing attributes on the request item and
 * handing it to a schema operation that calls back FireItem for each row. Exec records catalog and
 * schema, then picks a path. Backwards-compatibility mode copies XPath pieces into repeatelement
 * and runs SchemaDetectionOperation. Table discovery recovers the XPath, excluded paths and parent
 * path from the table information GetContextTables returns, then runs XmlStreamTablesParser.
 * FireItem stamps the saved catalog and schema onto each row before pushing it.
 */
using System;

using MelmeTro;

using EvdeFen.Sql;

namespace OAuthClient {
internal class XmlTableOperation : ProviderOperation, MIRORELOperation, MIRORELCallback {
  public string Info() { return ""; }

  internal string CatalogName;
  internal string SchemaName;

  public void Exec(MIRORELContext qc)
  {
    this.Initialize(qc);

    if (!ProviderUtilities.IsTableType(context))
      return;

    CatalogName = this.connection.GetCatalogName();
    SchemaName = this.connection.GetSchemaName();

    bool backwardsCompatibilityMode = StringUtil2.kd(item.GetAttr("BackwardsCompatibilityMode"), false);
    if (backwardsCompatibilityMode) {
      ExecuteCompatibility(qc);
    }
    else {
      ExecuteTableDiscovery(qc);
    }
  }

  /// <summary>
  /// rowscandepth from the connection fills in only when StringUtil2.Tk holds for the item's own
  /// value; each ;-separated piece of xpath becomes repeatelement at index 0, 1, and so on.
  /// </summary>
  public void ExecuteCompatibility(MIRORELContext qc)
  {
    if (StringUtil2.Tk(item.GetAttr("rowscandepth")) && !StringUtil2.Tk(this.connection.GetConnectionProperty("rowscandepth")))
      item.SetAttr("rowscandepth", this.connection.GetConnectionProperty("rowscandepth"));

    item.SetAttr("getallrepeatelementtags", "TRUE");
    if (!StringUtil2.Tk(item.GetAttr("xpath"))) {
      int index = 0;
      foreach (string repeatElement in StringUtil2.EY(item.GetAttr("xpath"), true, ";")) {
        item.SetAttr("repeatelement", repeatElement, index);
        index++;
      }
    }

    // For a local uri, a matching XML or TXT file for the requested table name replaces URI when
    // one is found.
    if (PathResolver.IsLocalPath(item.GetAttr("uri"))) {
      string tableUri = PathResolver.FindMatchingTableUri(context, item, "XML,TXT", context.GetInput("tablename"));
      if (!StringUtil2.Tk(tableUri))
           item.SetAttr("URI", tableUri);
    }

    // Passing this as callback routes every row the detector emits through FireItem.
    context.Call(new SchemaDetectionOperation(), item, this);
  }

  public void ExecuteTableDiscovery(MIRORELContext qc)
  {

    string metadataUri = item.GetAttr("metadatadiscoveryuri");

    bool xmlDataModel = StringUtil2.kq(this.connection.GetConnectionProperty("DataModel"), ProviderOperation.DocumentModel).ToUpper().Equals(ProviderOperation.RelationalModel); 

    string table = StringUtil2.kq(item.GetAttr("tablename"), "");

    string xpath = null;

    // Unlike discovery, the XMLTABLE choice here reads the item's XMLFormat attribute, not the
    // connection property.
    if (StringUtil2.kq(item.GetAttr("XMLFormat"), "XML").ToUpper().Equals("XMLTABLE")) {

      if (StringUtil2.Tk(item.GetAttr("XPath")))
        throw new MIRORELException("XMLSysTableColumns", "An XPath value must be specified when using the " + item.GetAttr("XMLFormat").ToUpper() + " XMLFormat.");

      TableInfo tableInfo = null;
      // A failed lookup leaves tableInfo null, which is still passed to ApplyTableInfo.
      try { tableInfo = ProviderUtilities.GetContextTables(qc, table, false); }
      catch (Exception e) { }
      ProviderOperation.ApplyTableInfo(item, tableInfo); 

      item.SetAttr("xmlformat", "XMLTABLE");
      context.Call(new XmlStreamTablesParser(), item, this);
    }
    else {

      if (xmlDataModel) {

        string excludePaths = null;
        string parentTablePath = null;

        string rootTable = "";
        string leafTable = ""; 
        string repeatingElement = "";
        string middlePath = "";

        bool discoveryAttributesSet = false;

        if (xmlDataModel) {
          // Dotted names split into parts: root.mid.leaf gives rootTable root, repeatingElement
          // mid.leaf, middlePath mid and leafTable leaf, while root.leaf leaves middlePath empty.
          // A name with no dot past its first character leaves all four empty.
          int pos = table.LastIndexOf('.');
          if (pos > 0) {
            leafTable = table.Substring(pos + 1);

            int pos2 = table.IndexOf('.');
            rootTable = table.Substring(0, pos2);
            repeatingElement = table.Substring(pos2 + 1);

            if (pos2 < pos)
              middlePath = table.Substring(pos2 + 1, ((pos) - (pos2 + 1)));
          }
        }

        try {
          // Looked up by leaf name, or by the whole name when there is none. An exception anywhere
          // in this block is swallowed and leaves discoveryAttributesSet false, even if some
          // attributes were already set.
          TableInfo tableInfo = ProviderUtilities.GetContextTables(qc, StringUtil2.Tk(leafTable) ? table : leafTable, false);
          metadataUri = tableInfo.GetExtraInfo("metadatadiscoveryuri");

          // Don't use this.connection.GetBoolProperty("PushErrorsInResultset"), because the PushErrorsInResultset value may not be set as a connection property.  The RSD is the location for attributes like PushErrorsInResultset.
          bool pushErrorInResultsets = StringUtil2.kd(tableInfo.GetExtraInfo("pusherrorsinresultset"), false);

          xpath = tableInfo.GetExtraInfo("xpath");
          excludePaths = tableInfo.GetExtraInfo("excludepaths");

          string parentTableName = tableInfo.GetExtraInfo("parenttablename");
          parentTablePath = tableInfo.GetExtraInfo("parenttablepath");
          // The stored xpath becomes the repeat element, and each RepeatSeparator-delimited
          // exclude path becomes an indexed excludecolumnpaths attribute.
          item.SetAttr("repeatelement", xpath);
          if (!StringUtil2.Tk(excludePaths)) {
            string[] paths = StringUtil2.LN(excludePaths, ProviderOperation.RepeatSeparator);
            for (int index = 0; index < paths.Length; index++)
              item.SetAttr("excludecolumnpaths", paths[index], index);
          }
          item.SetAttr("parenttablepath", parentTablePath);
          discoveryAttributesSet = true;
        }
        catch (Exception e) { }

        // For a dotted name whose leaf lookup gave no xpath, the root table's stored xpath is
        // used, then the item's xpath attribute; without either, it throws.
        if (StringUtil2.Tk(xpath) && !StringUtil2.Tk(rootTable)) {
          try {
            TableInfo tableInfo = ProviderUtilities.GetContextTables(qc, rootTable, false);
            metadataUri = tableInfo.GetExtraInfo("metadatadiscoveryuri");

            bool pushErrorInResultsets = StringUtil2.kd(tableInfo.GetExtraInfo("pusherrorsinresultset"), false);

            xpath = tableInfo.GetExtraInfo("xpath");
          }
          catch (Exception e) { }

          if (StringUtil2.Tk(xpath))
            xpath = item.GetAttr("xpath");

          if (StringUtil2.Tk(xpath))
            throw new MIRORELException("XMLGet", "Vertically flattening tables defined in RSD files is not permitted.  A XMLPath must be specified to vertically flatten this table.");

          string repeatPath = ProviderOperation.ApplyRepeatElements(item, xpath, rootTable, repeatingElement, StringUtil2.kq(this.connection.GetConnectionProperty("DataModel"), ProviderOperation.DocumentModel));
          // For root.mid.leaf, parenttablepath is repeatPath plus .mid; without a middle part it
          // is repeatPath alone.
          item.SetAttr("parenttablepath", StringUtil2.Tk(middlePath) ? repeatPath : repeatPath + "." + middlePath);
        }
        else {
          // If the lookup above threw, this returns with no rows and no error.
          if (!discoveryAttributesSet)
            return;
        }
      }
      else { // Old Model, XPath in table name
        string rootTable = "";
        string childTable = "";

        // The old model splits only at the first dot: a.b.c gives rootTable a and childTable b.c.
        int pos = table.IndexOf('.');
        if (pos > 0) {
          rootTable = table.Substring(0, pos);
          childTable = table.Substring(pos + 1);
        }

        try {
          // Only metadatadiscoveryuri and xpath are taken from the stored table info here; the
          // item's xpath attribute fills in when StringUtil2.Tk holds for the stored one.
          TableInfo tableInfo = ProviderUtilities.GetContextTables(qc, StringUtil2.Tk(rootTable) ? table : rootTable, false);
          metadataUri = tableInfo.GetExtraInfo("metadatadiscoveryuri");

          // Don't use this.connection.GetBoolProperty("PushErrorsInResultset"), because the PushErrorsInResultset value may not be set as a connection property.  The RSD is the location for attributes like PushErrorsInResultset.
          bool pushErrorInResultsets = StringUtil2.kd(tableInfo.GetExtraInfo("pusherrorsinresultset"), false);

          xpath = tableInfo.GetExtraInfo("xpath");
        }
        catch (Exception e) { }

        if (StringUtil2.Tk(xpath))
          xpath = item.GetAttr("xpath");

        string parentTablePath = ProviderOperation.ApplyRepeatElements(item, xpath, rootTable, childTable, StringUtil2.kq(this.connection.GetConnectionProperty("DataModel"), ProviderOperation.DocumentModel));
      }

      // Either model must have left at least one repeatelement attribute before parsing.
      if (item.GetAttrCount("repeatelement") == 0)
        throw new MIRORELException("XMLGet", "Unable to identify table.  Ensure that the table name and XPath are set correctly.");

      // Without a stored discovery URI, the first resolved uri is used instead.
      if (StringUtil2.Tk(metadataUri)) {
        ResolveUris(context, item);
        metadataUri = item.GetAttr("uri", 0);
      }

      item.SetAttr("uri", metadataUri);

      item.SetAttr("getallrepeatelementtags", "TRUE");
      context.Call(new XmlStreamTablesParser(), item, this);
    }
  }

  /// <summary>
  /// Runs once per row the parser or detector fires, adding the saved catalog and schema before
  /// pushing.
  /// </summary>
  public void FireItem(MIRORELItem item) {
    context.SetOutput("BaseCatalogName", CatalogName);
    context.SetOutput("BaseSchemaName", SchemaName);

    context.PushItem();
  }
}
}
