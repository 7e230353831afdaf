/*
 * Turns name/value-pair XML into table rows. An element matching RowRepeatPath opens a row in
 * Buffer. Elements matching ColumnNamePath and ColumnValuePath set a pending column name and
 * value, which FlushPending pairs into one Buffer column. Closing the row element flushes the last
 * pair, and PushRows hands each finished row to Context or ItemSink. The three paths must be set
 * before Open, which throws if any is missing. ParseXml or ParseBuffer then feed text, and
 * Complete finishes. Handler exceptions are kept in Error and checked through ThrowPendingError on
 * the next feed and in Complete.
 */
using System;
using System.Collections;
using MelmeTro;

namespace OAuthClient {
  internal partial class XmlStreamTable : XmlPathBase, ITextWriter, IParserHost {

    #region Public Constructors

    public XmlStreamTable (MelmeTro.MIRORELContext context) {
      // PushRows draws an output item from Context for every row, so a context is required.
      if (context == null) {
        throw new MIRORELException("XmlStreamTable", "The context must be specified for XmlStreamTable to create items.");
      }

      Context = context;
      this.PathTrackerState = new XPathBuilder(PathLimits);
      this.RowValue = this.PathTrackerState.GetBuilder();
    }

    #endregion

    #region Public Methods

    public void Open() {
  
      Parser = new StreamClient(this);
      Parser.SetBlocking(false);
      /* Set properties for the internal reader */
      Parser.Resolve("CacheContent=False");
      Parser.Resolve("Charset=" + Encoding);
      Parser.Resolve("StringProcessingOptions=1");
      Parser.Resolve("DisableEvalEntityEvent=True");
      Parser.Resolve("PreserveWhitespace=" + preserveWhitespace);

      // The paths are checked only here, after the parser is created, so every Set...Path call
      // must come before Open.
      if (StringUtil2.Tk(RowRepeatPath)) {
        throw new MIRORELException("XmlStreamTable", "A row repeat element must be specified");
      }

      if (StringUtil2.Tk(ColumnNamePath)) {
        throw new MIRORELException("XmlStreamTable", "A column name path must be specified");
      }

      if (StringUtil2.Tk(ColumnValuePath)) {
        throw new MIRORELException("XmlStreamTable", "A column value path must be specified");
      }
      
      Buffer.Reset();
      // Recomputed because Open may run after SetColumnMap, or without it.
      HasColumnMap = (ColumnMap != null && ColumnMap.c() > 0);      
    }

    public void ParseXml(string content) {
      ThrowPendingError(); ValidateXmlMarkup();
      try {
        Parser.Append(content);
      }
      catch (Exception e) {        
        // Parser errors whose text contains "Invalid XML" get a localized message; all others are
        // rewrapped with code "500".
        if (StringUtil2.wZ(e).Contains("Invalid XML")) {
          throw MessageLocalizer.CreateException("500", "{0} Expected xml, but could not parse the response.", StringUtil2.wZ(e));
        } else {
          throw new MIRORELException("500", StringUtil2.wZ(e));              
        }
      }
    }

    public void ParseBuffer(char[] ch, int start, int length) {
      ThrowPendingError(); ValidateXmlMarkup();
      try {
        Parser.WriteChars(ch, start, length);       
      }
      catch (Exception e) {
        if (StringUtil2.wZ(e).Contains("Invalid XML")) {
          throw MessageLocalizer.CreateException("500", "{0} Expected json, but could not parse the response.", StringUtil2.wZ(e));
        } else {
          throw new MIRORELException("500", StringUtil2.wZ(e));              
        }
      }
    }

    /// <summary>
    /// Buffer is reset before the pending-error check, so buffered state is dropped even when that
    /// check throws.
    /// </summary>
    public void Complete() {
      Buffer.Reset();
      ThrowPendingError();
    }

    public void SetNameMap(HeaderCollection elementMap) {
      NameMap = elementMap;
      HasNameMap = (NameMap != null && NameMap.c() > 0);   
    }

    public void SetRowPath(string name) {
      RowRepeatPath = XmlPathBase.NormalizePath(name);
      // Only a wildcard token after position 0 counts: IndexOf returns 0 or -1 otherwise.
      hasRowWildcard = (RowRepeatPath.IndexOf(XmlPathBase.WildcardToken) > 0);
    }

