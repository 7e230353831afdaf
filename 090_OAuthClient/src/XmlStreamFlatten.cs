/*
 * Flattens XML parse events into path-keyed output values. Start and end events build a node tree
 * under CurrentNode. FlushRows later walks that tree through WriteNode and WriteEntryValues, which
 * send values to Output. Each entry is handled by the kind the node records for it: it is written
 * as a plain or named value, expanded into slash-joined child paths, or collected as a repeated
 * value that is joined with CRLF and optionally also written under "[n]" keys capped by MaxItems.
 * Handler exceptions are kept in Error, and every later event returns early once Error is set.
 */
using System;
using MelmeTro;

namespace OAuthClient {
internal partial class XmlStreamFlatten : XmlStream {
    #region Class Variables

    private   bool                omitValues=false;
    /// <summary>
    /// Indexed keys are written only while depth is below this value. With 1, only top-level
    /// repeated entries get "[n]" suffixes; nested ones are reached with depth + 1 and are not
    /// indexed.
    /// </summary>
    private   int                 maxIndexDepth = 1;
    protected internal bool       ExpandChildren = true;
    /// <summary>
    /// 0 turns indexed keys off (see HasMaxItems). A negative value writes every index with no cap.
    /// A positive n writes indexes 0 to n-1 only.
    /// </summary>
    protected internal int        MaxItems = 0;
    protected internal bool       RecordPaths = false;
    protected internal int        FlushedCount = 0;

    /// <summary>
    /// FlushItems writes the queued children early once their count reaches this value, e.g. at the
    /// 100th child with the default.
    /// </summary>
    protected internal int        FlushThreshold = 100;
    protected internal NodeBuffer   CurrentFlags = new NodeBuffer();
    protected internal XmlElementNode CurrentNode  = new XmlElementNode(true);

    private   bool                joinLines = true;
    #endregion

    #region Class Constructor

    public XmlStreamFlatten(MelmeTro.MIRORELContext context) : base(context) {
      Output.SetRecordHeaders(true);
    }

    #endregion

    #region Public Methods

    public override void FlushPending() {
      // When a root segment is used and Output still has a parent, CurrentNode is first replaced
      // by CurrentNode.S(), so the forced flush below starts from that node.
      if (HasRootSegment && Output.HasParent() && CurrentNode.S() != null) {
        CurrentNode = CurrentNode.S();
      }

      // Passing true skips the threshold test, so everything still queued is written before the
      // base flush runs.
      FlushRows(true);

      CurrentNode.l();

      base.FlushPending();
    }

    public override VariableDictionary<string, string> GetFlatMap() {
      return Output.GetHeaderNames();
    }

    private   VariableDictionary<string, string> flatList = new VariableDictionary<string, string>();
    public override VariableDictionary<string, string> GetFlatList() {
      return flatList;
    }

    private   VariableDictionary<string, string> flatIndex = new VariableDictionary<string, string>();
    public override VariableDictionary<string, string> GetFlatIndex() {
      return flatIndex;
    }
      
    public void SetMaxItems(int value) {
      this.MaxItems = value;
    }

    public void SetExpandChildren(bool value) {
      ExpandChildren = value;
    }

    public void SetRecordPaths(bool value) {
      RecordPaths = value;
    }

    public override void SetPredicates(HeaderCollection predicates) {
      // Always throws: this stream does not accept predicates or element maps.
      throw new MIRORELException("XmlStreamFlatten", "ElementMap is not available here.  Please use XmlStream, XmlStreamIndexed or XmlStreamAggregates");
    }

