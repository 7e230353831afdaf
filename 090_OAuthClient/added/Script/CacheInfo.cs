using System.Collections.Generic;
using System.Text;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// The info block of a script or operation (mirorel:info), as its 089 twin
	/// OperationDescriptor: the title, description, methods, output prefix and strictness of the info element, and
	/// its inputs (name, description, required, default, eligible values), outputs and data attributes. It reads the
	/// info element of a script (the constructor) or an operation's info text (g), builds the parameters of a call
	/// from the given ones (H: defaults put in, a missing required input or a value out of the eligible ones
	/// refused) and describes the operation in "info" mode (P).
	/// </summary>
	internal sealed partial class CacheInfo
	{
		private readonly string name;
		private readonly List<Parameter> inputs = new List<Parameter>();
		private readonly List<Parameter> outputs = new List<Parameter>();
		private readonly List<Parameter> attributes = new List<Parameter>();

		public string Title = "";
		public string Description = "";

		/// <summary>The methods the script answers (GET, POST, ...), as the info element lists them.</summary>
		public string jrb = "";

		/// <summary>The prefix of the output attributes (q).</summary>
		private string prefix = "";

		/// <summary>Strict: only the declared inputs reach the operation (the given parameters are not its parent).</summary>
		public bool h;

		public CacheInfo(ElementNode node, string name)
		{
			this.name = name;
			if (node != null)
			{
				this.Read(node);
				this.ReadTable(node);
			}
		}

		/// <summary>Reads an operation's info text (a mirorel:info element); a text that does not parse leaves the info as it was.</summary>
		public void g(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			try
			{
				ParseContext parser = new ParseContext(this, null);
				parser.E(true);
				parser.S(text);
				parser.F("/");
				if (parser.d != null)
				{
					this.inputs.Clear();
					this.outputs.Clear();
					this.attributes.Clear();
					this.Read(parser.d);
				}
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>The prefix of the output attributes, empty without one.</summary>
		public string q() { return this.prefix; }

		private void Read(ElementNode info)
		{
			foreach (ScriptAttribute attribute in info.jpm)
			{
				string key = attribute.GetLocalName().ToLower();
				string value = attribute.GetValue();
				if (key.StartsWith("desc"))
				{
					this.Description = value;
				}
				else if (key.StartsWith("title"))
				{
					this.Title = value;
				}
				else if (key.StartsWith("method"))
				{
					this.jrb = value;
				}
				else if (key.StartsWith("prefix"))
				{
					this.prefix = value;
				}
				else if (key == "strict")
				{
					this.h = value.ToLower().Equals("true");
				}
			}
			foreach (ElementNode child in info.E())
			{
				string kind = child.c().ToLower();
				List<Parameter> list = kind == "input" ? this.inputs : kind == "output" ? this.outputs : kind == "attr" ? this.attributes : null;
				if (list != null)
				{
					list.Add(Parameter.Read(child));
				}
			}
		}

		/// <summary>
		/// The parameters of a call: each declared input takes its given value, else its default; a required input
		/// without either, or a value that is not one of the input's eligible values, is refused.
		/// </summary>
		public Item H(Item given, ExecutionContext2 context)
		{
			Item parameters = new Item();
			foreach (Parameter input in this.inputs)
			{
				if (input.Name == "*")
				{
					continue;
				}
				string value = given.ResolveValue(input.Name, true);
				if (value == null)
				{
					value = input.Default;
				}
				if (value == null)
				{
					if (input.Required)
					{
						throw new MIRORELException(this.name, "The operation " + this.name + " requires the input '" + input.Name + "'.");
					}
					continue;
				}
				if (input.Values.Count > 0 && !input.Values.Contains(value))
				{
					throw new MIRORELException(this.name, "The operation " + this.name + " expects one of the following as a value for the input '" + input.Name + "'. The eligible values are: " + string.Join(", ", input.Values));
				}
				parameters.AssignAttribute(input.Name, value);
			}
			return parameters;
		}

		/// <summary>Describes the operation ("info" mode): its usage text goes to the output stream of the run, or out as the "info" attribute of an item when the run writes no stream.</summary>
		public void P(ExecutionContext2 context)
		{
			string text = this.UsageText();
			if (context.jru != null)
			{
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				context.jru.Write(bytes, 0, bytes.Length);
				return;
			}
			Item item = new Item();
			item.AssignAttribute("info", text);
			context.EG(item);
		}

		private string UsageText()
		{
			StringBuilder text = new StringBuilder();
			text.Append("\n\n Usage Info \n-------------\n\n");
			text.Append(" Name".PadRight(16)).Append(string.IsNullOrEmpty(this.Title) ? this.name : this.Title).Append('\n');
			text.Append(" Description".PadRight(16)).Append(this.Description).Append('\n');
			text.Append(" Methods".PadRight(16)).Append(this.jrb).Append('\n');
			Section(text, "Required Input Attributes", this.inputs.FindAll(p => p.Required));
			Section(text, "Optional Input Attributes", this.inputs.FindAll(p => !p.Required));
			Section(text, "Output Attributes", this.outputs);
			Section(text, "Data Attributes", this.attributes);
			return text.ToString();
		}

		private static void Section(StringBuilder text, string title, List<Parameter> parameters)
		{
			if (parameters.Count == 0)
			{
				return;
			}
			text.Append("\n ").Append(title).Append(" \n").Append(new string('-', title.Length + 2)).Append("\n\n");
			foreach (Parameter parameter in parameters)
			{
				text.Append(" ").Append(parameter.Name.PadRight(15)).Append(parameter.Description);
				if (parameter.Default != null)
				{
					text.Append(" (default: ").Append(parameter.Default).Append(')');
				}
				if (parameter.Values.Count > 0)
				{
					text.Append(" (values: ").Append(string.Join(", ", parameter.Values)).Append(')');
				}
				text.Append('\n');
			}
		}

		/// <summary>An input, output or data attribute of the info block.</summary>
		private sealed class Parameter
		{
			public string Name = "";
			public string Description = "";
			public bool Required;
			public string Default;
			public readonly List<string> Values = new List<string>();

			public static Parameter Read(ElementNode element)
			{
				Parameter parameter = new Parameter();
				foreach (ScriptAttribute attribute in element.jpm)
				{
					string key = attribute.GetLocalName().ToLower();
					string value = attribute.GetValue();
					if (key.StartsWith("nam"))
					{
						parameter.Name = value;
					}
					else if (key.StartsWith("desc"))
					{
						parameter.Description = value;
					}
					else if (key.StartsWith("req"))
					{
						parameter.Required = value.ToLower().Equals("true");
					}
					else if (key.StartsWith("def"))
					{
						parameter.Default = value;
					}
					else if (key.StartsWith("value"))
					{
						foreach (string option in value.Split(','))
						{
							parameter.Values.Add(option.Trim());
						}
					}
				}
				return parameter;
			}
		}
	}
}
