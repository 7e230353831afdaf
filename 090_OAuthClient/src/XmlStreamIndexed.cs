/*
 * Extends XmlStream so that values are emitted under position-indexed paths. PathTracker builds a
 * path alongside CurrentPath as elements open and close. It inserts "[n]" segments from NameStack
 * when the parent has already been emitted or has pending text. SetPredicates scans the filter
 * keys to set HasIndexedPaths, HasTrailingIndex and HasFirstIndex and to fill IndexAliases.
 * EmitPathValueCore and EmitValue then apply aliases, try trailing-index keys and ResultMap
 * matches, and otherwise fall back to plain output or to the base class's filtered emit.
 */
using System;
using MelmeTro;

namespace OAuthClient {
  internal class XmlStreamIndexed : XmlStream {
    public XmlStreamIndexed(MelmeTro.MIRORELContext context) : base(context) {
      PathTracker = new XPathBuilder(PathLimits);
      ValueBuffer2 = PathTracker.GetBuilder();
    }

    #region Protected Class Variables
    /// <summary>
    /// Set when any filter key contains "[" past position 0, which makes emit methods check
    /// ResultMap for indexed paths.
    /// </summary>
    protected internal bool HasIndexedPaths = false;
    protected internal bool HasFirstIndex = false;
    /// <summary>
    /// Set when any filter key, with its attribute part removed, ends with "]". Emit methods then
    /// also try the current path plus "[n]".
    /// </summary>
    protected internal bool HasTrailingIndex = false;
    protected internal XPathBuilder PathTracker;
    protected internal TextBuilder2 ValueBuffer2;
    protected internal VariableDictionary<string, string> IndexAliases = new VariableDictionary<string, string>();
    protected internal string CurrentPath3 = "";
    #endregion
    #region Private Class Variables
    private bool attributesReady=false;
    #endregion

    #region Parser Events
    public override void SetPredicates(HeaderCollection predicates) {
      base.ApplyFilters(predicates, false);

      // When a key has '@' past position 0, it is split there with StringHelper.S into the element
      // part and att, and att is re-appended when an alias is stored.
      if(base.HasCachedResults) {
        AttributeEnumerator keys = base.ResultMap.E();
        while (keys.nwb()) {
          string key = (string) keys.nwm();
          string att = "";
          int index =  key.IndexOf("@");
          if ( index > 0 ) {
            att = StringHelper.S(key, index);
            key = StringHelper.S(key, 0,  index);
          }
          if (!HasTrailingIndex && key.EndsWith("]") )  {
            HasTrailingIndex = true;
          }
          if (key.IndexOf("[") > 0) { 
            this.HasIndexedPaths = true;
            // This test also holds when "[0]" is absent, since IndexOf then returns -1. The alias
            // key is StringUtil2.JE's result plus att; the value is the key with a trailing "[0]"
            // removed, plus att.
            if (key.IndexOf("[0]") < key.Length - 3) {
              HasFirstIndex = true;
              string alias = StringUtil2.JE(key, "[0]", "");
              if (key.EndsWith("[0]")) {
                key = StringHelper.S(key, 0, key.Length - 3);
              }
              IndexAliases.S(alias + att, key + att);   
            }  
          }                  
        }
      }
    }

    public override void OnStartElement(string ns, string localName, string rawName, bool isEmpty) {
      if (Error != null) {
        return;
      }

      attributesReady=false;   
      // Saved before the base call so it holds the parent's path for the index test below.
      CurrentPath3=CurrentPath.ToString();
      base.OnStartElement(ns, localName, rawName, isEmpty);

      if (!Output.HasParent()) {
        return;
      }
      try {
        // Inside a row, the name is appended. It gets a "[n]/" prefix when
        // NameStack.W(NameStack.H()-2) is positive, the parent is deeper than Output's path, and
        // the parent has pending text or was already emitted, e.g. n = 2 and "b" give "[2]/b".
        // Elsewhere, PathTracker is rebuilt from CurrentPath.
        if (PathTracker.Length() > Output.CurrentPath().Length) {
          if (NameStack.W(NameStack.H()-2) > 0 && CurrentPath3.Length > Output.CurrentPath().Length && (this.PendingText != null || EmittedPaths.ContainsKey(CurrentPath3))) {
              PathTracker.AppendRaw("[" + NameStack.W(NameStack.H()-2) + "]/" + LocalName);  
          } else {
              PathTracker.AppendName(LocalName);   
          }
        } else {
          PathTracker.ResetBuilder();
          PathTracker.AppendRaw(CurrentPath.ToString());
        }
        // Set only after PathTracker is positioned, so any earlier EmitAttributes call returns
        // without emitting.
        attributesReady=true;
        EmitAttributes();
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
        base.OnEndElement(ns, localName, rawName, isEmpty);
        // Undoes the segment appended when the element started, keeping PathTracker in step with
        // nesting.
        PathTracker.RollbackSeparator();
      }
      catch (Exception e) {
        Error = e;
      }
    }

