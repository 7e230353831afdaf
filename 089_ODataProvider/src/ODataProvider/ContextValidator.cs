// What builds a script's keyword tree, like its readable twin, 087's KeywordFactory, with the keyword description
// KeywordDefinition (087's KeywordDescriptor) and the three keywords a compiled script needs itself (FileResource): the
// root ScriptBlock (087's, mirorel:script: its info, nested scripts, catch and finally children; its children run in
// order), the info keyword InfoCommand (087's: the script's OperationDescriptor read from its attributes) and
// PrintKeyword (087's, the text between elements); the sections and parents 089's keyword classes name stand in
// Sections.cs and ContainerRules.cs. ContextValidator.S is the name 089's keywords call to build their
// parent's keyword first (CaseKeyword). It tests the keywords in 087's order; 087's others (setc, return, enum,
// restrict, include, includec, map, cache, render, equals, exists, notexists, notequals, if, break, push alone,
// match, switch, import and the aliases) have no class in 089, so a script naming one is refused as unknown, as 087
// refuses a name it does not know.
using System;

namespace ODataProvider {
    /// <summary>A keyword of a parsed script (087's BaseTag): its run and the code it writes.</summary>
    internal partial interface IScriptElement {
        void Execute(RequestContext context);
        void EmitCode(CodeWriter writer);
    }

    /// <summary>A keyword's bare name, its key under each scheme and other names that match it.</summary>
    internal sealed class KeywordDefinition {
        private readonly string name;
        private readonly string mirorelKey;
        private readonly string apiKey;
        private readonly string arcKey;
        private readonly string[] aliases;

        public KeywordDefinition(string name, string mirorelKey, string apiKey, string arcKey, params string[] aliases) {
            this.name = name;
            this.mirorelKey = mirorelKey;
            this.apiKey = apiKey;
            this.arcKey = arcKey;
            this.aliases = aliases;
        }

        private string KeyOf(string scheme) {
            if ("mirorel".Equals(scheme)) return mirorelKey;
            if ("api".Equals(scheme)) return apiKey;
            if ("arc".Equals(scheme)) return arcKey;
            return scheme + ":" + name;
        }

        /// <summary>The key under the node's scheme (087's GetKeyFor): mirorel for none.</summary>
        public string P(DomNode node) {
            string scheme = node == null || string.IsNullOrEmpty(node.GetPrefix()) ? "mirorel" : node.GetPrefix();
            string key = KeyOf(scheme);
            return string.IsNullOrEmpty(key) ? scheme + ":" + (node == null ? name : node.t()) : key;
        }

        /// <summary>The key under the scheme of a qualified name (087's GetKeyForName).</summary>
        public string Resolve(string qualifiedName) { return KeyOf(GetScheme(qualifiedName)); }

