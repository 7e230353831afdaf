/*
 * Extends XmlStreamFlatten with id columns, table naming and subtree skipping.
 * SetOutputModeFromText picks RELATIONAL, FLATTENEDDOCUMENTS or default mode, and
 * SetTableMode("PARENTTABLES") names columns after the parent table. FlushRows hands nodes to
 * WriteNode, which adds id columns before the base writes values; the names used are collected for
 * GetColumnNames and GetIdNames. In RELATIONAL mode, elements whose paths are in SetSkipPaths are
 * dropped along with their content. Handler exceptions go to Error, which blocks later events.
 */
using System;
using MelmeTro;

namespace OAuthClient {
  internal class TableXmlBuilder : XmlStreamFlatten {
    private int outputMode;
    private int tableMode;
    private string baseName;
    /// <summary>
    /// Keys are full element paths. The field is null when no skip paths are given, which turns
    /// skipping off.
    /// </summary>
    private VariableDictionary<string, string> skipPaths;
    private bool wasReset;
    private string idColumn = "_id";
    private int skipDepth;
    private string separator = ":";
    private bool emitColumns = true;
    /// <summary>
    /// PARENTTABLES state: parentPath is kept across sibling nodes, while parentPrefix is rebuilt
    /// for each node and cleared after it.
    /// </summary>
    internal string parentPath;
    internal string parentPrefix = "";
    private ItemList<string> columnNames = new ItemList<string>();
    private ItemList<string> idNames = new ItemList<string>();
    public TableXmlBuilder(MelmeTro.MIRORELContext b) : base(b) {
    }
    public override void Configure(ItemList<string> b)
    {
      base.Configure(b); 
      if (b.yC() == 0)
      {
        RootPaths.Clear();
        wasReset = true;
      }
      columnNames.Clear();
      // Configure drops PARENTTABLES unless outputMode is already 1. A table mode set before
      // Configure survives only in FLATTENEDDOCUMENTS mode.
      if (outputMode != 1) {
        tableMode = 0;
      }
    }
      
      public override void FlushPending()
      {
        // When HasRootSegment and Output.D() hold and CurrentNode.S() exists, flushing starts from
        // that node. FlushRows(true) then writes everything pending.
        if (HasRootSegment && Output.D() && CurrentNode.S() != null)
        {
          CurrentNode = CurrentNode.S();
        }
        FlushRows(true);
        // In RELATIONAL mode, when B is 0, Output.i() is false and Output.g() has keys, one more
        // item keyed by Output.g() is pushed before the base flush.
        if (outputMode == 2 && B == 0 && !Output.i() && Output.g().c() > 0)
        {
          MIRORELItem b = OutputContext.GetOutputItem();
          b.UseVectorItem(true);
          b.SetValues(new ItemList2(Output.g().c()));
          b.SetKeyIndex(Output.g());
          if (ItemSink == null)
          {
            OutputContext.PushItem();
          }
          else {
            ItemSink.zy(OutputContext);
          }
        }
          base.FlushPending();
      }
    public ItemList<string> GetColumnNames() {
        return columnNames;
    }
    public ItemList<string> GetIdNames() {
        return idNames;
    }

