/*
 * Compiles a validate element that requires a setting to be present, taking item or attr or both,
 * plus an optional code and message, all FormatStrings. Running resolves the target item and
 * attribute name, and throws a FormatterError when the item is missing or the attribute check
 * fails. Emission writes a MIRORELValidateKeyWord.Exec call for a CodeEmitter2.
 */
using System;

namespace DataAccess {
  internal sealed class ValidateElement : IQueryHandler {
    internal static ElementDefinition ValidateDefinition = new ElementDefinition("validate", "mirorel:validate", "api:validate", "arc:validate", new string[]{"assert"});
    private string name;
    protected internal FormatString itemValue;
    protected internal FormatString attrValue;
    protected internal FormatString codeValue;
    protected internal FormatString messageValue;
    protected internal ParseNode source;
    public ValidateElement(ParseNode parseNode) {
      source = parseNode;
      name = ValidateDefinition.Y(parseNode);
      DictionaryEnumerator attributes = source.X.C();
      while (attributes.XtN()) {
        AttributeEntry attribute = (AttributeEntry) attributes.XtX();
        string attrName = attribute.Y();
        string value = attribute.q();
        // Names are lowercased first, so matching here ignores case. attr and attribute both match
        // by prefix, as do names starting with desc or mes for the message.
        attrName = attrName.ToLower();
        if (attrName.Equals("item")) {
          itemValue = new FormatString(value, source);
        }
        else if (attrName.StartsWith("attr")) {
          attrValue = new FormatString(value, source);
        }
        else if (attrName.Equals("code")) {
          codeValue = new FormatString(value, source);
        }
        else if (attrName.StartsWith("desc") || attrName.StartsWith("mes")) {
          messageValue = new FormatString(value, source);
        }
        else {
          throw new FormatterError(GetHandlerName(), "Unknown attribute " + attrName + ".", source);
        }
      }
      // At least one of item or attr is required at parse time.
      if (attrValue == null && itemValue == null) {
        throw new FormatterError(GetHandlerName(), "Attribute 'item' or 'attr' must be specified for " + GetHandlerName() + ".", source);
      }
    }
    public void HandleQuery(ExecutionContext context) {
      context.xj(source.L);
      context.p(this);
      try {
        ValidateSettings(this, context);
      }
      catch (ProviderException ex) {
        context.D(this, ex);
        throw;
      }
      finally {
        context.C(this);
      }
    }
    public static void ValidateSettings(ValidateElement element, ExecutionContext context) {
      bool valid = true;
      string attrName = "";
      string itemName = "";
      DataItem item = null;
      if (element.itemValue != null) {
        itemName = element.itemValue.Render(context);
        item = context.xT(itemName);
      }
      if (element.attrValue != null) {
        attrName = element.attrValue.Render(context);
        // Example: item config with attr db.host checks host on item db; attr host alone checks
        // host on context.l(); item config with attr host checks host on config; item config alone
        // leaves attrName empty.
        int dotIndex = attrName.IndexOf('.');
        if (dotIndex >= 0) {
          itemName = StringSlicer.T(attrName, 0, dotIndex);
          item = context.xT(itemName);
          attrName = StringSlicer.T(attrName, dotIndex + 1);
        }
        else if (element.itemValue == null) {
          item = context.l();
        }
      }
      // A null item always fails, before any attribute check.
      if (valid && item == null) {
        valid = false;
      }
      // When AttributeKeys.o(attrName) is false, item.g(attrName) must be above 0, and
      // item.U(attrName) must not satisfy AttributeKeys.o.
      if (valid && !AttributeKeys.o(attrName)) {
        if (valid && item.g(attrName) <= 0) {
          valid = false;
        }
        if (valid) {
          valid = !AttributeKeys.o(item.U(attrName));
        }
      }
      if (!valid) {
        // The code defaults to the handler name. The default message names the attribute, or the
        // item when AttributeKeys.o(attrName) holds, so attr host gives "The host setting is
        // required."; a message attribute replaces the whole text.
        string errorCode = element.GetHandlerName();
        if (element.codeValue != null) {
          errorCode = element.codeValue.Render(context);
        }
        string message = "The ";
        if (AttributeKeys.o(attrName)) {
          message = message + itemName;
        }
        else {
          message = message + attrName;
        }
        message = message + " setting is required.";
        if (element.messageValue != null) {
          message = element.messageValue.Render(context);
        }
        throw new FormatterError(errorCode, message, element.source);
      }
    }
    public string GetHandlerName() {
      return name;
    }
    public void HandleCommand(CodeEmitter emitter) {
      if (emitter is CodeEmitter2) {
        WriteValidate((CodeEmitter2) emitter);
      }
      else {
        emitter.p(GetHandlerName());
      }
    }
    private void WriteValidate(CodeEmitter2 writer) {
      if (source != null) {
        writer.g(source).b();
      }
      writer.E("MIRORELValidateKeyWord.Exec(");
      // Null formats are passed through as given, in the order handler name, item, attr, code,
      // message.
      writer.a("MIRORELValidateKeyWord", new object[]{GetHandlerName(), itemValue, attrValue, codeValue, messageValue}).E(", ");
      writer.h().E(")").E();
    }
  }
}
