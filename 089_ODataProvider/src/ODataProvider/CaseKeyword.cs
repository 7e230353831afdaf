/*
 * Implements case, a branch of select: the constructor checks where the element sits and reads the
 * value and match attributes, and Matches compares a selected value against value by exact, glob
 * or regex rules. Execute runs the children. EmitBranch writes an if block guarded by a matches
 * call, while the plain EmitCode path refuses to compile a case on its own.
 */
using System;
using System.Text.RegularExpressions;
namespace ODataProvider
{
	/**
	 * Case keyword - executes when its value matches the value of select keyword
	 */
	internal sealed class CaseKeyword:IScriptElement
	{
		private string elementName;
		private Regex pattern;
		private AttributeValue valueExpression;
		/// <summary>
		/// 0 exact, 1 glob, 2 regex; exact unless match says otherwise.
		/// </summary>
		private int matchMode;
		private DomNode element;
		public CaseKeyword(DomNode node)
		{
			element = node;
			elementName = Definition.P(node);
			matchMode = 0;
			// The parent is validated and must be accepted by ContainerRules.O, otherwise
			// construction fails naming the parent.
			ContextValidator.S(element.S());
			if (!ContainerRules.O.K(element.S().t())) {
				throw new ConfigurationException(GetElementName(), GetElementName() + " cannot be within " + element.S().g() + ".", element);
			}
			KeyEnumerator attributes = element.jrl.g();
			while (attributes.OUI()) {
				AttributeInfo attribute = (AttributeInfo) attributes.OUL();
				string name = attribute.N();
				string value = attribute.d();
				// Attribute names and match values are compared case-sensitively with Equals;
				// anything but value or match is rejected.
				if (name.Equals("value")) {
					valueExpression = new AttributeValue(value, element);
				}
				else if (name.Equals("match")) {
					if (value.Equals("exact")) {
						matchMode = 0;
					}
					else if (value.Equals("glob")) {
						matchMode = 1;
					}
					else if (value.Equals("regex")) {
						matchMode = 2;
					}
					else {
						throw new ConfigurationException(GetElementName(), "The attribute match can only take the values exact, glob and regex.", element);
					}
				}
				else {
					throw new ConfigurationException(GetElementName(), "Unknown attribute " + name + ".", element);
				}
			}
			if (valueExpression == null) {
				throw new ConfigurationException(GetElementName(), "Attribute value must be specified.", element);
			}
			CompilePattern();
		}
		/// <summary>
		/// Compiles the regex at construction only when match is regex and valueExpression.Q() is
		/// false; otherwise Matches builds it when needed.
		/// </summary>
		private void CompilePattern()
		{
			if (matchMode == 2 && !valueExpression.Q()) {
				try {
					pattern = new Regex(valueExpression.Q((RequestContext) null));
				}
				catch (ConnectorException ex) {
					throw new ConfigurationException(GetElementName(), ex.GetErrorCode(), element);
				}
			}
		}

		public void Execute(RequestContext context)
		{
			context.yK(element.H);
			context.N((IScriptElement) this);
			try {
				KeyEnumerator children = element.Z().g();
				while (children.OUI()) {
					IScriptElement child = (IScriptElement) ((DomNode) children.OUL()).jrs;
					if (child != null) {
						child.Execute(context);
					}
				}
			}
			catch (ConnectorException ex) {
				context.H((IScriptElement) this, ex);
				throw;
			}
			finally {
				context.m((IScriptElement) this);
			}
		}

		/// <summary>
		/// Exact mode uses string equality on the evaluated value and glob mode defers to
		/// GlobMatcher.C. Regex mode uses Regex.Match, which searches rather than anchoring, so
		/// pattern b matches abc.
		/// </summary>
		public bool Matches(string value, RequestContext context)
		{
			switch (matchMode) {
				case 0:
					if (value.Equals(valueExpression.Q(context))) {
						return true;
					}
					return false;
				case 1:
					return GlobMatcher.C(value, valueExpression.Q(context));
				case 2:
					// The pattern is rebuilt on each call when valueExpression.Q() is true, and
					// once if construction compiled none.
					if (valueExpression.Q() || pattern == null) {
						pattern = new Regex(valueExpression.Q(context));
					}
					return pattern.Match(value).Success;
				default:
					return false;
			}
		}

		public string GetElementName()
		{
			return elementName;
		}

		public void EmitCode(CodeWriter writer)
		{
			if (writer is CallCodeWriter) {
				EmitCallCode((CallCodeWriter) writer);
			}
			else {
				writer.d(GetElementName());
			}
		}

		/// <summary>
		/// A case is compiled only through its select, so reaching this directly is an error.
		/// </summary>
		private void EmitCallCode(CallCodeWriter writer)
		{
			throw new ConnectorException(KeywordDefinition.l(GetElementName(), "compile"), "MIRORELCaseKeyWord only should be compiled via MIRORELSelectKeyWord.");
		}

		public void EmitBranch(CodeWriter writer, string selectValue, string matchedFlag)
		{
			if (writer is CallCodeWriter) {
				EmitCallBranch((CallCodeWriter) writer, selectValue, matchedFlag);
			}
			else {
				writer.d(GetElementName());
			}
		}

		/// <summary>
		/// Writes if (matches(selectValue, ctx)) { children } with ctx from writer.A(); when
		/// matchedFlag is given, the block ends by setting it to true after the children.
		/// </summary>
		private void EmitCallBranch(CallCodeWriter writer, string selectValue, string matchedFlag)
		{
			writer.f(GetElementName()).K();
			((CodeWriter) writer).u("if (");
			writer.y("MIRORELCaseKeyWord", new object[]{GetElementName(), matchMode, valueExpression}).X(".matches({0}, {1})) ", new string[]{selectValue, writer.A()}).u("{").K().i();
			KeyEnumerator children = element.Z().g();
			while (children.OUI()) {
				IScriptElement child = (IScriptElement) ((DomNode) children.OUL()).jrs;
				if (child != null) {
					child.EmitCode(writer);
				}
			}
			if (matchedFlag != null) {
				writer.X("{0} = true", new string[]{matchedFlag}).E();
			}
			writer.t().u("}").K();
		}

		internal static KeywordDefinition Definition = new KeywordDefinition("case", "mirorel:case", "api:case", "arc:case");
	}
}
