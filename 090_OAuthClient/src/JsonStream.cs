/*
 * Drives a streaming JSON reader and turns its element events into output rows. ParseFragment
 * builds the reader and sorts the requested paths into exact root paths and '%' wildcard element
 * paths, then ParseText or ParseChars feed input and FinishParsing rethrows any stored error. The
 * reader calls HandleStartElement, SetStringValue and HandleEndElement, which keep PathStack in
 * step with the position, open a row in ValueBuilder when a bracket reaches a matched path, and
 * store values into it. EmitItems pushes finished rows to the item sink or the context. Callbacks
 * keep errors in ParseError, and each returns early once it is set.
 */
using System;
using System.Collections;

using MelmeTro;

namespace OAuthClient
{
  internal partial class JsonStream : JsonStreamCore, ITextWriter, IJsonHandler2
  {
    /// <summary>
    /// Flatten mode values copied from OutputFlattener constants by the static constructor.
    /// </summary>
    public static int StringMode;
    public static int NumberMode;
    public static int NullMode;
    public static int BoolMode;
    public static int ObjectMode;

    /// <summary>
    /// Path keys, converted by ConvertMap, mapped to output column names; a value whose current
    /// path is a key is stored under that name.
    /// </summary>
    protected internal HeaderCollection ValueMap;
    /// <summary>
    /// Row or wildcard paths mapped to a column name that receives the name of the matched element
    /// rather than its value.
    /// </summary>
    protected internal HeaderCollection ElementNameMap;
    private bool addRepeatPath;
    /// <summary>
    /// FormatNone or FormatLines; passed to the reader as InputFormat only when ConfigureReader
    /// runs.
    /// </summary>
    protected internal int ParserMode;
    /// <summary>
    /// When true, strings of value type 2 are kept as read instead of unescaped in SetStringValue.
    /// </summary>
    protected internal bool IsRawValue;
    private IJoinSink listener;
    protected internal bool EscapeKeys;
    protected internal bool EmitOuterValue;
    /// <summary>
    /// Last scalar from SetStringValue; cleared at each start element and after each end element,
    /// so null at an end element means no scalar was read for it.
    /// </summary>
    protected internal string CurrentValue;
    /// <summary>
    /// Path of the element being read: one segment per named start element, rolled back at its end;
    /// a matched wildcard row rewrites it to the wildcard path.
    /// </summary>
    protected internal XPathBuilder PathStack;
    /// <summary>
    /// Builder taken from PathStack and handed to the listener on every start and end element.
    /// </summary>
    protected internal TextBuilder2 CurrentPath;
    protected internal bool HasValueMap;
    protected internal bool HasElementNames;
    protected internal bool IsWildcardPath;
    private bool hasElementNameMap;
    /// <summary>
    /// Set when an array opens and cleared when a scalar or a new element arrives, so an array that
    /// closes with it still set gets an empty value stored.
    /// </summary>
    protected internal bool PendingValue;
    /// <summary>
    /// Value found at a page-marker path; PageLoaded makes it captured and acted on only once.
    /// </summary>
    protected internal string PageValue;
    protected internal bool PageLoaded;
    /// <summary>
    /// Set when the top-level element ends; EmitItems adds the outer value row only after this.
    /// </summary>
    protected internal bool IsDocumentEnded;
    protected internal MelmeTro.MIRORELContext Context;
    protected internal FormattedFileParser Reader;
    protected internal IContextReceiver ItemSink;
    /// <summary>
    /// Kind of the latest start element: '{' or '['; both false for a named element.
    /// </summary>
    protected internal bool IsObjectStart;
    protected internal bool IsArray;
    /// <summary>
    /// When false, values outside the value map and element-name map are not added to rows.
    /// </summary>
    protected internal bool CollectValues;
    /// <summary>
    /// Exact path keys that start a row; ParseFragment adds '/json' when no path is given.
    /// </summary>
    protected internal PathList RootPaths;
    /// <summary>
    /// Path keys with a '%' after their first character, matched by pattern in FindElementPath.
    /// </summary>
    protected internal PathList ElementPaths;
    protected internal PathList UnusedPaths;
    protected internal PathList PageMarkers;
    /// <summary>
    /// Format with {0} for the page value; the default passes the value through unchanged.
    /// </summary>
    protected internal string PageUrlFormat;
    protected internal bool LoadPages;
    protected internal bool EmitOnClose;
    /// <summary>
    /// Collects columns and rows; its current path is the open row path, and HasParent tells
    /// whether a row is open.
    /// </summary>
    protected internal OutputFlattener ValueBuilder;
    protected internal StringInterner PathLimitsValue;
    /// <summary>
    /// Element path found for each concrete path by FindElementPath; misses are not stored.
    /// </summary>
    protected internal HeaderCollection NameCache;
    protected internal string WildcardPrefix;