    public void SetEmitColumns(bool b) {
        emitColumns = b;

    }
    public void SetIdColumn(string b) {
        if (StringUtil2.Tk(b))
        {
            return;
        }
        idColumn = b;
    }
      public void SetTableMode(string b) {
        b = b.ToUpper();
        if (b.Equals("PARENTTABLES"))
            {
                tableMode = 1;
                return;
            }
        tableMode = 0;
      }
    public void SetSeparator(string b) {
        separator = b;
    }
    public void SetBasePath(string b) {
        if (StringUtil2.Tk(b))
        {
            return;
        }
        string s = XmlPathBase.NormalizeXPath(b, true);
        baseName = StringHelper.S(s, s.LastIndexOf('/') + 1);
    }
    public void SetOutputModeFromText(string b) {
        b = b.ToUpper();
        if (b.Equals("RELATIONAL"))
        {
            this.outputMode = 2;
            return;
        }
        if (b.Equals("FLATTENEDDOCUMENTS"))
        {
            this.outputMode = 1;
            return;
        }
        this.outputMode = 0;
    }
    public void SetSkipPaths(VariableDictionary<string, string> b) {
        if (b == null || b.V() == 0) {
          skipPaths = null;
          return;
        }
        
        skipPaths = b;
      
    }
    public override void OnStartElement(string b, string s, string z, bool aa) {
        if (Error != null)
        {
            return;
        }

        try
        {
            // Example: with Output.H() /a and element x:b, the prefix is stripped and /a/b is
            // looked up. Each matching start adds one and each matching end removes one, so nested
            // matches unwind correctly.
            if (skipPaths != null && this.outputMode == 2 && Output.D())
            {
                if (s.IndexOf(':') > 0)
                {
                    LocalName = StringHelper.S(s, s.IndexOf(':') + 1);
                }
                else
                {
                    LocalName = s;
                }
                if (skipPaths.ContainsKey(Output.H() + "/" + LocalName))
                {
                    this.skipDepth++;
                }
            }
            // While skipDepth is above zero, every start event is dropped, including children that
            // do not match.
            if (this.skipDepth > 0)
            {
                return;
            }
            base.OnStartElement(b, s, z, aa);
        }
        catch (Exception ab)
        {
            Error = ab;
        }
    }
    public override void OnEndElement(string b, string s, string z, bool aa) {
        if (Error != null)
        {
            return;
        }

        try
        {
            if (this.skipDepth > 0)
            {
                if (s.IndexOf(':') > 0)
                {
                    LocalName = StringHelper.S(s, s.IndexOf(':') + 1);
                }
                else
                {
                    LocalName = s;
                }
                if (skipPaths.ContainsKey(Output.H() + "/" + LocalName))
                {
                    this.skipDepth--;
                }
                // End events inside a skipped subtree never reach the base handler; SkipValue and
                // ValueBuffer are reset here instead.
                SkipValue = false;
                ValueBuffer.t(0);
                return;
            }
            base.OnEndElement(b, s, z, aa);
        }
        catch (Exception ab)
        {
            Error = ab;
        }
    }
    protected internal override void FlushRows(bool b) {
        // Runs when forced, or when CurrentNode has no S(), g() is true and M() has reached
        // FlushThreshold. The RELATIONAL case writes the node itself, otherwise each entry of M()
        // is written, and j() runs after either.
        if (b || CurrentNode.S() == null && CurrentNode.g() && CurrentNode.M().H() >= FlushThreshold)
        {
            B = 0;
            if (outputMode == 2 && emitColumns && !CurrentNode.g() && !StringUtil2.Tk(CurrentNode.c()))
            {
                WriteNode(CurrentNode);
            }
            else if (CurrentNode.g())
            {
                ItemQueue<XmlElementNode> s = CurrentNode.M();
                for (int z = 0; z < s.H(); z++)
                {
                    WriteNode(s.P(z));
                }
            }
            CurrentNode.j();
        }
    }
    protected internal override void WriteNode(XmlElementNode b) {
        if (tableMode == 1)
        {
            if (parentPath == null)
            {
                // Example: node /root/order/item gives parentPath /root/order and prefix item. An
                // empty prefix becomes xml, and the separator is appended after StringUtil2.JE.
                int s = b.c().LastIndexOf('/');
                if (s > 0)
                {
                    parentPath = b.c().Substring(0, s);
                }
                else
                {
                    parentPath = "";
                }
            }
            parentPrefix = b.c().Substring(parentPath.Length + 1);
            // With wildcard paths, a bare wildcard prefix becomes the last segment of parentPath,
            // and a prefix ending in "/" plus the token loses its last two characters.
            if (HasWildcardPaths)
            {
                if (parentPrefix.Equals(XmlPathBase.WildcardToken))
                {
                    parentPrefix = StringHelper.S(parentPath, parentPath.LastIndexOf('/') + 1);
                }
                else if (parentPrefix.EndsWith("/" + XmlPathBase.WildcardToken))
                {
                    parentPrefix = StringHelper.S(parentPrefix, 0, parentPrefix.Length - 2);
                }
            }
            if (parentPrefix.Length == 0)
            {
                parentPrefix = "xml";
            }
            parentPrefix = StringUtil2.JE(parentPrefix, "/", separator) + separator;
        }
        if (emitColumns)
        {
            // RELATIONAL adds baseName+idColumn (for example order_id) when a base path is set,
            // plus idColumn, each with a null value under the node path. Each name enters idNames
            // or columnNames once.
            if (outputMode == 2)
            {
                if (!StringUtil2.Tk(baseName))
                {
                    string z = baseName + idColumn;
                    Output.H(b.c() + "/" + z, z, (string)null);
                    if (!idNames.Contains(z))
                    {
                        idNames.Add(z);
                    }
                }
                Output.H(b.c() + "/" + idColumn, idColumn, (string)null);
                if (!columnNames.Contains(idColumn))
                {
                    columnNames.Add(idColumn);
                }
            }
            else if (outputMode == 1)
            {
                // The id column is named after the table. PARENTTABLES uses the prefix, so item:
                // gives item:_id; otherwise GetTableName is used, so /root/item gives item:_id.
                string aa;
                if (tableMode == 1)
                {
                    aa = parentPrefix + idColumn;
                }
                else {
                    aa = GetTableName(b.c()) + separator + idColumn;
                }
                Output.H(b.c() + "/" + idColumn, aa, (string)null);
                if (!columnNames.Contains(aa))
                {
                    columnNames.Add(aa);
                }
            }
        }
        base.WriteNode(b);
        // Cleared after a node with no parent or grandparent, so the next such table works out
        // parentPath again.
        if (b.S() == null || b.S().S() == null)
        {
            parentPath = null;
        }
        parentPrefix = "";
    }
    protected internal override void WriteEntryValues(string b, NodeInfo s, VariableDictionary<string, int> z, VariableDictionary<string, int> aa, VariableDictionary<string, TextBuilder2> ab, int af) {
        if (this.outputMode == 2)
        {
            // RELATIONAL skips entries whose z value is XmlElementNode.ihh while s.Y() is a root
            // path. A key missing from z counts as -1.
            if ((z.ContainsKey(s.Y()) ? z.N(s.Y()) : -1) == XmlElementNode.ihh && RootPaths.Contains(s.Y()))
            {
                return;
            }
        }
        base.WriteEntryValues(b, s, z, aa, ab, af);
    }
    protected internal override void WriteValue(string b, string s) {
        if (tableMode == 1)
        {
            // In PARENTTABLES mode, each value is written through Output.H with parentPrefix,
            // bypassing the base naming.
            Output.H(b, parentPrefix, (string)null, s);
            return;
        }
           base.WriteValue(b, s);
    }
    /// <summary>
    /// Returns the last path segment, stepping back one segment when that segment is the wildcard
    /// token: /a/b and /a/b/&lt;token&gt; both give b. A result that StringUtil2.Tk accepts becomes
    /// xml.
    /// </summary>
    private string GetTableName(string b) {
        int s = b.LastIndexOf('/');
        string z = StringHelper.S(b, s + 1);
        if (HasWildcardPaths && z.Equals(XmlPathBase.WildcardToken))
        {
            b = StringHelper.S(b, 0, s);
            s = b.LastIndexOf('/');
            z = StringHelper.S(b, s + 1);
        }
        if (StringUtil2.Tk(z))
        {
            return "xml";
        }
        return z;
    }
  }
}
