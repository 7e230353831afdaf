// The value of a keyword's attribute (AttributeValue, as 089's keyword classes make it: new AttributeValue(text, node),
// Q(context) its value in a run, Q() whether it depends on the run), like its readable twin, 087's FormatTemplate, as
// 090's ValueExpression reads it: literal text with [name] parts, name an attribute of the run's current input item or
// item.name an attribute of a named item of the run; '\' keeps the next character literal. A part with formatters
// ([name | formatter(...)]) is refused: 087 finds a formatter through the run (ResolveTable/ResolveLoader), which 089's
// RequestContext does not hold. 089's src/ODataProvider/AttributeValue.cs is an LDAP attribute of the same name
// that nothing calls; it stays out.
using System.Collections.Generic;
using System.Text;

namespace ODataProvider {
    internal sealed class AttributeValue {
        private readonly string text;
        private readonly DomNode node;
        private readonly List<object> parts = new List<object>();
        private readonly bool dynamic;

        public AttributeValue(string text, DomNode node) {
            this.text = text ?? "";
            this.node = node;
            StringBuilder literal = new StringBuilder();
            for (int i = 0; i < this.text.Length; i++) {
                char c = this.text[i];
                if (c == '\\' && i + 1 < this.text.Length) {
                    literal.Append(this.text[++i]);
                }
                else if (c == '[') {
                    int close = this.text.IndexOf(']', i);
                    if (close < 0) {
                        throw new ConfigurationException("mirorel:format", "Invalid formatter, the part '" + this.text.Substring(i) + "' is not closed.", node);
                    }
                    string name = this.text.Substring(i + 1, close - i - 1).Trim();
                    if (name.Length == 0) {
                        throw new ConfigurationException("mirorel:format", "Invalid formatter, attribute name must be specified.", node);
                    }
                    if (name.IndexOf('|') >= 0) {
                        throw new ConfigurationException("mirorel:format", "The formatters of '" + name + "' can not be found by this run.", node);
                    }
                    if (literal.Length > 0) {
                        parts.Add(literal.ToString());
                        literal.Length = 0;
                    }
                    parts.Add(new[] { name });
                    dynamic = true;
                    i = close;
                }
                else {
                    literal.Append(c);
                }
            }
            if (literal.Length > 0) {
                parts.Add(literal.ToString());
            }
        }

        /// <summary>Whether the value depends on the run (it has a [..] part).</summary>
        public bool Q() { return dynamic; }

        /// <summary>The value in a run: each [..] part the first value of the attribute it names, "" when none.</summary>
        public string Q(RequestContext context) {
            StringBuilder value = new StringBuilder();
            foreach (object part in parts) {
                if (part is string) {
                    value.Append((string)part);
                    continue;
                }
                string name = ((string[])part)[0];
                ODataEntryDocument item = context.GetCurrentInput();
                int dot = name.IndexOf('.');
                if (dot > 0) {
                    ODataEntryDocument named = context.FindItem(name.Substring(0, dot));
                    if (named != null) {
                        item = named;
                        name = name.Substring(dot + 1);
                    }
                }
                value.Append(item == null ? "" : item.Entry.Dq(name) ?? "");
            }
            return value.ToString();
        }

        public override string ToString() { return text; }
    }
}