    /// <summary>
    /// A null context is rejected because EmitItems takes every output item from it.
    /// </summary>
    public JsonStream(MelmeTro.MIRORELContext context): base()
    {
      this.CollectValues = true;
      this.RootPaths = new PathList();
      this.ElementPaths = new PathList();
      this.UnusedPaths = new PathList();
      this.PageMarkers = new PathList();
      this.PageUrlFormat = "{0}";
      this.LoadPages = true;
      this.EmitOnClose = true;
      this.ValueBuilder = new OutputFlattener();
      this.PathLimitsValue = new StringInterner(2, 1);
      this.NameCache = new HeaderCollection();
      this.WildcardPrefix = "";
      if (context == null)
        throw new MIRORELException("JsonStream", "The context must be specified for JsonStream to create items.");
      this.Context = context;
      this.PathStack = new XPathBuilder(this.PathLimitsValue);
      this.CurrentPath = this.PathStack.GetBuilder();
    }

    /// <summary>
    /// An empty path adds nothing, so ParseFragment falls back to the '/json' root.
    /// </summary>
    public void ParseWithPath(string text, string path)
    {
      ItemList<string> paths = new ItemList<string>();
      if (path.Length > 0)
        paths.Add(path);
      this.ParseWithPaths(text, paths);
    }

    /// <summary>
    /// Runs the cycle in the order it needs: build the reader with its paths, parse the full text,
    /// then reset the builder and rethrow any error stored by the callbacks.
    /// </summary>
    public void ParseWithPaths(string text, ItemList<string> paths)
    {
      this.ParseFragment(paths);
      this.ParseText(text);
      this.FinishParsing();
    }

    /// <summary>
    /// Prepares the reader and paths without parsing, ahead of ParseText or ParseChars calls.
    /// </summary>
    public void SetKeyPrefix(string path)
    {
      ItemList<string> paths = new ItemList<string>();
      if (path.Length > 0)
        paths.Add(path);
      this.ParseFragment(paths);
    }

    public virtual void ParseFragment(ItemList<string> paths)
    {
      this.Reader = new FormattedFileParser((IJsonHandler2) this);
      this.ConfigureReader();
      if (paths.Size() == 0)
        this.RootPaths.Add((object) "/json");
      else
      {
        using (ItemEnumerator<string> enumerator = paths.Iterator())
        {
          while (enumerator.MoveNext())
          {
            string key = JsonStreamCore.ToPathKeyEscaped(enumerator.Current, this.EscapeKeys);
            if (key.IndexOf(JsonStreamCore.PercentMarker) > 0)
              this.ElementPaths.Add((object) key);
            else
              this.RootPaths.Add((object) key);
          }
        }
      }
      this.ValueBuilder.Reset();
      // Recomputed here so a value map set before or after this call is picked up.
      this.HasValueMap = this.ValueMap != null && this.ValueMap.Size() > 0;
      this.HasElementNames = this.ElementPaths != null && this.ElementPaths.Size() > 0;
    }

