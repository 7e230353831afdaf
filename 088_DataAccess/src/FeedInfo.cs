using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace DataAccess
{
	/// <summary>
	/// The info block of a script (mirorel:info; InfoProvider reads it, ScriptElement runs and describes the script with it,
	/// RelationalDataAccess lists the script as a table or procedure, WsdlGenerator writes its WSDL). It follows 087's
	/// CommandResult (087_SqlFunctions/src/SqlFunctions/CommandResult*.cs, ScriptContextValues.cs: read from the info's text, u; the call's
	/// input; the usage text of "info" mode, as 090's CacheInfo) under 088's names: jxg the file (eej), jxr made by
	/// the script itself (eew), f()/a() the methods (s/m), q() the output prefix (f()), E an attribute (f(name, default)), j and
	/// e the restricted users and roles (eet, eeu), jxe and jxf the declared namespace prefixes and URIs (eeh, eei), x the
	/// element kept under each method (j), Y "info" mode (b), V the call's input (r), U a data script's input (n); T and X the
	/// inputs and outputs (FeedInfoParameter, as WsdlGenerator reads them), Attributes the other:* attributes (OtherAttributes).
	/// </summary>
	internal sealed partial class FeedInfo
	{
		private readonly string name;
		private readonly List<FeedInfoParameter> attributes = new List<FeedInfoParameter>();
		private readonly Dictionary<string, string> infoAttributes = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
		private KeyValueMap<string, ParseNode> operations;
		private string prefix = "";
		private string text;

		public string Title = "";
		public string Description = "";
		public string OperationName;
		public string Methods = "";
		public string Properties = "";
		/// <summary>The other:* attributes of the info, without their prefix (isinternal, IsHidden, ...).</summary>
		public KeyValueMap<string, string> Attributes = new KeyValueMap<string, string>();
		/// <summary>The inputs and the outputs (FeedInfoParameter).</summary>
		public ObjectList T = new ObjectList();
		public ObjectList X = new ObjectList();
		/// <summary>The file of the script.</summary>
		public string jxg;
		/// <summary>The info was made by the script, which declares none.</summary>
		public bool jxr;
		/// <summary>The users and the roles the script is restricted to.</summary>
		public string j;
		public string e;
		/// <summary>The prefixes and the URIs of the namespaces the info declares.</summary>
		public ObjectList jxe = new ObjectList();
		public ObjectList jxf = new ObjectList();

		/// <summary>The info of a script name and its file (ScriptElement, 087's CommandResult(name, file)).</summary>
		public FeedInfo(string name, string file)
		{
			this.name = name;
			this.OperationName = name;
			this.jxg = file;
		}

		private static readonly Regex Tag = new Regex("<\\s*(?:[\\w.-]+:)?([\\w.-]+)((?:[^>\"']|\"[^\"]*\"|'[^']*')*)>", RegexOptions.Compiled);
		private static readonly Regex Attribute = new Regex("([\\w.:-]+)\\s*=\\s*(?:\"([^\"]*)\"|'([^']*)'|([^\\s>/]+))", RegexOptions.Compiled);

		/// <summary>
		/// Reads the info from its text, given in parts (InfoProvider: the start tag, the inner text, the end tag; 087's
		/// CommandResult.u): the first tag is the info's, then its ns, input, output and attr tags.
		/// </summary>
		internal void u(string[] parts)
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
						this.jxe.x(nsPrefix);
						this.jxf.x(uri);
					}
				}
				else if (kind == "input")
				{
					this.T.x(FeedInfoParameter.Read(values));
				}
				else if (kind == "output")
				{
					this.X.x(FeedInfoParameter.Read(values));
				}
				else if (kind == "attr")
				{
					this.attributes.Add(FeedInfoParameter.Read(values));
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
				this.infoAttributes[entry.Key] = value;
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
					this.j = value;
				}
				else if (key == "restrictrole")
				{
					this.e = value;
				}
				else if (key.StartsWith("other:"))
				{
					this.Attributes.Put(entry.Key.Substring("other:".Length), value);
				}
			}
		}

		/// <summary>The name and the file of the script, and the info element as text (ScriptElement.WriteInfo; 087's O, a, G).</summary>
		public string p() { return this.name; }

		public string x() { return this.jxg; }

		public string h() { return this.text ?? ""; }

		/// <summary>The methods the script answers.</summary>
		public string f() { return this.Methods; }

		public void a(string methods) { this.Methods = methods ?? ""; }

		/// <summary>The prefix of the output attributes, empty without one.</summary>
		public string q() { return this.prefix; }

		/// <summary>An attribute of the info element (PreventCSRF), else the default.</summary>
		public string E(string attributeName, string defaultValue)
		{
			string value;
			return this.infoAttributes.TryGetValue(attributeName, out value) ? value : defaultValue;
		}

		/// <summary>The element of a child script kept under each method it answers (087's CommandResult.j, 089's RegisterOperations).</summary>
		public void x(string methods, ParseNode element)
		{
			if (StringUtil.IsNullOrEmpty(methods) || element == null)
			{
				return;
			}
			string[] names = StringUtil.Split(methods, true, ",");
			if (this.operations == null)
			{
				this.operations = new KeyValueMap<string, ParseNode>();
			}
			for (int index = 0; index < names.Length; index++)
			{
				string method = names[index].Trim().ToLower();
				if (method.Length > 0 && !this.operations.ContainsKey(method))
				{
					this.operations.Put(method, element);
				}
			}
		}

		/// <summary>
		/// The input of a call (090's CacheInfo.H, 087's r): each declared input takes its given value, else its default; a
		/// required input without either, or a value that is not one of the input's eligible values, is refused.
		/// </summary>
		public DataItem V(DataItem given, ExecutionContext context)
		{
			DataItem parameters = new DataItem();
			for (int index = 0; index < this.T.f(); index++)
			{
				FeedInfoParameter input = (FeedInfoParameter)this.T.h(index);
				if (input.N == "*" || input.N.Length == 0)
				{
					continue;
				}
				string value = given == null ? null : given.GetValue(input.N, true);
				if (value == null)
				{
					value = input.Default;
				}
				if (value == null)
				{
					if (input.Required)
					{
						throw new ProviderException(this.name, "The operation " + this.name + " requires the input '" + input.N + "'.");
					}
					continue;
				}
				if (input.Values.Count > 0 && !input.Values.Contains(value))
				{
					throw new ProviderException(this.name, "The operation " + this.name + " expects one of the following as a value for the input '" + input.N + "'. The eligible values are: " + string.Join(", ", input.Values));
				}
				parameters.SetValue(input.N, value);
			}
			return parameters;
		}

		/// <summary>
		/// The input of a data script's call (.rsd/.rsc; 087's CommandResult.n): the inputs as V takes them, then its attributes
		/// (attr), each one value from the posted data (_postdata) else the given input; more than one given value, or a value
		/// that is not one of the eligible ones, is refused.
		/// </summary>
		public DataItem U(DataItem given, ExecutionContext context)
		{
			DataItem parameters = this.V(given, context);
			DataItem posted = context.xT("_postdata");
			foreach (FeedInfoParameter attribute in this.attributes)
			{
				if (attribute.N == "*" || attribute.N.Length == 0)
				{
					continue;
				}
				if (given != null && given.CountValues(attribute.N, true) > 1)
				{
					throw new ProviderException(this.name, "The data table " + this.name + " expects a single value for the attribute '" + attribute.N + "'. More than one value was provided.");
				}
				string value = posted == null ? null : posted.GetValue(attribute.N, false);
				if (value == null && given != null)
				{
					value = given.GetValue(attribute.N, true);
				}
				if (value == null)
				{
					continue;
				}
				if (attribute.Values.Count > 0 && !attribute.Values.Contains(value))
				{
					throw new ProviderException(this.name, "The data table " + this.name + " expects one of the following as a value for the attribute '" + attribute.N + "'. The eligible values are: " + string.Join(", ", attribute.Values));
				}
				parameters.SetValue(attribute.N, value);
			}
			return parameters;
		}

		/// <summary>Describes the script ("info" mode, 090's CacheInfo.P): its usage text goes to the stream of the run, else out as the "info" attribute of an item.</summary>
		public void Y(ExecutionContext context)
		{
			string text = this.UsageText();
			StreamWrapper stream = context.pY();
			if (stream != null)
			{
				stream.Write(Encoding.UTF8.GetBytes(text));
				return;
			}
			DataItem item = new DataItem();
			item.SetValue("info", text);
			context.xF(item);
		}

		private string UsageText()
		{
			StringBuilder text = new StringBuilder();
			text.Append("\n\n Usage Info \n-------------\n\n");
			text.Append(" Name".PadRight(16)).Append(string.IsNullOrEmpty(this.Title) ? this.name : this.Title).Append('\n');
			text.Append(" Description".PadRight(16)).Append(this.Description).Append('\n');
			text.Append(" Methods".PadRight(16)).Append(this.Methods).Append('\n');
			List<FeedInfoParameter> inputs = new List<FeedInfoParameter>();
			List<FeedInfoParameter> outputs = new List<FeedInfoParameter>();
			for (int index = 0; index < this.T.f(); index++)
			{
				inputs.Add((FeedInfoParameter)this.T.h(index));
			}
			for (int index = 0; index < this.X.f(); index++)
			{
				outputs.Add((FeedInfoParameter)this.X.h(index));
			}
			Section(text, "Required Input Attributes", inputs.FindAll(p => p.Required));
			Section(text, "Optional Input Attributes", inputs.FindAll(p => !p.Required));
			Section(text, "Output Attributes", outputs);
			Section(text, "Data Attributes", this.attributes);
			return text.ToString();
		}

		private static void Section(StringBuilder text, string title, List<FeedInfoParameter> parameters)
		{
			if (parameters.Count == 0)
			{
				return;
			}
			text.Append("\n ").Append(title).Append(" \n").Append(new string('-', title.Length + 2)).Append("\n\n");
			foreach (FeedInfoParameter parameter in parameters)
			{
				text.Append(" ").Append(parameter.N.PadRight(15)).Append(parameter.Description);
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
	}

	/// <summary>
	/// An input, output or data attribute of an info block (FeedInfo.T and X; WsdlGenerator reads N the name and C the type):
	/// 087's CommandResult.Parameter, with the type (xs:type, as 087's FeedParser reads an info's inputs) that the WSDL writer reads.
	/// </summary>
	internal sealed class FeedInfoParameter
	{
		public string N = "";
		public string C;
		public string Description = "";
		public bool Required;
		public string Default;
		public readonly List<string> Values = new List<string>();

		internal static FeedInfoParameter Read(Dictionary<string, string> values)
		{
			FeedInfoParameter parameter = new FeedInfoParameter();
			foreach (KeyValuePair<string, string> entry in values)
			{
				string key = entry.Key.ToLowerInvariant();
				string value = entry.Value;
				if (key.StartsWith("nam"))
				{
					parameter.N = value;
				}
				else if (key.StartsWith("desc"))
				{
					parameter.Description = value;
				}
				else if (key.StartsWith("req"))
				{
					parameter.Required = value.ToLowerInvariant().Equals("true");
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
				else if (key == "xs:type")
				{
					parameter.C = value;
				}
			}
			return parameter;
		}
	}
}