    public override void OnStartElement(string tag, string localname, string rawName, bool isEmpty) {
      if (Error != null) {
        return;
      }

      // A node for "/" is created once, before the first element, when a root segment is
      // configured and no path has been entered yet.
      if (HasRootSegment && !Output.HasParent() && CurrentPath.Length() == 0) {
        CurrentNode = CurrentNode.S("/","");
      }

      string parentPath=null;
      string mappedPath=null;
      // The parent path is read before base.OnStartElement runs; LocalName is read after it.
      if(RecordPaths) { 
        parentPath = CurrentPath.ToString(); 
        // Reusing the parent's mapped form chains the mapping down the tree. The key built below
        // uses the LocalName property, while the value uses the raw localname argument.
        mappedPath = flatIndex.ContainsKey(parentPath) ? flatIndex.N(parentPath) : parentPath;      
      }
  
      base.OnStartElement(tag, localname, rawName, isEmpty);
      
      if (RecordPaths) { 
        flatIndex.S(parentPath + "/" + LocalName, mappedPath + "/" + localname); 
      }

      // Until Output has a parent, elements are only tracked by the base class and nothing is
      // buffered.
      if (!Output.HasParent()) {
        return;
      }

      try {
        // An element at the same depth as Output's path gets a new node. A deeper element is added
        // to the current node unless it is empty and StringUtil2.Tk(PendingText) is false.
        if (CurrentPath.Length() == Output.CurrentPath().Length) {
          CurrentNode = CurrentNode.S(CurrentPath.ToString(), LocalName);  
        } else if (!isEmpty || StringUtil2.Tk(PendingText)) {  
          CurrentNode.g(CurrentPath.ToString(), LocalName);
        }
       
        if (WriteAttributes) {
          for (int i = Parser.GetHeaderCount(), index = 0; index < i; index++) {
            CurrentNode.M(Parser.GetHeaderName(index), Parser.GetHeaderData(index));
          }
        }
      }
      catch (Exception e) {
        Error = e;
      }
    }   
    
    public override void OnEndElement(string ns, string localName, string rawName, bool isEmpty) {
      if (Error != null) {
        return;
      }

      try {
        if (Output.HasParent()) {
          if (ValueBuffer.t() > 0 && CurrentPath.Length() == Output.CurrentPath().Length) {
            // Any "prefix:" is stripped from the name, e.g. "ns:item" becomes "item".
            CurrentNode.g(CurrentPath.ToString(), localName.IndexOf(':') > 0 ? StringHelper.S(localName, localName.IndexOf(':') + 1) : localName);
          }

          if (!isEmpty || StringUtil2.Tk(PendingText)) {
            CurrentNode.c(CurrentPath.ToString(), omitValues && SkipValue ? null : ValueBuffer.ToString());
          }

          // Matches the CurrentNode.S(...) step taken in OnStartElement for the element at the
          // same depth as Output's path.
          if (CurrentPath.Length() == Output.CurrentPath().Length) {
            CurrentNode = CurrentNode.S();
          }
        }
        // The base call comes last, so CurrentPath still includes the closing element during the
        // steps above.
        base.OnEndElement(ns, localName, rawName, isEmpty);
      }
      catch (Exception e) {
        Error = e;
      }
    }

    protected internal override void FlushItems() {
      FlushRows(false);
    }

    protected internal virtual void FlushRows(bool all) {
      // Without all, a flush needs CurrentNode.S() to be null, CurrentNode.g() to be true and at
      // least FlushThreshold queued children. FlushedCount restarts at 0, and WriteNode raises it
      // for each node that leaves pending rows.
      if (all || (CurrentNode.S() == null && CurrentNode.g() && CurrentNode.M().H() >= FlushThreshold)) {
        FlushedCount = 0;
        if (CurrentNode.g()) { 
          ItemQueue<XmlElementNode> children = CurrentNode.M(); 
          for (int i=0; i<children.H();i++) {
            WriteNode((XmlElementNode) children.P(i)); 
          }
        }
        CurrentNode.j();
      }
    }
    
    /// <summary>
    /// Enters the node's path, then writes node attributes, each entry and the joined multi-values.
    /// It then recurses into children and exits the path. base.FlushItems runs after every node,
    /// nested ones included. counters and joined are new for each node, so indexes restart at 0 per
    /// node.
    /// </summary>
    protected internal virtual void WriteNode(XmlElementNode node) {
      Output.EnterPath(node.c());

      VariableDictionary<string, int> kinds = node.P();
      VariableDictionary<string, int> counters =  new VariableDictionary<string, int>();     
      VariableDictionary<string, TextBuilder2> joined = new VariableDictionary<string, TextBuilder2>();

      WriteAttributes2(node.c(), node.x());
      for (int i=0; i<node.H(); i++) {
        WriteEntry(node.M(i), kinds, counters, joined, 0);
      }
      // Joined text is written once per key after all entries, e.g. values "a" and "b" give one
      // value "a\r\nb".
      if (joined.V() > 0) {
        AttributeEnumerator keys = joined.W();
        while (keys.nwb()) {                  
          string key = (string) keys.nwm();
          this.WriteValue(key, joined.N(key).ToString());
        }
      }

      if (node.g()) { 
        ItemQueue<XmlElementNode> children = node.M(); 
        for (int i=0; i<children.H();i++) {
          WriteNode((XmlElementNode) children.P(i)); 
        }
      }
 
      if (Output.HasPendingRows()) {
        FlushedCount++;
      }

      Output.ExitPath();
      base.FlushItems();
    }  

