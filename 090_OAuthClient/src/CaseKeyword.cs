/*
 * Handles one case branch of a select: the constructor reads the value and match attributes and
 * compiles the regex early when it can. Matches tests a text against the value by exact, glob or
 * regex comparison, and Run executes the child keywords. Code generation works only through
 * EmitMatch, which writes an if block that tests the match and runs the children; Emit on the
 * default builder always throws.
 */
using System.Text.RegularExpressions;
using MelmeTro;

namespace OAuthClient {
	internal sealed partial class CaseKeyword : KeywordBase {
		private string keywordName;
		private Regex pattern;
		private ValueExpression valueExpr;
		/// <summary>
		/// 0 means exact, 1 glob and 2 regex; exact is the default when no match attribute is
		/// given.
		/// </summary>
		private int matchMode;
		private ElementNode node;

		public CaseKeyword(ElementNode element) {
			node = element;
			keywordName = CaseKeywordInfo.r(element);
			matchMode = 0;
			ContextRegistry.E(node.H());
			// Throws when the parent element from node.H() fails the ScopeRules.U.P check.
			if (!ScopeRules.U.P(node.H().c())) {
				throw new ScriptException(GetName(), GetName() + " cannot be within " + node.H().r() + ".", node);
			}
			AttributeEnumerator attributes = node.jpm.j();
			while (attributes.nwb()) {
				ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
				string name = attribute.GetLocalName();
				string value = attribute.GetValue();
				// Attribute names and match values are compared case-sensitively with Equals, so
				// "Value" or "Regex" are rejected as unknown.
				if (name.Equals("value")) {
					this.valueExpr = new ValueExpression(value, node);
				} else if (name.Equals("match")) {
					if (value.Equals("exact")) {
						matchMode = 0;
					} else if (value.Equals("glob")) {
						matchMode = 1;
					} else if (value.Equals("regex")) {
						matchMode = 2;
					} else {
						throw new ScriptException(GetName(), "The attribute match can only take the values exact, glob and regex.", node);
					}
				} else {
					throw new ScriptException(GetName(), "Unknown attribute " + name + ".", node);
				}
			}
			if (valueExpr == null) {
				throw new ScriptException(GetName(), "Attribute value must be specified.", node);
			}
			CompilePattern();
		}

		private void CompilePattern() {
			// The regex is compiled once only in regex mode when valueExpr.t() is false, using
			// B(null); otherwise Matches compiles it when needed.
			if (matchMode == 2 && !valueExpr.t()) {
				try {
					pattern = new Regex(valueExpr.B(null));
				} catch (MIRORELException ex) {
					throw new ScriptException(GetName(), ex.GetMessage(), node);
				}
			}
		}

		public void Run(ExecutionContext2 context) {
			context.Ev(node.A);
			context.Y((KeywordBase)this);
			try {
				AttributeEnumerator children = node.E().j();
				while (children.nwb()) {
					KeywordBase child = (KeywordBase)((ElementNode)children.nwm()).Q;
					if (child != null) {
						child.nyp(context);
					}
				}
			} catch (MIRORELException ex) {
				context.c((KeywordBase)this, ex);
				throw;
			} finally {
				context.W(this);
			}
		}

		public bool Matches(string text, ExecutionContext2 context) {
			switch (matchMode) {
				case 0:
					if (text.Equals(valueExpr.B(context))) {
						return true;
					}
					return false;
				case 1:
					return GlobMatcher.IsMatch(text, valueExpr.B(context));
				case 2:
					// When valueExpr.t() is true, a new Regex is built on every call from the
					// value evaluated in this context.
					if (valueExpr.t() || pattern == null) {
						pattern = new Regex(valueExpr.B(context));
					}
					return pattern.Match(text).Success;
				default:
					return false;
			}
		}

		public string GetName() {
			return keywordName;
		}

		public void Emit(CodeBuilderBase builder) {
			if (builder is DefaultCodeBuilder) {
				EmitDefault((DefaultCodeBuilder)builder);
				return;
			}
			builder.ThrowNotSupported(GetName());
		}

		private void EmitDefault(DefaultCodeBuilder builder) {
			throw new MIRORELException(KeywordInfo.W(GetName(), "compile"), "MIRORELCaseKeyWord only should be compiled via MIRORELSelectKeyWord.");
		}

		public void EmitMatch(CodeBuilderBase builder, string valueVariable, string matchedVariable) {
			if (builder is DefaultCodeBuilder) {
				EmitMatchDefault((DefaultCodeBuilder)builder, valueVariable, matchedVariable);
				return;
			}
			builder.ThrowNotSupported(GetName());
		}

		private void EmitMatchDefault(DefaultCodeBuilder builder, string valueVariable, string matchedVariable) {
			builder.WriteComment(GetName()).WriteIndent();
			builder.Write("if (");
			// The generated if builds a MIRORELCaseKeyWord from the name, mode and value
			// expression and calls matches with the select's value variable and the current
			// context; when a matched variable is given it is set to true inside the block.
			builder.WriteConstructorCall("MIRORELCaseKeyWord", new object[] { GetName(), matchMode, valueExpr }).WriteFormat(".matches({0}, {1})) ", new string[] { valueVariable, builder.CurrentVariable() }).Write("{").WriteIndent().Indent();
			AttributeEnumerator children = node.E().j();
			while (children.nwb()) {
				KeywordBase child = (KeywordBase)((ElementNode)children.nwm()).Q;
				if (child != null) {
					child.nyI(builder);
				}
			}
			if (matchedVariable != null) {
				builder.WriteFormat("{0} = true", new string[] { matchedVariable }).EndStatement();
			}
			builder.Outdent().Write("}").WriteIndent();
		}

		internal static KeywordInfo CaseKeywordInfo = new KeywordInfo("case", "mirorel:case", "api:case", "arc:case");
	}
}
