/*
 * Builds a tree of named elements, each with a value, a kind from 0 to 5 and an ObjectList of
 * children, and writes the tree as JSON text into a SqlStringBuilder. WriteJson recurses
 * depth-first. It writes a key for each named element, picks brackets from the kind and from the
 * first child's name, and joins children with commas. Elements named "Row" get array or object
 * brackets of their own. In pretty mode each child goes on a new line, two spaces deeper than its
 * parent.
 */
using System;
using System.Transactions;

namespace ODataProvider
{
    internal class JsonElement {
   private string name;
   private string value;
   private int elementKind;
   private ObjectList children;
   /// <summary>
   /// The default element has no name or value, kind KindEmpty, and a fresh empty child list.
   /// </summary>
   public JsonElement() : this((string)null, (string)null, KindEmpty, (ObjectList)null) {}
   public JsonElement(string elementName, string elementValue, int kind, ObjectList childList) {
      SetName(elementName);
      SetValue(elementValue);
      this.SetElementKind(kind);
      // SetName ran while children was still null, so its name check was skipped. The constructor
      // therefore repeats the check when childList is supplied and childList.W() is positive.
      if (childList == null) {
         children = new ObjectList();
         return ;
      }
      if (StringUtil.Nm(elementName) && childList.W() > 0) {
         throw new ConnectorException("JsonElement Error", "You must specify an element name.");
      }
      children = childList;
   }
   public string GetName() {
      return name;
   }
   public void SetName(string newName) {
      // Once construction is done, children is never null, so any name that StringUtil.Nm flags
      // throws. During construction such a name is stored as "" instead, so GetName never returns
      // null.
      if (children != null && StringUtil.Nm(newName)) {
         throw new ConnectorException("JsonElement Error", "You must specify an element name.");
      }
      if (StringUtil.Nm(newName)) {
         name = "";
         return ;
      }
      name = newName;
   }
   public string GetValue() {
      return this.value;
   }
   /// <summary>
   /// A KindNone value that StringUtil.Nm does not flag goes through StringUtil.rC. An exactly
   /// empty value of KindNone or KindEmpty becomes the two characters "" so the JSON still has a
   /// value. Any other value, null included, is returned unchanged.
   /// </summary>
   public string GetValueText() {
      if (elementKind == KindNone && !StringUtil.Nm(this.value)) {
         return StringUtil.rC(this.value);
      }
      if (elementKind == KindNone || elementKind == KindEmpty) {
         if ("".Equals(this.value)) {
            return "\"\"";
         }
      }
      return this.value;
   }
   public void SetValue(string newValue) {
      this.value = newValue;
   }
   public int GetElementKind() {
      return elementKind;
   }
   public void SetElementKind(int kind) {
      // Only 0 through 5 are accepted, which is the range of the Kind constants below; for
      // example, 6 throws.
      if (kind < 0 || kind > 5) {
         throw new ConnectorException("JsonElement Error", "Invalid JsonElement type.");
      }
      elementKind = kind;
   }
   public ObjectList GetChildren() {
      return children;
   }
   public JsonElement GetChild(int index) {
      return ((JsonElement) children.W(index));
   }
   public void WriteJson(string indent, SqlStringBuilder builder, bool pretty) {
      // hasChildren chooses between leaf output and the comma-joined child loop. It is tested
      // again when the closing brackets are written.
      bool hasChildren = GetChildren().W() > 0;
      string newLine = pretty?"\r\n":"";
      // Nothing is put in front of the output while builder.W() is 0, so the first piece of output
      // starts without a line break.
      if (builder.W() > 0) {
         builder.OGI(newLine);
      }
      // An unnamed leaf is a bare array item: only its value is written, in quotes when its kind
      // is KindNone.
      if (!hasChildren && StringUtil.Nm(GetName())) {
         builder.OGI(indent);
         if (GetElementKind() == KindNone) {
            builder.OGI("\"");
         }
         builder.OGI(GetValue());
         if (GetElementKind() == KindNone) {
            builder.OGI("\"");
         }
         return ;
      }
      // A "Row" element writes no key. It opens "[" when its first child is also named Row, and
      // "{" when it is an object. Otherwise it opens no bracket; in pretty mode that last case
      // also calls StringUtil2.d on the indent and calls builder.C.
      if (GetName().Equals("Row")) {
         if (hasChildren && ((JsonElement) GetChild(0)).GetName().Equals("Row")) {
            builder.OGI(indent).OGI("[");
         }
         else if (GetElementKind() == KindObject) {
            builder.OGI(indent).OGI("{");
         }
         else if (pretty) {
            indent = StringUtil2.d(indent, 2);
            builder.C(builder.W() - 2);
         }
      }
      else {
         // The key is skipped while builder.W() is 0, so the top-level element is a bare value.
         // The EmptyMarker name writes the empty key "".
         if (builder.W() > 0) {
            builder.OGI(indent).OGI("\"");
            if (!GetName().Equals(JsonNode.EmptyMarker)) {
               builder.OGI(GetName());
            }
            builder.OGI("\":");
            if (pretty) {
               builder.OGI(" ");
            }
         }
         // "[" opens for an array whose value StringUtil.Nm flags, and for any non-object whose
         // first child is named Row. Otherwise "{" opens for an object whose value does not
         // already start with '{', and for every element that has children.
         if ((GetElementKind() == KindArray && StringUtil.Nm(this.value)) || (GetElementKind() != KindObject && hasChildren != false && ((JsonElement) GetChild(0)).GetName().Equals("Row"))) {
            builder.OGI("[");
         }
         else if ((GetElementKind() == KindObject && (StringUtil.Nm(GetValue()) || GetValue().IndexOf('{') != 0)) | hasChildren) {
            builder.OGI("{");
         }
      }
      if (!hasChildren) {
         if (this.value !=  null) {
            builder.OGI(this.GetValueText());
         }
         // Leaf closers mirror the openers, so an object whose value already ends with '}' gets no
         // closing brace added here.
         if (GetElementKind() == KindArray && StringUtil.Nm(this.value)) {
            builder.OGI("]");
            return ;
         }
         else if (GetElementKind() == KindObject && (StringUtil.Nm(GetValue()) || GetValue().LastIndexOf('}') != GetValue().Length - 1)) {
            builder.OGI("}");
            return ;
         }
      }
      else {
         // Children are separated by commas. Compact output passes an empty indent; pretty output
         // passes two more spaces than this element's indent.
         for (int i = 0; i < GetChildren().W(); i++) {
            if (i > 0) {
               builder.OGI(",");
            }
            if (!pretty) {
               GetChild(i).WriteJson("", builder, pretty);
            }
            else {
               GetChild(i).WriteJson(indent + "  ", builder, pretty);
            }
         }
         // The closers repeat the opening tests, so each bracket opened above is closed on its own
         // line at this element's indent.
         if (GetName().Equals("Row")) {
            if (hasChildren && ((JsonElement) GetChild(0)).GetName().Equals("Row")) {
               builder.OGI(newLine).OGI(indent).OGI("]");
               return ;
            }
            else if (GetElementKind() == KindObject) {
               builder.OGI(newLine).OGI(indent).OGI("}");
               return ;
            }
         }
         else if ((GetElementKind() == KindArray && StringUtil.Nm(this.value)) || (GetElementKind() != KindObject && hasChildren != false && ((JsonElement) GetChild(0)).GetName().Equals("Row"))) {
            builder.OGI(newLine).OGI(indent).OGI("]");
            return ;
         }
         else if (GetElementKind() == KindObject | hasChildren) {
            builder.OGI(newLine).OGI(indent).OGI("}");
         }
      }
   }
   public static int KindNone = 0;
   public static int KindRaw = 1;
   public static int KindText = 2;
   public static int KindEmpty = 3;
   public static int KindObject = 4;
   public static int KindArray = 5;
}
}