    private void WriteEntry(NodeInfo entry, VariableDictionary<string, int> kinds, VariableDictionary<string, int> counters, VariableDictionary<string, TextBuilder2> joined, int depth) {
      WriteEntryValues(entry.Y(), entry, kinds, counters, joined, depth);
    }

    protected internal virtual void WriteEntryValues(string key, NodeInfo entry, VariableDictionary<string, int> kinds, VariableDictionary<string, int> counters, VariableDictionary<string, TextBuilder2> joined, int depth) {
      // An entry with no recorded kind gets -1.
      int kind = kinds.ContainsKey(entry.Y()) ? kinds.N(entry.Y()) : -1;
      if (kind == XmlElementNode.ihg) {
        // At the same depth as Output's path, the value becomes a named value using entry.l() as
        // its name; deeper, it is written as a plain value under key.
        if (Output.HasParent() && Output.CurrentPath().Length == key.Length) {
          WriteAttribute(key, entry.l(), entry.B());           
        } else {
          this.WriteValue(key, entry.B()); 
        }
        WriteAttributes2(key, entry);
      } else if (kind == XmlElementNode.y) {
        if (ExpandChildren) {
          WriteAttributes2(key, entry);
          if (entry.j()) {
            foreach (NodeInfo child in entry.i()) {
              this.WriteEntryValues(key + "/" + child.l(), child, kinds, counters, joined, depth);
            }
          }
        } else {
          // With ExpandChildren off, the whole entry value is written under key and the key is
          // listed in flatList.
          flatList.S(key, "");
          this.WriteValue(key, entry.B());
        }
      } else if (kind == XmlElementNode.ihh) {
        flatList.S(key,"");
        if (!joined.ContainsKey(key)) {
          joined.S(key, new TextBuilder2());
        }
        TextBuilder2 text = joined.N(key);
        // CRLF is added only between values, never before the first.
        if (joinLines && text.t() > 0) {
          text.nwd("\r\n");
        }
        text.nwd(entry.B());

        // The counter per key gives 0 on the first occurrence, then 1, 2 and so on. With MaxItems
        // 2, the third occurrence gets index 2, fails the check below and is not written under an
        // index, though it is still in the joined text.
        if (this.HasMaxItems() && depth < maxIndexDepth) {
          int index = 0;
          if (!counters.ContainsKey(key)) {
            counters.S(key, index);
          } else {
            index = counters.N(key) + 1;
            counters.S(key, index);
          }
  
          if (MaxItems < 0 || index < MaxItems) {
            key = key + "[" + index + "]";

            if (!entry.j()) {
              this.WriteValue(key, entry.r().bf(0));
              WriteAttributes2(key, entry);
            } else {
              if (!ExpandChildren) {
                flatList.S(key,"");
                this.WriteValue(key, entry.B());
              } else {
                WriteAttributes2(key, entry);

                foreach (NodeInfo child in entry.i()) {
                  // depth + 1 stops nested repeated entries from being indexed while maxIndexDepth
                  // is 1.
                  this.WriteEntryValues(key + "/" + child.l(), child, kinds, counters, joined, depth + 1);
                }
              }
            }
          }        
        }
      }
    }
  
    /// <summary>
    /// Left empty: attributes reach Output through the nodes, via WriteAttributes2, instead.
    /// </summary>
    protected internal override void EmitAttributes() {
    }

    // delegates for executing in subclasses
    protected internal override void EmitPathValue(string path) {}
    protected internal override void EmitFilteredValue(string path, string name, string value, bool isAttribute) {}
    protected internal virtual void OnLeafValue(string path, string value) { }
    /// <summary>
    /// All plain values written by this class pass through here, so subclasses can override it to
    /// redirect them.
    /// </summary>
    protected internal virtual void WriteValue(string path, string value) {
      Output.AddValue(path, value);
    }
    protected internal virtual void WriteAttribute(string path, string name, string value) { 
      Output.AddNamedValue(path, name, value);
    }

    protected internal void WriteAttributes2(string path, NodeInfo entry) {
      // Each attribute is written as path + "@" + name, e.g. "/row/item@id". Nothing is written
      // when WriteAttributes is off or entry.q() is false.
      if (!WriteAttributes || !entry.q()) {
        return;
      }
      int count = entry.E().yC();
      for (int i = 0; i < count; i++) {
        this.WriteValue(path + "@" + entry.E().bf(i), entry.M().bf(i));
      }
    }
    
    private bool HasMaxItems() {
      return MaxItems != 0;
    } 
    #endregion
  }
}
