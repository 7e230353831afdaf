/*
 * Implements the set keyword, which writes an attribute, a namespace or a copy of another item
 * into a target item. The constructors collect the item, attr, value, ns and copyfrom settings,
 * and Initialize turns them into templates and checks how they are combined. Run wraps Apply with
 * context notifications, and Apply resolves the target and applies each setting in turn.
 * ResolveValue supplies the attribute value, and WriteJavaSet emits the matching generated code.
 */
using System;

namespace SqlFunctions {
// KEYWORD

internal class SetNode : BaseTag { void BaseTag.WN(RequestContext context) { this.Run(context); } void BaseTag.WU(CodeBuilder builder) { this.WriteCode(builder); }

  internal static KeywordDescriptor SetKeyword =
          new KeywordDescriptor("set", "mirorel:set", "api:set", "arc:set");

  // instance variables
  private string keywordName;
  private FormatTemplate attrTemplate;
  private FormatTemplate copyFromTemplate;
  private FormatTemplate itemTemplate;
  private FormatTemplate namespaceTemplate;
  /// <summary>
  /// Null when the node is built by the name-based constructor; ResolveValue then has no children
  /// whose output it can capture.
  /// </summary>
  protected internal ElementNode Element;
  /// <summary>
  /// Raw text of the value attribute; when it is null, the value comes from the output of the child
  /// tags.
  /// </summary>
  protected internal string ValueText;

      public SetNode(ElementNode node) {
          Element = node;
          keywordName = SetKeyword.GetKeyFor(node);

          string item = null;
          string attr = null;
          string value = null;
          string ns = null;
          string copyFrom = null;

          // check the parameters
          ItemEnumerator attributes = Element.ecv.k();
          while (attributes.lA())
          {
              ConfigAttribute attribute = (ConfigAttribute) attributes.lV();

              string name = attribute.f();
              string text = attribute.k();

              // Names are matched exactly with Equals, and any other attribute aborts
              // construction.
              if (name.Equals("item")) {
                  item = text;
                  }
              else if (name.Equals("attr")) {
                  attr = text;
                  }
              else if (name.Equals("value")) {
                  value = text;
                  }
              else if (name.Equals("ns")) {
                  ns = text;
                  }
              else if (name.Equals("copyfrom")) {
                  copyFrom = text;
                  }
              else {
                  throw new ScriptException(GetName(),
                      "Unknown attribute \"" + name + "\".", Element);
              }
              }

          Initialize(item, attr, value, ns, copyFrom);
          }

      /// <summary>
      /// Builds a node without an element, so the templates receive a null element and error
      /// messages carry none.
      /// </summary>
      public SetNode(string name, string item, string attr, string value, string ns, string copyFrom) {
          keywordName = name;
          Initialize(item, attr, value, ns, copyFrom);
          }

      /// <summary>
      /// keywordName must be set before this runs, since its error messages call GetName. Either
      /// attr or item is required, and copyfrom cannot be combined with attr.
      /// </summary>
      private void Initialize(string item, string attr, string value, string ns, string copyFrom) {
          // set some parameters
          if (item != null) {
              itemTemplate = new FormatTemplate(item, Element);
              }

          if (attr != null) {
              attrTemplate = new FormatTemplate(attr, Element);
              }

          if (value != null) {
              ValueText = value;
              }

          if (ns != null) {
              namespaceTemplate = new FormatTemplate(ns, Element);
              }

          if (copyFrom != null) {
              copyFromTemplate = new FormatTemplate(copyFrom, Element);
              }

          if (attrTemplate == null && itemTemplate == null) {
              throw new ScriptException(GetName(),
                                  "The 'attr' or the 'item' parameter  must be specified.", Element);
              }

          if (copyFromTemplate != null && attrTemplate != null) {
              throw new ScriptException(GetName(),
                  "You cannot copy an item into an attribute.", Element);
              }
          }

      public void Run(RequestContext context) {
          context.SetStage(Element.p);
          context.NotifyEnter((BaseTag) this);

          try {
          Apply(this, context);
          }
          catch (ProviderException ex) {
          context.NotifyError((BaseTag) this, ex);
          throw;
          }
          finally {
              context.NotifyExit((BaseTag) this);
          }
          }

      public static void Apply(SetNode node, RequestContext context) {
          //
          // build it
          //
          AttributeItem target = null;
          // The target is the item named by the item template, or the current output when no item
          // is given.
          if (node.itemTemplate != null) {
              target = context.GetOrCreateItem
                  (node.itemTemplate.Evaluate(context));
              }
          else {
              target = context.GetCurrentOutput();
              }

          string attr = null;

          if (node.attrTemplate != null) {
              attr = node.attrTemplate.Evaluate(context);
              }

          // The value is resolved, and the child tags run, only when attr is present; a node with
          // only item and copyfrom never runs its children.
          if (attr != null ) {
              string value = node.ResolveValue(context);
              int dot = attr.IndexOf('.');

              // A dotted attr names its own item, so it cannot be combined with the item
              // parameter. For example, attr "order.id" with item set throws; without item, dot is
              // 5 and the attribute goes to the item from StringHelper.e(attr, 0, 5) instead of to
              // target.
              if (node.itemTemplate != null &&
                  dot != -1) {
                  throw new ScriptException(node.GetName(),
                      "You can either specify an item name using the item parameter or as part of the attr not both. Item parameter specified is " +
                      node.itemTemplate.Evaluate(context) + " and attr parameter specified is " + attr + ".", node.Element);
                  }
              else {
                  if (dot != -1) {
                      context.GetOrCreateItem(StringHelper.e(attr, 0, dot)).AddAttribute(StringHelper.Y(attr, dot + 1), value);
                      }
                  else {
                      target.AddAttribute(attr, value);
                      }
                  }
              }

          if (node.namespaceTemplate != null) {
              // process namespace adition
              XmlNamespaceDeclaration declaration = new XmlNamespaceDeclaration(node.namespaceTemplate.Evaluate(context));
              if (declaration != null) {
                  target.AddNamespace(declaration.Prefix, declaration.Uri);
                  }
              else {
                  throw new ScriptException(node.GetName(),
                      "Invalid namespace: " + node.namespaceTemplate.Evaluate(context), node.Element);
                  }
              }

          // copyfrom must name an existing item, or a ScriptException is thrown; that item's
          // contents are merged into the target with MergeFrom(source, true).
          if (node.copyFromTemplate != null) {
              AttributeItem source = context.GetItemOrNull(node.copyFromTemplate.Evaluate(context));
              if (source == null) {
                  throw new ScriptException(node.GetName(),
                                                  "The item " +
                                node.copyFromTemplate.Evaluate(context) + " does not exist.", node.Element);
                  }

              target.MergeFrom(source, true);
              }
          }

