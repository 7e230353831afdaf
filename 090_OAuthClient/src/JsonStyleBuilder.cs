/*
 * Turns XML parse events into pushed items, each carrying one path as a one-value vector keyed by
 * "repeatelement". Character data and the base path-value output are dropped, so PushValue is the
 * only source of output. Flags set by ParseFormats decide which paths are pushed. The first
 * exception is stored in Error, and every later event is ignored.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    internal class JsonStyleBuilder : XmlStream {
      private bool emitObjects = false;
      private bool emitArrays = false;
      private bool atRoot = false;
      private HeaderCollection keyIndex = new HeaderCollection();
      protected internal HeaderCollection settings = new HeaderCollection();
      public JsonStyleBuilder(MelmeTro.MIRORELContext s) : base(s) {
      }
      public override void Configure(ItemList<string> s) {
        base.Configure(s);
        RootPaths.Clear();
        keyIndex = new HeaderCollection();
        keyIndex.t("repeatelement", 0);
      }
      public void ParseFormats(string s) {
        if (s == null) {
          return;
        }
        // Formats are a comma list matched after upper-casing, so "objects,Arrays" sets both
        // flags. Unknown names are ignored, and null changes nothing.
        foreach (string aa in StringUtil2.LN(s.ToUpper(), ",")) {
          if (aa.Equals("OBJECTS"))
          {
              this.emitObjects = true;
          }
          else if (aa.Equals("ARRAYS"))
          {
              emitArrays = true;
          }
        }
      }
        public bool IsAtRoot()
      {
        return atRoot;
      }
      public override void OnCharacters(string s) {
      }
      public override void OnStartElement(string s, string t, string z, bool aa) {
        if (Error != null) {
          return;
        }
        atRoot = false;
        try {
          base.OnStartElement(s, t, z, aa);
          // When NameStack's innermost entry is above zero, the path text is pushed if
          // EmittedPaths already holds it or ARRAYS is on. Otherwise OBJECTS pushes a non-empty
          // CurrentName.
          if (NameStack.W(NameStack.H() - 1) > 0) {
            String ab = PathText.ToString();
            if (EmittedPaths.ContainsKey(ab) || emitArrays) {
              PushValue(ab);
            }
          } else if (emitObjects && CurrentName.Length > 0) {
            PushValue(CurrentName);
          }
        } catch (Exception af) {
          Error = af;
        }
      }
      public override void OnEndElement(string s, string t, string z, bool aa) {
        if (Error != null) {
          return;
        }
        try {
          // With OBJECTS, an end event seen while NameStack.H() is 1 and CurrentName is empty
          // pushes "/" before the base end handler runs.
          if (emitObjects && NameStack.H() == 1 && CurrentName.Length == 0) {
            PushValue("/");
          }
        } catch (Exception ab) {
          Error = ab;
        }
        base.OnEndElement(s, t, z, aa);
        if (NameStack.H() == 0) {
          // Checked after the base handler, so IsAtRoot becomes true once NameStack.H() reaches
          // zero; the next start event clears it.
          atRoot = true;
        }
      }
      protected internal override void EmitPathValue(string s) {
      }
      private void PushValue(string s) {
        ItemList2 t = new ItemList2();
        t.Add(s);
        MIRORELItem z = OutputContext.GetOutputItem();
        z.UseVectorItem(true);
        z.SetValues(t);
        z.SetKeyIndex(keyIndex);
        if (ItemSink == null) {
          OutputContext.PushItem();
        } else {
            ItemSink.zy(OutputContext);
        }
      }
    }
}
