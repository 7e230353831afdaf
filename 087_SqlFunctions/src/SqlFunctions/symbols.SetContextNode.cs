/*
 * A setc variant of SetNode that does not evaluate its value: the value attribute is used as
 * literal text, and with no value attribute the text comes from Element.hT() instead of from
 * running child tags; with neither, the value is empty.
 */
namespace SqlFunctions {
// KEYWORD

internal sealed class SetContextNode : SetNode {

  internal static KeywordDescriptor SetcKeyword =
          new KeywordDescriptor("setc", "mirorel:setc", "api:setc", "arc:setc");

  // instance variables
  private string keywordName;

      public SetContextNode(ElementNode node) : base(node) {
          keywordName = SetcKeyword.GetKeyFor(node);
          }

      public override string GetName() {
          return keywordName;
          }

      protected internal override string ResolveValue(RequestContext context) {
          string value = "";
          if (ValueText == null && base.Element != null) {
              value = base.Element.hT();
              }
          else if (ValueText != null) {
              value = ValueText;
              }

          return value;
          }
      }
}
