/*
 * Discovers the XML tables a provider exposes and pushes one output row per table, stamped with
 * base catalog, schema and TableType. Exec records the connection's catalog and schema. In
 * backwards-compatibility mode it lists the URI's children; otherwise it resolves candidate URIs
 * and runs Initialize, which tries them until DiscoverTables succeeds. DiscoverTables follows one
 * of three layouts: XMLTABLE, where prefixed XPaths assign path roles; a relational model, where
 * each repeating XPath becomes its own uniquely named table with parent and excluded child paths;
 * or an older model that names one table after the shortest XPath.
 */
using System;

using MelmeTro;

using EvdeFen.Sql;


namespace OAuthClient {
internal class XmlDiscoveryOperation : ProviderOperation, MIRORELOperation {
  public string Info() { return ""; }

  public void Exec(MIRORELContext qc)  {
    // Calls the base Initialize by name, because the unqualified Initialize in this class is the
    // URI-trying version declared below.
    base.Initialize(qc);

    BaseCatalog = this.connection.GetCatalogName();
    BaseSchema = this.connection.GetSchemaName();

    if (!ProviderUtilities.IsTableType(context))
      return;

    bool backwardsCompatibilityMode = StringUtil2.kd(item.GetAttr("BackwardsCompatibilityMode"), false);

    if (backwardsCompatibilityMode) {
      // Only the first child returned becomes the table's uri; a null result pushes the row with a
      // null uri.
      string[] column = PathResolver.ListChildren(item.GetAttr("URI", 0), context, item, true);
      PushUriTable(qc, column != null ? column[0] : null);
    }
    else {
      // Discovery Attributes.  This should be run for the non-backwards compatible runs.
      PushErrors = ResolveUris(context, item);

      // Unqualified, this calls the Initialize declared in this class, not the base version called
      // at the top of Exec.
      Initialize(qc);
    }
  }

  /// <summary>
  /// Set from ResolveUris on the non-compatibility path; when true, the XMLTABLE and old-model rows
  /// carry other:pusherrorsinresultset=TRUE.
  /// </summary>
  internal bool PushErrors;
  /// <summary>
  /// Captured in Exec before any discovery, so SetTableOutputs and the XMLTABLE branch can stamp
  /// every pushed row.
  /// </summary>
  internal string BaseCatalog;
  internal string BaseSchema;

  /// <summary>
  /// Tries each candidate in uris in order and returns at the first DiscoverTables call that
  /// doesn't throw. Failures are logged when a logger exists, and the last one is kept. If every
  /// candidate fails, the last exception is rethrown inside a MIRORELException; with no candidates,
  /// a plain one is thrown. When StringUtil2.Tk does not hold for metadatadiscoveryuri, that value
  /// becomes the uri directly and no fallback is tried.
  /// </summary>
  public void Initialize(MIRORELContext qc) {
    if (StringUtil2.Tk(item.GetAttr("metadatadiscoveryuri"))) {
      ILogger logger = ProviderUtilities.GetLogger(context);

      Exception saved = null;
      using (ItemEnumerator<string> candidates = uris.a()) {
        while (candidates.MoveNext()) {
          string uri = candidates.Current;
          // Overwritten before each attempt because DiscoverTables reads uri at index 0.
          item.SetAttr("uri", uri);
          try {
            DiscoverTables(qc);
            return;
          }
          catch (Exception e) {
            saved = e;
            if (logger != null) {
              logger.Log(LogLevel.Warning, LogCategory.MetaSchema.WithDetail("XMLValidation"), uri + " is not a valid XML resource.");
              logger.Log(LogLevel.Warning, LogCategory.MetaSchema.WithDetail("XMLValidation"), e);
            }
          }
        }
      }

      // Only the most recent failure is reported here; earlier ones appear only in the log.
      if (saved != null)
        throw new MIRORELException("TABLES", "Unable to find any valid XML resource for supplied URI: " + StringUtil2.wZ(saved), saved);

      throw new MIRORELException("TABLES", "Unable to find any valid XML resource for supplied URI.");
    }

    item.SetAttr("uri", item.GetAttr("metadatadiscoveryuri"));
    DiscoverTables(qc);
  }

  /// <summary>
  /// Pushes at most one row. It is named after the TableName connection property when
  /// StringUtil2.Tk doesn't hold for it, or XMLData when Tk holds for neither the uri nor the xpath
  /// attribute; otherwise nothing is pushed.
  /// </summary>
  public void PushUriTable(MIRORELContext qc, string uri) {

    if (!StringUtil2.Tk(this.connection.GetConnectionProperty("TableName"))) {
      context.SetOutput("tablename", this.connection.GetConnectionProperty("TableName"));
      context.SetOutput("other:uri", uri);
      SetTableOutputs();
      context.PushItem();
    }
    else {
      if (!StringUtil2.Tk(item.GetAttr("uri")) && !StringUtil2.Tk(item.GetAttr("xpath"))) {
        context.SetOutput("tablename", "XMLData");
        context.SetOutput("other:uri", uri);
        SetTableOutputs();
        context.PushItem();
      }
    }
  }

