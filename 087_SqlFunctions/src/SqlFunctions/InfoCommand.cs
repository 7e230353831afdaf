/*
 * Builds an Info element's fixed markup output once, when the command is constructed. The
 * element's attributes are sorted into known fields, or into "other:" entries, or rejected with a
 * ScriptException. They are then written as one opening tag, the element's body text when it has
 * any, and a closing tag, all held in a CommandResult that GetOutput returns. A visit only sets
 * the context stage and fires enter and exit notifications. Compiling emits comments on a
 * DefaultCodeBuilder and reports Unsupported to any other builder.
 */
using System;

namespace SqlFunctions {
/// <summary>
/// The explicit BaseTag members only forward to AcceptVisitor and ExecuteWith, so callers through
/// the interface and direct callers get the same behaviour.
/// </summary>
internal sealed class InfoCommand:BaseTag { void BaseTag.WN(RequestContext context) { this.AcceptVisitor(context); } void BaseTag.WU(CodeBuilder builder) { this.ExecuteWith(builder); }
/**
 * Stores full keyword like "Info"
 */

private string fullKeyword;
/// <summary>
/// Assigned at the end of the constructor, so GetOutput returns null only if construction failed
/// partway.
/// </summary>
private CommandResult info = null;
private ElementNode element;

public InfoCommand(ElementNode keyword) {
  this.element = keyword;
  // Used as the tag name in the generated markup, in the CommandResult and in error messages.
  fullKeyword = Descriptor.GetKeyFor(keyword);

  string description = "";
  string keywords = "";
  string title = "";
  string treatas = "list";
  string url = "";
  string properties = "";
  // -1 marks "attribute absent", which keeps validate out of the output; otherwise 1 or 0.
  int validate = -1;
  string compileoptions="";
  string connection="";
  string restrictuser="";
string restrictrole="";
  TypedHashtable<string, string> otherAttribs =
    new TypedHashtable<string, string>();
  KeywordFactory.CreateKeyword(this.element.a());
  // search attributes to populate variables
  ItemEnumerator attribParser = this.element.ecv.k();
  while (attribParser.lA()) {
    ConfigAttribute thisAttrib = (ConfigAttribute)attribParser.lV();
    string key = thisAttrib.f();
    string val = thisAttrib.k();
    // desc, title and url match by case-sensitive prefix, so "description" and "descr" both fill
    // description. The later keys are lower-cased first; prop also matches by prefix.
    if (key.StartsWith("desc")) {
      description = val;
    } else if (key.StartsWith("title")) {
      title = val;
    } else if (key.StartsWith("url")) {
      url = val;
    } else if (key.ToLower().Equals("treatas")) {
      treatas = val;
    } else if (key.ToLower().Equals("keywords")) {
      keywords = val;
    } else if (key.ToLower().StartsWith("prop")) {
      properties = val;
    } else if (key.ToLower().Equals("validate")) {
      // Only the text "true", in any case, gives 1: "TRUE" gives 1, "yes" or "1" gives 0.
      validate =(val.ToLower().Equals("true")) ?1:0;
    } else if (key.ToLower().Equals("compileoptions")) {
      compileoptions = val;
    } else if (key.ToLower().Equals("connection")) {
      connection = val;
    } else if (key.ToLower().Equals("restrictuser")) {
      restrictuser = val;
    } else if (key.ToLower().Equals("restrictrole")) {
      restrictrole = val;
    } else if (thisAttrib.Q().Equals("other")) {
      otherAttribs.Put("other:" + key, val);
    } else {
      throw new ScriptException(GetName(),"Attribute " + key + " is not recognized by " +
                           "Info keyword.",this.element);
    }
  }

  // Every known attribute is always written, empty ones as "", for example description=""
  // keywords="" and so on, so consumers see a fixed attribute set.
  TextBuilder sbInfo = new TextBuilder();
  sbInfo.oS("<").oS(GetName()).
	 oS(" description=\"").oS(description);
  sbInfo.oS("\" keywords=\"").oS(keywords);
  sbInfo.oS("\" title=\"").oS(title);
  sbInfo.oS("\" treatas=\"").oS(treatas);
  sbInfo.oS("\" url=\"").oS(url);
  sbInfo.oS("\" properties=\"").oS(properties);
  sbInfo.oS("\" compileoptions=\"").oS(compileoptions);
  sbInfo.oS("\" connection=\"").oS(connection);
  sbInfo.oS("\" restrictuser=\"").oS(restrictuser);
  sbInfo.oS("\" restrictrole=\"").oS(restrictrole);
  ItemEnumerator otherKeys = otherAttribs.GetKeyReader();
  while (otherKeys.lA()) {
      string thisKey = (string)otherKeys.lV();
      sbInfo.oS("\" ").
              oS(thisKey).
              oS("=\"").
              oS(otherAttribs.Get(thisKey));
  }
  // Closes the last attribute's quote and adds a space, so the optional validate attribute and the
  // final ">" follow cleanly.
  sbInfo.oS("\" ");
  if (validate != -1) {
    sbInfo.oS("validate=\"").oS(validate == 1 ? "true" : "false").oS("\" ");
  }
  sbInfo.oS(">");
  info = new CommandResult(GetName(), MirorelUtils.GetResolvedFileName(this.element.edb.A));
  // The middle entry is the element's S text only when S is non-null and S.P() is above zero;
  // otherwise a null entry sits between the opening and closing tags.
  info.u(new string[]{
          sbInfo.ToString(),
          this.element.S != null && this.element.S.P()>0?this.element.S.ToString():null,          
          "</",GetName(), ">"
  });
}

public void AcceptVisitor(RequestContext session) {
  session.SetStage(this.element.p);

  session.NotifyEnter(this);
  session.NotifyExit(this);
}

public CommandResult GetOutput() {
  return info;
}


/**
 * Returns full keyword like "Info"
 */
public string GetName() {
  return fullKeyword;
}

public void ExecuteWith(CodeBuilder target) {
  // Only a DefaultCodeBuilder gets output, two comment lines; every other builder is told this
  // keyword is unsupported.
  if (target is DefaultCodeBuilder) {
    WriteNoOp((DefaultCodeBuilder)target);
    return;
  }
  target.Unsupported(GetName());
}

private void WriteNoOp(DefaultCodeBuilder stmtCompiler) {
  if(this.element!=null) {
    stmtCompiler.WriteCommentRef(this.element).NewLine();
  }
  stmtCompiler.WriteComment("There is nothing to be done when Info Executes").NewLine();
}

internal static KeywordDescriptor Descriptor = new KeywordDescriptor("info","mirorel:info","api:info","arc:info");
}
}
