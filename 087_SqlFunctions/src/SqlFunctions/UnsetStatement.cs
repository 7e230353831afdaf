/*
 * Removes an attribute, a namespace or a whole item from the request context. The item, attr and
 * ns attribute values are kept as templates and evaluated on each Run by DeleteItem. Emit writes
 * an equivalent call for DefaultCodeBuilder only.
 */
using System;

namespace SqlFunctions
{
	internal sealed class UnsetStatement : BaseTag
	{ void BaseTag.WN(RequestContext context) { this.Run(context); } void BaseTag.WU(CodeBuilder builder) { this.Emit(builder); }
		private string name;

		private FormatTemplate itemTemplate;

		private FormatTemplate attrTemplate;

		private FormatTemplate namespaceTemplate;

		private ElementNode node;

		internal static KeywordDescriptor Definition = new KeywordDescriptor("unset", "mirorel:unset", "api:unset", "arc:unset", new string[0]);

		public UnsetStatement(ElementNode element)
		{
			node = element;
			name = Definition.GetKeyFor(element);
			// Attribute names are compared ignoring case, so Item and ITEM are both accepted;
			// other names fail at construction.
			ItemEnumerator enumerator = node.Attributes.CreateReader();
			while (enumerator.HasNext())
			{
				ConfigAttribute attribute = (ConfigAttribute)enumerator.Next();
				string attrName = attribute.GetName();
				string attrValue = attribute.GetValue();
				if (StringHelper.EqualsIgnoreCase(attrName, "item"))
				{
					itemTemplate = new FormatTemplate(attrValue, node);
				}
				else if (StringHelper.EqualsIgnoreCase(attrName, "attr"))
				{
					attrTemplate = new FormatTemplate(attrValue, node);
				}
				else
				{
					if (!StringHelper.EqualsIgnoreCase(attrName, "ns"))
					{
						throw new ScriptException(this.GetName(), "Unknown attribute \"" + attrName + "\".", node);
					}
					namespaceTemplate = new FormatTemplate(attrValue, node);
				}
			}
		}

		public void Run(RequestContext context)
		{
			context.SetStage(node.LineNumber);
			context.NotifyEnter((BaseTag)this);
			try
			{
				DeleteItem(this, context);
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

		public static void DeleteItem(UnsetStatement statement, RequestContext context)
		{
			AttributeItem item = null;
			string attrName = null;
			if (statement.itemTemplate != null)
			{
				item = context.TryGetItem(statement.itemTemplate.Evaluate(context));
			}
			else
			{
				// Without an item attribute, the current output item is the target.
				item = context.GetCurrentOutput();
			}
			if (statement.attrTemplate != null)
			{
				attrName = statement.attrTemplate.Evaluate(context);
				int num = 0;
				// A dotted attr value names its own item: items.total targets attribute total of
				// item items, overriding the item attribute.
				if ((num = attrName.IndexOf('.')) != -1)
				{
					item = context.TryGetItem(StringHelper.Substring(attrName, 0, num));
					attrName = StringHelper.Substring(attrName, num + 1);
				}
			}
			if (statement.namespaceTemplate != null)
			{
				XmlNamespaceDeclaration declaration = new XmlNamespaceDeclaration(statement.namespaceTemplate.Evaluate(context));
				if (declaration != null)
				{
					item.RemoveNamespace(declaration.Prefix, declaration.Uri);
				}
				else
				{
					throw new ScriptException(statement.GetName(), "Invalid namespace declaration: " + statement.namespaceTemplate.Evaluate(context), statement.node);
				}
			}
			// A target that resolves to null leaves nothing to remove, so the statement quietly
			// does nothing.
			if (item == null)
			{
				return;
			}
			if (attrName != null)
			{
				item.RemoveAttributes(attrName);
			}
			else
			{
				// With neither attr nor item given, the current output item itself is never
				// cleared.
				if (statement.itemTemplate == null)
				{
					return;
				}
				// Item names beginning with an underscore, such as the _settings name
				// SettingsAccessor uses, cannot be cleared. The item template is evaluated again
				// for this check, for the message and for ClearItem.
				if (statement.itemTemplate.Evaluate(context).StartsWith("_"))
				{
					throw new ScriptException(statement.GetName(), "You cannot delete an item whose name start with _ :" + statement.itemTemplate.Evaluate(context), statement.node);
				}
				context.ClearItem(statement.itemTemplate.Evaluate(context));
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
			if (node != null)
			{
				builder.WriteCommentRef(node).NewLine();
			}
			builder.Write("MIRORELUnsetKeyWord.Exec(");
			builder.WriteConstructor("MIRORELUnsetKeyWord", new object[] { this.GetName(), itemTemplate, attrTemplate, namespaceTemplate }).Write(", ");
			builder.WriteContext().Write(")").EndStatement();
		}
	}
}
