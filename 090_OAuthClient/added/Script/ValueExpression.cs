using System;
using System.Collections.Generic;
using System.Text;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// The value of a keyword attribute: literal text with [name | formatter(params) | ...] parts, where name is
	/// an attribute of the current input item (or item.attribute of a named item) and each formatter
	/// (MIRORELFormatter, named as StringUtil2.Iq names it) shapes the value. '\' keeps the next character
	/// literal. Without a bracket part the value is constant (t() false) and reads without a context.
	/// </summary>
	internal sealed class ValueExpression
	{
		private static Dictionary<string, Type> formatters;

		private readonly string text;
		private readonly ElementNode node;
		private readonly List<object> parts = new List<object>();
		private readonly bool dynamic;

		public ValueExpression(string text, ElementNode node)
		{
			this.text = text ?? "";
			this.node = node;
			StringBuilder literal = new StringBuilder();
			int i = 0;
			while (i < this.text.Length)
			{
				char c = this.text[i];
				if (c == '\\' && i + 1 < this.text.Length)
				{
					literal.Append(this.text[i + 1]);
					i += 2;
					continue;
				}
				if (c == '[')
				{
					int close = FindClose(this.text, i);
					if (close < 0)
					{
						throw new ScriptException("mirorel:expression", "The expression '" + this.text + "' has an unclosed '['.", node);
					}
					if (literal.Length > 0)
					{
						this.parts.Add(literal.ToString());
						literal.Length = 0;
					}
					this.parts.Add(new string[] { this.text.Substring(i + 1, close - i - 1) });
					this.dynamic = true;
					i = close + 1;
					continue;
				}
				literal.Append(c);
				i++;
			}
			if (literal.Length > 0 || this.parts.Count == 0)
			{
				this.parts.Add(literal.ToString());
			}
		}

		/// <summary>True when the value depends on the context (it has a bracket part).</summary>
		public bool t()
		{
			return this.dynamic;
		}

		/// <summary>The value in the context (null for a constant value).</summary>
		public string B(ExecutionContext2 context)
		{
			StringBuilder value = new StringBuilder();
			foreach (object part in this.parts)
			{
				if (part is string)
				{
					value.Append((string)part);
					continue;
				}
				if (context == null)
				{
					throw new ScriptException("mirorel:expression", "The expression '" + this.text + "' needs a context.", this.node);
				}
				value.Append(Evaluate(((string[])part)[0], context));
			}
			return value.ToString();
		}

		public override string ToString()
		{
			return this.text;
		}

		private static int FindClose(string text, int open)
		{
			int depth = 0;
			char quote = '\0';
			for (int i = open; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '\\')
				{
					i++;
				}
				else if (quote != '\0')
				{
					if (c == quote)
					{
						quote = '\0';
					}
				}
				else if (c == '\'' || c == '"')
				{
					quote = c;
				}
				else if (c == '[')
				{
					depth++;
				}
				else if (c == ']' && --depth == 0)
				{
					return i;
				}
			}
			return -1;
		}

		private string Evaluate(string expression, ExecutionContext2 context)
		{
			string[] steps = SplitOutside(expression, '|');
			string name = steps[0].Trim();
			string value;
			if (name.Length > 1 && (name[0] == '\'' || name[0] == '"') && name[name.Length - 1] == name[0])
			{
				value = name.Substring(1, name.Length - 2);
			}
			else
			{
				Item item = context.x();
				int dot = name.IndexOf('.');
				if (dot > 0)
				{
					Item named = context.ER(name.Substring(0, dot));
					if (named != null)
					{
						item = named;
						name = name.Substring(dot + 1);
					}
				}
				value = item == null ? null : item.ResolveValue(name, true);
			}
			for (int i = 1; i < steps.Length; i++)
			{
				value = Format(steps[i].Trim(), value, context);
			}
			return value ?? "";
		}

		private string Format(string step, string value, ExecutionContext2 context)
		{
			string name = step;
			string[] parameters = new string[0];
			int open = step.IndexOf('(');
			if (open > 0 && step.EndsWith(")"))
			{
				name = step.Substring(0, open).Trim();
				string inner = step.Substring(open + 1, step.Length - open - 2);
				if (inner.Trim().Length > 0)
				{
					string[] raw = SplitOutside(inner, ',');
					parameters = new string[raw.Length];
					for (int i = 0; i < raw.Length; i++)
					{
						string parameter = raw[i].Trim();
						if (parameter.Length > 1 && (parameter[0] == '\'' || parameter[0] == '"') && parameter[parameter.Length - 1] == parameter[0])
						{
							parameter = parameter.Substring(1, parameter.Length - 2);
						}
						parameters[i] = new ValueExpression(parameter, this.node).B(context);
					}
				}
			}
			Type type;
			if (!Formatters().TryGetValue(name.ToLowerInvariant(), out type))
			{
				throw new ScriptException("mirorel:expression", "The formatter " + name + " is not known.", this.node);
			}
			MIRORELFormatter formatter = (MIRORELFormatter)Activator.CreateInstance(type, true);
			return formatter.Format(new string[] { value }, parameters);
		}

		/// <summary>Splits at the separator outside quotes, brackets and parentheses.</summary>
		private static string[] SplitOutside(string text, char separator)
		{
			List<string> pieces = new List<string>();
			int depth = 0;
			char quote = '\0';
			int start = 0;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '\\')
				{
					i++;
				}
				else if (quote != '\0')
				{
					if (c == quote)
					{
						quote = '\0';
					}
				}
				else if (c == '\'' || c == '"')
				{
					quote = c;
				}
				else if (c == '(' || c == '[')
				{
					depth++;
				}
				else if (c == ')' || c == ']')
				{
					depth--;
				}
				else if (c == separator && depth == 0)
				{
					pieces.Add(text.Substring(start, i - start));
					start = i + 1;
				}
			}
			pieces.Add(text.Substring(start));
			return pieces.ToArray();
		}

		/// <summary>The value formatters of the provider by name.</summary>
		private static Dictionary<string, Type> Formatters()
		{
			if (formatters == null)
			{
				Dictionary<string, Type> found = new Dictionary<string, Type>();
				foreach (Type type in typeof(ValueExpression).Assembly.GetTypes())
				{
					if (!type.IsAbstract && typeof(MIRORELFormatter).IsAssignableFrom(type) && type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
					{
						string name = StringUtil2.Iq(Activator.CreateInstance(type, true));
						if (!found.ContainsKey(name))
						{
							found.Add(name, type);
						}
					}
				}
				formatters = found;
			}
			return formatters;
		}
	}
}
