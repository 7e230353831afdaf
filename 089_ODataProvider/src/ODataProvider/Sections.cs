// The sections a try, call or script keyword takes from its children (TryOperation.AddChild and CallKeyword.RegisterChild
// name them), like their readable twins in 087: CatchClause (087's ExceptionHandler, mirorel:catch: u hands it the
// error, N tells whether it caught it) and FinallyClause (087's FinallyElement, mirorel:finally), both allowed under a
// call, try or script element only (087 also allows render, a keyword 089 does not hold), and a call's first, last and
// else sections (InitialSection, LastSection, ElseSection); ICallHandler, the keywords
// that take such sections (087's ICondition2), told of each child as its keyword is made (ContextValidator.Attach).
using System;

namespace ODataProvider {
    internal partial interface ICallHandler {
    }

    internal sealed class CatchClause : IScriptElement {
        internal static KeywordDefinition Keyword = new KeywordDefinition("catch", "mirorel:catch", "api:catch", "arc:catch");
        private readonly string name;
        private readonly DomNode element;
        private readonly AttributeValue codeExpr;
        private string codePattern;
        private bool caught;
        private ConnectorException pendingError;
        private ODataEntryDocument errorItem;

        public CatchClause(DomNode node) {
            element = node;
            name = Keyword.P(node);
            Sections.CheckParent(node, name);
            codeExpr = new AttributeValue("*", node);
            foreach (AttributeInfo attribute in node.Attributes) {
                if (attribute.GetName().Equals("code")) {
                    codeExpr = new AttributeValue(attribute.GetValue(), node);
                }
                else {
                    throw new ConfigurationException(name, "Unknown attribute " + attribute.GetName() + ".", node);
                }
            }
        }

        public string GetName() { return name; }

        /// <summary>The error to catch; what was caught before is forgotten.</summary>
        public void u(ConnectorException error) {
            caught = false;
            pendingError = error;
        }

        public bool N() { return caught; }

        /// <summary>When the error's code matches the code pattern (glob, without case), its description, message, code,
        /// details and stack trace are put in an item "_errorN" that the children read as their input.</summary>
        public void Execute(RequestContext context) {
            context.yK(element.H);
            context.N(this);
            try {
                if (pendingError == null) {
                    return;
                }
                if (codeExpr.Q() || codePattern == null) {
                    codePattern = codeExpr.Q(context);
                }
                // the code is GetSourceCode: 089's GetErrorCode gives the message (CallKeyword words an error with it)
                caught = GlobMatcher.N(pendingError.GetSourceCode() ?? "", codePattern);
                if (!caught) {
                    return;
                }
                if (errorItem == null) {
                    errorItem = context.GetOrCreateInput(context.CreateUniqueName("_error"));
                }
                string stackTrace = pendingError.StackTrace;
                for (Exception inner = pendingError.InnerException; inner != null; inner = inner.InnerException) {
                    stackTrace += Environment.NewLine + "InnerException: " + inner.Message + Environment.NewLine + inner.StackTrace;
                }
                errorItem.WriteSetting("_description", pendingError.Message);
                errorItem.WriteSetting("_message", pendingError.Message);
                errorItem.WriteSetting("_code", pendingError.GetSourceCode());
                errorItem.WriteSetting("_details", pendingError.GetDetails());
                errorItem.WriteSetting("_stacktrace", stackTrace);
                try {
                    context.RunWithInput(errorItem, Sections.RunChildren(element));
                }
                finally {
                    errorItem.DeleteSetting("*");
                }
            }
            catch (ConnectorException e) {
                context.H(this, e);
                throw;
            }
            finally {
                context.m(this);
            }
        }

        public void EmitCode(CodeWriter writer) {
            if (!(writer is CallCodeWriter)) {
                writer.d(name);
                return;
            }
            writer.t(element).K();
            string handler = writer.l("MIRORELCatchKeyWord");
            writer.u("MIRORELCatchKeyWord " + handler + " = ");
            ((CallCodeWriter)writer).y("MIRORELCatchKeyWord", name, codeExpr).E();
            writer.X("if (!" + writer.A("caughtEx") + " && MIRORELCatchKeyWord.Exec({0}, {1}, {2})) ", handler, writer.A("exr"), writer.A()).u("{").K().i();
            writer.u(writer.A("caughtEx")).u(" = true").E();
            writer.u("try {").K().i();
            Sections.EmitChildren(element, writer);
            writer.t().u("} finally {").K().i();
            writer.X("MIRORELCatchKeyWord.Cleanup({0}, {1})", handler, writer.A()).E();
            writer.t().u("}").K();
            writer.t().u("}").K();
        }
    }

    internal sealed class FinallyClause : IScriptElement {
        internal static KeywordDefinition Keyword = new KeywordDefinition("finally", "mirorel:finally", "api:finally", "arc:finally");
        private readonly string name;
        private readonly DomNode element;

