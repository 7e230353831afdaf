/*
 * Compiles a throw element with a required code and an optional message and details, all
 * FormatStrings. Running renders them in the current context, passes the rendered details to
 * error.l, and throws a FormatterError built from code, message and node. Emission writes a
 * MIRORELThrowKeyWord.Exec call when the emitter is a CodeEmitter2, and otherwise passes the
 * handler name to emitter.p.
 */
namespace DataAccess {
  internal sealed class ThrowElement : IQueryHandler {
    internal static ElementDefinition ThrowDefinition = new ElementDefinition("throw", "mirorel:throw", "api:throw", "arc:throw", new string[]{});
    private string name;
    private FormatString codeFormat;
    private FormatString detailsFormat;
    private FormatString messageFormat;
    private ParseNode node;
    public ThrowElement(ParseNode parseNode) {
      node = parseNode;
      name = ThrowDefinition.Y(parseNode);
      DictionaryEnumerator attributes = node.X.C();
      while (attributes.XtN()) {
        AttributeEntry attribute = (AttributeEntry) attributes.XtX();
        string attrName = attribute.Y();
        string attrValue = attribute.q();
        // code must match exactly, while the others match by prefix, so message, mes and
        // description all set the message; a repeated attribute keeps its last value.
        if (attrName.Equals("code")) {
          codeFormat = new FormatString(attrValue, node);
        }
        else if (attrName.StartsWith("desc") || attrName.StartsWith("mes")) {
          messageFormat = new FormatString(attrValue, node);
        }
        else if (attrName.StartsWith("details")) {
          detailsFormat = new FormatString(attrValue, node);
        }
        else {
          throw new FormatterError(GetHandlerName(), "Unknown attribute " + attrName + ".", node);
        }
      }
      // A missing code fails when the element is parsed, not when it runs.
      if (codeFormat == null) {
        throw new FormatterError(GetHandlerName(), "Attribute code must be specified.", node);
      }
      if (messageFormat == null) {
        // Empty defaults let ThrowError render message and details without null checks.
        messageFormat = new FormatString("", node);
      }
      if (detailsFormat == null) {
        detailsFormat = new FormatString("", node);
      }
    }
    public void HandleQuery(ExecutionContext context) {
      context.xj(node.L);
      context.p(this);
      try {
        ThrowError(this, context);
      }
      catch (ProviderException ex) {
        context.D(this, ex);
        throw;
      }
      finally {
        context.C(this);
      }
    }
    public static void ThrowError(ThrowElement element, ExecutionContext context) {
      FormatterError error = new FormatterError(element.codeFormat.Render(context), element.messageFormat.Render(context), element.node);
      error.l(element.detailsFormat.Render(context));
      throw error;
    }
    public string GetHandlerName() {
      return name;
    }
    public void HandleCommand(CodeEmitter emitter) {
      if (emitter is CodeEmitter2) {
        WriteThrow((CodeEmitter2) emitter);
      }
      else {
        emitter.p(GetHandlerName());
      }
    }
    private void WriteThrow(CodeEmitter2 writer) {
      if (node != null) {
        writer.g(node).b();
      }
      writer.E("MIRORELThrowKeyWord.Exec(");
      // The four objects go to writer.a in the order handler name, code, message, details.
      writer.a("MIRORELThrowKeyWord", new object[]{GetHandlerName(), codeFormat, messageFormat, detailsFormat}).E(", ");
      writer.h().E(")").E();
    }
  }
}
