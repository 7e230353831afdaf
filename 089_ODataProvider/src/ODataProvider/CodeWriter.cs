// The writers the keywords write a script's code to (EmitCode), like their readable twins in 087: CodeWriter (087's
// CodeBuilder: the text, indentation, numbered variables ctx, ctx1, ...), CallCodeWriter (087's DefaultCodeBuilder: a
// keyword's constructor call), CSharpCodeWriter and JavaScriptCodeWriter (087's AspxCodeBuilder and JspCodeBuilder, which
// CallKeyword tests at the same places), and CodeVariable (087's SessionState: a value written as code). The short names
// are those the keywords call, each read from the place of the same call in 087's twin keyword: u Write, K NewLine, E
// EndStatement, E(n) TrimTail, i Indent, t() Outdent, t(node) WriteCommentRef, f WriteComment, X(format, args)
// WriteFormat, l CreateVariable, C CreateContextVariable, A GetContextVariable, X() ReleaseContextVariable, H
// WriteContext, d Unsupported, y WriteConstructor (CallCodeWriter) and ReleaseVariable, A(name) GetVariableName.
using System.Collections.Generic;
using System.Text;

namespace ODataProvider {
    internal abstract class CodeWriter {
        private int indentLevel;
        private readonly Dictionary<string, int> variableCounters = new Dictionary<string, int>();
        protected internal readonly StringBuilder Output = new StringBuilder();

        public abstract string GetLanguageName();

        protected CodeWriter() {
            l("ctx");
        }

        public override string ToString() { return Output.ToString(); }

        public CodeWriter i() {
            indentLevel++;
            Output.Append("  ");
            return this;
        }

        public CodeWriter t() {
            if (--indentLevel < 0) indentLevel = 0;
            if (Output.Length >= 2 && Output.ToString(Output.Length - 2, 2) == "  ") Output.Length -= 2;
            return this;
        }

        public CodeWriter K() {
            Output.Append('\n');
            for (int level = indentLevel; level > 0; level--) Output.Append("  ");
            return this;
        }

        public CodeWriter E() { return u(";").K(); }

        public CodeWriter E(int count) {
            Output.Length -= count;
            return this;
        }

        public CodeWriter u(string text) {
            if (text != null) Output.Append(text);
            return this;
        }

        public CodeWriter f(string text) { return WriteEscaped(text, "//", "//", ""); }

        /// <summary>The element's markup as a comment (the parser's raw text from its start tag to its end).</summary>
        public CodeWriter t(DomNode node) { return f(node.Parser.GetRawText(node.StartTag, node.jrp)); }

        public CodeWriter X(string format, params string[] args) {
            Output.Append(string.Format(format, args));
            return this;
        }

        public CodeWriter WriteQuoted(string text) { return WriteEscaped(text, "\"", "  + \"", "\""); }

        private string GetVariableName(string baseName) {
            int count;
            if (baseName == null || !variableCounters.TryGetValue(baseName, out count) || count < 0) {
                throw new ConnectorException("mirorel:compile", "Cannot find variable named: " + baseName + ".");
            }
            return count > 0 ? baseName + count : baseName;
        }

        public string l(string baseName) {
            int count;
            variableCounters[baseName] = (variableCounters.TryGetValue(baseName, out count) ? count : -1) + 1;
            return GetVariableName(baseName);
        }

        public string C() { return l("ctx"); }

        public string A() { return GetVariableName("ctx"); }

        public string X() { return y("ctx"); }

        public CodeWriter H() { return u(A()); }

        /// <summary>The current name of a variable (087's GetVariableName).</summary>
        public string A(string baseName) { return GetVariableName(baseName); }

        /// <summary>A variable given back, its number free again (087's ReleaseVariable).</summary>
        public string y(string baseName) {
            string name = GetVariableName(baseName);
            variableCounters[baseName]--;
            return name;
        }

        protected CodeWriter WriteEscaped(string text, string prefix, string lineContinuation, string suffix) {
            if (text == null) return u("null");
            Output.Append(prefix);
            foreach (char c in text) {
                switch (c) {
                    case '\b': Output.Append("\\b"); break;
                    case '\t': Output.Append("\\t"); break;
                    case '\f': Output.Append("\\f"); break;
                    case '\r': Output.Append("\\r"); break;
                    case '\n':
                        Output.Append("\\n").Append(suffix);
                        K();
                        Output.Append(lineContinuation);
                        break;
                    case '"':
                    case '\\': Output.Append('\\').Append(c); break;
                    default: Output.Append(c); break;
                }
            }
            Output.Append(suffix);
            return this;
        }

        public void d(string feature) {
            throw new ConnectorException("mirorel:compile", feature + " is not supported in " + GetLanguageName() + ".");
        }
    }

    internal sealed class CallCodeWriter : CodeWriter {
        /// <summary>A constructor call: texts and attribute values quoted (getFileBeingParsed() and
        /// getWorkingDirectory() written as they are), flags in lower case, a CodeVariable as its text.</summary>
        public CodeWriter y(string typeName, params object[] args) {
            if (!typeName.Equals("this") && !typeName.Equals("super")) Output.Append("new ");
            Output.Append(typeName).Append('(');
            for (int index = 0; args != null && index < args.Length; index++) {
                if (index > 0) Output.Append(", ");
                object arg = args[index];
                if (arg == null) Output.Append("null");
                else if (arg is string || arg is AttributeValue) {
                    string text = arg.ToString();
                    if (text.Equals("getFileBeingParsed()") || text.Equals("getWorkingDirectory()")) u(text);
                    else WriteQuoted(text);
                }
                else if (arg is bool) u(arg.ToString().ToLower());
                else if (arg is CodeVariable) u(((CodeVariable)arg).O);
                else Output.Append(arg);
            }
            Output.Append(')');
            return this;
        }

        public override string GetLanguageName() { return "Default Code Builder"; }
    }

    internal sealed class CSharpCodeWriter : CodeWriter {
        public override string GetLanguageName() { return "ASPX Code Builder"; }
    }

    internal sealed class JavaScriptCodeWriter : CodeWriter {
        public override string GetLanguageName() { return "JSP Code Builder"; }
    }

    /// <summary>A value written as code, not quoted (087's SessionState): O its text.</summary>
    internal sealed class CodeVariable {
        public string O;
    }
}
