/*
 * Compiles a set element whose body holds one assignment per line, name = value, and whose only
 * allowed attributes are item and ns. Both running and code emission parse the body again into
 * SetElement2 assignments. Each assignment carries this element's handler name, item and
 * namespace, and then runs or emits itself in order.
 */
namespace DataAccess {
  internal sealed class SetElement : IQueryHandler {
    internal static ElementDefinition SetDefinition = new ElementDefinition("setm", "mirorel:setm", "api:setm", "arc:setm", new string[]{});
    private string name;
    private string itemName;
    private string namespaceName;
    private string code;
    private ParseNode node;
    public SetElement(ParseNode parseNode) {
      node = parseNode;
      name = SetDefinition.Y(parseNode);
      string item = null;
      string setCode = node.D();
      string ns = null;
      DictionaryEnumerator attributes = node.X.C();
      // Attribute names are compared case-sensitively, and any name other than item or ns fails at
      // parse time.
      while (attributes.XtN()) {
        AttributeEntry attribute = (AttributeEntry) attributes.XtX();
        string attrName = attribute.Y();
        string attrValue = attribute.q();
        if (attrName.Equals("item")) {
          item = attrValue;
        }
        else if (attrName.Equals("ns")) {
          ns = attrValue;
        }
        else {
          throw new FormatterError(GetHandlerName(), "Unknown attribute \"" + attrName + "\".", node);
        }
      }
      Initialize(item, setCode, ns);
    }
    private void Initialize(string item, string setCode, string ns) {
      itemName = item;
      code = setCode;
      namespaceName = ns;
    }
    public void HandleQuery(ExecutionContext context) {
      // context.p is called before the work and context.C in the finally block, so C follows p
      // even when the set code throws; a ProviderException goes to context.D and is rethrown.
      context.xj(node.L);
      context.p(this);
      try {
        ExecuteSetCode(this, context);
      }
      catch (ProviderException ex) {
        context.D(this, ex);
        throw;
      }
      finally {
        context.C(this);
      }
    }
    public static void ExecuteSetCode(SetElement element, ExecutionContext context) {
      ObjectList assignments = ParseSetCode(element);
      // Assignments run in order with no rollback, so any before a failing one stay applied; their
      // ProviderException is rethrown as a FormatterError quoting the whole set code.
      try {
        for (int i = 0; i < assignments.f(); i++) {
          SetElement2.Assign((SetElement2) assignments.f(i), context);
        }
      }
      catch (ProviderException ex) {
        throw new FormatterError(element.GetHandlerName(), "Failed to execute set code: \"" + element.code + "\". Error: " + StringUtil.sw(ex), element.node);
      }
    }
    private static ObjectList ParseSetCode(SetElement element) {
      ObjectList assignments = new ObjectList();
      string separator = "\n";
      // Example: the four lines a = 1, b = '''x, y''' and c = "q" set a to 1, b to x and y joined
      // by a newline, and c to q; blank and whitespace-only lines are skipped.
      string[] lines = StringUtil.Yd(element.code, separator);
      if (lines != null) {
        for (int i = 0; i < lines.Length; i++) {
          string line = lines[i];
          if (!StringUtil.IsNullOrEmpty(line) && line.Trim().Length > 0) {
            int equalsIndex = line.IndexOf('=');
            // A line with no '=' or with '=' as its first character has no name and is rejected.
            if (equalsIndex <= 0) {
              throw new FormatterError(element.GetHandlerName(), "Invalid set code: \"" + line + "\".", element.node);
            }
            string attrName = StringSlicer.T(line, 0, equalsIndex).Trim();
            string value = StringSlicer.T(line, equalsIndex + 1).Trim();
            if (value.StartsWith("'''")) {
              value = StringSlicer.T(value, 3);
              // A triple-quoted value takes following lines, untrimmed, until one ends with ''';
              // if none does, the value runs to the last line and nothing is stripped.
              while (!value.EndsWith("'''") && i < lines.Length - 1) {
                value = value + separator + lines[++i];
              }
              if (value.EndsWith("'''")) {
                value = StringSlicer.T(value, 0, value.Length - 3);
              }
            }
            else if (value.StartsWith("\"")) {
              // One leading double quote is dropped even without a closing one, and no escapes are
              // processed.
              value = StringSlicer.T(value, 1);
              if (value.EndsWith("\"")) {
                value = StringSlicer.T(value, 0, value.Length - 1);
              }
            }
            assignments.Add(new SetElement2(element.GetHandlerName(), element.itemName, attrName, value, element.namespaceName, (string) null));
          }
        }
      }
      return assignments;
    }
    public string GetHandlerName() {
      return name;
    }
    public void HandleCommand(CodeEmitter emitter) {
      // The code is parsed again on every call, so a malformed line fails here as well as at run
      // time.
      emitter.g(node).b();
      ObjectList assignments = ParseSetCode(this);
      for (int i = 0; i < assignments.f(); i++) {
        ((SetElement2) assignments.f(i)).HandleCommand(emitter);
      }
    }
  }
}