    public void SetColumnNamePath(string name) {
      ColumnNamePath = XmlPathBase.NormalizePath(name);
      hasColumnNameWildcard = (ColumnNamePath.IndexOf(XmlPathBase.WildcardToken) > 0);
    }

    public void SetColumnValuePath(string value) {
      ColumnValuePath = XmlPathBase.NormalizePath(value);
      hasColumnValueWildcard = (ColumnValuePath.IndexOf(XmlPathBase.WildcardToken) > 0);
    }

    public virtual void SetColumnMap(HeaderCollection elementMap) {
      // The keys are normalized, but HasColumnMap is tested on the map as passed in.
      ColumnMap = base.NormalizeTableKeys(elementMap);
      HasColumnMap = (elementMap != null && elementMap.c() > 0);
    }

    public void SetItemSink(IContextReceiver eventSink) {
      ItemSink = eventSink;
    }

    public void SetKeepNulls(bool value) {
      Buffer.SetLowerCase(value);
    }

    public void AddBufferName(string name) {
      Buffer.SetFlattenMode(name);
    }

    public void SetRowCapacity(int offset) {
      Buffer.SetMaxDepth(offset);   
    }

    public void SetStartRow(int limit) {
      Buffer.SetFlattenRowLimit(limit); 
    }

    public void SetRowLimit(int index) {
      Buffer.SetConcatMode(index); 
    }

    public void SetStateFlag(bool value) {
      nodeState.t(value);
    }

    /// <summary>
    /// ValueText collects the element's text until EndElement reads it.
    /// </summary>
    public virtual void AppendText(string text) {
      if (this.Error != null) {
        return;
      }
      try {
        ValueText.nwd(text);
      }
      catch (Exception e) {
        Error = e;
      }
    }

    public void OnTextValue(string name, string text) {
      AppendText(text);
    }
    #endregion

    #region Content Handler Functions

    private void SetLocalName(string name) {
      int index = name.IndexOf(':');
      if (index > 0) {
        LocalName = StringHelper.S(name, index + 1);
      } else {
        LocalName = name;
      }
    }

    private   void ProcessAttributes() {   
      // Attribute values go into nodeState only when nodeState.l() is false.
      bool record = !nodeState.l();   
      for (int i = Parser.GetHeaderCount(), index = 0; index < i; index++) {
        string name = Parser.GetHeaderName(index);
        string value = Parser.GetHeaderData(index);
        if (record) { nodeState.j(name, value); } 
        // Each attribute is emitted as its own column path, "element path@name", and then rolled
        // back.
        PathTrackerState.AppendAttribute(name);
        EmitColumn(PathTrackerState.ToString(), value);
        PathTrackerState.RollbackSeparator();
      }
    }
    
    public virtual void BeginElement(string tag, string localname, string rawName, bool isEmpty) {
      if (this.Error != null) {
        return;
      }      
      ValueText.t(0); 
      IsSelfClosing = isEmpty;
      
      try {     
        SetLocalName(localname); 
        PathTrackerState.AppendName(LocalName);
        string path = PathTrackerState.ToString();
        
        if (Buffer.HasParent()) {
          // A value element sets CurrentRowName and columnDepth 0. Deeper elements raise
          // columnDepth, so it counts nesting below the value element. -1 means no value element
          // has been seen since the row opened.
          if ((hasColumnValueWildcard && StringUtil2.JB(ColumnValuePath, path, true) ? true : XPathBuilder.i(path,ColumnValuePath))) {          
            CurrentRowName = LocalName; columnDepth = 0;
          } else if ( columnDepth >= 0) {
            columnDepth++;
          } 

          if(nodeState.l() && columnDepth > 0) { nodeState.M(path); nodeState.S(CurrentRowName); }
        } else {
          bool isRow;

          if (hasRowWildcard) {
            // With a row wildcard, the path is replaced by the resolved pattern, or by "" when it
            // does not match, before comparing.
            path = ResolveRowPath(path);
            isRow = XPathBuilder.i(path, RowRepeatPath);
          } else {
            isRow = XPathBuilder.i(path, RowRepeatPath);
          }
          
          if (isRow) {
            // Rows finished earlier are pushed before the new row's path is entered on Buffer.
            PushRows();
            Buffer.EnterPath(path); columnDepth = -1;
          }
        }          

        if (!nodeState.l()) {
          nodeState.S(localname); 
        }

        if (CollectColumns) {
          ProcessAttributes();
        } 

      }
      catch (Exception e) {
        Error = e;
      }
    }

