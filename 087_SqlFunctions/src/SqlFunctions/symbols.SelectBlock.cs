/*
 * Implements the select/switch keyword. The constructor requires exactly one of a value or an attr
 * template, AddChild keeps the default block, and Run evaluates the selector and runs the case
 * children that match it, falling back to the default. EvaluateSelection computes the selector
 * string at run time, and WriteDefaultCode emits matching generated code with a matchStr variable
 * and an optional foundMatch flag.
 */
using System;

namespace SqlFunctions {
// KEYWORD

internal sealed partial class SelectBlock : BaseTag, ICondition2 { void BaseTag.WN(RequestContext context) { this.Run(context); } void BaseTag.WU(CodeBuilder builder) { this.WriteCode(builder); }

  internal static KeywordDescriptor SelectKeyword =
          new KeywordDescriptor("select", "mirorel:select", "api:select", "arc:select", "switch");

      // instance variables
      private string keywordName;
      private FormatTemplate valueTemplate;
      private FormatTemplate attrTemplate;
      private DefaultBlock defaultBlock;

      // book keeping variables
      private ElementNode element;

      public SelectBlock(ElementNode node) {
          element = node;
          keywordName = SelectKeyword.GetKeyFor(node);

          // handle the params
          ItemEnumerator attributes = element.ecv.k();
          while (attributes.lA()) {
              ConfigAttribute attribute = (ConfigAttribute) attributes.lV();

              // get parameters
              string name = attribute.f();
              string value = attribute.k();

              if (StringHelper.n(name, "value")) {
                  valueTemplate = new FormatTemplate(value, element);
                  }
              else if (StringHelper.n(name, "attr")) {
                  attrTemplate = new FormatTemplate(value, element);
                  }
              else {
                  throw new ScriptException(GetName(),
                                         "Unknown attribute " + name + ".", element);
                  }
              }

          // Exactly one of value and attr must be set; setting neither or both throws.
          if (valueTemplate == null && attrTemplate == null) {
              throw new ScriptException(GetName(),
                  "The parameter value OR attr must be specified for " + GetName() + ".", element);
              }
          else if (valueTemplate != null && attrTemplate != null) {
              throw new ScriptException(GetName(),
                  "Both value OR attr cannot be specified for " + GetName() + ".", element);
              }
          }

      public void Run(RequestContext context) {
          bool matched = false;

          context.SetStage(element.p);

          context.NotifyEnter((BaseTag) this);

          try {
          string value = EvaluateSelection(this, context);

          // A BreakException from a case or from the default ends the select quietly, skipping the
          // remaining cases and the default.
          try {
              // Every matching case runs, in document order, not just the first. A null value
              // skips all cases, so the default block, if any, runs.
              if (value != null) {
                  ItemEnumerator children = element.w().CreateReader();
                  while (children.lA()) {
                      ElementNode child =
                                  (ElementNode) children.lV();
                      if (child.eda is CaseKeyword) {
                          CaseKeyword caseKeyword = (CaseKeyword) child.eda;
                          if (caseKeyword.Matches(value, context)) {
                              // a case is found
                              try {
                                  caseKeyword.Run(context);
                                  }
                              catch (StopException) {
                                  // OK
                                  }
                              finally
                              {
                                 // Set in finally, so a case ended by StopException still counts
                                 // as matched and keeps the default from running.
                                 matched = true;
                              }
                              }
                          }
                      }
                  }

              if (!matched && defaultBlock != null) {
                  // no case matched
                  defaultBlock.WN(context);
                  }
              }
          catch (BreakException) {
              // OK
              }
          }
          catch (ProviderException ex) {
          context.NotifyError((BaseTag) this, ex);
          throw;
          }
          finally {
          context.NotifyExit((BaseTag) this);
          }
          }

      /// <summary>
      /// With a value template, its evaluation is the result. With attr, a dotted name reads from a
      /// named item: for "user.id" dot is 4, so StringHelper.e receives (attr, 0, 4) to pick the
      /// item and StringHelper.Y receives (attr, 5) for the attribute. An undotted name reads from
      /// the current input, and the dot of -1 gives Y a start index of 0.
      /// </summary>
      public static string EvaluateSelection(SelectBlock select, RequestContext context) {
          //
          // return the dest value
          //
          string value = null;
          if (select.valueTemplate != null) {
              value = select.valueTemplate.Evaluate(context);
              }
          else {
              string attr = select.attrTemplate.Evaluate(context);
              int dot = attr.IndexOf('.');
              if (dot != -1) {
                  value = context.GetOrCreateItem
                      (StringHelper.e(attr, 0, dot))
                      .GetValue(StringHelper.Y(attr, dot + 1));
                  }
              else {
                  value = context.GetCurrentInput().GetValue
                      (StringHelper.Y(attr, dot + 1));
                  }
              }

          return value;
          }

      /// <summary>
      /// Only DefaultBlock children are kept, and the last one wins if several appear; case
      /// children are found by walking element.w() at run time and at write time.
      /// </summary>
      public void AddChild(ElementNode node) {
          // intercept the 'default' templates
          if (node.eda is DefaultBlock) {
              element.i(node);
              defaultBlock = (DefaultBlock) node.eda;
              }
          }

      public string GetName() {
          return keywordName;
          }

      public void WriteCode(CodeBuilder builder) {
          if (builder is DefaultCodeBuilder) {
              WriteDefaultCode((DefaultCodeBuilder) builder);
              }
          else {
              builder.Unsupported
                  (GetName());
              }
          }

      /// <summary>
      /// foundMatch is created only when a default block exists; otherwise null is passed to each
      /// case. The default test is placed outside the matchStr null check, just as Run falls back
      /// to the default when the selector is null.
      /// </summary>
      private void WriteDefaultCode(DefaultCodeBuilder builder) {
          if (element != null) {
              // print out a location comment
              builder.WriteCommentRef(element).NewLine();
              }

          // write to local var 'foundMatch'
          string foundMatch = null;

          if (defaultBlock != null) {
              foundMatch = builder.CreateVariable("foundMatch");
              builder
                  .WriteFormat("boolean {0} = false", foundMatch).EndStatement();
              }

          //
          // declare the matchStr
          //
          string matchStr = builder.CreateVariable("matchStr");
          builder.Write("String ").Write(matchStr).Write(" = MIRORELSelectKeyWord.Exec(");
          builder.WriteConstructor("MIRORELSelectKeyWord", GetName(), valueTemplate, attrTemplate)
                  .Write(", ").WriteContext().Write(")").EndStatement();

          //
          // begin the checking
          //
          builder.WriteFormat("if ({0} != null) ", matchStr).Write("{").NewLine().Indent();

          ItemEnumerator children =
                   element.w().CreateReader();
          while (children.lA()) {

              ElementNode child =
                      (ElementNode) children.lV();

              if (child.eda is CaseKeyword) {
                  ((CaseKeyword) child.eda).EmitMatch(builder, matchStr, foundMatch);
                  }
              }

          builder.Outdent().Write("}").NewLine();
          if (defaultBlock != null) {
              builder.WriteFormat("if (!{0}) ", foundMatch).Write("{").NewLine().Indent();
              defaultBlock.WU(builder);
              builder.Outdent().Write("}").NewLine();
              }
          }
      }
}