    private void ConfigureReader()
    {
      // HandleEndElement depends on the bracket events and stack indexes requested here, reading
      // Reader.Depth() and NameAt while an element ends.
      this.Reader.SetBuildDom(false);
      this.Reader.Config("CacheContent=False");
      this.Reader.Config("TrackNameStackIndexes=True");
      this.Reader.Config("FireEndElementBeforeStackUpdate=True");
      this.Reader.Config("Charset=" + this.Charset);
      this.Reader.Config("InputFormat=" + (object) this.ParserMode);
      this.Reader.Config("FireEventsOnBrackets=True");
    }

    /// <summary>
    /// Resets the reader and reapplies the configuration, keeping the paths; FlushText calls it.
    /// </summary>
    public void SaveState()
    {
      this.Reader.Reset();
      this.ConfigureReader();
    }

    public void ParseText(string text)
    {
      // Surfaces an error stored while parsing an earlier chunk before more input is fed.
      this.ThrowIfError();
      // ValidateMarkup clears Markup after its check, so the markup is tested only before the
      // first parse.
      this.ValidateMarkup();
      this.Reader.SetInput(text);
      if (this.Markup != null && !this.Markup.Contains(StringUtil2.IfEmpty(this.ElementName, "json")))
        throw MessageLocalizer.CreateException("500", "Invalid JSON markup. Expected json, but instead found [{0}].", new object[] { this.Markup });
      try
      {
        this.Reader.Parse();
      }
      catch (Exception ex)
      {
        // Parser errors whose message mentions invalid JSON get an added hint; any other failure
        // is rewrapped with code 500.
        if (StringUtil2.GetMessage(ex).Contains("Invalid JSON"))
          throw MessageLocalizer.CreateException("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil2.GetMessage(ex) });
        else
          throw new MIRORELException("500", StringUtil2.GetMessage(ex));
      }
    }

    /// <summary>
    /// Feeds one chunk without finishing, so a document can arrive over several calls;
    /// FinishParsing must follow the last chunk.
    /// </summary>
    public void ParseChars(char[] buffer, int offset, int count)
    {
      this.ThrowIfError();
      this.ValidateMarkup();
      try
      {
        this.Reader.ParsePart(buffer, offset, count);
      }
      catch (Exception ex)
      {
        if (StringUtil2.GetMessage(ex).Contains("Invalid JSON"))
          throw MessageLocalizer.CreateException("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil2.GetMessage(ex) });
        else
          throw new MIRORELException("500", StringUtil2.GetMessage(ex));
      }
    }

    /// <summary>
    /// Resets the row builder and rethrows the first stored callback error, if any.
    /// </summary>
    public virtual void FinishParsing()
    {
      this.ValueBuilder.Reset();
      this.ThrowIfError();
    }

    public virtual VariableDictionary<string, string> GetFlattenedValues()
    {
      throw new MIRORELException("JsonStream", "Use JsonStreamFlatten for flattening functionality.");
    }

    public void SetItemSink(IContextReceiver sink)
    {
      this.ItemSink = sink;
    }

    /// <summary>
    /// Keys become path keys with the current EscapeKeys, and values, the column names, are
    /// lowercased when LowerCaseValues is set; key 'a.b' becomes '/json/a/b'.
    /// </summary>
    public virtual void SetValueMap(HeaderCollection map)
    {
      this.ValueMap = this.ConvertMap(map, this.LowerCaseValues, this.EscapeKeys);
      this.HasValueMap = map != null && map.Size() > 0;
    }

    public void SetCollectValues(bool value)
    {
      this.CollectValues = value;
    }

    public void SetLowerCase(bool value)
    {
      this.ValueBuilder.SetLowerCase(value);
    }

    public void SetStructure(string mode)
    {
      this.ValueBuilder.SetFlattenMode(mode);
    }

    public void SetMaxDepth(int depth)
    {
      this.ValueBuilder.SetMaxDepth(depth);
    }

    public void SetFlattenRowLimit(int limit)
    {
      this.ValueBuilder.SetFlattenRowLimit(limit);
    }

    public void SetConcatMode(int mode)
    {
      this.ValueBuilder.SetConcatMode(mode);
    }

    public void SetPathSeparator(char separator)
    {
      this.ValueBuilder.SetPathSeparator(separator);
    }

    public virtual void SetValueSeparator(string separator)
    {
      this.ValueBuilder.SetValueSeparator(separator);
    }

    public virtual void SetElementNameMap(HeaderCollection map)
    {
      this.ElementNameMap = this.ConvertMap(map, this.LowerCaseValues, this.EscapeKeys);
      this.hasElementNameMap = map != null && map.Size() > 0;
    }

    /// <summary>
    /// Matching is case-insensitive; 'ldjson', 'ndjson', 'jsonl' and 'jsonlines' select line mode
    /// and any other name selects FormatNone. It takes effect at the next ConfigureReader.
    /// </summary>
    public void SetParserMode(string format)
    {
      if (StringHelper.EqualsIgnoreCase(format, "ldjson") || StringHelper.EqualsIgnoreCase(format, "ndjson") || (StringHelper.EqualsIgnoreCase(format, "jsonl") || StringHelper.EqualsIgnoreCase(format, "jsonlines")))
        this.ParserMode = JsonStreamCore.FormatLines;
      else
        this.ParserMode = JsonStreamCore.FormatNone;
    }

    /// <summary>
    /// Must be set before ParseFragment and the map setters, since path keys are escaped with the
    /// value in effect when they are converted.
    /// </summary>
    public virtual void SetEscapeKeys(bool value)
    {
      this.EscapeKeys = value;
      this.PathStack.SetEscape(value);
    }

    /// <summary>
    /// Replaces any earlier marker; only one page marker is kept.
    /// </summary>
    public void SetPageMarker(string path)
    {
      this.PageMarkers = new PathList();
      this.PageMarkers.Add((object) JsonStreamCore.ToPathKeyEscaped(path, this.EscapeKeys));
    }

    public virtual void SetLoadPages(bool value)
    {
      this.LoadPages = value;
    }

    public string GetPageValue()
    {
      return this.PageValue;
    }

    public void SetEmitOuterValue(bool value)
    {
      this.EmitOuterValue = value;
    }

    public void SetEmitOnClose(bool value)
    {
      this.EmitOnClose = value;
    }

    public void SetListener(IJoinSink sink)
    {
      this.listener = sink;
    }

    /// <summary>
    /// Value type 5 yields null and type 2 is unescaped unless IsRawValue; other types are kept
    /// verbatim. Clearing PendingValue tells HandleEndElement that a value arrived.
    /// </summary>
    public virtual void SetStringValue(string value)
    {
      if (this.ParseError != null)
        return;
      try
      {
        if (this.Reader.GetValueType() == 5)
          this.CurrentValue = (string) null;
        else if (this.Reader.GetValueType() == 2)
        {
          if (this.IsRawValue)
            this.CurrentValue = value;
          else
            this.CurrentValue = StringUtil2.Unescape(value, true);
        }
        else
          this.CurrentValue = value;
        this.PendingValue = false;
      }
      catch (Exception ex)
      {
        this.ParseError = ex;
      }
    }

    /// <summary>
    /// Brackets arrive as the names '{' and '[': they add no path segment but may open a row at the
    /// current path. Any other name is appended to PathStack. '[' sets PendingValue so an array
    /// with no value still gets an empty one.
    /// </summary>
    public virtual void HandleStartElement(string name)
    {
      if (this.ParseError != null)
        return;
      this.PendingValue = false;
      name = this.ResolveElementName(name);
      try
      {
        // Taken before the path changes, so the prefix names the parent of the new element.
        if (this.IsWildcardPath)
          this.WildcardPrefix = this.PathStack.ToString() + "/*";
        this.IsObjectStart = false;
        this.IsArray = false;
        if (name.Equals("{"))
          this.IsObjectStart = true;
        else if (name.Equals("["))
        {
          this.IsArray = true;
          this.PendingValue = true;
        }
        else
          this.PathStack.AppendName(name);
        if (this.IsObjectStart || this.IsArray)
          this.BeginRowIfMatched(name);
        if (this.listener != null)
          this.listener.SinkJoin(this.CurrentPath);
        this.CurrentValue = (string) null;
      }
      catch (Exception ex)
      {
        this.ParseError = ex;
      }
    }

    /// <summary>
    /// index is Depth() - 1, the reader depth of the ending element; 0 means the document ends.
    /// Closing brackets and the document end close rows; named and array-item ends store values.
    /// </summary>
    public virtual void HandleEndElement(string name)
    {
      if (this.ParseError != null)
        return;
      if (this.listener != null)
        this.listener.SinkJoinNamed(this.CurrentPath, this.CurrentValue);
      name = this.ResolveElementName(name);
      bool flag = false;
      int index = this.Reader.Depth() - 1;
      if (name.Equals("}") || name.Equals("]") || index == 0)
      {
        // An array that received no value gets an empty one, unless it sits at the open row path
        // outside an array.
        if (this.PendingValue && (!this.PathStack.EndsWithPath(this.ValueBuilder.CurrentPath()) || JsonStreamCore.IsInArrayAt(this.Reader, index)))
        {
          try
          {
            this.StoreCurrentValue("");
          }
          catch (Exception ex)
          {
            this.ParseError = ex;
          }
        }
        // Leaves the open row once the path is back at the row path, for a closing object or when
        // the element's grandparent is not an array; if no parent remains and rows are pending,
        // one row is dequeued.
        if (this.ValueBuilder.HasParent() && this.PathStack.EndsWithPath(this.ValueBuilder.CurrentPath()) && (name.Equals("}") || !JsonStreamCore.IsInArrayParent(this.Reader, index)))
        {
          try
          {
            this.ValueBuilder.ExitPath();
            if (this.PendingValue && !this.ValueBuilder.HasParent() && (this.ValueBuilder.HasPendingRows() && !JsonStreamCore.IsInArrayAt(this.Reader, index)))
              this.ValueBuilder.DequeueRow();
          }
          catch (Exception ex)
          {
            this.ParseError = ex;
          }
        }
        this.PendingValue = false;
        // At document end any open row is left and all rows are emitted, including the outer value
        // row.
        if (index == 0)
        {
          try
          {
            this.IsDocumentEnded = true;
            if (this.ValueBuilder.HasParent())
              this.ValueBuilder.ExitPath();
            this.EmitItems();
            this.PathStack.RollbackSeparator();
          }
          catch (Exception ex)
          {
            this.ParseError = ex;
          }
        }
      }
      else
      {
        // An empty name marks an array item.
        if (StringUtil2.IsEmpty(name))
          flag = true;
        try
        {
          // Named elements of value type 0 or 1 only pop their path segment; nothing is stored for
          // them.
          if (!flag && (this.Reader.GetValueType() == 1 || this.Reader.GetValueType() == 0))
          {
            this.PathStack.RollbackSeparator();
            return;
          }
          // A named element that ends with no scalar and matches a row path opens and immediately
          // leaves a row: the OnArrayStart hook runs when EmitOnClose is on, otherwise the row is
          // dequeued once no parent remains.
          if (this.CurrentValue == null && !flag && this.BeginRowIfMatched(this.GetElementName(this.Reader.Depth() - 1, (string) null)))
          {
            if (this.EmitOnClose)
              this.OnArrayStart();
            this.ValueBuilder.ExitPath();
            if (!this.EmitOnClose && !this.ValueBuilder.HasParent())
              this.ValueBuilder.DequeueRow();
            this.PathStack.RollbackSeparator();
            return;
          }
          // An array item that is first in its array, or not in an array, starts a row when its
          // path matches and runs the OnArrayStart hook.
          if (flag && (!JsonStreamCore.IsInArrayAt(this.Reader, index) || this.Reader.IndexAt(index) == 0) && this.BeginRowIfMatched(name))
            this.OnArrayStart();
          this.StoreCurrentValue(name);
        }
        catch (Exception ex)
        {
          this.ParseError = ex;
        }
        // The item's row is left again once it is stored, when the path length equals the row
        // path's and the item is not directly in an array.
        if (flag && this.PathStack.Length() == this.ValueBuilder.CurrentPath().Length && !JsonStreamCore.IsInArrayAt(this.Reader, index))
        {
          try
          {
            this.ValueBuilder.ExitPath();
          }
          catch (Exception ex)
          {
            this.ParseError = ex;
          }
        }
        this.CurrentValue = (string) null;
        if (flag && this.Reader.NameAt(index).Equals("["))
          return;
        this.PathStack.RollbackSeparator();
      }
    }

    public virtual void HandleEndDocument()
    {
    }

    public void HandleError(int code, string message)
    {
    }

    public void HandleComment(string text)
    {
    }

    public void HandleMeta(string text)
    {
    }

    public void HandleStartDocument()
    {
    }

    /// <summary>
    /// Returns true when the current path starts a row. Wildcard element paths are tried first; if
    /// one matches but is already the open row, false is returned without checking RootPaths. A row
    /// started at top level first emits the rows collected so far, and PathStack is rewritten to
    /// the wildcard path, e.g. '/json/items/%', so later value paths use that form.
    /// </summary>
    private bool BeginRowIfMatched(string name)
    {
      string path = this.PathStack.ToString();
      string elementPath = this.HasElementNames ? this.FindElementPath(path) : (string) null;
      if (this.HasElementNames && !StringUtil2.IsEmpty(elementPath))
      {
        if (!XPathBuilder.SamePath(this.ValueBuilder.CurrentPath(), elementPath))
        {
          if (!this.ValueBuilder.HasParent())
            this.EmitItems();
          if (this.addRepeatPath && !XPathBuilder.SamePath(this.ValueBuilder.CurrentPath(), elementPath))
          {
            this.ValueBuilder.EnterPath(elementPath);
            TextBuilder2 repeatPath = new TextBuilder2();
            for (int index = 0; index < this.Reader.Depth(); ++index)
            {
              string part = this.GetElementName(index, this.Reader.NameAt(index));
              if (!part.Equals("[") && !part.Equals("{"))
                repeatPath.Append("/").Append(part);
            }
            this.ValueBuilder.AddNamedValue(elementPath + "[_repeatpath]", "_repeatpath", repeatPath.ToString());
            this.ValueBuilder.AddNamedValue(elementPath + "[_wildcardrepeatpath]", "_wildcardrepeatpath", elementPath);
          }
          else
            this.ValueBuilder.EnterPath(elementPath);
          this.PathStack.SetPath(elementPath);
          // The name column gets the nearest ancestor whose name is not a bracket, found by
          // walking up from the parent depth.
          if (this.hasElementNameMap && this.ElementNameMap.ContainsKey((object) elementPath))
          {
            int index = this.Reader.Depth() - 2;
            string parentName = this.Reader.NameAt(index);
            while (parentName != null && (parentName.Equals("[") || parentName.Equals("{")))
            {
              --index;
              parentName = this.GetElementName(index, (string) null);
            }
            this.ValueBuilder.AddNamedValue(elementPath + "[nameElement]", (string) this.ElementNameMap.Get(elementPath), parentName);
          }
          return true;
        }
      }
      else if (this.RootPaths.Contains((object) path))
      {
        // An exact root path returns true even when it is already the open row; earlier rows are
        // emitted only when no row is open.
        if (!this.ValueBuilder.HasParent())
          this.EmitItems();
        if (this.addRepeatPath && !XPathBuilder.SamePath(this.ValueBuilder.CurrentPath(), path))
        {
          this.ValueBuilder.EnterPath(path);
          this.ValueBuilder.AddNamedValue(path + "[_repeatpath]", "_repeatpath", path);
        }
        else
          this.ValueBuilder.EnterPath(path);
        // For root paths the column receives the name passed in, which is '{' or '[' when called
        // from HandleStartElement.
        if (this.hasElementNameMap && this.ElementNameMap.ContainsKey((object) path))
          this.ValueBuilder.AddNamedValue(path, (string) this.ElementNameMap.Get(path), name);
        return true;
      }
      return false;
    }

    protected internal virtual void StoreCurrentValue(string name)
    {
      this.StoreValue(name, false);
    }

    /// <summary>
    /// Each value goes to one place: a value-map column for an exact path, a name column for the
    /// '%' child of an indexed row, or a plain column in the open row. Page markers are checked
    /// first and separately, so a marker value can also land in a column. Plain values are dropped
    /// when no row is open, CollectValues is off or skipCollect is set.
    /// </summary>
    protected internal virtual void StoreValue(string name, bool skipCollect)
    {
      string path = this.PathStack.ToString();
      if (!this.PageLoaded && this.PageMarkers.Size() > 0 && XPathBuilder.MatchesAny(this.PageMarkers, path))
        this.PageValue = this.CurrentValue;
      if (this.HasValueMap && this.ValueMap.ContainsKey((object) path))
        this.ValueBuilder.AddNamedValue(path, (string) this.ValueMap.Get(path), this.CurrentValue);
      else if (this.hasElementNameMap && XPathBuilder.EndsWithIndex(this.ValueBuilder.CurrentPath(), this.EscapeKeys) && this.ElementNameMap.ContainsKey((object) (this.ValueBuilder.CurrentPath() + "/" + JsonStreamCore.PercentMarker)))
      {
        // The lookup moves to the '%' child of the open row; the element's name is recorded, and
        // its value too if that key is in ValueMap.
        path = this.ValueBuilder.CurrentPath() + "/" + JsonStreamCore.PercentMarker;
        bool flag = false;
        if (this.HasElementNames && this.ElementPaths.Contains((object) path))
        {
          this.ValueBuilder.EnterPath(path);
          flag = true;
        }
        this.ValueBuilder.AddNamedValue(path + "[nameElement]", (string) this.ElementNameMap.Get(path), name);
        if (this.ValueMap != null && this.ValueMap.ContainsKey((object) path))
          this.ValueBuilder.AddNamedValue(path, (string) this.ValueMap.Get(path), this.CurrentValue);
        if (!flag)
          return;
        this.ValueBuilder.ExitPath();
      }
      else
      {
        if (!this.CollectValues || skipCollect || !this.ValueBuilder.HasParent())
          return;
        this.ValueBuilder.AddValue(path, this.CurrentValue);
      }
    }

    protected internal virtual void EmitItems()
    {
      bool flag = false;
      while (this.ValueBuilder.HasPendingRows())
      {
        // Called for each row but acts only once, on the first row after a page value is found.
        this.GetKeyColumnList();
        MIRORELItem outputItem = this.Context.GetOutputItem();
        outputItem.UseVectorItem(true);
        outputItem.SetValues((ArrayList) this.ValueBuilder.DequeueRow());
        outputItem.SetKeyIndex((Hashtable) this.ValueBuilder.GetColumnIndex());
        flag = true;
        if (this.ItemSink == null)
          this.Context.PushItem();
        else
          this.ItemSink.SinkContext(this.Context);
      }
      if (flag || !this.IsDocumentEnded || !this.EmitOuterValue)
        return;
      MIRORELItem outerItem = this.Context.GetOutputItem();
      this.ValueBuilder.AddNamedValue("/json/@isoutervalue", "@isoutervalue", "true");
      this.ValueBuilder.ExitPathWithRow();
      outerItem.UseVectorItem(true);
      outerItem.SetKeyIndex((Hashtable) this.ValueBuilder.GetColumnIndex());
      outerItem.SetValues((ArrayList) this.ValueBuilder.DequeueRow());
      if (this.ItemSink == null)
        this.Context.PushItem();
      else
        this.ItemSink.SinkContext(this.Context);
    }

    /// <summary>
    /// An empty name is filled from the reader at the current depth; an empty key directly inside
    /// an object becomes EmptyMarker.Value.
    /// </summary>
    protected internal string ResolveElementName(string name)
    {
      if (!StringUtil2.IsEmpty(name))
        return name;
      return JsonStreamCore.ElementNameAt(this.Reader, this.Reader.Depth() - 1, name);
    }

    protected internal string GetElementName(int depth, string name)
    {
      return JsonStreamCore.ElementNameAt(this.Reader, depth, name);
    }

    /// <summary>
    /// Acts once per page value: marks it loaded, then, if LoadPages is on, sends the formatted
    /// text to the context object 'PAGEPROVIDER'. With the default format '{0}' and page value 'p2'
    /// the text sent is 'p2'.
    /// </summary>
    protected internal virtual void GetKeyColumnList()
    {
      if (this.PageLoaded || StringUtil2.IsEmpty(this.PageValue))
        return;
      this.PageLoaded = true;
      if (!this.LoadPages)
        return;
      ((ITextSink) this.Context.GetObject("PAGEPROVIDER")).SinkText(StringUtil2.Format(this.PageUrlFormat, this.PageValue));
    }

    /// <summary>
    /// Returns the first element path whose Like pattern matches; patterns ending in '%' must also
    /// pass MatchesWildcard. Hits are cached per concrete path, while misses rescan the list on
    /// every call.
    /// </summary>
    private string FindElementPath(string path)
    {
      if (this.NameCache.ContainsKey((object) path))
        return (string) this.NameCache.Get(path);
      for (int index = 0; index < this.ElementPaths.Size(); ++index)
      {
        if (StringUtil2.Like((string) this.ElementPaths.Get(index), path, true) && (!((string) this.ElementPaths.Get(index)).EndsWith(JsonStreamCore.PercentMarker) || XPathBuilder.MatchesWildcard(path, (string) this.ElementPaths.Get(index), this.EscapeKeys)))
        {
          this.NameCache.Put(path, this.ElementPaths.Get(index));
          return (string) this.ElementPaths.Get(index);
        }
      }
      return (string) null;
    }

    /// <summary>
    /// Hook for subclasses, run when an array item or a closed element starts a row; empty here.
    /// </summary>
    protected internal virtual void OnArrayStart()
    {
    }

    /// <summary>
    /// The ITextWriter calls route written characters into the incremental parser; FlushText
    /// restarts the reader and CloseText finishes parsing.
    /// </summary>
    public void WriteCharBuffer(char[] buffer)
    {
      this.ParseChars(buffer, 0, buffer.Length);
    }

    public void WriteCharRange(char[] buffer, int offset, int count)
    {
      this.ParseChars(buffer, offset, count);
    }

    public void FlushText()
    {
      this.SaveState();
    }

    public void CloseText()
    {
      this.FinishParsing();
    }

    static JsonStream()
    {
      JsonStream.StringMode = OutputFlattener.ArrayAsList;
      JsonStream.NumberMode = OutputFlattener.ArrayAsJoined;
      JsonStream.NullMode = OutputFlattener.FlattenNone;
      JsonStream.BoolMode = OutputFlattener.FlattenParent;
      JsonStream.ObjectMode = OutputFlattener.FlattenFull;
    }
  }
}
