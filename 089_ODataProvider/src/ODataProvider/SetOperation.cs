/*
 * Implements the set keyword: it writes one attribute value on an item, can apply a namespace
 * declaration to it, and can copy another item into it. Instances come either from a script node,
 * whose attributes are read once in the constructor, or from callers such as the multi-line set
 * keyword, which pass strings and no node. Apply does the work at run time, and ComputeValue
 * supplies the value from a literal or from the output of the node's child elements. EmitCode
 * produces equivalent calls for a CallCodeWriter.
 */
using System;

using ODataProvider;

namespace ODataProvider {

  /// <summary>
  /// Set attribute/value for an item.
  /// </summary>
  internal class SetOperation : IScriptElement
  {
      private string name;
      private AttributeValue attrExpr;
      private AttributeValue copyFromExpr;
      private AttributeValue itemExpr;
      private AttributeValue nsExpr;
      /// <summary>
      /// Null when built with the string constructor; ComputeValue and EmitKeywordCall test it
      /// before touching child elements.
      /// </summary>
      protected internal DomNode node;
      /// <summary>
      /// Literal value text; when null, the value comes from child element output instead.
      /// </summary>
      protected internal string valueText;
      /// <summary>
      /// Construct a set operation from its script node.
      /// </summary>
      /// <param name="scriptNode">the script node holding the attributes</param>
      public SetOperation(DomNode scriptNode)
      {
          node = scriptNode;
          name = Keyword.P(scriptNode);
          string  item  = null,
          attr  = null,
          value  = null,
          ns  = null,
          copyFrom  = null;
          KeyEnumerator attributes = node.jrl.g();
          while (attributes.OUI())
          {
              AttributeInfo attribute = ((AttributeInfo)attributes.OUL());
              string attrName = attribute.N();
              string attrValue = attribute.d();
              // Attribute names must match exactly, lowercase "copyfrom" included; any other name
              // fails the constructor.
              if (attrName.Equals("item"))
              {
                  item = attrValue;
              }
              else if (attrName.Equals("attr"))
              {
                  attr = attrValue;
              }
              else if (attrName.Equals("value"))
              {
                  value = attrValue;
              }
              else if (attrName.Equals("ns"))
              {
                  ns = attrValue;
              }
              else if (attrName.Equals("copyfrom"))
              {
                  copyFrom = attrValue;
              }
              else
              {
                  throw new ConfigurationException(GetName(), "Unknown attribute \"" + attrName + "\".",node);
              }
          }
          // node is assigned above, before this call, because Initialize hands it to every
          // AttributeValue it builds.
          Initialize(item, attr, value, ns, copyFrom);
      }
      /// <summary>
      /// Constructor to be used by external sources to run a set action.
      /// </summary>
      /// <param name="name">the keyword name</param>
      /// <param name="item">the script item object identifier</param>
      /// <param name="attr">the object attribute identifier</param>
      /// <param name="value">value to be set</param>
      /// <param name="ns">the namespace declaration</param>
      /// <param name="copyFrom">the item to copy from</param>
      public SetOperation(string name, string item, string attr, string value, string ns, string copyFrom)
      {
          this.name = name;
          // node stays null here, so every AttributeValue built by Initialize gets a null node.
          Initialize(item, attr, value, ns, copyFrom);
      }
      private void Initialize(string item, string attr, string value, string ns, string copyFrom)
      {
          if (item != null) {
              itemExpr = new AttributeValue(item, node);
          }
          if (attr != null) {
              attrExpr = new AttributeValue(attr, node);
          }
          if (value != null) {
              valueText = value;
          }
          if (ns != null) {
              nsExpr = new AttributeValue(ns, node);
          }
          if (copyFrom != null) {
              copyFromExpr = new AttributeValue(copyFrom, node);
          }
          // At least one of attr and item is required, and copyfrom combines only with item. With
          // neither set, or with attr and copyfrom together, construction fails.
          if (attrExpr == null && itemExpr == null) {
              throw new ConfigurationException(GetName(), "The 'attr' or the 'item' parameter  must be specified.", node);
          }
          if (copyFromExpr != null && attrExpr != null) {
              throw new ConfigurationException(GetName(), "You cannot copy an item into an attribute.", node);
          }
      }
      public void Execute(RequestContext context)
      {
      	context.yK(node.H);
      	context.N(this);
      	try
      	{
      		SetOperation.Apply(this, context);
      	}
      	catch (ConnectorException ex)
      	{
      		context.H(this, ex);
      		throw;	
      	}
      	finally
      	{
      		context.m(this);
      	}
      }