        public FinallyClause(DomNode node) {
            element = node;
            name = Keyword.P(node);
            Sections.CheckParent(node, name);
        }

        public string GetName() { return name; }

        public void Execute(RequestContext context) {
            context.yK(element.H);
            context.N(this);
            try {
                Sections.RunChildren(element)(context);
            }
            catch (ConnectorException e) {
                context.H(this, e);
                throw;
            }
            finally {
                context.m(this);
            }
        }

        /// <summary>A comment and the children's code inline (087's WriteCode).</summary>
        public void EmitCode(CodeWriter writer) {
            if (!(writer is CallCodeWriter)) {
                writer.d(name);
                return;
            }
            writer.f(name).K();
            Sections.EmitChildren(element, writer);
        }
    }

    /// <summary>A section of a call that runs its children in order and writes their code inline, takes no attributes
    /// and stands only under a call (087's FirstElement, LastKeyword and ChildElement, which also stand under enum, if,
    /// match and restrict, keywords 089 does not hold).</summary>
    internal abstract class CallSection : IScriptElement {
        private readonly string name;
        private readonly DomNode element;

        protected CallSection(DomNode node, KeywordDefinition definition) {
            element = node;
            name = definition.P(node);
            ContextValidator.S(node.S());
            if (!(node.S().jrs is CallKeyword)) {
                throw new ConfigurationException(name, name + " can only be within " + KeywordDefinition.l(name, "call") + ".", node);
            }
            if (node.Attributes != null && node.Attributes.Count != 0) {
                throw new ConfigurationException(name, name + " should not have any attributes.", node);
            }
        }

        public string GetName() { return name; }

        public void Execute(RequestContext context) {
            context.yK(element.H);
            context.N(this);
            try {
                Sections.RunChildren(element)(context);
            }
            catch (ConnectorException e) {
                context.H(this, e);
                throw;
            }
            finally {
                context.m(this);
            }
        }

        public void EmitCode(CodeWriter writer) {
            if (!(writer is CallCodeWriter)) {
                writer.d(name);
                return;
            }
            writer.f(name).K();
            Sections.EmitChildren(element, writer);
        }
    }

    /// <summary>mirorel:first, run before a call's first row (087's FirstElement).</summary>
    internal sealed class InitialSection : CallSection {
        internal static KeywordDefinition Keyword = new KeywordDefinition("first", "mirorel:first", "api:first", "arc:first");

        public InitialSection(DomNode node) : base(node, Keyword) { }
    }

    /// <summary>mirorel:last, run after a call's last row (087's LastKeyword).</summary>
    internal sealed class LastSection : CallSection {
        internal static KeywordDefinition Keyword = new KeywordDefinition("last", "mirorel:last", "api:last", "arc:last");

        public LastSection(DomNode node) : base(node, Keyword) { }
    }

    /// <summary>mirorel:else, run when a call gives no row (087's ChildElement).</summary>
    internal sealed class ElseSection : CallSection {
        internal static KeywordDefinition Keyword = new KeywordDefinition("else", "mirorel:else", "api:else", "arc:else");

        public ElseSection(DomNode node) : base(node, Keyword) { }
    }

    internal static class Sections {
        /// <summary>A section stands under a call, try or script element; the parent's keyword is made first.</summary>
        public static void CheckParent(DomNode node, string name) {
            DomNode parent = node.S();
            if (parent != null) {
                ContextValidator.S(parent);
            }
            string parentName = parent == null ? null : parent.t();
            if (!CallKeyword.Definition.K(parentName) && !TryOperation.Keyword.K(parentName) && !ScriptBlock.ScriptKeyword.K(parentName)) {
                throw new ConfigurationException(name, name + " is not allowed as a child of " + (parent == null ? "" : parent.g()) + ".", node);
            }
        }

        public static Action<RequestContext> RunChildren(DomNode element) {
            return context => {
                foreach (DomNode child in element.Z()) {
                    if (child.jrs is IScriptElement) {
                        ((IScriptElement)child.jrs).Execute(context);
                    }
                }
            };
        }

        public static void EmitChildren(DomNode element, CodeWriter writer) {
            foreach (DomNode child in element.Z()) {
                if (child.jrs is IScriptElement) {
                    ((IScriptElement)child.jrs).EmitCode(writer);
                }
            }
        }
    }

    internal sealed partial class RequestContext {
        /// <summary>A name made of a prefix and the first number from 1 that no item has (087's CreateUniqueName).</summary>
        public string CreateUniqueName(string prefix) {
            if (string.IsNullOrEmpty(prefix)) {
                prefix = "_default";
            }
            lock (this) {
                string candidate;
                int counter = 1;
                do {
                    candidate = prefix + counter++;
                } while (FindItem(candidate) != null);
                return candidate;
            }
        }
    }
}