        /// <summary>Whether a name is the keyword's or one of its other names, without case (087's Matches).</summary>
        public bool K(string localName) {
            if (localName == null) return false;
            if (string.Equals(localName, name, StringComparison.OrdinalIgnoreCase)) return true;
            foreach (string alias in aliases ?? Array.Empty<string>()) {
                if (string.Equals(localName, alias, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        public static string GetScheme(string qualifiedName) {
            int colon = string.IsNullOrEmpty(qualifiedName) ? -1 : qualifiedName.IndexOf(':');
            return colon > 0 ? qualifiedName.Substring(0, colon) : "mirorel";
        }

        public static bool HasKnownScheme(string qualifiedName) {
            return qualifiedName != null && (qualifiedName.StartsWith("mirorel:") || qualifiedName.StartsWith("api:") || qualifiedName.StartsWith("arc:"));
        }

        /// <summary>A key under the scheme of a qualified name (087's QualifyKey): "api:last" and "call" give "api:call".</summary>
        public static string l(string qualifiedName, string key) {
            return string.IsNullOrEmpty(key) ? key : GetScheme(qualifiedName) + ":" + key;
        }

        public static string GetTagName(string qualifiedName, string key) { return l(qualifiedName, key); }
    }

    internal static class ContextValidator {
        /// <summary>The keyword of a node, made once (none when it has one); a keyword that follows a condition is given
        /// to it as its else branch (087's ICondition2.AttachElse).</summary>
        public static IScriptElement S(DomNode node) {
            if (node.jrs != null) {
                return null;
            }
            string name = node.t();
            if (!KeywordDefinition.HasKnownScheme(node.g())) {
                throw new ConfigurationException("mirorel:parse", "Could not recognize the keyword '" + node.g() + "'. Please verify the keyword name.", node);
            }
            IScriptElement keyword;
            if (InfoCommand.Descriptor.K(name)) keyword = new InfoCommand(node);
            else if (SetOperation.Keyword.K(name)) keyword = new SetOperation(node);
            else if (SetMultiOperation.Keyword.K(name)) keyword = new SetMultiOperation(node);
            else if (CallKeyword.Definition.K(name)) keyword = new CallKeyword(node);
            else if (InitialSection.Keyword.K(name)) keyword = new InitialSection(node);
            else if (LastSection.Keyword.K(name)) keyword = new LastSection(node);
            else if (UnsetOperation.Keyword.K(name)) keyword = new UnsetOperation(node);
            else if (ContainerRules.O.K(name)) keyword = new ContainerRules(node);
            else if (CaseKeyword.Definition.K(name)) keyword = new CaseKeyword(node);
            else if (ElseSection.Keyword.K(name)) keyword = new ElseSection(node);
            else if (ThrowOperation.Keyword.K(name)) keyword = new ThrowOperation(node);
            else if (FinallyClause.Keyword.K(name)) keyword = new FinallyClause(node);
            else if (TryOperation.Keyword.K(name)) keyword = new TryOperation(node);
            else if (PrintKeyword.Definition.K(name)) keyword = new PrintKeyword(node);
            else if (CatchClause.Keyword.K(name)) keyword = new CatchClause(node);
            else if (Push.K(name) && HasOperation(node)) keyword = SendingOutput(new CallKeyword(node));
            else if (DefaultBlock.Descriptor.K(name)) keyword = new DefaultBlock(node);
            else if (ScriptBlock.ScriptKeyword.K(name)) keyword = new ScriptBlock(node);
            else if (ValidateOperation.Keyword.K(name)) keyword = new ValidateOperation(node);
            else throw new ConfigurationException("mirorel:parse", "Could not recognize the keyword '" + name + "'. Please verify the keyword name.", node);
            node.jrs = keyword;
            if (node.S() != null) {
                Attach(node.S().jrs, node);
            }
            return keyword;
        }

        /// <summary>mirorel:push with an op attribute (087's KeywordFactory): a call that hands the output item to the run's
        /// sink after its children (087's SetSendOutput is CallKeyword's SetDebugMode: RunChildren then calls ys, the
        /// sink's InvokeCallback). 087's push without an op, PushKeyword, has no class in 089: such a push is unknown.</summary>
        internal static readonly KeywordDefinition Push = new KeywordDefinition("push", "mirorel:push", "api:push", "arc:push");

        private static bool HasOperation(DomNode node) {
            foreach (AttributeInfo attribute in node.Attributes) {
                if (attribute.GetName().ToLower().StartsWith("op")) return true;
            }
            return false;
        }

        private static CallKeyword SendingOutput(CallKeyword call) {
            call.SetDebugMode(true);
            return call;
        }

        /// <summary>A keyword that takes sections is told of a child once its keyword is made (087's AttachElse), each
        /// under its own name.</summary>
        private static void Attach(object parent, DomNode child) {
            if (parent is TryOperation) ((TryOperation)parent).AddChild(child);
            else if (parent is CallKeyword) ((CallKeyword)parent).RegisterChild(child);
            else if (parent is ScriptBlock) ((ScriptBlock)parent).AddChild(child);
            else if (parent is ContainerRules) ((ContainerRules)parent).AddChild(child);
        }
    }

    /// <summary>The root of a script, mirorel:script (087's ScriptBlock): the parent of a nested script is a script;
    /// its attributes method, lang/js/python (another language) and operation; it keeps its info child, nested
    /// scripts, catch and finally children. Run: the info made of the script's name when it has none (then its inputs
    /// are not checked), a script with methods skipped for a request of another method, its inputs checked against the
    /// info and read by the children as their input, the children run in order (an error handed to the catch children), the
    /// finally child at the end.</summary>
    internal sealed class ScriptBlock : IScriptElement {
        internal static KeywordDefinition ScriptKeyword = new KeywordDefinition("script", "mirorel:script", "api:script", "arc:script");
        private readonly string name;
        private readonly DomNode element;
        private readonly string scriptPath;
        private string methods;
        public string Language;
        public string OperationFilter = "*";
        private OperationDescriptor info;
        private bool strictValidation = true;
        private FinallyClause finallyElement;
        private readonly ObjectList exceptionHandlers = new ObjectList();
        public ObjectList ChildBlocks = new ObjectList();

        public ScriptBlock(DomNode node) {
            element = node;
            name = ScriptKeyword.P(node);
            scriptPath = node.Parser == null ? null : node.Parser.placeholderText;
            if (node.S() != null) {
                ContextValidator.S(node.S());
                if (!(node.S().jrs is ScriptBlock)) {
                    throw new ConfigurationException(GetName(), GetName() + " can not be used here.", node);
                }
            }
            foreach (AttributeInfo attribute in node.Attributes) {
                string key = attribute.GetName();
                string value = attribute.GetValue();
                if (string.Equals(key, "method", StringComparison.OrdinalIgnoreCase)) methods = value.ToLower();
                else if (key.StartsWith("lang")) Language = value;
                else if (key.Equals("js") || key.StartsWith("python")) Language = key.Equals("js") ? "js" : key;
                else if (string.Equals(key, "operation", StringComparison.OrdinalIgnoreCase)) OperationFilter = value;
                else throw new ConfigurationException(GetName(), "Unknown attribute \"" + key + "\".", node);
            }
        }

        public string GetName() { return name; }

        /// <summary>A child that the script keeps (087's AddChild): its catch sections, its info (one), nested scripts,
        /// its finally section (one); sections and info are taken out of the children that run.</summary>
        public void AddChild(DomNode node) {
            if (node.jrs is CatchClause) {
                element.N(node);
                exceptionHandlers.Add(node.jrs);
            }
            else if (node.jrs is InfoCommand) {
                if (info != null) {
                    throw new ConfigurationException(GetName(), KeywordDefinition.l(GetName(), "info") + " can not be repeated within a " + GetName() + " section.", element);
                }
                info = ((InfoCommand)node.jrs).GetOutput();
                element.N(node);
            }
            else if (node.jrs is ScriptBlock) {
                ChildBlocks.Add(node.jrs);
            }
            else if (node.jrs is FinallyClause) {
                if (finallyElement != null) {
                    throw new ConfigurationException(GetName(), KeywordDefinition.l(GetName(), "finally") + " can not be repeated within a " + GetName() + " section.", element);
                }
                finallyElement = (FinallyClause)node.jrs;
                element.N(node);
            }
        }

        /// <summary>Its info, or that of its only nested script; the methods of its nested scripts listed on it.</summary>
        public OperationDescriptor GetInfo() {
            ObjectList children = element.Z();
            if (info == null && children.Count == 1 && ((DomNode)children[0]).jrs is ScriptBlock) {
                return ((ScriptBlock)((DomNode)children[0]).jrs).GetInfo();
            }
            if (info == null) {
                return null;
            }
            string methodList = "";
            foreach (ScriptBlock child in ChildBlocks) {
                if (!string.IsNullOrEmpty(child.methods)) {
                    methodList += (methodList.Equals("") ? "" : ", ") + child.methods;
                    info.RegisterOperations(child.methods, child.element);
                }
            }
            info.SetMethods(methodList);
            return info;
        }

        public void Execute(RequestContext context) {
            if (Language != null) {
                throw new ConnectorException(GetName(), "Compiled script doesn't support language attribute.");
            }
            string file = scriptPath == null ? "" : System.IO.Path.GetFileName(scriptPath);
            if (info == null) {
                info = new OperationDescriptor(GetName(), file);
                // 087's eew, "an info the script made itself": the usage text then says the script describes nothing
                info.UseDefaultDescription = true;
                strictValidation = false;
            }
            // a script with methods runs only for a request of one of them: the meta item's unnamed value (087's
            // GetCurrentData().GetValue("")); a run that holds none runs every script
            string requestMethod = context.GetCurrentData().Entry.Dq("");
            if (methods != null && requestMethod != null) {
                bool matched = false;
                foreach (string method in methods.Split(',')) {
                    matched |= string.Equals(method.Trim(), requestMethod, StringComparison.OrdinalIgnoreCase);
                }
                if (!matched) {
                    return;
                }
            }
            if (!OperationFilter.Equals("*") && !(scriptPath ?? "").Equals(OperationFilter) && element.S() != null) {
                return;
            }
            try {
                if (strictValidation) {
                    // a .rsd's or .rsc's inputs are read as a table's (PrepareRequest reads the query's table; 087's n),
                    // another script's as a call's (BuildRequestParameters; 087's r)
                    bool schema = scriptPath != null && (scriptPath.EndsWith(".rsd") || scriptPath.EndsWith(".rsc"));
                    ODataEntryDocument input = context.GetCurrentInput();
                    context.RunWithInput(schema ? info.PrepareRequest(input, context) : info.BuildRequestParameters(input, context), RunChildren);
                }
                else {
                    RunChildren(context);
                }
            }
            finally {
                if (finallyElement != null) {
                    finallyElement.Execute(context);
                }
            }
        }

        /// <summary>The children in order; an error goes to the catch sections in turn until one catches it
        /// (087's ProcessException), else on.</summary>
        private void RunChildren(RequestContext context) {
            try {
                Sections.RunChildren(element)(context);
            }
            catch (ConnectorException e) {
                if (!ProcessException(e, context)) throw;
            }
            catch (Exception e) {
                ConnectorException wrapped = new ConnectorException("system", ExceptionFormatter.N(e), e);
                if (!ProcessException(wrapped, context)) throw wrapped;
            }
        }

        private bool ProcessException(ConnectorException error, RequestContext context) {
            foreach (CatchClause handler in exceptionHandlers) {
                handler.u(error);
                handler.Execute(context);
                if (handler.N()) return true;
            }
            return false;
        }

        /// <summary>The code of its children in order (087's WriteCSharpBody, inline).</summary>
        public void EmitCode(CodeWriter writer) {
            foreach (DomNode child in element.Z()) {
                if (child.jrs is IScriptElement) {
                    ((IScriptElement)child.jrs).EmitCode(writer);
                }
            }
        }
    }

    /// <summary>mirorel:info (087's InfoCommand): the script's OperationDescriptor, read from the info element written
    /// back as text as 087 writes it (desc..., title..., url..., treatas, keywords, prop..., validate, compileoptions,
    /// connection, restrictuser, restrictrole and other:* attributes, the element's text with its inputs and outputs);
    /// it runs nothing.</summary>
    internal sealed class InfoCommand : IScriptElement {
        internal static KeywordDefinition Descriptor = new KeywordDefinition("info", "mirorel:info", "api:info", "arc:info");
        private readonly string name;
        private readonly DomNode element;
        private readonly OperationDescriptor info;

        public InfoCommand(DomNode node) {
            element = node;
            name = Descriptor.P(node);
            ContextValidator.S(node.S());
            string file = node.Parser == null || node.Parser.placeholderText == null ? "" : System.IO.Path.GetFileName(node.Parser.placeholderText);
            string description = "", keywords = "", title = "", treatas = "list", url = "", properties = "";
            string compileoptions = "", connection = "", restrictuser = "", restrictrole = "";
            int validate = -1;
            System.Text.StringBuilder others = new System.Text.StringBuilder();
            foreach (AttributeInfo attribute in node.Attributes) {
                string key = attribute.GetName();
                string lower = key.ToLower();
                string value = attribute.GetValue();
                if (key.StartsWith("desc")) description = value;
                else if (key.StartsWith("title")) title = value;
                else if (key.StartsWith("url")) url = value;
                else if (lower.Equals("treatas")) treatas = value;
                else if (lower.Equals("keywords")) keywords = value;
                else if (lower.StartsWith("prop")) properties = value;
                else if (lower.Equals("validate")) validate = value.ToLower().Equals("true") ? 1 : 0;
                else if (lower.Equals("compileoptions")) compileoptions = value;
                else if (lower.Equals("connection")) connection = value;
                else if (lower.Equals("restrictuser")) restrictuser = value;
                else if (lower.Equals("restrictrole")) restrictrole = value;
                else if ("other".Equals(attribute.GetPrefix())) others.Append("\" other:").Append(key).Append("=\"").Append(value);
                else throw new ConfigurationException(name, "Attribute " + key + " is not recognized by Info keyword.", node);
            }
            System.Text.StringBuilder text = new System.Text.StringBuilder("<").Append(name)
                .Append(" description=\"").Append(description).Append("\" keywords=\"").Append(keywords)
                .Append("\" title=\"").Append(title).Append("\" treatas=\"").Append(treatas).Append("\" url=\"").Append(url)
                .Append("\" properties=\"").Append(properties).Append("\" compileoptions=\"").Append(compileoptions)
                .Append("\" connection=\"").Append(connection).Append("\" restrictuser=\"").Append(restrictuser)
                .Append("\" restrictrole=\"").Append(restrictrole).Append(others).Append("\" ");
            if (validate != -1) {
                text.Append("validate=\"").Append(validate == 1 ? "true" : "false").Append("\" ");
            }
            text.Append('>');
            info = new OperationDescriptor(name, file);
            info.ReadDefinitions(text.ToString(), node.jro.W() > 0 ? node.jro.ToString() : null, "</", name, ">");
        }

        public OperationDescriptor GetOutput() { return info; }

        public void Execute(RequestContext context) { }

        /// <summary>Nothing to do but a comment (087's WriteNoOp).</summary>
        public void EmitCode(CodeWriter writer) {
            if (!(writer is CallCodeWriter)) {
                writer.d(name);
                return;
            }
            writer.t(element).K();
            writer.f("There is nothing to be done when Info Executes").K();
        }
    }

    /// <summary>mirorel:print (087's PrintKeyword): its text, with [..] values filled in unless literal, written to
    /// the run's stream when it holds one (Qo: a web request's response in 087, none in a driver's run unless a
    /// mirorel:set takes its children's text; printtofeed and literal its attributes).</summary>
    internal sealed class PrintKeyword : IScriptElement {
        internal static KeywordDefinition Definition = new KeywordDefinition("print", "mirorel:print", "api:print", "arc:print");
        private readonly string name;
        private readonly DomNode element;
        private readonly System.Text.StringBuilder content = new System.Text.StringBuilder();
        private bool isLiteral;
        private bool printToFeed;

        public PrintKeyword(DomNode node) {
            element = node;
            name = Definition.P(node);
            content.Append(node.jro.ToString());
            foreach (AttributeInfo attribute in node.Attributes) {
                string key = attribute.GetName();
                bool on = "true".Equals(attribute.GetValue().ToLower());
                if (string.Equals(key, "literal", StringComparison.OrdinalIgnoreCase)) isLiteral = on;
                else if (string.Equals(key, "printtofeed", StringComparison.OrdinalIgnoreCase)) printToFeed = on;
                else throw new ConfigurationException(name, "Unknown attribute \"" + key + "\".", node);
            }
        }

        internal void AppendOutput(string text) { content.Append(text); }

        public void Execute(RequestContext context) {
            IRequestBody stream = context.Qo();
            if (stream == null) {
                return;
            }
            string text = isLiteral ? content.ToString() : new AttributeValue(content.ToString(), element).Q(context);
            if (text != null) {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>A call of MIRORELPrintKeyWord with the text (a text without [..] parts written as literal), cut
        /// into a buffer variable by 32,768 characters when longer (087's GenerateExec).</summary>
        public void EmitCode(CodeWriter writer) {
            if (!(writer is CallCodeWriter)) {
                writer.d(name);
                return;
            }
            CallCodeWriter call = (CallCodeWriter)writer;
            writer.f(content.ToString()).K();
            string text = content.ToString();
            bool literal = isLiteral;
            if (!literal && !new AttributeValue(text, element).Q()) {
                writer.f("No Dynamic content, the compiled code is optimized.").K();
                literal = true;
                text = new AttributeValue(text, element).Q(null);
            }
            object value = text;
            if (text.Length > 32768) {
                CodeVariable buffer = new CodeVariable { O = writer.l("buffer") };
                writer.u("String ").u(buffer.O).u(" = \"\"").E();
                for (int i = 0; i < text.Length; i += 32768) {
                    writer.u(buffer.O).u(" += ").WriteQuoted(text.Substring(i, System.Math.Min(32768, text.Length - i))).E();
                }
                value = buffer;
            }
            writer.u("MIRORELPrintKeyWord.Exec(");
            call.y("MIRORELPrintKeyWord", name, value, printToFeed, literal).u(", ");
            writer.H().u(")").E();
        }
    }
}
