/*
 * Extends the stream parser so that value-map and key-map paths pointing at an object or array
 * capture the whole subtree as one column value. HandleStartElement pushes a node onto nodeStack
 * when a container opens at such a path; HandleEndElement adds each scalar name and value to all
 * open nodes and, when ']' or '}' closes the top node, writes its text to ValueBuilder or
 * PageValue before the base handling runs. pendingKeys lists value-map keys not yet stored; once
 * all are stored, key tracking stops.
 */
using System;

using MelmeTro;

namespace OAuthClient
{
  internal class JsonStreamFlatten2 : JsonStreamIndexed
  {
    /// <summary>
    /// Lets HandleStartElement consider captures even when no row is open.
    /// </summary>
    private bool hasPendingKey;
    private bool retainValues;
    /// <summary>
    /// When set, a container at the open row path counts as nested, and a capture on top for the
    /// same spot is replaced rather than extended.
    /// </summary>
    private bool emitNestedKeys;
    private bool hasKeyMap;
    private bool pageMarkerPending;
    private HeaderCollection pendingKeys;
    /// <summary>
    /// Raw scalar of the current element while a capture is open; reset after every end element.
    /// </summary>
    private string lastValue;
    /// <summary>
    /// Enables value-map captures; turned off once every mapped key has been stored.
    /// </summary>
    private bool trackKeys;
    private bool includeRowPath;
    private bool includeRowIndex;
    private HeaderCollection keyMap;
    /// <summary>
    /// True only within HandleEndElement, from adding a scalar to the open captures until the base
    /// StoreCurrentValue call, which it redirects.
    /// </summary>
    internal bool PendingElement;
    private NodeStack nodeStack;
    private bool retainKeys;

    public JsonStreamFlatten2(MelmeTro.MIRORELContext context): base(context)
    {
      this.nodeStack = new NodeStack();
      // Keeps key tracking across ParseFragment calls by default.
      this.retainKeys = true;
    }

    /// <summary>
    /// Unless retainKeys is kept on, a new fragment drops key tracking and the pending key list.
    /// </summary>
    public override void ParseFragment(ItemList<string> paths)
    {
      base.ParseFragment(paths);
      if (this.retainKeys)
        return;
      this.trackKeys = false;
      if (this.pendingKeys == null)
        return;
      this.pendingKeys.Clear();
      this.pendingKeys = (HeaderCollection) null;
    }

    /// <summary>
    /// Hides the base setter: here the flag sets nodeStack's value escaping and LoadPages stays
    /// unchanged.
    /// </summary>
    public void SetLoadPages(bool value)
    {
      this.nodeStack.SetEscapeValues(value);
    }

    public void SetKeyFlag(bool value)
    {
      this.nodeStack.SetOmitEmpty(value);
    }

    public void SetHasPendingKey(bool value)
    {
      this.hasPendingKey = value;
    }

    public void SetEmitNestedKeys(bool value)
    {
      this.emitNestedKeys = value;
    }

    /// <summary>
    /// Every converted key starts out pending; StoreCurrentValue removes keys as their values are
    /// stored.
    /// </summary>
    public override void SetValueMap(HeaderCollection map)
    {
      base.SetValueMap(map);
      if (this.HasValueMap)
      {
        this.pendingKeys = new HeaderCollection(this.ValueMap.Size());
        AttributeEnumerator keys = this.ValueMap.Keys();
        while (keys.HasNext())
          this.pendingKeys.Put((string) keys.Next(), "");
        this.trackKeys = true;
      }
      else
        this.trackKeys = false;
    }

    /// <summary>
    /// The raw value is kept only while a capture is open, for the pair added when the element
    /// ends.
    /// </summary>
    public override void SetStringValue(string value)
    {
      if (this.ParseError != null)
        return;
      base.SetStringValue(value);
      try
      {
        if (this.nodeStack.IsRoot())
          return;
        this.lastValue = value;
      }
      catch (Exception ex)
      {
        this.ParseError = ex;
      }
    }

