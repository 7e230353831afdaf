/*
 * Implements the match keyword. It evaluates value and pattern expressions, compares them exactly,
 * as a glob or as a regular expression, and runs its children on a match or its attached else
 * keyword otherwise. The constructor turns the type attribute into matchType 0, 1 or 2; IsMatch
 * switches on these cases, and EmitMatch writes the number into generated code. The else keyword
 * is used by Accept and Emit only if AttachFallback supplied it first.
 */
namespace OAuthClient {
    using MelmeTro;
    using System;
    using System.Text.RegularExpressions;

    sealed partial class MatchKeyword : KeywordBase, IExecutable {
        private string name;
        private int matchType;
        private ValueExpression patternExpression;
        private ValueExpression valueExpression;
        private ElementNode node;
        private KeywordBase fallback;
        private Regex pattern;

        public MatchKeyword(ElementNode ctx) {
            node = ctx;
            name = definition.ResolveKeyword(ctx);
            fallback = null;
            string type_0 = "exact";
            AttributeEnumerator attributes = node.jpm.j();
            while (attributes.nwb()) {
                ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
                string key = attribute.GetLocalName();
                string value = attribute.GetValue();
                // Attribute names are compared with StringHelper.i, but the type value below uses
                // Equals, which is case sensitive, so type="Regex" is rejected.
                if (StringHelper.i(key, "pattern")) {
                    patternExpression = new ValueExpression(value, node);
                }
                else if (StringHelper.i(key, "type")) {
                    type_0 = value;
                }
                else if (StringHelper.i(key, "value")) {
                    valueExpression = new ValueExpression(value, node);
                }
                else {
                    throw new ScriptException(GetKeywordName(), "Unknown attribute " + key + ".", node);
                }
            }
            if (valueExpression == null || patternExpression == null) {
                throw new ScriptException(GetKeywordName(), "The attribute 'value' & 'pattern' must be specified for a " + GetKeywordName() + ".", node);
            }
            // Without a type attribute, the match is exact.
            if (type_0.Equals("exact")) {
                matchType = 0;
            }
            else if (type_0.Equals("glob")) {
                matchType = 1;
            }
            else if (type_0.Equals("regex")) {
                matchType = 2;
            }
            else {
                throw new ScriptException(GetKeywordName(), "The attribute 'type' can only be 'exact', 'glob' or 'regex'.", node);
            }
        }

        public void Accept(ExecutionContext2 ctx) {
            ctx.Ev(node.A);
            ctx.Y(this);
            try {
                if (IsMatch(this, ctx)) {
                    // Children whose Q is null are skipped, both at run time and in EmitMatch.
                    AttributeEnumerator children = node.E().j();
                    while (children.nwb()) {
                        KeywordBase k = (KeywordBase)((ElementNode)children.nwm()).Q;
                        if (k != null) {
                            k.nyp(ctx);
                        }
                    }
                }
                else if (fallback != null) {
                    // Children and fallback are exclusive: the fallback runs only when IsMatch
                    // returns false.
                    fallback.nyp(ctx);
                }
            }
            catch (MIRORELException error) {
                ctx.c(this, error);
                throw;
            }
            finally {
                ctx.W(this);
            }
        }

        public static bool IsMatch(MatchKeyword x, ExecutionContext2 ctx) {
            bool matched = false;
            string value = x.valueExpression.B(ctx);
            string patternText = x.patternExpression.B(ctx);
            switch (x.matchType) {
                case 0:
                    // Exact comparison calls Equals on the pattern text, so a null value is a
                    // non-match, while a null pattern throws.
                    if (patternText.Equals(value)) {
                        matched = true;
                    }
                    break;
                case 1:
                    if (GlobMatcher.IsMatch(value, patternText)) {
                        matched = true;
                    }
                    break;
                case 2:
                    // The compiled Regex is stored on the keyword and rebuilt only on the first
                    // regex test or when patternExpression.t() is true; otherwise the earlier
                    // pattern is reused even if the expression now evaluates to different text.
                    if (x.pattern == null || x.patternExpression.t()) {
                        x.pattern = new Regex(patternText);
                    }
                    // Match searches anywhere in the value, so pattern ab matches xaby; the
                    // anchors ^ and $ are needed for a whole-value match.
                    if (x.pattern.Match(value).Success) {
                        matched = true;
                    }
                    break;
            }
            return matched;
        }

        public void AttachFallback(ElementNode step) {
            // Any step other than an ElseKeyword is ignored; an accepted one is passed to node.j
            // and replaces any earlier fallback.
            if (step.Q is ElseKeyword) {
                node.j(step);
                fallback = (ElseKeyword)step.Q;
            }
        }

        public string GetKeywordName() {
            return name;
        }

        public void Emit(CodeBuilderBase writer) {
            if (writer is DefaultCodeBuilder) {
                EmitMatch((DefaultCodeBuilder)writer);
                return;
            }
            writer.ThrowNotSupported(GetKeywordName());
        }

        /// <summary>
        /// Generates "if (MIRORELMatchKeyWord.Exec(new ..., context)) { children } else { fallback }".
        /// The else part appears only when a fallback is attached.
        /// </summary>
        void EmitMatch(DefaultCodeBuilder writer) {
            if (node != null) {
                writer.WriteSourceComment(node).WriteIndent();
            }
            // Generated code evaluates the match through MIRORELMatchKeyWord.Exec instead of
            // IsMatch, passing matchType as its number.
            writer.Write("if (MIRORELMatchKeyWord.Exec(");
            writer.WriteConstructorCall("MIRORELMatchKeyWord", GetKeywordName(), patternExpression, matchType, valueExpression).Write(", ");
            writer.WriteCurrentContext().Write(")) {").WriteIndent().Indent();
            AttributeEnumerator children = node.E().j();
            while (children.nwb()) {
                KeywordBase k = (KeywordBase)((ElementNode)children.nwm()).Q;
                if (k != null) {
                    k.nyI(writer);
                }
            }
            if (fallback != null) {
                writer.Outdent().Write("} else {").WriteIndent().Indent();
                fallback.nyI(writer);
            }
            writer.Outdent().Write("}").WriteIndent();
        }

        internal static KeywordInfo definition = new KeywordInfo("match", "mirorel:match", "api:match", "arc:match");
    }
}
