using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlFunctions
{
	/// <summary>
	/// The info block of a script or operation (the mirorel:info element, as InfoCommand writes it back into a text: its
	/// title, description, keywords, url, properties, connection, restrictuser, restrictrole, other:* and validate
	/// attributes, its inner input, output, attr and ns elements), like 090's CacheInfo (itself like 089's
	/// OperationDescriptor) under 087's names: made for a script or operation name and its file (O, a; eej the file, set by
	/// the script when empty; eew, set for an info the script made itself), read from its text (u: the parts joined, the
	/// text kept for G); the methods it answers (s, set by m), the prefix of its output (f()), an attribute (f(name,
	/// default): PreventCSRF and the other:* ones), the users and roles it is restricted to (eet, eeu), the namespaces it
	/// declares (eeh the prefixes, eei the URIs: the data item gets them), strictness (B, validate="true": the given
	/// parameters are not the input's parent); the input of a call (r: each declared input takes its given value, else its
	/// default; a required input without either, or a value out of the eligible ones, is refused) and the description of
	/// the operation in "info" mode (b: the usage text written to the request stream, else handed to the callback as the
	/// "info" attribute of an item). The readable fields (OperationName, Methods, Properties, Description, OtherAttributes,
	/// keys without "other:") are those that the metadata connection reads. The text is read leniently: attribute values may
	/// be quoted with either quote or not at all, as the formatters' info texts write them.
	/// </summary>
	internal partial class CommandResult
	{
		public string Name;
		public string Description = "";
		public string OperationName;
		public string Methods = "";
		public string Properties = "";
		public SynchronizedHashtable OtherAttributes = new SynchronizedHashtable();
		public ObjectList Inputs = new ObjectList();
		public ObjectList Outputs = new ObjectList();

		public string Title = "";
		public string eej;
		public bool eew;
		public string eet;
		public string eeu;
		public bool B;
		public ObjectList eeh = new ObjectList();
		public ObjectList eei = new ObjectList();

		private string prefix = "";
		private string text;
		private readonly Dictionary<string, string> attributes = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
		private readonly List<Parameter> inputs = new List<Parameter>();
		private readonly List<Parameter> outputs = new List<Parameter>();
		private readonly List<Parameter> dataAttributes = new List<Parameter>();

		private static readonly Regex Tag = new Regex("<\\s*(?:[\\w.-]+:)?([\\w.-]+)((?:[^>\"']|\"[^\"]*\"|'[^']*')*)>", RegexOptions.Compiled);
		private static readonly Regex Attribute = new Regex("([\\w.:-]+)\\s*=\\s*(?:\"([^\"]*)\"|'([^']*)'|([^\\s>/]+))", RegexOptions.Compiled);

		/// <summary>The info of the script or operation name, read from its file (a script file or the kind of built-in script).</summary>
		public CommandResult(string name, string file)
		{
			this.Name = name;
			this.OperationName = name;
			this.eej = file;
		}

		public string O() { return this.Name; }

		public string a() { return this.eej; }

		public string G() { return this.text ?? ""; }

		public string s() { return this.Methods; }

		public void m(string methods) { this.Methods = methods ?? ""; }

		public string f() { return this.prefix; }

		public string f(string name, string defaultValue)
		{
			string value;
			return this.attributes.TryGetValue(name, out value) ? value : defaultValue;
		}

		/// <summary>Reads the info from its text, given in parts (InfoCommand: the start tag, the inner text, the end tag).</summary>
		public void u(string[] parts)
		{
			StringBuilder joined = new StringBuilder();
			foreach (string part in parts)
			{
				joined.Append(part);
			}
			this.text = joined.ToString();
			bool first = true;
			foreach (Match tag in Tag.Matches(this.text))
			{
				string kind = tag.Groups[1].Value.ToLowerInvariant();
				Dictionary<string, string> values = ReadAttributes(tag.Groups[2].Value);
				if (first)
				{
					first = false;
					this.ReadInfo(values);
					continue;
				}
				if (kind == "ns")
				{
					string nsPrefix, uri;
					if (values.TryGetValue("prefix", out nsPrefix) && values.TryGetValue("name", out uri))
					{
						this.eeh.Add(nsPrefix);
						this.eei.Add(uri);
					}
					continue;
				}
				List<Parameter> list = kind == "input" ? this.inputs : kind == "output" ? this.outputs : kind == "attr" ? this.dataAttributes : null;
				if (list != null)
				{
					Parameter parameter = Parameter.Read(values);
					list.Add(parameter);
					(kind == "input" ? this.Inputs : kind == "output" ? this.Outputs : null)?.Add(parameter.Name);
				}
			}
		}

		private static Dictionary<string, string> ReadAttributes(string text)
		{
			Dictionary<string, string> values = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
			foreach (Match attribute in Attribute.Matches(text))
			{
				string value = attribute.Groups[2].Success ? attribute.Groups[2].Value : attribute.Groups[3].Success ? attribute.Groups[3].Value : attribute.Groups[4].Value;
				values[attribute.Groups[1].Value] = System.Net.WebUtility.HtmlDecode(value);
			}
			return values;
		}

		private void ReadInfo(Dictionary<string, string> values)
		{
			foreach (KeyValuePair<string, string> entry in values)
			{
				string key = entry.Key.ToLowerInvariant();
				string value = entry.Value;
				this.attributes[entry.Key] = value;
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
					this.Methods = value;
				}
				else if (key.StartsWith("prefix"))
				{
					this.prefix = value;
				}
				else if (key.StartsWith("prop"))
				{
					this.Properties = value;
				}
				else if (key == "restrictuser")
				{
					this.eet = value;
				}
				else if (key == "restrictrole")
				{
					this.eeu = value;
				}
				else if (key == "validate")
				{
					this.B = value.ToLowerInvariant().Equals("true");
				}
				else if (key.StartsWith("other:"))
				{
					this.OtherAttributes.Put(entry.Key.Substring("other:".Length), value);
				}
			}
		}

		/// <summary>The input of a call: each declared input takes its given value, else its default; a required input without
		/// either, or a value that is not one of the input's eligible values, is refused.</summary>
		public AttributeItem r(AttributeItem given, RequestContext context)
		{
			AttributeItem parameters = new AttributeItem("_input");
			foreach (Parameter input in this.inputs)
			{
				if (input.Name == "*" || input.Name.Length == 0)
				{
					continue;
				}
				string value = given == null ? null : given.GetFirstValue(input.Name, true);
				if (value == null)
				{
					value = input.Default;
				}
				if (value == null)
				{
					if (input.Required)
					{
						throw new ProviderException(this.Name, "The operation " + this.Name + " requires the input '" + input.Name + "'.");
					}
					continue;
				}
				if (input.Values.Count > 0 && !input.Values.Contains(value))
				{
					throw new ProviderException(this.Name, "The operation " + this.Name + " expects one of the following as a value for the input '" + input.Name + "'. The eligible values are: " + string.Join(", ", input.Values));
				}
				parameters.SetAttribute(input.Name, value);
			}
			return parameters;
		}

		/// <summary>Describes the operation ("info" mode): its usage text goes to the request stream of the run, or out as the
		/// "info" attribute of an item when the run writes no stream.</summary>
		public void b(RequestContext context)
		{
			string usage = this.UsageText();
			if (context.requestStream != null)
			{
				context.requestStream.WI(Encoding.UTF8.GetBytes(usage));
				return;
			}
			AttributeItem item = new AttributeItem("info");
			item.SetAttribute("info", usage);
			context.InvokeCallback(item);
		}

		private string UsageText()
		{
			StringBuilder usage = new StringBuilder();
			usage.Append("\n\n Usage Info \n-------------\n\n");
			usage.Append(" Name".PadRight(16)).Append(string.IsNullOrEmpty(this.Title) ? this.Name : this.Title).Append('\n');
			usage.Append(" Description".PadRight(16)).Append(this.Description).Append('\n');
			usage.Append(" Methods".PadRight(16)).Append(this.Methods).Append('\n');
			Section(usage, "Required Input Attributes", this.inputs.FindAll(p => p.Required));
			Section(usage, "Optional Input Attributes", this.inputs.FindAll(p => !p.Required));
			Section(usage, "Output Attributes", this.outputs);
			Section(usage, "Data Attributes", this.dataAttributes);
			return usage.ToString();
		}

		private static void Section(StringBuilder usage, string title, List<Parameter> parameters)
		{
			if (parameters.Count == 0)
			{
				return;
			}
			usage.Append("\n ").Append(title).Append(" \n").Append(new string('-', title.Length + 2)).Append("\n\n");
			foreach (Parameter parameter in parameters)
			{
				usage.Append(" ").Append(parameter.Name.PadRight(15)).Append(parameter.Description);
				if (parameter.Default != null)
				{
					usage.Append(" (default: ").Append(parameter.Default).Append(')');
				}
				if (parameter.Values.Count > 0)
				{
					usage.Append(" (values: ").Append(string.Join(", ", parameter.Values)).Append(')');
				}
				usage.Append('\n');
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

			public static Parameter Read(Dictionary<string, string> values)
			{
				Parameter parameter = new Parameter();
				foreach (KeyValuePair<string, string> entry in values)
				{
					string key = entry.Key.ToLowerInvariant();
					if (key.StartsWith("nam"))
					{
						parameter.Name = entry.Value;
					}
					else if (key.StartsWith("desc"))
					{
						parameter.Description = entry.Value;
					}
					else if (key.StartsWith("req"))
					{
						parameter.Required = entry.Value.ToLowerInvariant().Equals("true");
					}
					else if (key.StartsWith("def"))
					{
						parameter.Default = entry.Value;
					}
					else if (key.StartsWith("value"))
					{
						foreach (string option in entry.Value.Split(','))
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
