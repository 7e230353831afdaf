/*
 * Implements the map keyword, which copies attribute values from one item into another under other
 * names. The constructor requires the from, to and map attributes, and Accept runs Apply between
 * the context's entry and exit calls. Apply looks up the input item and gets the output item from
 * ctx.B. It parses the map text into pairs and caches them on the keyword, then copies each pair
 * through CopyValues, or every matching attribute when the pair uses *.
 */
namespace OAuthClient {
    using MelmeTro;

    internal sealed partial class MapKeyword : KeywordBase {
        private string name;
        private ValueExpression fromExpression;
        private ValueExpression toExpression;
        private ValueExpression mapExpression;
        internal HeaderCollection mapping;
        internal string mapText;
        private ElementNode node;

        public MapKeyword(ElementNode ctx) {
            node = ctx;
            name = definition.ResolveKeyword(ctx);
            AttributeEnumerator attributes = node.jpm.j();
            while (attributes.nwb()) {
                ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
                string key = attribute.GetLocalName();
                string value = attribute.GetValue();
                // Keys are matched case sensitively. from, or any name starting with in, sets the
                // source; to, or any name starting with out, sets the target; so input and outputs
                // are accepted too.
                if (key.Equals("from") || key.StartsWith("in")) {
                    fromExpression = new ValueExpression(value, node);
                }
                else if (key.Equals("to") || key.StartsWith("out")) {
                    toExpression = new ValueExpression(value, node);
                }
                else if (key.Equals("map")) {
                    mapExpression = new ValueExpression(value, node);
                }
                else {
                    throw new ScriptException(GetKeywordName(), "Unknown attribute \"" + key + "\".", node);
                }
            }
            if (fromExpression == null || toExpression == null || mapExpression == null) {
                throw new ScriptException(GetKeywordName(), "The \"from\", \"to\" and \"map\" attributes must be specified.", node);
            }
        }

        /// <summary>
        /// Every value found for source is written as its own attribute numbered from 1: values x
        /// and y of a become target#1 = x and target#2 = y. Nothing is written when FindValues
        /// returns null.
        /// </summary>
        private static void CopyValues(string source, string target, Item input, Item output) {
            ItemList2 values = input.FindValues(source, true);
            if (values == null) {
                return;
            }
            for (int i = 0; i < values.D(); i++) {
                output.SetAttribute(target + "#" + (i + 1), (string)values.i(i));
            }
        }

        public void Accept(ExecutionContext2 ctx) {
            ctx.Ev(node.A);
            ctx.Y(this);
            try {
                Apply(this, ctx);
            }
            catch (MIRORELException error) {
                ctx.c(this, error);
                throw;
            }
            finally {
                ctx.W(this);
            }
        }

        public static void Apply(MapKeyword keyword, ExecutionContext2 ctx) {
            Item input = ctx.q(keyword.fromExpression.B(ctx));
            if (input == null) {
                throw new ScriptException(keyword.GetKeywordName(), "The input item " + keyword.fromExpression.B(ctx) + " could not be found.", keyword.node);
            }
            Item output = ctx.B(keyword.toExpression.B(ctx));
            // The parsed mapping is kept on this keyword and rebuilt only on the first run or when
            // mapExpression.t() is true; otherwise a changed map text is ignored.
            if (keyword.mapText == null || keyword.mapExpression.t()) {
                keyword.mapText = keyword.mapExpression.B(ctx);
                keyword.mapping = new HeaderCollection();
                string source = null;
                string token = "";
                bool expectTarget = false;
                for (int i = 0; i < keyword.mapText.Length; i++) {
                    char c = keyword.mapText[i];
                    // Letters, digits and the characters : @ # _ * build a name, and so does -
                    // unless the next character is >; everything else ends the current name. For
                    // "a:x -> b:y" the space ends a:x, the arrow and the second space add nothing,
                    // and b:y is still pending when the loop ends.
                    bool isNameChar = (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9')
                            || c == ':' || c == '@' || c == '#' || c == '_' || c == '*'
                            || (c == '-' && i + 1 < keyword.mapText.Length && keyword.mapText[i + 1] != '>');
                    if (isNameChar) {
                        token += c.ToString();
                        continue;
                    }
                    // Names alternate between source and target, and t is called with each
                    // completed pair; no arrow is needed, so "a b, c d" gives two pairs.
                    if (!token.Equals("")) {
                        if (!expectTarget) {
                            expectTarget = true;
                            source = token;
                            token = "";
                        }
                        else {
                            expectTarget = false;
                            keyword.mapping.t(source, token);
                            token = "";
                        }
                    }
                }
                // An odd number of names is an error: "a -> b c" fails in the branch below because
                // c has no target, and "a ->" fails in the else branch. Empty map text gives no
                // pairs and copies nothing.
                if (!token.Equals("")) {
                    if (!expectTarget) {
                        throw new ScriptException(keyword.GetKeywordName(), "Invalid map string.", keyword.node);
                    }
                    keyword.mapping.t(source, token);
                }
                else if (expectTarget) {
                    throw new ScriptException(keyword.GetKeywordName(), "Invalid map string.", keyword.node);
                }
            }
            // Once a pair whose value contains * has been handled, reaching another pair throws.
            bool aggregate = false;
            AttributeEnumerator keys = keyword.mapping.E();
            while (keys.nwb()) {
                if (aggregate) {
                    throw new ScriptException(keyword.GetKeywordName(), "The map can have only one mapping if an aggregate map (foo:* -> bar:*) is used.", keyword.node);
                }
                string key = (string)keys.nwm();
                string value = (string)keyword.mapping.k(key);
                int keyStar = key.IndexOf('*');
                int valueStar = value.IndexOf('*');
                if (valueStar != -1) {
                    aggregate = true;
                    if (keyStar == -1) {
                        throw new ScriptException(keyword.GetKeywordName(), "If the source maps to more than one attribute, the destination cannot be a single attribute.", keyword.node);
                    }
                    // For key "out:*" and value "in:*", an attribute name "in:abc" gives "out:"
                    // plus the text from index 3, "abc", so its values are copied to out:abc#1 and
                    // onward.
                    ItemList2 names = input.GetAttributeValues(value);
                    for (int j = 0; j < names.D(); j++) {
                        string targetName = "";
                        targetName += StringHelper.S(key, 0, keyStar);
                        string attributeName = (string)names.i(j);
                        targetName += StringHelper.S(attributeName, valueStar);
                        CopyValues(attributeName, targetName, input, output);
                    }
                }
                else {
                    CopyValues(value, key, input, output);
                }
            }
        }

        public string GetKeywordName() {
            return name;
        }

        public void Emit(CodeBuilderBase writer) {
            if (writer is DefaultCodeBuilder) {
                WriteMap((DefaultCodeBuilder)writer);
                return;
            }
            writer.ThrowNotSupported(GetKeywordName());
        }

        /// <summary>
        /// Generates a single MIRORELMapKeyWord.Exec call with the from, to and map expressions and the
        /// current context.
        /// </summary>
        private void WriteMap(DefaultCodeBuilder writer) {
            if (node != null) {
                writer.WriteSourceComment(node).WriteIndent();
            }
            writer.Write("MIRORELMapKeyWord.Exec(");
            writer.WriteConstructorCall("MIRORELMapKeyWord", GetKeywordName(), fromExpression, toExpression, mapExpression).Write(", ");
            writer.WriteCurrentContext().Write(")").EndStatement();
        }

        internal static KeywordInfo definition = new KeywordInfo("map", "mirorel:map", "api:map", "arc:map");
    }
}
