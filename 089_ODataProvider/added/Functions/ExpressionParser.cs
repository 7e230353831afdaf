using System;
using System.Globalization;

namespace ODataProvider {
    /// <summary>
    /// The parsed text of EXPR('...') (ExpressionFunction calls it): numbers, 'texts' or
    /// "texts", true/false, parentheses, unary - and !, ** (power), * / %, + - (+ joins texts), the
    /// comparisons &lt; &lt;= &gt; &gt;= == !=, && and ||, from the tightest to the loosest. Evaluate gives a
    /// double, a text or a bool. A fault of syntax raises ExpressionSyntaxException at its position
    /// (from 1).
    /// </summary>
    internal abstract class ExpressionParser {
        public static ExpressionParser Parse(string expression) {
            Reader r = new Reader(expression);
            ExpressionParser e = r.Binary(0);
            r.Skip();
            if (r.Pos < expression.Length) {
                throw new ExpressionSyntaxException(r.Pos + 1, "Unexpected text: " + expression.Substring(r.Pos) + ".");
            }
            return e;
        }

        public abstract object Evaluate(string[] parameters);

        private sealed class Constant : ExpressionParser {
            private readonly object value;
            public Constant(object value) { this.value = value; }
            public override object Evaluate(string[] parameters) { return value; }
        }

        private sealed class Operation : ExpressionParser {
            private readonly string op;
            private readonly ExpressionParser left, right;
            private readonly int position;

            public Operation(string op, ExpressionParser left, ExpressionParser right, int position) {
                this.op = op;
                this.left = left;
                this.right = right;
                this.position = position;
            }

            public override object Evaluate(string[] parameters) {
                object a = left == null ? null : left.Evaluate(parameters);
                if (op == "&&" || op == "||") {
                    bool l = Truth(a);
                    return op == "&&" ? l && Truth(right.Evaluate(parameters)) : l || Truth(right.Evaluate(parameters));
                }
                object b = right.Evaluate(parameters);
                switch (op) {
                    case "!": return !Truth(b);
                    case "neg": return -Number(b);
                    case "+": return a is string || b is string ? Text(a) + Text(b) : (object)(Number(a) + Number(b));
                    case "-": return Number(a) - Number(b);
                    case "*": return Number(a) * Number(b);
                    case "/": return Number(a) / Number(b);
                    case "%": return Number(a) % Number(b);
                    case "**": return Math.Pow(Number(a), Number(b));
                }
                double x, y;
                int c = TryNumber(a, out x) && TryNumber(b, out y) ? x.CompareTo(y) : string.CompareOrdinal(Text(a), Text(b));
                switch (op) {
                    case "<": return c < 0;
                    case "<=": return c <= 0;
                    case ">": return c > 0;
                    case ">=": return c >= 0;
                    case "==": return c == 0;
                    default: return c != 0;
                }
            }

            private double Number(object v) {
                double d;
                if (!TryNumber(v, out d)) {
                    throw new ExpressionSyntaxException(position, "Not a number: " + Text(v) + ".");
                }
                return d;
            }

            private static bool TryNumber(object v, out double d) {
                d = 0;
                if (v is double) { d = (double)v; return true; }
                if (v is bool) { d = (bool)v ? 1 : 0; return true; }
                return v is string && double.TryParse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
            }

            private static bool Truth(object v) {
                double d;
                return v is bool ? (bool)v : TryNumber(v, out d) ? d > 0 : !string.IsNullOrEmpty(Text(v));
            }

            private static string Text(object v) {
                return v is double ? ((double)v).ToString(CultureInfo.InvariantCulture) : v is bool ? ((bool)v ? "true" : "false") : (string)v;
            }
        }

        private sealed class Reader {
            private static readonly string[][] levels = {
                new[] { "||" }, new[] { "&&" }, new[] { "==", "!=" }, new[] { "<=", ">=", "<", ">" },
                new[] { "+", "-" }, new[] { "*", "/", "%" }, new[] { "**" }
            };
            private readonly string text;
            public int Pos;

            public Reader(string text) { this.text = text; }

            public void Skip() {
                while (Pos < text.Length && char.IsWhiteSpace(text[Pos])) Pos++;
            }

            private string Operator(string[] ops) {
                Skip();
                foreach (string op in ops) {
                    // "*" is not the start of "**", nor "<" of "<=".
                    if (string.CompareOrdinal(text, Pos, op, 0, op.Length) == 0 && !(op == "*" && string.CompareOrdinal(text, Pos, "**", 0, 2) == 0)) {
                        Pos += op.Length;
                        return op;
                    }
                }
                return null;
            }

            public ExpressionParser Binary(int level) {
                if (level == levels.Length) return Unary();
                ExpressionParser left = Binary(level + 1);
                string op;
                while ((op = Operator(levels[level])) != null) {
                    int at = Pos;
                    // ** binds from the right.
                    left = new Operation(op, left, op == "**" ? Binary(level) : Binary(level + 1), at);
                }
                return left;
            }

            private ExpressionParser Unary() {
                Skip();
                int at = Pos + 1;
                if (Pos < text.Length && (text[Pos] == '-' || text[Pos] == '!')) {
                    string op = text[Pos++] == '-' ? "neg" : "!";
                    return new Operation(op, null, Unary(), at);
                }
                if (Pos < text.Length && text[Pos] == '(') {
                    Pos++;
                    ExpressionParser e = Binary(0);
                    if (Operator(new[] { ")" }) == null) throw new ExpressionSyntaxException(Pos + 1, "Missing ).");
                    return e;
                }
                if (Pos < text.Length && (text[Pos] == '\'' || text[Pos] == '"')) {
                    int end = text.IndexOf(text[Pos], Pos + 1);
                    if (end < 0) throw new ExpressionSyntaxException(at, "Unterminated text.");
                    string s = text.Substring(Pos + 1, end - Pos - 1);
                    Pos = end + 1;
                    return new Constant(s);
                }
                int start = Pos;
                while (Pos < text.Length && (char.IsLetterOrDigit(text[Pos]) || text[Pos] == '.' || text[Pos] == '_')) Pos++;
                string word = text.Substring(start, Pos - start);
                double d;
                if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return new Constant(d);
                if (word == "true" || word == "false") return new Constant(word == "true");
                throw new ExpressionSyntaxException(at, "Unknown token: " + (word.Length > 0 ? word : Pos < text.Length ? text[Pos].ToString() : "end of text") + ".");
            }
        }
    }

    /// <summary>A fault in the text of an expression, at a position from 1 (0 when unknown).</summary>
    internal class ExpressionSyntaxException : Exception {
        private readonly int position;

        public ExpressionSyntaxException(int position, string message) : base(message) { this.position = position; }

        public int GetPosition() { return position; }
    }
}
