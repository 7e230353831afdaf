/*
 * Checks that a required item or attribute is present and fails with a ScriptException otherwise.
 * The constructor stores templates for item, attr, code and message, and requires item or attr.
 * Validate evaluates them on each Run, finds the item, and checks the attribute's first value.
 * Emit writes an equivalent call for DefaultCodeBuilder only.
 */
using System;

namespace SqlFunctions
{
	internal sealed class ValidateStatement : BaseTag
	{ void BaseTag.WN(RequestContext context) { this.Run(context); } void BaseTag.WU(CodeBuilder builder) { this.Emit(builder); }
		private string name;

		/// <summary>
		/// Templates stay null when their attribute is absent, and Validate tests each one for null
		/// before evaluating it.
		/// </summary>
		protected internal FormatTemplate itemTemplate;

		protected internal FormatTemplate attrTemplate;

		protected internal FormatTemplate codeTemplate;

		protected internal FormatTemplate messageTemplate;

		protected internal ElementNode sourceNode;

		internal static KeywordDescriptor Definition = new KeywordDescriptor("validate", "mirorel:validate", "api:validate", "arc:validate", new string[1] { "assert" });

		public ValidateStatement(ElementNode element)
		{
			sourceNode = element;
			name = Definition.GetKeyFor(element);
			ItemEnumerator enumerator = sourceNode.Attributes.CreateReader();
			while (enumerator.HasNext())
			{
				ConfigAttribute attribute = (ConfigAttribute)enumerator.Next();
				string attrName = attribute.GetName();
				string attrValue = attribute.GetValue();
				// Names are lowercased first, so matching ignores case. Item and code must match
				// exactly, while attr, desc and mes are prefixes, so attribute or message also
				// match.
				attrName = attrName.ToLower();
				if (attrName.Equals("item"))
				{
					itemTemplate = new FormatTemplate(attrValue, sourceNode);
				}
				else if (attrName.StartsWith("attr"))
				{
					attrTemplate = new FormatTemplate(attrValue, sourceNode);
				}
				else if (attrName.Equals("code"))
				{
					codeTemplate = new FormatTemplate(attrValue, sourceNode);
				}
				else
				{
					if (!attrName.StartsWith("desc") && !attrName.StartsWith("mes"))
					{
						throw new ScriptException(this.GetName(), "Unknown attribute " + attrName + ".", sourceNode);
					}
					messageTemplate = new FormatTemplate(attrValue, sourceNode);
				}
			}
			if (attrTemplate == null && itemTemplate == null)
			{
				throw new ScriptException(this.GetName(), "Attribute 'item' or 'attr' must be specified for " + this.GetName() + ".", sourceNode);
			}
		}

		public void Run(RequestContext context)
		{
			context.SetStage(sourceNode.LineNumber);
			context.NotifyEnter((BaseTag)this);
			try
			{
				Validate(this, context);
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

		public static void Validate(ValidateStatement statement, RequestContext context)
		{
			bool valid = true;
			string attrName = "";
			string itemName = "";
			AttributeItem item = null;
			if (statement.itemTemplate != null)
			{
				itemName = statement.itemTemplate.Evaluate(context);
				item = context.TryGetItem(itemName);
			}
			if (statement.attrTemplate != null)
			{
				attrName = statement.attrTemplate.Evaluate(context);
				// A dotted attr value selects its own item: cfg.timeout checks attribute timeout
				// of item cfg. Without a dot, the item attribute's item is used, or the current
				// input when there is none.
				int num = attrName.IndexOf('.');
				if (num >= 0)
				{
					itemName = StringHelper.Substring(attrName, 0, num);
					item = context.TryGetItem(itemName);
					attrName = StringHelper.Substring(attrName, num + 1);
				}
				else if (statement.itemTemplate == null)
				{
					item = context.GetCurrentInput();
				}
			}
			if (valid && item == null)
			{
				valid = false;
			}
			// With an attribute name, the check fails when the item has no values for it or its
			// first value is blank. With only an item, existence is enough.
			if (valid && !MirorelUtils.IsBlank(attrName))
			{
				if (valid && item.CountValues(attrName) <= 0)
				{
					valid = false;
				}
				if (valid)
				{
					valid = !MirorelUtils.IsBlank(item.GetValue(attrName));
				}
			}
			if (!valid)
			{
				// The default code is the statement name. The default message names the attribute,
				// or the item when no attribute was given; cfg.timeout on a missing cfg gives The
				// timeout setting is required. A message template replaces this text.
				string code = statement.GetName();
				if (statement.codeTemplate != null)
				{
					code = statement.codeTemplate.Evaluate(context);
				}
				string message = "The ";
				message = message + (MirorelUtils.IsBlank(attrName) ? itemName : attrName);
				message += " setting is required.";
				if (statement.messageTemplate != null)
				{
					message = statement.messageTemplate.Evaluate(context);
				}
				throw new ScriptException(code, message, statement.sourceNode);
			}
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
			if (sourceNode != null)
			{
				builder.WriteCommentRef(sourceNode).NewLine();
			}
			builder.Write("MIRORELValidateKeyWord.Exec(");
			builder.WriteConstructor("MIRORELValidateKeyWord", new object[] { this.GetName(), itemTemplate, attrTemplate, codeTemplate, messageTemplate }).Write(", ");
			builder.WriteContext().Write(")").EndStatement();
		}
	}
}