      /// <summary>
      /// This static method is being called from different scripts to execute the settings.
      /// </summary>
      /// <param name="operation">the set operation to apply</param>
      /// <param name="context">the script execution context</param>
      /// <exception cref="ConnectorException">if something went wrong with the execution </exception>
      public static void Apply(SetOperation operation, RequestContext context)
      {
          // The target is the item named by the item expression when one is given, otherwise the
          // document returned by context.v().
          ODataEntryDocument target = null;
          if (operation.itemExpr != null) {
              target = context.yU(operation.itemExpr.Q(context));
          } else {
              target = context.v();
          }
          string  aString  = null;
          if (operation.attrExpr != null) {
              aString = operation.attrExpr.Q(context);
          }
          // With no attr only the namespace and copy steps run, and ComputeValue is never called.
          if (aString != null) {
              // The value is computed before the item/attr conflict check, so the child elements
              // of a rejected combination have already run.
              string dummyToken = operation.ComputeValue(context);
              int index = aString.IndexOf('.');
              if (operation.itemExpr != null && index != - 1) {
                  throw new ConfigurationException(operation.GetName(),
                          "You can either specify an item name using the item parameter or as part of the attr not both. Item parameter specified is "
                                  + operation.itemExpr.Q(context) + " and attr parameter specified is " + aString + ".",operation.node);
              }
              // in the cases where attr is of the form attr=item.attribute
              if (index != - 1) {
                  // For attr="order.status" the value goes to setting status of item order; giving
                  // an item expression as well is rejected just above.
                  ODataEntryDocument theItem = context.yU(StringUtil2.d(aString, 0, index));
                  theItem.WriteSetting(StringUtil2.d(aString, index + 1), dummyToken);
              } else {
                  target.WriteSetting(aString, dummyToken);
              }
          }
          // The namespace and copy steps always use target, even when a dotted attr wrote the
          // value to another item.
          if (operation.nsExpr != null) {
              NamespaceDeclaration token = new NamespaceDeclaration(operation.nsExpr.Q(context));
              if (token != null) {
                  target.nc(token.i, token.U);
              } else {
                  throw new ConfigurationException(operation.GetName(), "Invalid namespace: " + operation.nsExpr.Q(context),operation.node);
              }
          }
          if (operation.copyFromExpr != null) {
              // A missing source item raises a ConfigurationException that names it.
              ODataEntryDocument itemToCopy = context.Z(operation.copyFromExpr.Q(context));
              if (itemToCopy == null) {
                  throw new ConfigurationException(operation.GetName(), "The item " + operation.copyFromExpr.Q(context) + " does not exist.",operation.node);
              }
              target.CopyItems(itemToCopy, true);
          }
      }

      /// <summary>
      /// Returns the value to store. A literal valueText is passed through AttributeValue.Q with
      /// the node. When there is no literal but there is a node, the result is the text written by
      /// the node's child elements. With neither, it returns "". The method is virtual, so a
      /// subclass can supply the value differently.
      /// </summary>
      protected internal virtual string ComputeValue(RequestContext context)
      {
          string dummyToken = "";
          if (valueText == null && node != null) {
              IRequestBody stream2 = null;
              try {
                  OutputCapture stream1 = new OutputCapture();
                  // The result of context.Qo() is kept before context.ya receives the capture, and
                  // it is passed back to context.ya in finally, even when a child element throws.
                  stream2 = context.Qo();
                  context.ya(stream1);
                  KeyEnumerator children = node.Z().g();
                  while (children.OUI()) {
                      // Child nodes whose jrs value is null are skipped; the rest execute in
                      // document order while the capture is in place.
                      IScriptElement scriptIterator = (IScriptElement)((DomNode)children.OUL()).jrs;
                      if (scriptIterator != null) {
                          scriptIterator.Execute(context);
                      }
                  }
                  dummyToken = TextUtil
                          .g(stream1.A());
              } finally {
                  context.ya(stream2);
              }
          } else if (valueText != null) {
              dummyToken = new AttributeValue(valueText,node).Q(context);
          }
          return dummyToken;
      }

