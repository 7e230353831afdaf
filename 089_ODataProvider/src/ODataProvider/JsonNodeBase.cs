/*
 * Generic base for JSON tree nodes. Each node holds a node kind, a name, a string value with its
 * own value kind, a child list and a parent link. Both kinds are checked against the NodeCodes
 * values, and WriteValue turns the value into JSON text according to its value kind. Subclasses
 * supply Clone, which the constructor uses to deep-copy a child list it is given.
 */
using System;
using System.Transactions;

namespace ODataProvider
{
    internal abstract class JsonNodeBase<TNode> {
   private int kind;
   private string name;
   private string value;
   private int valueKind;
   private ItemList<TNode> children;
   /// <summary>
   /// Set only through SetParent; AddChild and the constructor leave it unset.
   /// </summary>
   private TNode parent;
   public abstract TNode Clone(TNode source);
   public JsonNodeBase() : this(JsonNodeBase<TNode>.KindEmpty, (string)null, (string)null, JsonNodeBase<TNode>.KindDefault) {}
   public JsonNodeBase(int nodeKind, string nodeName, string nodeValue, int nodeValueKind) : this(nodeKind, nodeName, nodeValue, nodeValueKind, (ItemList<TNode>)null) {}
   /// <summary>
   /// Used for quoting keys and string values; SetQuoteChar can change it, for example to a single
   /// quote.
   /// </summary>
   protected internal char QuoteChar = '"';
   public JsonNodeBase(int nodeKind, string nodeName, string nodeValue, int nodeValueKind, ItemList<TNode> childList) {
      SetKind(nodeKind);
      SetName(nodeName);
      SetValue(nodeValue);
      SetValueKind(nodeValueKind);
      // Supplied children are copied through Clone, the subclass override, before the subclass
      // constructor body has run. As a result the new node never shares child nodes with
      // childList.
      if (childList != null) {
         children = new ItemList<TNode>(childList.y());
         for (int i = 0; i < childList.y(); i++) {
            TNode child = Clone(childList.C(i));
            children.Add((object) child);
         }
         return ;
      }
      children = new ItemList<TNode>();
   }
   public ItemList<TNode> GetChildren() {
      return children;
   }
   public TNode GetChild(int index) {
      return children.C(index);
   }
   public void AddChild(TNode child) {
      GetChildren().Add((object) child);
   }
   public void ClearChildren() {
      GetChildren().Clear();
   }
   public void SetParent(TNode newParent) {
      parent = newParent;
   }
   public TNode GetParent() {
      return parent;
   }
   public int GetKind() {
      return kind;
   }
   public void SetKind(int newKind) {
      // Node kind and value kind accept the same set: 0 to 6 except KindRaw (5), or 100 to 102. So
      // 6 and 101 are allowed, while 5 and 103 throw.
      if ((newKind >= 0 && newKind <= JsonNodeBase<TNode>.KindBool && newKind != JsonNodeBase<TNode>.KindRaw) || (newKind >= JsonNodeBase<TNode>.KindEmpty && newKind < JsonNodeBase<TNode>.KindLimit)) {
         kind = newKind;
         return ;
      }
      throw new ConnectorException("JsonElement Error", "Invalid JsonElement node type.");
   }
   public string GetName() {
      return name;
   }
   public void SetName(string newName) {
      // A name that StringUtil.Nm flags is stored as "", so GetName never returns null and callers
      // can call Equals on it directly.
      if (StringUtil.Nm(newName)) {
         name = "";
         return ;
      }
      name = newName;
   }
   public string GetValue() {
      return value;
   }
   public void WriteValue(SqlStringBuilder builder) {
      // Null takes precedence over every other rule: a null value or KindNull writes the literal
      // null.
      if (valueKind == JsonNodeBase<TNode>.KindNull || value == null) {
         builder.OGI("null");
         return ;
      }
      // A string value that StringUtil.Nm does not flag is wrapped in QuoteChar, and StringUtil.TU
      // writes its text in between.
      if (valueKind == JsonNodeBase<TNode>.KindString && !StringUtil.Nm(value)) {
         builder.OGI(QuoteChar);
         StringUtil.TU(value, false, builder);
         builder.OGI(QuoteChar);
         return ;
      }
      // An exactly empty value becomes two quote characters when it is a string or belongs to a
      // KindEmpty node.
      if (valueKind == JsonNodeBase<TNode>.KindString || kind == JsonNodeBase<TNode>.KindEmpty) {
         if ("".Equals(value)) {
            builder.OGI(QuoteChar).OGI(QuoteChar);
            return ;
         }
      }
      // KindLower writes the value in lower case, so TRUE becomes true. Any other value is written
      // verbatim, so an empty number or bool on a non-empty node writes nothing.
      if (valueKind == JsonNodeBase<TNode>.KindLower) {
         builder.OGI(value.ToLower());
         return ;
      }
      builder.OGI(value);
   }
   public void SetValue(string newValue) {
      value = newValue;
   }
   public int GetValueKind() {
      return valueKind;
   }
   public void SetValueKind(int newKind) {
      if ((newKind >= 0 && newKind <= JsonNodeBase<TNode>.KindBool && newKind != JsonNodeBase<TNode>.KindRaw) || (newKind >= JsonNodeBase<TNode>.KindEmpty && newKind < JsonNodeBase<TNode>.KindLimit)) {
         valueKind = newKind;
         return ;
      }
      throw new ConnectorException("JsonElement Error", "Invalid JsonElement value type.");
   }
   public void SetQuoteChar(char quote) {
      QuoteChar = quote;
   }
   /// <summary>
   /// Node kinds (100 to 102, with KindLimit 103 as the exclusive bound) and value kinds (0 to 6)
   /// come from NodeCodes.
   /// </summary>
   public static int KindEmpty = NodeCodes.CodeEmpty;
   public static int KindObject = NodeCodes.CodeObject;
   public static int KindArray = NodeCodes.CodeArray;
   public static int KindLimit = NodeCodes.CodeLimit;
   public static int KindDefault = NodeCodes.CodeDefault;
   public static int KindString = NodeCodes.CodeString;
   public static int KindNumber = NodeCodes.CodeNumber;
   public static int KindBool = NodeCodes.CodeBool;
   public static int KindLower = NodeCodes.CodeLower;
   public static int KindNull = NodeCodes.CodeNull;
   public static int KindRaw = NodeCodes.CodeRaw;
}
}
