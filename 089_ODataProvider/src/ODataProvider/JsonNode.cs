/*
 * A JSON tree node that can deep-copy itself and write itself and its children as JSON text into a
 * SqlStringBuilder. WriteJson recurses through the children and picks the key, the brackets and
 * the value from the node kind. Scalar output is left to WriteValue in JsonNodeBase. Keys use the
 * configurable QuoteChar, and pretty mode puts each child on a new line two spaces deeper.
 */
using System;
using System.Data;
using System.Transactions;

namespace ODataProvider
{
    internal partial class JsonNode : JsonNodeBase<JsonNode> {
   /// <summary>
   /// Omitted arguments default to a null name, a null value and the KindDefault value kind; the
   /// parameterless form also uses KindEmpty.
   /// </summary>
   public JsonNode() : this(JsonNodeBase<JsonNode>.KindEmpty, (string)null, (string)null, JsonNodeBase<JsonNode>.KindDefault) {}
   public JsonNode(int kind) : this(kind, (string)null, (string)null, JsonNodeBase<JsonNode>.KindDefault) {}
   public JsonNode(int kind, string name) : this(kind, name, (string)null, JsonNodeBase<JsonNode>.KindDefault) {}
   public JsonNode(int kind, string name, string value) : this(kind, name, value, JsonNodeBase<JsonNode>.KindDefault) {}
   public JsonNode(int kind, string name, string value, int valueKind) : this(kind, name, value, valueKind, (ItemList<JsonNode>)null) {}
   public JsonNode(int kind, string name, string value, int valueKind, ItemList<JsonNode> childList) : base(kind, name, value, valueKind, childList) {}
   /// <summary>
   /// Copies kind, name, value and value kind, then clones the children recursively, so the copy
   /// shares no nodes with source. The copies get no parent link.
   /// </summary>
   public override JsonNode Clone(JsonNode source) {
      JsonNode copy = new JsonNode(source.GetKind(), source.GetName(), source.GetValue(), source.GetValueKind());
      for (int i = 0; i < source.GetChildren().y(); i++) {
         copy.AddChild(Clone(source.GetChild(i)));
      }
      return copy;
   }
   public void WriteJson(string indent, SqlStringBuilder builder, bool pretty) {
      string newLine = pretty?"\r\n":"";
      if (builder.W() > 0) {
         builder.OGI(newLine);
      }
      // An unnamed KindEmpty node is a bare array item and writes only its value.
      if (GetKind() == JsonNodeBase<JsonNode>.KindEmpty && StringUtil.Nm(GetName())) {
         builder.OGI(indent);
         WriteValue(builder);
         return ;
      }
      if (builder.W() > 0) {
         // No key is written for the first write, for an unnamed object or array, or for an object
         // or array whose parent is an array. The EmptyMarker name writes an empty key.
         if ((GetKind() == JsonNodeBase<JsonNode>.KindObject || GetKind() == JsonNodeBase<JsonNode>.KindArray) && (GetName().Length == 0 || (GetParent() != null && GetParent().GetKind() == JsonNodeBase<JsonNode>.KindArray))) {
            builder.OGI(indent);
         }
         else {
            builder.OGI(indent).OGI(QuoteChar);
            if (!EmptyMarker.Equals(GetName())) {
               builder.OGI(GetName());
            }
            builder.OGI(QuoteChar).OGI(":");
            if (pretty) {
               builder.OGI(" ");
            }
         }
      }
      if (GetKind() == JsonNodeBase<JsonNode>.KindArray) {
         builder.OGI("[");
      }
      else if (GetKind() == JsonNodeBase<JsonNode>.KindObject) {
         builder.OGI("{");
      }
      // A childless node writes its value when it is KindEmpty or the value is non-null. An array
      // or object then closes here when StringUtil.Nm flags its value, giving [] or {}. An object
      // whose value ends in "}" gets no closing brace added here.
      if (!(GetChildren().y() > 0)) {
         if (GetKind() == JsonNodeBase<JsonNode>.KindEmpty || this.GetValue() != null) {
            WriteValue(builder);
         }
         if (GetKind() == JsonNodeBase<JsonNode>.KindArray && StringUtil.Nm(this.GetValue())) {
            builder.OGI("]");
            return ;
         }
         else if (GetKind() == JsonNodeBase<JsonNode>.KindObject && (StringUtil.Nm(this.GetValue()) || !this.GetValue().EndsWith("}"))) {
            builder.OGI("}");
            return ;
         }
      }
      else {
         // Pretty output indents children two spaces deeper than this node; compact output gives
         // them no indent at all.
         string childIndent = pretty?indent + "  ":"";
         for (int i = 0; i < GetChildren().y(); i++) {
            if (i > 0) {
               builder.OGI(",");
            }
            GetChild(i).WriteJson(childIndent, builder, pretty);
         }
         if (GetKind() == JsonNodeBase<JsonNode>.KindArray) {
            builder.OGI(newLine).OGI(indent).OGI("]");
            return ;
         }
         builder.OGI(newLine).OGI(indent).OGI("}");
      }
   }
   /// <summary>
   /// A name equal to this marker is written as the empty key "". JsonElement uses the same marker.
   /// </summary>
   public static string EmptyMarker = "~empty~";
}
}
