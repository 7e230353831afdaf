using System;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Xml;

using EvdeFen.Sql;

namespace ODataProvider {
    using JElement = System.Text.Json.JsonElement;
    using XNode = System.Xml.XmlNode;

    // The JSON and XML functions of FunctionRegistry that have no class in the first commit. The
    // JSON aggregates read their values as JSON_AVG does, through JsonCollectionFactory.ExtractValues:
    // JSON_X(json [, path]), the path written $.name, .name, [n] or [*] (an array found at the end of
    // the path gives its items); a value that is not a number raises the error of JSON_AVG.

    /// <summary>JSON_SUM, and the reader of the values of the JSON aggregates.</summary>
    internal class JsonCollectionFactory : SqlFunctionBase {
        public JsonCollectionFactory() : base("JSON_SUM", 8, 1, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            double sum = 0;
            int count = 0;
            foreach (object item in ExtractValues(Texts(args))) {
                if (item != null) {
                    sum += ParseNumber((string)item);
                    count++;
                }
            }
            return count == 0 ? null : (object)sum;
        }

        internal static string[] Texts(object[] args) {
            string[] values = new string[args.Length];
            for (int i = 0; i < args.Length; i++) {
                values[i] = converter.GetValueAsString(args[i], null);
            }
            return values;
        }

        internal static double ParseNumber(string text) {
            double d;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The value {0} is not a numeric.", text), new object[0]);
            }
            return d;
        }

        /// <summary>The values that the path (values[1], the whole document when absent) selects in the JSON of values[0], as texts (null for JSON null).</summary>
        public static ObjectList ExtractValues(string[] values) {
            ObjectList items = new ObjectList();
            if (values.Length == 0 || values[0] == null) {
                return items;
            }
            JElement root;
            try {
                root = JsonDocument.Parse(values[0]).RootElement;
            } catch (JsonException e) {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The value is not valid JSON: {0}", e.Message), new object[0]);
            }
            foreach (JElement e in Select(root, values.Length > 1 ? values[1] : null)) {
                if (e.ValueKind == JsonValueKind.Array) {
                    foreach (JElement item in e.EnumerateArray()) {
                        items.Add(ToText(item));
                    }
                } else {
                    items.Add(ToText(e));
                }
            }
            return items;
        }

        internal static string ToText(JElement e) {
            switch (e.ValueKind) {
                case JsonValueKind.Null:
                case JsonValueKind.Undefined:
                    return null;
                case JsonValueKind.String:
                    return e.GetString();
                default:
                    return e.GetRawText();
            }
        }