  /// <summary>
  /// Returns without output when StringUtil2.Tk holds for the first uri value; table, from
  /// GetRootTableName, is the fallback name when an XPath yields no usable segment.
  /// </summary>
  public void DiscoverTables(MIRORELContext qc) {
    if (StringUtil2.Tk(item.GetAttr("uri", 0)))
      return;

    string metadataUri = item.GetAttr("uri", 0);
    string table = ProviderOperation.GetRootTableName(item, null);

    // XMLTABLE branch: pushes exactly one row, reading the XPath list as path roles rather than as
    // tables.
    if (StringUtil2.kq(this.connection.GetConnectionProperty("XMLFormat"), "XML").ToUpper().Equals("XMLTABLE")) {

      if (StringUtil2.Tk(item.GetAttr("XPath")))
        throw new MIRORELException("XMLSysTables", "An XPath value must be specified when using the " + this.connection.GetConnectionProperty("XMLFormat").ToUpper() + " XMLFormat.");

      context.SetOutput("BaseCatalogName", BaseCatalog);
      context.SetOutput("BaseSchemaName", BaseSchema);

      // Each entry maps by prefix: name: to columnnamepath, value: to columnvaluepath, and row: or
      // no prefix to rowspath. A later entry of the same role overwrites the earlier output; for
      // row:/set/item, the text after row: goes to rowspath.
      using (ItemEnumerator<string> paths = ParseXPaths(item.GetAttr("xpath")).a()) {
        while (paths.MoveNext()) {
          string c = paths.Current;
          if (c.StartsWith("name:"))
            context.SetOutput("columnnamepath", c.Substring(5));
          else if (c.StartsWith("value:"))
            context.SetOutput("columnvaluepath", c.Substring(6));
          else if (c.StartsWith("row:"))
            context.SetOutput("rowspath", c.Substring(4));
          else {
            context.SetOutput("rowspath", c);
          }
        }
      }
      context.SetOutput("xmlformat", this.connection.GetConnectionProperty("XMLFormat").ToUpper());
      context.SetOutput("tablename", table);
      context.SetOutput("TableType", "TABLE");

      if (PushErrors)
        context.SetOutput("other:pusherrorsinresultset", "TRUE");

      context.PushItem();
    }
    else {
      // Displaying table should follow the data model setting.
      bool xmlDataModel = StringUtil2.kq(this.connection.GetConnectionProperty("DataModel"), ProviderOperation.DocumentModel).ToUpper().Equals(ProviderOperation.RelationalModel);
      string separator = StringUtil2.kq(this.connection.GetConnectionProperty("PathSeparator"), "_"); 

      TextBuilder2 restrictedXPaths = new TextBuilder2();
      XmlTableDiscovery discovery = new XmlTableDiscovery();

      ItemList<string> availableXPaths = null;

      // With no XPath connection property, the repeating elements come from the items
      // XmlTableDiscovery returns. Otherwise discovery still runs, with its items discarded, and
      // the xpath attribute supplies the list.
      if (StringUtil2.Tk(this.connection.GetConnectionProperty("XPath"))) {
        MIRORELItem[] items = context.GetFeed(discovery, item, null);
        availableXPaths = new ItemList<string>();
        for (int i = 0; i < items.Length; i++) {
          string xpath = items[i].GetAttr("repeatelement");
          availableXPaths.Add(xpath);
        }
      } else {
        context.Call(discovery, item, new EmptyItemCallback());
        availableXPaths = ParseXPaths(item.GetAttr("xpath"));
      }

      // restrictedXPaths receives the xpaths with RepeatSeparator written before each entry after
      // the first.
      foreach (string xpath in StringUtil2.wc(availableXPaths.l(typeof(string)))) {
        if (restrictedXPaths.t() > 0)
          restrictedXPaths.nwd(ProviderOperation.RepeatSeparator);
        restrictedXPaths.nwd(xpath);
      }

      ProviderOperation.CheckNestedXPathList(availableXPaths, this.connection.GetConnectionProperty("DataModel"));

      string configuredTableName = this.connection.GetConnectionProperty("TableName");

      // A non-relational model with a configured TableName collapses everything into one row under
      // that name, carrying the joined XPath list.
      if (!xmlDataModel && !StringUtil2.Tk(configuredTableName)) {
        context.SetOutput("tablename", configuredTableName);
        context.SetOutput("other:metadatadiscoveryuri", metadataUri);
        if (restrictedXPaths.t() > 0) {
          context.SetOutput("other:xpath", restrictedXPaths.ToString());
        }
        SetTableOutputs();
        context.PushItem();
      } else {

        if (xmlDataModel) {
          // The goal of this part is to remove any duplicate XPaths and turn them into individual tables.
          VariableDictionary<string, string> seenNames = new VariableDictionary<string, string>();
          // Maps table name to the xpath it stands for. seenNames keeps every name ever used,
          // including names moved away on a clash, so a later xpath ending in that name is
          // lengthened too.
          VariableDictionary<string, string> uniqueXPaths = new VariableDictionary<string, string>();

          // Each xpath is named after its last segment, or the one before a trailing wildcard, and
          // on a clash both it and the stored xpath gain parent segments joined by separator.
          // Example with separator _: a/x/item is stored as item. b/y/item then clashes, so the
          // stored entry becomes x_item, grown until longer than item, and the new one becomes
          // y_item. A third c/z/item becomes z_item, since item is still in seenNames.
          for (int i = 0; i < availableXPaths.yC(); i++) {

            string xpath = availableXPaths.bf(i);
            string[] parts = StringUtil2.EY(xpath, true, "/");
            int pos = 0;
            // When parts is empty, the root table name stands in and pos stays 0.
            string name = table;
            if (parts.Length > 0) {
              pos = parts.Length - 1;
              name = parts[pos];
            }

            if (name.Equals(XmlPathBase.WildcardToken)) {
              pos--;
              name = parts[pos];
            }

            while (seenNames.ContainsKey(name) && pos > 0) {
              seenNames.S(name, "");
              if (uniqueXPaths.ContainsKey(name)) {
                string existing = uniqueXPaths.N(name);
                // The same xpath listed twice keeps its current name and is simply stored again.
                if (existing.Equals(xpath))
                  break;

                // The name exists, but the xpath is different.  Calculate a prefixed Table Name for both.
                string[] existingParts = StringUtil2.EY(existing, true, "/");
                int targetPos = existingParts.Length - 1;
                string targetName = name;
                if (targetPos >= 0 && existingParts[targetPos].Equals(XmlPathBase.WildcardToken)) {
                  targetPos--;
                  targetName = existingParts[targetPos];
                }
                // The stored xpath gains parent segments until its name is longer than the
                // clashing name or its first segment is reached.
                while (targetName.Length <= name.Length && targetPos > 0) {
                  targetPos--;
                  targetName = existingParts[targetPos] + separator + targetName;
                }

                // Replace name value.
                uniqueXPaths.r(name);
                uniqueXPaths.S(targetName, existing);
                seenNames.S(targetName, "");
              }
              pos--;
              name = parts[pos] + separator + name;
            }

            // With no parent segments left, a numeric suffix from 2 upward separates names, e.g.
            // item, then item2, then item3.
            if (pos == 0 && uniqueXPaths.ContainsKey(name)) {
              int n = 2;
              while (uniqueXPaths.ContainsKey(name + n)) {
                ++n;
              }
              name = name + n;
            }

            seenNames.S(name, "");
            uniqueXPaths.S(name, xpath);
          }

          seenNames.Clear();
          // Reverse map from xpath to final table name, used to name each table's parent.
          VariableDictionary<string, string> xpath2table = new VariableDictionary<string, string>();
          AttributeEnumerator keys = uniqueXPaths.W();
          while (keys.nwb()) {
            string tableName = (string)keys.nwm();
            xpath2table.S(uniqueXPaths.N(tableName), tableName);
          }
          keys = uniqueXPaths.W();
          while (keys.nwb()) {
            string tableName = (string)keys.nwm();
            string xpath = uniqueXPaths.N(tableName);
            context.SetOutput("tablename", tableName);
            context.SetOutput("other:metadatadiscoveryuri", metadataUri);
            context.SetOutput("other:xpath", xpath);

            TextBuilder2 exclude = new TextBuilder2();
            string longestParentXPath = "";

            // Other xpaths under this one become its exclude paths, and among those above it the
            // longest becomes the parent. With library, library/country and library/country/city,
            // the table for library/country excludes library/country/city and has parent library.
            using (ItemEnumerator<string> paths = availableXPaths.a()) {
              while (paths.MoveNext()) {
                string p = paths.Current;
                if (p.Equals(xpath))
                  continue;
                // xpath: library/country
                // p: library/country/city, if the xpath is the beginning portion of p.  This is a child path of xpath.
                if (p.StartsWith(xpath + "/")) {
                  if (exclude.t() > 0)
                    exclude.nwd(ProviderOperation.RepeatSeparator);
                  // A child ending in / plus WildcardToken loses its last two characters before
                  // being added.
                  if (p.EndsWith("/" + XmlPathBase.WildcardToken))
                    exclude.nwd(p.Substring(0, p.Length - 2));
                  else
                    exclude.nwd(p);
                } else {
                  if (xpath.StartsWith(p + "/") && p.Length > longestParentXPath.Length) {
                    longestParentXPath = p;
                  }
                }
              }
            }

            context.SetOutput("other:excludepaths", exclude.ToString());
            // parenttablename is output only when the parent path has its own table;
            // parenttablepath is always output and is empty for a top-level table.
            if (xpath2table.ContainsKey(longestParentXPath)) {
              context.SetOutput("other:parenttablename", xpath2table.N(longestParentXPath));
            }
            context.SetOutput("other:parenttablepath", longestParentXPath);
            SetTableOutputs();

            context.PushItem();
          }
        } else {
          // Old Data Model
          string shortestXPath = "";
          // Starts from the first xpath and switches to any later xpath that is a prefix of the
          // current choice: /a/b/c then /a/b gives /a/b. A later path that isn't a prefix leaves
          // the choice unchanged.
          using (ItemEnumerator<string> paths = availableXPaths.a()) {
            while (paths.MoveNext()) {
              string xpath = paths.Current;
              if (shortestXPath.Length == 0) {
                shortestXPath = xpath;
                continue;
              }

              if (shortestXPath.StartsWith(xpath)) {
                shortestXPath = xpath;
              }
            }
          }

          string guessedTableName = table;
            if (!StringUtil2.Tk(shortestXPath)) { 
              // The segment after the last slash names the table. For a trailing wildcard segment,
              // the segment before it is used, so /lib/book/ plus WildcardToken gives book. If
              // what remains has no slash past the start and is at most one character, the root
              // table name is used.
              int lastSlash = shortestXPath.LastIndexOf('/');

              guessedTableName = shortestXPath.Substring(lastSlash + 1);
              if (StringUtil2.Tk(guessedTableName)) {
                // None of the XPaths actually match.  Returning original table.
                guessedTableName = table;
              } else if (guessedTableName.Equals(XmlPathBase.WildcardToken)) {
                shortestXPath = shortestXPath.Substring(0, lastSlash);

                lastSlash = shortestXPath.LastIndexOf('/');
                if (lastSlash > 0 || shortestXPath.Length > 1) {
                  guessedTableName = shortestXPath.Substring(lastSlash + 1);
                } else {
                  guessedTableName = table;
                }
              }
            }
            context.SetOutput("tablename", guessedTableName);
            context.SetOutput("other:metadatadiscoveryuri", metadataUri);

          // Here and in the XMLTABLE branch PushErrors adds the flag; rows from the
          // configured-name and relational branches omit it.
          if (PushErrors)
            context.SetOutput("other:pusherrorsinresultset", "TRUE");

            if (restrictedXPaths.t() > 0) {
              context.SetOutput("other:xpath", restrictedXPaths.ToString());
            }
            SetTableOutputs();
            context.PushItem();
          }
  }}}

