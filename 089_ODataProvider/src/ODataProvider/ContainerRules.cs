// mirorel:select and mirorel:default, the parent and the fallback of 089's CaseKeyword (which names the select keyword
// ContainerRules and tests its parent with ContainerRules.O), like their readable twins, 087's SelectBlock and
// DefaultBlock: select takes a value or an attr (item.attr or an attribute of the current input), runs every case
// child whose Matches accepts the value and, when none did, its default child. 087 also catches the break keyword's
// exceptions there; 089 holds no break keyword, so nothing throws them.
using System;

namespace ODataProvider {
    internal sealed class ContainerRules : IScriptElement, ICallHandler {
        internal static KeywordDefinition O = new KeywordDefinition("select", "mirorel:select", "api:select", "arc:select", "switch");
        private readonly string name;
        private readonly DomNode element;
        private readonly AttributeValue valueExpr;
        private readonly AttributeValue attrExpr;
        private DefaultBlock defaultBlock;

        public ContainerRules(DomNode node) {
            element = node;
            name = O.P(node);
            foreach (AttributeInfo attribute in node.Attributes) {
                string key = attribute.GetName();
                if (string.Equals(key, "value", StringComparison.OrdinalIgnoreCase)) valueExpr = new AttributeValue(attribute.GetValue(), node);
                else if (string.Equals(key, "attr", StringComparison.OrdinalIgnoreCase)) attrExpr = new AttributeValue(attribute.GetValue(), node);
                else throw new ConfigurationException(name, "Unknown attribute " + key + ".", node);
            }
            if (valueExpr == null && attrExpr == null) {
                throw new ConfigurationException(name, "The parameter value OR attr must be specified for " + name + ".", node);
            }
            if (valueExpr != null && attrExpr != null) {
                throw new ConfigurationException(name, "Both value OR attr cannot be specified for " + name + ".", node);
            }
        }

        public string GetName() { return name; }

        /// <summary>The default child is taken out of the children (087's AddChild).</summary>
        public void AddChild(DomNode node) {
            if (node.jrs is DefaultBlock) {
                element.N(node);
                defaultBlock = (DefaultBlock)node.jrs;
            }
        }

        public void Execute(RequestContext context) {
            context.yK(element.H);
            context.N(this);
            try {
                bool matched = false;
                string value = Selection(context);
                if (value != null) {
                    foreach (DomNode child in element.Z()) {
                        CaseKeyword branch = child.jrs as CaseKeyword;
                        if (branch != null && branch.Matches(value, context)) {
                            matched = true;
                            branch.Execute(context);
                        }
                    }
                }
                if (!matched && defaultBlock != null) {
                    defaultBlock.Execute(context);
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

        private string Selection(RequestContext context) {
            if (valueExpr != null) {
                return valueExpr.Q(context);
            }
            string attr = attrExpr.Q(context);
            int dot = attr.IndexOf('.');
            return dot != -1 ? context.yU(attr.Substring(0, dot)).i(attr.Substring(dot + 1)) : context.S().i(attr);
        }

        public void EmitCode(CodeWriter writer) {
            if (!(writer is CallCodeWriter)) {
                writer.d(name);
                return;
            }
            writer.t(element).K();
            string foundMatch = null;
            if (defaultBlock != null) {
                foundMatch = writer.l("foundMatch");
                writer.X("boolean {0} = false", foundMatch).E();
            }
            string matchStr = writer.l("matchStr");
            writer.u("String ").u(matchStr).u(" = MIRORELSelectKeyWord.Exec(");
            ((CallCodeWriter)writer).y("MIRORELSelectKeyWord", name, valueExpr, attrExpr).u(", ").H().u(")").E();
            writer.X("if ({0} != null) ", matchStr).u("{").K().i();
            foreach (DomNode child in element.Z()) {
                if (child.jrs is CaseKeyword) {
                    ((CaseKeyword)child.jrs).EmitBranch(writer, matchStr, foundMatch);
                }
            }
            writer.t().u("}").K();
            if (defaultBlock != null) {
                writer.X("if (!{0}) ", foundMatch).u("{").K().i();
                defaultBlock.EmitCode(writer);
                writer.t().u("}").K();
            }
        }
    }

    internal sealed class DefaultBlock : IScriptElement {
        internal static KeywordDefinition Descriptor = new KeywordDefinition("default", "mirorel:default", "api:default", "arc:default");
        private readonly string name;
        private readonly DomNode element;

        public DefaultBlock(DomNode node) {
            element = node;
            name = Descriptor.P(node);
            ContextValidator.S(node.S());
            if (!ContainerRules.O.K(node.S().t())) {
                throw new ConfigurationException(name, name + " cannot be a child of " + node.S().g() + ".", node);
            }
        }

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
}