      /// <summary>
      /// Without value text, the request stream is swapped for an OutputCapture while the children
      /// run, the captured bytes become the value through ByteCodec.i, and the saved stream is
      /// restored in finally even if a child throws. With value text, a new FormatTemplate
      /// evaluates it on each call. With neither, the value is an empty string.
      /// </summary>
      protected internal virtual string ResolveValue(RequestContext context) {
          string value = "";
          if (ValueText == null && Element != null) {
              DataStream saved = null;

              try {
                  OutputCapture capture =
                      new OutputCapture();

                  // capture the output of the child elements
                  saved = context.GetStoredStream();
                  context.SetRequestStream(capture);

                  ItemEnumerator children = Element.w().CreateReader();
              while (children.lA()) {
                  BaseTag tag;
                  tag = (BaseTag) ((ElementNode) children.lV()).eda;

                      if (tag != null) {
                      tag.WN(context);
                      }
                  }

                  value = ByteCodec.i(capture.b());
                  }
              finally {
                  context.SetRequestStream(saved);
                  }
              }
          else if (ValueText != null) {
              value = new FormatTemplate(ValueText, Element).Evaluate(context);
              }

          return value;
          }

      public virtual string GetName() {
          return keywordName;
          }

      public void WriteCode(CodeBuilder builder) {
          if (builder is DefaultCodeBuilder) {
              WriteJavaSet((DefaultCodeBuilder) builder, "MIRORELSetKeyWord");
              }
          else {
              builder.Unsupported(GetName());
              }
          }

      /// <summary>
      /// Mirrors ResolveValue. With no value text, the generated code swaps the template stream for
      /// a memory stream around the children's code, reads the result into streamVal and restores
      /// the old stream in a finally block. Otherwise a single className.Exec call is written with
      /// the value text.
      /// </summary>
      protected internal void WriteJavaSet(DefaultCodeBuilder builder, string className) {
          if (Element != null) {
              // put out line and row
              builder.WriteCommentRef(Element).NewLine();
              }

          if (ValueText == null && Element != null) {
              // record start
              string streamVariable = builder.CreateVariable("");

              // symbolic var representing the memory stream
              builder.Write("OutputStream " + streamVariable + " = null").EndStatement();

              // try block
              builder.Write("try {").NewLine().Indent();

              // create a memory stream
              builder.Write("ByteArrayOutputStream memStream = new ByteArrayOutputStream()").EndStatement();

              // stow away the default
              builder.Write(streamVariable + " = ");

              // from the request
              builder.WriteContext().Write(
                  ".getTemplateStream()").EndStatement();

              // and set the memory stream
              builder.WriteContext().Write(
                  ".setTemplateStream(memStream)").EndStatement();

              // write everything
              ItemEnumerator children;
              children =
                  Element.w().CreateReader();
              while (children.lA()) {

                  BaseTag tag =
                      (BaseTag) ((ElementNode) children.lV()).eda;

                  if (tag != null) {
                      tag.WU(builder);
                      }
                  }

              // convert to string
              SessionState streamValue =
                  new SessionState();
              streamValue.Text = "streamVal";

              builder.Write("String streamVal = Utilities.getString(memStream.toByteArray())").EndStatement();

              // The captured text is passed as a SessionState whose Text is the generated variable
              // name streamVal, and the MIRORELSetcKeyWord class is written here whatever
              // className was given.
              builder.Write("MIRORELSetcKeyWord").Write(".Exec(");
              builder.WriteConstructor("MIRORELSetcKeyWord", GetName(), itemTemplate, attrTemplate, streamValue, namespaceTemplate, copyFromTemplate).Write(", ")
                      .WriteContext().Write(")").EndStatement().Outdent();

              // finish-up the raw stream stuff (in 'finally')
              builder.Write("} finally {").NewLine()
                  .Indent().WriteContext().Write(".setTemplateStream(" + streamVariable + ")").EndStatement().Outdent();
              builder.Write("}").NewLine();
              }
          else if (ValueText != null) {
              builder.Write(className).Write(".Exec(");
              builder.WriteConstructor(className, GetName(), itemTemplate, attrTemplate, ValueText, namespaceTemplate, copyFromTemplate).Write(", ")
                      .WriteContext().Write(")").EndStatement();
              }
          }
      }
}