        /// <summary>The elements that a path selects.</summary>
        internal static System.Collections.Generic.List<JElement> Select(JElement root, string path) {
            System.Collections.Generic.List<JElement> current = new System.Collections.Generic.List<JElement> { root };
            path = (path ?? "").Trim();
            int i = path.StartsWith("$") ? 1 : 0;
            while (i < path.Length) {
                System.Collections.Generic.List<JElement> next = new System.Collections.Generic.List<JElement>();
                if (path[i] == '.') {
                    int end = path.IndexOfAny(new[] { '.', '[' }, i + 1);
                    string name = path.Substring(i + 1, (end < 0 ? path.Length : end) - i - 1);
                    foreach (JElement e in current) {
                        JElement child;
                        if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out child)) {
                            next.Add(child);
                        }
                    }
                    i = end < 0 ? path.Length : end;
                } else if (path[i] == '[') {
                    int end = path.IndexOf(']', i);
                    if (end < 0) {
                        throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The JSON path {0} is not valid.", path), new object[0]);
                    }
                    string index = path.Substring(i + 1, end - i - 1).Trim().Trim('\'', '"');
                    foreach (JElement e in current) {
                        int n;
                        if (e.ValueKind == JsonValueKind.Array && index == "*") {
                            next.AddRange(e.EnumerateArray());
                        } else if (e.ValueKind == JsonValueKind.Array && int.TryParse(index, out n) && n >= 0 && n < e.GetArrayLength()) {
                            next.Add(e[n]);
                        } else if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty(index, out JElement child)) {
                            next.Add(child);
                        }
                    }
                    i = end + 1;
                } else {
                    // A path that starts with a bare name reads as .name.
                    path = path.Substring(0, i) + "." + path.Substring(i);
                    continue;
                }
                current = next;
            }
            return current;
        }
    }

    internal class JsonCountFunction : SqlFunctionBase {
        public JsonCountFunction() : base("JSON_COUNT", 11, 1, 2) { }

        /// <summary>The number of values that the path selects, nulls included.</summary>
        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return JsonCollectionFactory.ExtractValues(JsonCollectionFactory.Texts(args)).Count;
        }
    }

    internal class JsonMaxFunction : SqlFunctionBase {
        public JsonMaxFunction() : base("JSON_MAX", 8, 1, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            object max = null;
            foreach (object item in JsonCollectionFactory.ExtractValues(JsonCollectionFactory.Texts(args))) {
                if (item != null) {
                    double d = JsonCollectionFactory.ParseNumber((string)item);
                    max = max == null || d > (double)max ? d : max;
                }
            }
            return max;
        }
    }

    internal class JsonMinFunction : SqlFunctionBase {
        public JsonMinFunction() : base("JSON_MIN", 8, 1, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            object min = null;
            foreach (object item in JsonCollectionFactory.ExtractValues(JsonCollectionFactory.Texts(args))) {
                if (item != null) {
                    double d = JsonCollectionFactory.ParseNumber((string)item);
                    min = min == null || d < (double)min ? d : min;
                }
            }
            return min;
        }
    }

    /// <summary>JSON_EXTRACT(json, path): the value at the path, as text (an object or array as its JSON); null when nothing is there.</summary>
    internal class JsonExtractFunction : SqlFunctionBase {
        public JsonExtractFunction() : base("JSON_EXTRACT", 16, 2, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1])) {
                return null;
            }
            string[] values = JsonCollectionFactory.Texts(args);
            JElement root;
            try {
                root = JsonDocument.Parse(values[0]).RootElement;
            } catch (JsonException e) {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The value is not valid JSON: {0}", e.Message), new object[0]);
            }
            System.Collections.Generic.List<JElement> found = JsonCollectionFactory.Select(root, values[1]);
            return found.Count == 0 ? null : JsonCollectionFactory.ToText(found[0]);
        }
    }

    /// <summary>The text escaped for a JSON string (without the quotes).</summary>
    internal class JsonEscapeFunction : SqlFunctionBase {
        public JsonEscapeFunction() : base("JSON_ESCAPE", 16, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return IsNullArgument(args[0]) ? null : JsonEncodedText.Encode(converter.GetValueAsString(args[0], ""), JavaScriptEncoder.UnsafeRelaxedJsonEscaping).ToString();
        }
    }

    /// <summary>The text escaped for XML content and attributes.</summary>
    internal class XmlEscapeFunction : SqlFunctionBase {
        public XmlEscapeFunction() : base("XML_ESCAPE", 16, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            return IsNullArgument(args[0]) ? null : System.Security.SecurityElement.Escape(converter.GetValueAsString(args[0], ""));
        }
    }

    /// <summary>XML_EXTRACT(xml, xpath): the inner text of the first node that the XPath selects (an attribute's value), null when none.</summary>
    internal class XmlExtractFunction : SqlFunctionBase {
        public XmlExtractFunction() : base("XML_EXTRACT", 16, 2, 2) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1])) {
                return null;
            }
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            try {
                doc.LoadXml(converter.GetValueAsString(args[0], ""));
                XNode node = doc.SelectSingleNode(converter.GetValueAsString(args[1], ""));
                return node == null ? null : node.InnerText;
            } catch (Exception e) when (e is XmlException || e is System.Xml.XPath.XPathException) {
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("XML_EXTRACT failed: {0}", e.Message), new object[0]);
            }
        }
    }
}
