/*
 * Compiles an unset element with optional item, attr and ns FormatStrings matched through
 * StringSlicer.o, none of them required. Running takes the target item from item via context.xT,
 * or else from context.C(), and an attr of the form item.attribute picks the item instead. It
 * applies ns through item.jB, then removes the named attribute with item.XtL. With no attr but an
 * item, the item name goes to context.l unless it starts with "_". Emission writes a
 * MIRORELUnsetKeyWord.Exec call for a CodeEmitter2.
 */
namespace DataAccess {
  internal sealed class UnsetElement : IQueryHandler {
    internal static ElementDefinition UnsetDefinition = new ElementDefinition("unset", "mirorel:unset", "api:unset", "arc:unset", new string[]{});
    private string name;
    private FormatString itemFormat;
    private FormatString attrFormat;
    private FormatString namespaceFormat;
    private ParseNode node;
    public UnsetElement(ParseNode parseNode) {
      node = parseNode;
      name = UnsetDefinition.Y(parseNode);
      DictionaryEnumerator attributes = node.X.C();
      while (attributes.XtN()) {
        AttributeEntry attribute = (AttributeEntry) attributes.XtX();
        string attrName = attribute.Y();
        string attrValue = attribute.q();
        if (StringSlicer.o(attrName, "item")) {
          itemFormat = new FormatString(attrValue, node);
        }
        else if (StringSlicer.o(attrName, "attr")) {
          attrFormat = new FormatString(attrValue, node);
        }
        else if (StringSlicer.o(attrName, "ns")) {
          namespaceFormat = new FormatString(attrValue, node);
        }
        else {
          throw new FormatterError(GetHandlerName(), "Unknown attribute \"" + attrName + "\".", node);
        }
      }
    }
    public void HandleQuery(ExecutionContext context) {
      context.xj(node.L);
      context.p(this);
      try {
        ExecuteUnset(this, context);
      }
      catch (ProviderException ex) {
        context.D(this, ex);
        throw;
      }
      finally {
        context.C(this);
      }
    }
    public static void ExecuteUnset(UnsetElement element, ExecutionContext context) {
      DataItem item = null;
      string attrName = null;
      if (element.itemFormat != null) {
        item = context.xT(element.itemFormat.Render(context));
      }
      else {
        item = context.C();
      }
      if (element.attrFormat != null) {
        attrName = element.attrFormat.Render(context);
        int dotIndex = 0;
        // Only the first dot splits, replacing any item given: attr order.total targets attribute
        // total of item order, and a.b.c targets attribute b.c of item a.
        if ((dotIndex = attrName.IndexOf('.')) != -1) {
          item = context.xT(StringSlicer.T(attrName, 0, dotIndex));
          attrName = StringSlicer.T(attrName, dotIndex + 1);
        }
      }
      if (element.namespaceFormat != null) {
        NamespaceSpec spec = new NamespaceSpec(element.namespaceFormat.Render(context));
        if (spec != null) {
          item.jB(spec.F, spec.k);
        }
        else {
          throw new FormatterError(element.GetHandlerName(), "Invalid namespace declaration: " + element.namespaceFormat.Render(context), element.node);
        }
      }
      // When no item resolves, nothing is removed and no error is raised; with neither item nor
      // attr given, nothing is removed either.
      if (item != null) {
        if (attrName != null) {
          item.XtL(attrName);
        }
        else if (element.itemFormat != null) {
          // itemFormat is rendered separately for the check, the message and the call.
          if (element.itemFormat.Render(context).StartsWith("_")) {
            throw new FormatterError(element.GetHandlerName(), "You cannot delete an item whose name start with _ :" + element.itemFormat.Render(context), element.node);
          }
          context.l(element.itemFormat.Render(context));
        }
      }
    }
    public string GetHandlerName() {
      return name;
    }
    public void HandleCommand(CodeEmitter emitter) {
      if (emitter is CodeEmitter2) {
        WriteUnset((CodeEmitter2) emitter);
      }
      else {
        emitter.p(GetHandlerName());
      }
    }
    private void WriteUnset(CodeEmitter2 writer) {
      if (node != null) {
        writer.g(node).b();
      }
      writer.E("MIRORELUnsetKeyWord.Exec(");
      // Null formats are passed as they are when item, attr or ns was not given.
      writer.a("MIRORELUnsetKeyWord", new object[]{GetHandlerName(), itemFormat, attrFormat, namespaceFormat}).E(", ");
      writer.h().E(")").E();
    }
  }
}