  /// <summary>
  /// Entries from the RepeatSeparator-delimited string are normalized and kept once each, in
  /// first-seen order. Under XMLTABLE, a role prefix before :/ is kept as written and only the path
  /// after the colon is normalized, so row:/set/item still starts with row:.
  /// </summary>
  private ItemList<string> ParseXPaths(string b) {
    string[] paths = StringUtil2.EY(b, true, ProviderOperation.RepeatSeparator);

    ItemList<string> ys = new ItemList<string>();
    foreach (string path in paths) {
        string normalized;
      if (StringUtil2.kq(this.connection.GetConnectionProperty("XMLFormat"), "XML").ToUpper().Equals("XMLTABLE")) {
        // ex: "output:/set/"
        int prefixEnd = path.IndexOf(":/");

        if (prefixEnd > 0) {
          normalized = path.Substring(0, prefixEnd + 1) + XmlPathBase.NormalizeXPath(path.Substring(prefixEnd + 1), true);
          } else normalized = XmlPathBase.NormalizeXPath(path, true);
        } else normalized = XmlPathBase.NormalizeXPath(path, true);
        if (!ys.Contains(normalized))  ys.Add(normalized);
    }

    return ys;
  }

  /// <summary>
  /// Called before each PushItem outside the XMLTABLE branch, which sets the same three outputs
  /// itself.
  /// </summary>
  private void SetTableOutputs() {
    context.SetOutput("BaseCatalogName", BaseCatalog);
    context.SetOutput("BaseSchemaName", BaseSchema);
    context.SetOutput("TableType", "TABLE");
  }
}

/// <summary>
/// Ignores every fired item; used where XmlTableDiscovery is run but its items are not wanted.
/// </summary>
internal sealed class EmptyItemCallback : MIRORELCallback {
  public void FireItem(MIRORELItem item) { 
  }
}
}