    protected internal override void EmitAttributes() {
      if (!Output.HasParent()) {
        base.EmitAttributes();
        return;
      }
      if (attributesReady == false) {
        return;
      }
      for (int i = Parser.GetHeaderCount(), index = 0; index < i; index++) {
        string key;
        // Under an already emitted path, an index segment is appended before the attribute. The
        // two rollbacks then undo both appends, so PathTracker is unchanged for the next
        // attribute.
        if (NameStack.r()>0 && CurrentPath.Length() > Output.CurrentPath().Length && EmittedPaths.ContainsKey(CurrentPath.ToString())) {
          PathTracker.AppendIndex(NameStack.r());
          PathTracker.AppendAttribute(Parser.GetHeaderName(index));
          key = PathTracker.ToString();
          PathTracker.RollbackSeparator();
          PathTracker.RollbackSeparator();
        } else {
          PathTracker.AppendAttribute(Parser.GetHeaderName(index));
          key = PathTracker.ToString();
          PathTracker.RollbackSeparator();
        }
        base.EmitPredicateAttributes(key, index);
        EmitValue(key, Parser.GetHeaderName(index), Parser.GetHeaderData(index));
      }
    }

    protected internal override void EmitPathValue(string text) {
      EmitPathValueCore(text, false);
    }

    protected internal override void EmitPathValueCore(string text, bool all) {
      string path = PathTracker.ToString();
      // The alias replaces the path before every lookup below.
      if (HasFirstIndex && IndexAliases.ContainsKey(path)) {
        path = IndexAliases.N(path);
      }

      if(HasTrailingIndex) {
        // E.g. path "a/b" with NameStack.r() 3 tries the key "a/b[3]" and writes it under its
        // mapped name if ResultMap has it.
        string key = (path + "[" + NameStack.r() + "]");
        if(base.ResultMap.ContainsKey(key)) { Output.AddNamedValue(key, (string) base.ResultMap.k(key), SkipValue ? null : ValueBuffer.ToString()); }
      } 

      // With all set, only the trailing-index check above is done.
      if(all) { return;  }

      if (HasIndexedPaths == true && base.ResultMap.ContainsKey(path)) {
        Output.AddNamedValue(path, (string) base.ResultMap.k(path), SkipValue ? null : ValueBuffer.ToString());

        if (path.IndexOf('[') > 0) {
          base.EmitPathValueCore(text, true);
        }
      } else if (EmitValues && Output.HasParent()) {
        // Paths not in ResultMap, or any path when nothing is cached, are written directly before
        // the base emit with all set. Matched paths, and attribute paths under wildcards, go to
        // the base emit with all false.
        if (HasWildcardPaths && CurrentPath.HasAttributeMark() ) {
          base.EmitPathValueCore(text, false);
        } else if (!base.HasCachedResults || !base.ResultMap.ContainsKey(path)) {
          Output.AddValue(path, SkipValue ? null : ValueBuffer.ToString());
          base.EmitPathValueCore(text, true);
        } else { base.EmitPathValueCore(text, false);  }
      } else {
        base.EmitPathValueCore(text, true);
      }
    }

    protected internal override void EmitValue(string key, string name, string value) {      
      if (HasFirstIndex && IndexAliases.ContainsKey(key)) {
        key = IndexAliases.N(key);
      }

      if (HasTrailingIndex) {
        // Inserts "[n]" before the attribute part, e.g. key "a/b@id", name "id" and NameStack.r()
        // 1 give "a/b[1]@id".
        string indexedKey = StringHelper.S(key, 0, key.LastIndexOf('@')) + "[" + NameStack.r() + "]@" + name;
        if (base.ResultMap.ContainsKey(indexedKey)) { Output.AddNamedValue(indexedKey, (string) base.ResultMap.k(indexedKey), value); }
      } 

      if (HasIndexedPaths == true && base.ResultMap.ContainsKey(key)) {
        Output.AddNamedValue(key, (string) base.ResultMap.k(key), value);

        if (key.IndexOf("[") > 0) {
          // The attribute is appended to CurrentPath and then rolled back, so CurrentPath is left
          // as it was.
          CurrentPath.AppendAttribute(name); string attributePath = CurrentPath.ToString(); CurrentPath.RollbackSeparator();
          base.EmitFilteredValue(attributePath, name, value, true);
        }
      } else if (EmitValues && Output.HasParent()) {
        Output.AddValue(key, value);
      } else if (base.HasCachedResults) {
        CurrentPath.AppendAttribute(name); string attributePath = CurrentPath.ToString(); CurrentPath.RollbackSeparator();
        base.EmitFilteredValue(attributePath, name, value, true);
      }
    }

    #endregion
  }
}
