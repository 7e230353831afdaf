/*
 * Runs a script statement whose element text holds one assignment per line, in key = value form.
 * The constructor keeps the element, its text and the optional item and ns attributes.
 * ParseSetNodes turns that text into SetNode objects. Run applies them in order against the
 * request context, and Emit asks each one to write its own code. The text is parsed again on every
 * Run and Emit call.
 */
using System;

namespace SqlFunctions
{
	internal sealed class SetStatement : BaseTag
	{ void BaseTag.WN(RequestContext context) { this.Run(context); } void BaseTag.WU(CodeBuilder builder) { this.Emit(builder); }
		private string name;

		private string itemName;

		private string namespaceName;

		private string code;

		private ElementNode node;

		internal static KeywordDescriptor Definition = new KeywordDescriptor("setm", "mirorel:setm", "api:setm", "arc:setm", new string[0]);

		/// <summary>
		/// Only the item and ns attributes are accepted. Any other name, compared case-sensitively,
		/// fails at construction time with a ScriptException.
		/// </summary>
		public SetStatement(ElementNode element)
		{
			node = element;
			name = Definition.GetKeyFor(element);
			string item = null;
			string setCode = node.GetText();
			string ns = null;
			ItemEnumerator enumerator = node.Attributes.CreateReader();
			while (enumerator.HasNext())
			{
				ConfigAttribute attribute = (ConfigAttribute)enumerator.Next();
				string attrName = attribute.GetName();
				string attrValue = attribute.GetValue();
				if (attrName.Equals("item"))
				{
					item = attrValue;
				}
				else if (attrName.Equals("ns"))
				{
					ns = attrValue;
				}
				else
				{
					throw new ScriptException(this.GetName(), "Unknown attribute \"" + attrName + "\".", node);
				}
			}
			Initialize(item, setCode, ns);
		}

		private void Initialize(string item, string setCode, string ns)
		{
			itemName = item;
			code = setCode;
			namespaceName = ns;
		}

		public void Run(RequestContext context)
		{
			context.SetStage(node.LineNumber);
			context.NotifyEnter((BaseTag)this);
			try
			{
				ExecuteSetCode(this, context);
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

		/// <summary>
		/// Nodes are applied one by one, so when a later line fails, the earlier assignments have
		/// already taken effect. The ProviderException is rethrown as a ScriptException that quotes
		/// the whole set text.
		/// </summary>
		public static void ExecuteSetCode(SetStatement statement, RequestContext context)
		{
			ObjectList nodes = ParseSetNodes(statement);
			try
			{
				for (int index = 0; index < nodes.GetCount(); index++)
				{
					SetNode.Apply((SetNode)nodes.Fetch(index), context);
				}
			}
			catch (ProviderException ex)
			{
				throw new ScriptException(statement.GetName(), "Failed to execute set code: \"" + statement.code + "\". Error: " + StringUtil2.GetMessage(ex), statement.node);
			}
		}

		private static ObjectList ParseSetNodes(SetStatement statement)
		{
			ObjectList result = new ObjectList();
			string separator = "\n";
			string[] lines = StringUtil2.Split(statement.code, separator);
			if (lines != null)
			{
				for (int i = 0; i < lines.Length; i++)
				{
					string line = lines[i];
					if (!StringUtil2.IsNullOrWhitespace(line))
					{
						int num = line.IndexOf('=');
						// An equals sign at position 0 (empty key) or no equals sign at all (-1)
						// makes the line invalid. Only the first '=' splits, so a = b=c gives key
						// a and value b=c.
						if (num <= 0)
						{
							throw new ScriptException(statement.GetName(), "Invalid set code: \"" + line + "\".", statement.node);
						}
						string key = StringHelper.Substring(line, 0, num).Trim();
						string value = StringHelper.Substring(line, num + 1).Trim();
						// A value opening with triple quotes may span lines: following lines are
						// appended, joined by \n, until the text ends with triple quotes, which
						// are then dropped. For the lines a = '''x and y''' the value is x\ny;
						// without a closing marker, every remaining line is consumed.
						if (value.StartsWith("'''"))
						{
							value = StringHelper.Substring(value, 3);
							while (!value.EndsWith("'''") && i < lines.Length - 1)
							{
								value = value + separator + lines[++i];
							}
							if (value.EndsWith("'''"))
							{
								value = StringHelper.Substring(value, 0, value.Length - 3);
							}
						}
						else if (value.StartsWith("\""))
						{
							// A leading double quote is removed, and a trailing one only if
							// present, so "abc" and "abc both give abc.
							value = StringHelper.Substring(value, 1);
							if (value.EndsWith("\""))
							{
								value = StringHelper.Substring(value, 0, value.Length - 1);
							}
						}
						result.Add((object)new SetNode(statement.GetName(), statement.itemName, key, value, statement.namespaceName, (string)null));
					}
				}
			}
			return result;
		}

		public string GetName()
		{
			return name;
		}

		public void Emit(CodeBuilder builder)
		{
			builder.WriteCommentRef(node).NewLine();
			ObjectList nodes = ParseSetNodes(this);
			for (int index = 0; index < nodes.GetCount(); index++)
			{
				((SetNode)nodes.Fetch(index)).WriteCode(builder);
			}
		}
	}
}