    /// <summary>
    /// The base runs first so PathStack, IsArray and IsObjectStart describe the new element. A
    /// container at a page-marker path is always captured. Otherwise nothing happens outside a row
    /// unless hasPendingKey is set, and the row's own array opening is skipped.
    /// </summary>
    public override void HandleStartElement(string name)
    {
      if (this.ParseError != null)
        return;
      base.HandleStartElement(name);
      name = this.ResolveElementName(name);
      string path = this.PathStack.ToString();
      bool isPageMarker = false;
      if (!this.PageLoaded && this.PageMarkers.Size() > 0 && (this.IsArray || this.IsObjectStart) && XPathBuilder.MatchesAny(this.PageMarkers, path))
      {
        this.nodeStack.Push(path);
        this.trackKeys = true;
        this.pageMarkerPending = true;
        isPageMarker = true;
      }
      if (!isPageMarker)
      {
        if (!this.ValueBuilder.HasParent() && !this.hasPendingKey)
          return;
        if (this.IsArray && this.PathStack.Length() == this.ValueBuilder.CurrentPath().Length && !JsonStreamCore.IsInArrayAt(this.Reader, this.Reader.Depth() - 1))
          return;
      }
      // The container is at the open row path and nested keys are enabled.
      bool nested = this.emitNestedKeys && this.PathStack.EndsWithPath(this.ValueBuilder.CurrentPath());
      try
      {
        if (!this.IsArray && !this.IsObjectStart)
          return;
        string current = this.PathStack.ToString();
        if (this.hasKeyMap)
        {
          this.PushKeyPath(current, nested);
          if (this.includeRowPath)
          {
            // With includeRowPath the row path, and with includeRowIndex the row path plus the
            // current item index, may also open key-map captures.
            this.PushKeyPath(this.RowPath.ToString(), false);
            if (this.includeRowIndex)
            {
              this.RowPath.AppendIndex(this.Reader.IndexAt(this.Reader.Depth() - 1));
              this.PushKeyPath(this.RowPath.ToString(), false);
              this.RowPath.RollbackSeparator();
            }
          }
          this.AppendParentKey();
        }
        if (!this.trackKeys)
          return;
        this.PushValuePath(current, nested);
        this.AppendParentKey();
      }
      catch (Exception ex)
      {
        this.ParseError = ex;
      }
    }