    public void EndElement(string ns, string localName, string rawName, bool isEmpty) {
      if (this.Error != null) {
        return;
      }      
      
      try {
        string stateValue =  null;
        if (!nodeState.l()) {
          // A value obtained from nodeState replaces the element's own text when emitting the
          // column below.
          nodeState.a(ValueText.ToString()); nodeState.c();
          if(nodeState.r()) {
            stateValue = nodeState.N(); nodeState.H();
          }
        }

        string path = PathTrackerState.ToString();
        SetLocalName(localName);
        if (stateValue != null) {
          EmitColumn(path, stateValue);
        } else {
          // Self-closing elements emit null instead of empty text.
          EmitColumn(path, (IsSelfClosing ? null : ValueText.ToString()));          
        }

        if (Buffer.HasParent()) {
          // The row ends when Buffer's current path equals this path, or when it matches the
          // resolved wildcard row path.
          bool wildcardMatch = hasRowWildcard && XPathBuilder.g(Buffer.CurrentPath(), ResolveRowPath(path), false);
          bool exactMatch = XPathBuilder.i(Buffer.CurrentPath(), path);

          if (wildcardMatch | exactMatch) {
            // true writes a pending column name even if no value followed it. Finished rows are
            // then pushed and columnDepth reset.
            FlushPending(true);
            Buffer.ExitPath(); PushRows(); columnDepth = -1;
          } else if (columnDepth >= 0) {
            columnDepth--;
          }
        }

        IsSelfClosing=false;
        ValueText.t(0);         
        // Removes this element's name so PathTrackerState again holds the parent's path.
        PathTrackerState.RollbackSeparator();
      }
      catch (Exception e) {
        Error = e;
      }
    }

    public void OnDocumentType(int bufferSize, string name) { }
    
    public void OnStartAttributes(string path, string[] args) { }
    
    public void OnComment(string locator) { }
    
    public void OnEvdeFen(string rawName) { }
    
    public void OnProcessingInstruction(string name) { }
    
    public void OnEntityReference(string version) { }
    
    public void OnWhitespaceText(string type) { }
    
    public void OnNamespaceDeclared(string path, string command) { }

    #endregion
    
    #region Private Methods

    /// <summary>
    /// Writes the pending pair when a name exists and either a value exists or all is true. E.g. a
    /// pending path "/r/v", name "Color" and value "Red" give key "/r/v/Color", column "Color",
    /// value "Red". Both name and value are cleared after writing.
    /// </summary>
    protected internal void FlushPending(bool all) {
      bool hasValue = (pendingColumnValue != null | all);
      if (pendingColumnName != null && hasValue) {       
        Buffer.AddNamedValue(pendingColumnPath + "/" + pendingColumnName, pendingColumnName, pendingColumnValue);
        pendingColumnName = pendingColumnValue = null;
      }           
    }
    
    protected internal virtual void CompleteValue() {
      EmitColumn(PathTrackerState.ToString(), IsSelfClosing ? null : ValueText.ToString());
    }
    
    protected internal virtual void EmitColumn(string path, string value) {
      // A ColumnMap entry writes the mapped column directly and skips name/value pairing.
      if (HasColumnMap && ColumnMap.ContainsKey(path)) {
        Buffer.AddNamedValue(path, (string) ColumnMap.k(path), value);
      } else if (Buffer.HasParent()) {
        if (nodeState.l() || nodeState.r()) {
          bool isName = hasColumnNameWildcard && StringUtil2.JB(ColumnNamePath, path, true) || XPathBuilder.i(path, ColumnNamePath); 
          bool isValue = hasColumnValueWildcard && StringUtil2.JB(ColumnValuePath, path, true) || XPathBuilder.i(path, ColumnValuePath);

          // A pair is written only when the next name or value arrives, or at row end. E.g. name
          // A, value 1, name B writes A=1 when B arrives. A second value with no new name flushes
          // the first pair and then waits for a name.
          if (isName) {
            FlushPending(true);
            // Under a value wildcard, the value pattern is stored as the path instead of the
            // name's own path.
            pendingColumnName = value; pendingColumnPath = hasColumnValueWildcard ? ColumnValuePath : path;
          } else if (isValue) {
            FlushPending(false);
            pendingColumnValue = value;
          }
        }
      }
    }
  
