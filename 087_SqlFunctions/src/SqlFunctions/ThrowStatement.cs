/*
 * Raises a ScriptException built from three templates (error code, description and details), each
 * evaluated against the request context when Run executes. Run reports the error through the
 * context's notifications before rethrowing. Emit writes an equivalent call for DefaultCodeBuilder
 * and reports any other builder as unsupported.
 */
using System;

namespace SqlFunctions
{
	internal sealed class ThrowStatement : BaseTag
	{ void BaseTag.WN(RequestContext context) { this.Run(context); } void BaseTag.WU(CodeBuilder builder) { this.Emit(builder); }
		private string name;

		private FormatTemplate codeTemplate;

		private FormatTemplate detailsTemplate;

		private FormatTemplate descriptionTemplate;

		private ElementNode node;

		internal static KeywordDescriptor Definition = new KeywordDescriptor("throw", "mirorel:throw", "api:throw", "arc:throw", new string[0]);

		public ThrowStatement(ElementNode element)
		{
			node = element;
			name = Definition.GetKeyFor(element);
			// Names are matched case-sensitively. Any name starting with desc or mes sets the
			// description, and any starting with details sets the details, so a later matching
			// attribute replaces an earlier one.
			ItemEnumerator enumerator = node.Attributes.CreateReader();
			while (enumerator.HasNext())
			{
				ConfigAttribute attribute = (ConfigAttribute)enumerator.Next();
				string attrName = attribute.GetName();
				string attrValue = attribute.GetValue();
				if (attrName.Equals("code"))
				{
					codeTemplate = new FormatTemplate(attrValue, node);
				}
				else if (attrName.StartsWith("desc") || attrName.StartsWith("mes"))
				{
					descriptionTemplate = new FormatTemplate(attrValue, node);
				}
				else if (attrName.StartsWith("details"))
				{
					detailsTemplate = new FormatTemplate(attrValue, node);
				}
				else
				{
					throw new ScriptException(this.GetName(), "Unknown attribute " + attrName + ".", node);
				}
			}
			// Only code is mandatory. A missing description or details becomes an empty template,
			// so ThrowError can evaluate all three without null checks.
			if (codeTemplate == null)
			{
				throw new ScriptException(this.GetName(), "Attribute code must be specified.", node);
			}
			if (descriptionTemplate == null)
			{
				descriptionTemplate = new FormatTemplate("", node);
			}
			if (detailsTemplate == null)
			{
				detailsTemplate = new FormatTemplate("", node);
			}
		}

		public void Run(RequestContext context)
		{
			context.SetStage(node.LineNumber);
			context.NotifyEnter((BaseTag)this);
			try
			{
				ThrowError(this, context);
			}
			catch (ProviderException ex)
			{
				context.NotifyError((BaseTag)this, ex);
				throw;
			}
			finally
			{
				context.NotifyExit((BaseTag)this);
			}
		}

		public static void ThrowError(ThrowStatement statement, RequestContext context)
		{
			ScriptException ex = new ScriptException(statement.codeTemplate.Evaluate(context), statement.descriptionTemplate.Evaluate(context), statement.node);
			ex.SetDetails(statement.detailsTemplate.Evaluate(context));
			throw ex;
		}

		public string GetName()
		{
			return name;
		}

		public void Emit(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				EmitJava((DefaultCodeBuilder)builder);
			}
			else
			{
				builder.Unsupported(this.GetName());
			}
		}

		private void EmitJava(DefaultCodeBuilder builder)
		{
			if (node != null)
			{
				builder.WriteCommentRef(node).NewLine();
			}
			builder.Write("MIRORELThrowKeyWord.Exec(");
			// The emitted constructor receives the statement name and the same three templates Run
			// evaluates.
			builder.WriteConstructor("MIRORELThrowKeyWord", new object[] { this.GetName(), codeTemplate, descriptionTemplate, detailsTemplate }).Write(", ");
			builder.WriteContext().Write(")").EndStatement();
		}
	}
}