    /// <summary>
    /// Capture handling runs before the base so the base StoreCurrentValue sees PendingElement. ']'
    /// closes and '}' ascends all open nodes; when the top node is closed its text goes to
    /// PageValue for a pending page marker, else to the key-map or value-map column of its path,
    /// and the node is popped. A scalar, with an empty name or a value type other than 0 and 1, is
    /// added as a name and value pair to every open node.
    /// </summary>
    public override void HandleEndElement(string name)
    {
      if (this.ParseError != null)
        return;
      string resolved = this.ResolveElementName(name);
      try
      {
        if (!this.nodeStack.IsRoot())
        {
          if (resolved.Equals("]"))
          {
            this.nodeStack.CloseAll();
            if (this.nodeStack.IsTopClosed())
            {
              if (this.pageMarkerPending && XPathBuilder.MatchesAny(this.PageMarkers, this.nodeStack.TopName()))
              {
                this.PageValue = this.nodeStack.TopText();
                this.pageMarkerPending = false;
              }
              else if (this.hasKeyMap && this.keyMap.ContainsKey((object) this.nodeStack.TopName()))
                this.ValueBuilder.AddNamedValue(this.nodeStack.TopName(), (string) this.keyMap.Get(this.nodeStack.TopName()), this.nodeStack.TopText());
              else
                this.ValueBuilder.AddNamedValue(this.nodeStack.TopName(), (string) this.ValueMap.Get(this.nodeStack.TopName()), this.nodeStack.TopText());
              this.nodeStack.Pop();
              this.PendingValue = false;
            }
          }
          else if (resolved.Equals("}"))
          {
            this.nodeStack.AscendAll();
            if (this.nodeStack.IsTopClosed())
            {
              if (this.pageMarkerPending && XPathBuilder.MatchesAny(this.PageMarkers, this.nodeStack.TopName()))
              {
                this.PageValue = this.nodeStack.TopText();
                this.pageMarkerPending = false;
              }
              else if (this.hasKeyMap && this.keyMap.ContainsKey((object) this.nodeStack.TopName()))
                this.ValueBuilder.AddNamedValue(this.nodeStack.TopName(), (string) this.keyMap.Get(this.nodeStack.TopName()), this.nodeStack.TopText());
              else
                this.ValueBuilder.AddNamedValue(this.nodeStack.TopName(), (string) this.ValueMap.Get(this.nodeStack.TopName()), this.nodeStack.TopText());
              this.nodeStack.Pop();
            }
          }
          else if (StringUtil2.IsEmpty(resolved) || this.Reader.GetValueType() != 0 && this.Reader.GetValueType() != 1)
          {
            if (!this.nodeStack.IsTopClosed())
            {
              this.nodeStack.AddPairToAll(resolved, this.lastValue);
              this.PendingElement = true;
            }
          }
        }
        base.HandleEndElement(name);
      }
      catch (Exception ex)
      {
        this.ParseError = ex;
      }
      finally
      {
        // Reset on every exit so the next element starts with no scalar and no pending pair.
        this.lastValue = (string) null;
        this.PendingElement = false;
      }
    }

    /// <summary>
    /// An array item just added to a capture fills only indexed columns: with bracketed columns,
    /// the row path and id path extended by the item's index are looked up in ValueMap. Otherwise
    /// the base stores it only when a key map exists and lacks the row path. Any other value first
    /// removes its path, and the row and id paths, from pendingKeys.
    /// </summary>
    protected internal override void StoreCurrentValue(string name)
    {
      if (this.PendingElement && StringUtil2.IsEmpty(name))
      {
        if (this.trackKeys && this.HasBracketedColumns)
        {
          int rowDepth = this.Reader.Depth() - 1;
          this.RowPath.AppendIndex(this.Reader.IndexAt(rowDepth));
          string rowKey = this.RowPath.ToString();
          this.RowPath.RollbackSeparator();
          if (this.ValueMap.ContainsKey((object) rowKey))
            this.ValueBuilder.AddNamedValue(rowKey, (string) this.ValueMap.Get(rowKey), this.CurrentValue);
          int idDepth = this.Reader.Depth() - 1;
          this.IdPath.AppendIndex(this.Reader.IndexAt(idDepth));
          string idKey = this.IdPath.ToString();
          this.IdPath.RollbackSeparator();
          if (!this.ValueMap.ContainsKey((object) idKey))
            return;
          this.ValueBuilder.AddNamedValue(idKey, (string) this.ValueMap.Get(idKey), this.CurrentValue);
        }
        else
        {
          if (this.keyMap == null || this.keyMap.ContainsKey((object) this.RowPath.ToString()))
            return;
          base.StoreCurrentValue(name);
        }
      }
      else
      {
        if (this.trackKeys && !this.retainValues && (this.trackKeys && this.pendingKeys != null) && this.pendingKeys.Size() > 0)
        {
          string path = this.PathStack.ToString();
          if (this.pendingKeys.ContainsKey((object) path))
            this.pendingKeys.Remove(path);
          if (this.HasIndexedColumns)
          {
            string rowKey = this.RowPath.ToString();
            if (this.pendingKeys.ContainsKey((object) rowKey))
              this.pendingKeys.Remove(rowKey);
            string idKey = this.IdPath.ToString();
            if (this.pendingKeys.ContainsKey((object) idKey))
              this.pendingKeys.Remove(idKey);
          }
          // Once the last pending key is seen, tracking stops and later containers are not checked
          // against ValueMap.
          if (this.pendingKeys.Size() == 0)
          {
            this.pendingKeys = (HeaderCollection) null;
            this.trackKeys = false;
          }
        }
        base.StoreCurrentValue(name);
      }
    }