    private void PushRows() {
      // Drains every completed row. Each row gets a new output item holding the row values and the
      // column index, and goes to Context.PushItem unless ItemSink is set.
      while (Buffer.HasPendingRows()) {
        MIRORELItem item = Context.GetOutputItem();
        item.UseVectorItem(true);
        item.SetValues((ArrayList) Buffer.DequeueRow()); 
        item.SetKeyIndex((Hashtable) Buffer.GetColumnIndex());

        if (ItemSink == null) {
          Context.PushItem();
        } else {
          ItemSink.SinkContext(Context);
        }            
      }
    }

    private   string ResolveRowPath(string path) {
      // Resolved matches are cached in ResolvedPaths. Non-matching paths return "" and are not
      // cached, so they are checked again each time.
      if(ResolvedPaths.ContainsKey(path)) {
        return (string) ResolvedPaths.k(path);
      } 

      if (StringUtil2.JB(RowRepeatPath, path, true)) {
        // A pattern ending in the wildcard token also needs XPathBuilder.g to match before the
        // path counts as a row.
        if (!RowRepeatPath.EndsWith(XmlPathBase.WildcardToken) || XPathBuilder.g(path,RowRepeatPath,false)) {
          ResolvedPaths.t(path, RowRepeatPath); return(RowRepeatPath);
        } 

      }

      return("");
    } 

    #endregion

    protected internal StreamClient Parser = null;
    
    protected internal string RowRepeatPath = null;
    protected internal string ColumnNamePath = null;
    protected internal string ColumnValuePath   = null;

    protected internal HeaderCollection ColumnMap = null;
    protected internal HeaderCollection NameMap = null;
    protected internal bool IsSelfClosing = false;
    protected internal XPathBuilder PathTrackerState;
    protected internal TextBuilder2 RowValue = null;
    protected internal string LocalName = null;
    protected internal bool HasColumnMap = false;
    protected internal bool HasNameMap = false;
    private   bool hasRowWildcard = false;
    private   bool hasColumnNameWildcard = false;
    private   bool hasColumnValueWildcard  = false;
    private   string pendingColumnName = null;
    private   string pendingColumnValue =  null;
    private   string pendingColumnPath = null;
    
    protected internal ItemQueue<string> ElementStack = new ItemQueue<string>();
    private   bool preserveWhitespace                   = true;

    protected internal string CurrentRowName = null;
    protected internal bool CollectColumns = true;

    protected internal HeaderCollection ColumnLookup = new HeaderCollection();
    protected internal OutputFlattener Buffer = new OutputFlattener();
    private   NodeBuffer nodeState = new NodeBuffer();

    protected internal TextBuilder2 ValueText = new TextBuilder2();
    protected internal StringInterner PathLimits = new StringInterner(2, 1);

    protected internal MIRORELContext Context;
    protected internal HeaderCollection ResolvedPaths = new HeaderCollection();
    /// <summary>
    /// -1 until a column value element is seen in the current row; reset to -1 when a row opens or
    /// closes.
    /// </summary>
    private   int columnDepth = -1;
    protected internal IContextReceiver ItemSink = null;

    /// <summary>
    /// The ITextWriter methods feed characters through ParseBuffer, and CloseText ends parsing
    /// through Complete.
    /// </summary>
    public void WriteCharBuffer(char[] ch) {
        this.ParseBuffer(ch, 0, ch.Length);
    }

    public void WriteCharRange(char[] ch, int start, int length) {
        this.ParseBuffer(ch, start, length);
    }

    public void FlushText() {
    }

    public void CloseText() {
        this.Complete();
    }
  }
}
