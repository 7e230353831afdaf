/*
 * Implements the last keyword, a block accepted only when the keyword of node.H() is a CallKeyword
 * or EnumElementType, and only when it carries no attributes. Accept runs its child keywords in
 * enumeration order, and Emit writes a comment followed by each child's generated code. Any
 * builder other than DefaultCodeBuilder gets ThrowNotSupported.
 */
namespace OAuthClient {
    using MelmeTro;

    sealed partial class ExecLastKeyword : KeywordBase {
        private string name;
        private ElementNode node;

        public ExecLastKeyword(ElementNode ctx) {
            node = ctx;
            name = definition.ResolveKeyword(ctx);
            // The keyword of node.H() is built here so the type check below has something to test;
            // if it already exists, Create returns null and leaves it unchanged.
            ContextRegistry.Create(node.H());
            if (!(node.H().Q is CallKeyword) && !(node.H().Q is EnumElementType)) {
                throw new ScriptException(GetKeywordName(), GetKeywordName() + " can only be within " +
                        KeywordInfo.Qualify(GetKeywordName(), "call") + " or " + KeywordInfo.Qualify(GetKeywordName(), "enum") + ".", node);
            }
            // A null jpm counts as having no attributes.
            if (ctx.jpm != null && ctx.jpm.D() != 0) {
                  throw new ScriptException(GetKeywordName(), GetKeywordName() + " should not have any attributes.", node);
            }
        }

        /// <summary>
        /// Ev and Y run before the children and W runs in finally, so every entry is paired with an
        /// exit even on failure. An MIRORELException is reported through c and then rethrown unchanged.
        /// </summary>
        public void Accept(ExecutionContext2 ctx) {
            ctx.Ev(node.A);
            ctx.Y(this);
            try {
                AttributeEnumerator it = node.E().j();
                while (it.nwb()) {
                    // Children whose Q is null are skipped, both here and in EmitBlock.
                    KeywordBase k = (KeywordBase)((ElementNode)it.nwm()).Q;
                    if (k != null) {
                        k.nyp(ctx);
                    }
                }
            }
            catch (MIRORELException e) {
                ctx.c(this, e);
                throw;
            }
            finally {
                ctx.W(this);
            }
        }

        public string GetKeywordName() {
            return name;
        }

        public void Emit(CodeBuilderBase writer) {
            if (writer is DefaultCodeBuilder) {
                EmitBlock((DefaultCodeBuilder)writer);
                return;
            }
            writer.ThrowNotSupported(GetKeywordName());
        }

        void EmitBlock(DefaultCodeBuilder writer) {
            // The comment and indent are written even when there are no children, so an empty
            // block still leaves a marker in the output.
            writer.WriteComment(GetKeywordName()).WriteIndent();
            AttributeEnumerator it = node.E().j();
            while (it.nwb()) {
                KeywordBase k = (KeywordBase)((ElementNode)it.nwm()).Q;
                if (k != null) {
                    k.nyI(writer);
                }
            }
        }

        internal static KeywordInfo definition = new KeywordInfo("last", "mirorel:last", "api:last", "arc:last");
    }
}