      public virtual string GetName()
      {
          return name;
      }

      public void EmitCode(CodeWriter writer)
      {
      	// Only a CallCodeWriter receives generated calls; any other writer is passed just the
      	// keyword name.
      	if (writer is CallCodeWriter)
      		EmitKeywordCall((CallCodeWriter)writer,"MIRORELSetKeyWord");
      	else
      		writer.d(GetName());
      }
      
      /// <summary>
      /// Emits the code that calls the keyword class.
      /// </summary>
      /// <param name="writer">the code writer</param>
      /// <param name="keywordClassName">the keyword class to call</param>
      protected internal void EmitKeywordCall(CallCodeWriter writer, string  keywordClassName)
      {
      	if (node != null) {
      		writer.t(node).K();
      	}
      	// Two shapes of generated code mirror ComputeValue. With child elements, a try/finally
      	// swaps the template stream for a memory stream, emits the children, reads streamVal and
      	// calls MIRORELSetcKeyWord regardless of keywordClassName. With a literal, a single
      	// keywordClassName.Exec call is emitted. With neither, nothing is emitted.
      	if (valueText == null && node != null) {
              string streamVar = writer.l("");
              ((CodeWriter)writer).u("OutputStream " + streamVar + " = null").E();
              ((CodeWriter)writer).u("try {").K().i();
              ((CodeWriter)writer).u("ByteArrayOutputStream memStream = new ByteArrayOutputStream()")
                      .E();
              ((CodeWriter)writer).u(streamVar + " = ");
              writer.H().u(".getTemplateStream()").E();
              writer.H().u(".setTemplateStream(memStream)").E();

              KeyEnumerator children = node.Z().g();
              while (children.OUI()) {
                  IScriptElement scriptIterator = (IScriptElement)((DomNode)children.OUL()).jrs;
                  if (scriptIterator != null) {
                      scriptIterator.EmitCode(writer);
                  }
              }
              // streamVal is passed as a CodeVariable so the generated call refers to the variable
              // declared just below rather than a literal.
              CodeVariable varName = new CodeVariable();
              varName.O = "streamVal";
              ((CodeWriter)writer).u("String streamVal = Utilities.getString(memStream.toByteArray())")
                      .E();
              ((CodeWriter)writer).u("MIRORELSetcKeyWord").u(".Exec(");
              writer.y("MIRORELSetcKeyWord", new object[] { GetName(), itemExpr, attrExpr, varName,
                      nsExpr, copyFromExpr }).u(", ");
              writer.H().u(")").E().t();
              ((CodeWriter)writer).u("} finally {").K().i();
              // The generated finally puts back the saved template stream, as ComputeValue does
              // for the context stream.
              writer.H().u(".setTemplateStream(" + streamVar + ")").E().t();
              ((CodeWriter)writer).u("}").K();
          } else if (valueText != null) {
              ((CodeWriter)writer).u(keywordClassName).u(".Exec(");
              writer.y(keywordClassName, new object[] { GetName(), itemExpr, attrExpr,
                      valueText, nsExpr, copyFromExpr }).u(", ");
              writer.H().u(")").E();
          }
      }
      
      internal static KeywordDefinition Keyword = new KeywordDefinition("set", "mirorel:set", "api:set", "arc:set", System.Array.Empty<string> ());
  }
}