    /// <summary>
    /// Opens a capture for an exact value-map path unless an open capture already starts with it; a
    /// nested container first pops the capture for the same spot. A '%' child key opens a capture
    /// for objects and array items only when no capture is open or the container is nested. Mapped
    /// row and id paths are pushed unless already on top. Each push sets pendingKeys to null, which
    /// halts the removal step in StoreCurrentValue.
    /// </summary>
    private void PushValuePath(string path, bool nested)
    {
      if (this.ValueMap.ContainsKey((object) path))
      {
        if ((this.nodeStack.IsRoot() || !this.nodeStack.TopName().StartsWith(path)) | nested)
        {
          if (nested && !this.nodeStack.IsRoot() && this.PathStack.EndsWithPath(this.nodeStack.TopName()))
            this.nodeStack.Pop();
          this.nodeStack.Push(path);
          this.pendingKeys = (HeaderCollection) null;
        }
      }
      else if ((this.nodeStack.IsRoot() || nested) && ((this.IsObjectStart || JsonStreamCore.IsInArrayAt(this.Reader, this.Reader.Depth() - 1)) && this.ValueMap.ContainsKey((object) (path + "/" + JsonStreamCore.PercentMarker))))
      {
        path = path + "/" + JsonStreamCore.PercentMarker;
        if (nested && !this.nodeStack.IsRoot() && XPathBuilder.SamePath(path, this.nodeStack.TopName()))
          this.nodeStack.Pop();
        this.nodeStack.Push(path);
        this.pendingKeys = (HeaderCollection) null;
      }
      if (!this.HasIndexedColumns)
        return;
      string rowKey = this.RowPath.ToString();
      if (this.ValueMap.ContainsKey((object) rowKey) && (this.nodeStack.IsRoot() || !XPathBuilder.SamePath(this.nodeStack.TopName(), rowKey)))
      {
        this.nodeStack.Push(rowKey);
        this.pendingKeys = (HeaderCollection) null;
      }
      string idKey = this.IdPath.ToString();
      if (!this.ValueMap.ContainsKey((object) idKey) || !this.nodeStack.IsRoot() && XPathBuilder.SamePath(this.nodeStack.TopName(), idKey))
        return;
      this.nodeStack.Push(idKey);
      this.pendingKeys = (HeaderCollection) null;
    }

    /// <summary>
    /// Uses the name two levels up the reader stack: appended as a key to all open nodes when an
    /// array opens, set as their value when an object opens.
    /// </summary>
    private void AppendParentKey()
    {
      if (this.nodeStack.IsRoot())
        return;
      if (this.IsArray)
        this.nodeStack.AppendKeyToAll(this.GetElementName(this.Reader.Depth() - 2, (string) null));
      else
      {
        if (!this.IsObjectStart)
          return;
        this.nodeStack.SetValueAll(this.GetElementName(this.Reader.Depth() - 2, (string) null));
      }
    }

    /// <summary>
    /// The exact-path case of PushValuePath for keyMap; a path already on top is not pushed twice.
    /// </summary>
    private void PushKeyPath(string path, bool nested)
    {
      if (!this.keyMap.ContainsKey((object) path) || !this.nodeStack.IsRoot() && XPathBuilder.SamePath(this.nodeStack.TopName(), path))
        return;
      if (nested && !this.nodeStack.IsRoot() && this.PathStack.EndsWithPath(this.nodeStack.TopName()))
        this.nodeStack.Pop();
      this.nodeStack.Push(path);
    }
  }
}
