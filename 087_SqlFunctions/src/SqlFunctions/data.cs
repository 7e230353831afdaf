/*
 * Builds a SOAP WSDL document as text from a command's input and output columns. The schema can be
 * narrowed to the names present in a sample input item. BuildWsdl drives the Write helpers in a
 * fixed order over one TextBuilder. GetServiceName supplies every element, message and port name.
 * The file also holds a host lookup used for that name, a rich template type whose constructor
 * refuses creation, and a dictionary whose Clone copies its entries.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SqlFunctions
{
	internal sealed class HostLocator
	{
		public static HttpContext GetCurrentHost()
		{
			return null;
		}
	}
	internal sealed class WsdlGenerator
	{
		/// <summary>
		/// Writes, in order: the definitions header, the types schema, one request and one response
		/// message, a port type, a document/literal SOAP-over-HTTP binding, and the service. For a
		/// service name Orders, the elements are Orders and OrdersResponse and the port type is
		/// OrdersPortType.
		/// </summary>
		public string BuildWsdl(CommandResult command, AttributeItem input)
		{
			string baseUrl = GetBaseUrl();
			string namespaceUri = "http://ns.example/ns?MirorelOps/v2/anonymous/";
			string serviceName = GetServiceName();
			string requestName = serviceName;
			string responseName = serviceName + "Response";
			TextBuilder builder = new TextBuilder();
			builder.Append("<definitions name='MelmeTro' ").Append("targetNamespace='").Append(namespaceUri)
				.Append("' ")
				.Append("")
				.Append(namespaceUri)
				.Append("' ")
				.Append("")
				.Append("http://schemas.xmlsoap.org/wsdl/soap/")
				.Append("' ")
				.Append("")
				.Append("http://schemas.xmlsoap.org/wsdl/")
				.Append("'>\r\n");
			builder.Append("<types>\r\n");
			WriteSchema(builder, requestName, responseName, command.Inputs, command.Outputs, input);
			builder.Append("</types>\r\n");
			WriteMessage(builder, "soapReq", "tns:" + requestName);
			WriteMessage(builder, "soapResp", "tns:" + responseName);
			WritePortType(builder, serviceName, "soapReq", "soapResp");
			WriteBinding(builder, serviceName);
			// The endpoint location is the current host URL with ?@soap= appended.
			WriteService(builder, serviceName, command.Description, baseUrl + "?@soap=");
			builder.Append("</definitions>");
			return builder.ToString();
		}

		internal static string GetServiceName()
		{
			if (HostLocator.GetCurrentHost() != null)
			{
				ServiceInfo serviceInfo = HostLocator.GetCurrentHost().GetServiceInfo();
				try
				{
					// The name is the resolved file name of the service URL path with trailing
					// slashes trimmed, cut at its first dot; a file name orders.svc gives orders.
					// A dot at position 0 is kept. Any exception here falls back to MIRORELCall.
					ParsedUri uri = new ParsedUri(serviceInfo.GetUrl());
					string name = MirorelUtils.GetResolvedFileName(uri.GetPath().TrimEnd(new char[1] { '/' }));
					int num = name.IndexOf('.');
					if (num > 0)
					{
						name = StringHelper.Substring(name, 0, num);
					}
					return name;
				}
				catch (Exception)
				{
				}
			}
			return "MIRORELCall";
		}

		private string GetBaseUrl()
		{
			return MirorelUtils.GetCurrentHostUrl();
		}

		private bool HasMultipleValues(AttributeItem input)
		{
			// True when the input item has more than one attribute name; WriteSchema then lists
			// only the columns the input actually holds.
			return input.SelectValues("*").GetCount() > 1;
		}

		private void WriteBinding(TextBuilder builder, string serviceName)
		{
			builder.Append("<binding name='").Append(serviceName).Append("Binding' ")
				.Append("type='")
				.Append("tns")
				.Append(':')
				.Append(serviceName)
				.Append("PortType'>\r\n")
				.Append("<soap:binding transport='")
				.Append("http://schemas.xmlsoap.org/soap/http")
				.Append("'/>\r\n")
				.Append("<operation name='")
				.Append(serviceName)
				.Append("'>\r\n")
				.Append("<soap:operation style='document' soapAction='")
				.Append("http://ns.example/ns?MirorelOps/v2/anonymous/")
				.Append('#')
				.Append(serviceName)
				.Append("'/>\r\n")
				.Append("<input>")
				.Append("<soap:body use='literal'/>")
				.Append("</input>\r\n")
				.Append("<output>")
				.Append("<soap:body use='literal'/>")
				.Append("</output>\r\n")
				.Append("</operation>\r\n")
				.Append("</binding>\r\n");
		}

		private void WriteMessage(TextBuilder builder, string messageName, string elementName)
		{
			// Each message has a single parameters part pointing at a schema element, the
			// document/literal layout the binding declares.
			builder.Append("<message name='").Append(messageName).Append("'>\r\n")
				.Append("<part name='parameters' element='")
				.Append(elementName)
				.Append("'/>\r\n")
				.Append("</message>\r\n");
		}

		private void WritePortType(TextBuilder builder, string serviceName, string requestMessage, string responseMessage)
		{
			builder.Append("<portType name='").Append(serviceName).Append("PortType'>\r\n")
				.Append("<operation name='")
				.Append(serviceName)
				.Append("'>\r\n")
				.Append("<input message='")
				.Append("tns")
				.Append(':')
				.Append(requestMessage)
				.Append("'/>\r\n")
				.Append("<output message='")
				.Append("tns")
				.Append(':')
				.Append(responseMessage)
				.Append("'/>\r\n")
				.Append("</operation>\r\n")
				.Append("</portType>\r\n");
		}

		private void WriteSchema(TextBuilder builder, string requestName, string responseName, ObjectList inputs, ObjectList outputs, AttributeItem input)
		{
			// When filtered, a column is listed only if input holds a value for it; a count lookup
			// that throws counts as 0 and hides the column.
			bool filtered = HasMultipleValues(input);
			builder.Append("<schema targetNamespace='").Append("http://ns.example/ns?MirorelOps/v2/anonymous/")
				.Append("' ")
				.Append("")
				.Append("http://www.w3.org/2001/XMLSchema")
				.Append("' ")
				.Append("elementFormDefault='qualified'>\r\n");
			bool genericItems = false;
			// Any output column named * switches the response to generic types: MIRORELAttr, with
			// a Name and repeated Values, and MIRORELItem, with repeated Attr elements, replacing
			// the column-based item type.
			for (int index = 0; index < outputs.GetCount(); index++)
			{
				if (((GenerationOptions)outputs.Fetch(index)).Separator.Equals("*"))
				{
					genericItems = true;
				}
			}
			if (genericItems)
			{
				builder.Append("<complexType name='MIRORELAttr'>\r\n")
					.Append("<sequence>\r\n")
					.Append("<element name='Name' type='string' />\r\n")
					.Append("<element name='Value' type='string' minOccurs='0' maxOccurs='unbounded' />\r\n")
					.Append("</sequence>\r\n")
					.Append("</complexType>\r\n");
				builder.Append("<complexType name='MIRORELItem'>\r\n")
					.Append("<sequence>\r\n")
					.Append("<element name='Attr' type='tns:MIRORELAttr' minOccurs='0' maxOccurs='unbounded' />\r\n")
					.Append("</sequence>\r\n")
					.Append("</complexType>\r\n");
			}
			else
			{
				// The typed item is named after the response, for example OrdersResponseItem, with
				// one optional element per output column.
				builder.Append("<complexType name='" + responseName + "Item'>\r\n" + "<sequence>\r\n");
				for (int index = 0; index < outputs.GetCount(); index++)
				{
					GenerationOptions column = (GenerationOptions)outputs.Fetch(index);
					string columnName = column.Separator;
					int count = 0;
					try
					{
						count = input.CountValues(columnName);
					}
					catch (Exception)
					{
					}
					if (!filtered || count > 0)
					{
						string maxOccurs = "1";
						// A column name with # after its first character is treated as
						// multi-valued: the last character is dropped and maxOccurs becomes
						// unbounded, so tags# becomes element tags.
						if (columnName.IndexOf('#') > 0)
						{
							columnName = StringHelper.Substring(columnName, 0, columnName.Length - 1);
							maxOccurs = "unbounded";
						}
						builder.Append("<element name='" + columnName + "' type='" + GetTypeName(column) + "' minOccurs='0' maxOccurs='" + maxOccurs + "' />\r\n");
					}
				}
				builder.Append("</sequence>\r\n" + "</complexType>\r\n");
			}
			builder.Append("<element name='").Append(requestName).Append("'>\r\n")
				.Append("<complexType><sequence>\r\n");
			// The request element is an anonymous complex type with one optional element per input
			// column, following the same filtering and # rules as the output columns.
			for (int index = 0; index < inputs.GetCount(); index++)
			{
				GenerationOptions column = (GenerationOptions)inputs.Fetch(index);
				string columnName = column.Separator;
				int count = 0;
				try
				{
					count = input.CountValues(columnName);
				}
				catch (Exception)
				{
				}
				if (!filtered || count > 0)
				{
					string maxOccurs = "1";
					if (columnName.IndexOf('#') > 0)
					{
						columnName = StringHelper.Substring(columnName, 0, columnName.Length - 1);
						maxOccurs = "unbounded";
					}
					builder.Append("<element name='" + columnName + "' type='" + GetTypeName(column) + "' minOccurs='0' maxOccurs='" + maxOccurs + "' />\r\n");
				}
			}
			builder.Append("</sequence></complexType>\r\n")
				.Append("</element>\r\n")
				.Append("<complexType name='")
				.Append(responseName)
				.Append("'><sequence>\r\n");
			// The response type wraps any number of Item elements, typed by the generic or
			// column-based item type chosen above.
			if (genericItems)
			{
				builder.Append("<element" + " name='Item'" + " type='tns:MIRORELItem'" + " minOccurs='0'" + " maxOccurs='unbounded'/>");
			}
			else
			{
				builder.Append("<element" + " name='Item'" + " type='tns:" + responseName + "Item'" + " minOccurs='0'" + " maxOccurs='unbounded'/>");
			}
			builder.Append("</sequence></complexType>\r\n");
			builder.Append("<element name='").Append(responseName).Append("' type='tns:")
				.Append(responseName)
				.Append("'")
				.Append(" />\r\n")
				.Append("</schema>\r\n");
		}

		private void WriteService(TextBuilder builder, string serviceName, string description, string location)
		{
			builder.Append("<service name='").Append(serviceName).Append("Service'>\r\n")
				.Append("<documentation>")
				.Append(description)
				.Append("</documentation>\r\n")
				.Append("<port name='")
				.Append(serviceName)
				.Append("Port' binding='")
				.Append("tns")
				.Append(':')
				.Append(serviceName)
				.Append("Binding'>\r\n")
				.Append("<soap:address location='")
				.Append(location)
				.Append("'/>\r\n")
				.Append("</port>\r\n")
				.Append("</service>\r\n");
		}

		private string GetTypeName(GenerationOptions column)
		{
			// Column types come from Suffix, with string used when Suffix is blank.
			if (MirorelUtils.IsBlank(column.Suffix))
			{
				return "string";
			}
			return column.Suffix;
		}
	}
	internal sealed partial class RichTemplate : ContextLoader
	{
		public RichTemplate(string name, string content)
		{
			// The constructor always throws ProviderException, so creating a rich template through
			// it fails with that error. The members below also throw, except GetRenderer, which
			// returns null.
			throw new ProviderException("mirorel:rich_template", "Not supported in this edition.");
		}

		public ScriptBlock GetRenderer()
		{
			return null;
		}

		public void Render(RequestContext context)
		{
			throw new ProviderException("mirorel:rich_template", "Not supported in this edition.");
		}

		public void Close()
		{
			throw new ProviderException("mirorel:rich_template", "Not supported in this edition.");
		}

		public void Load(DataStream stream)
		{
			throw new ProviderException("mirorel:rich_template", "Not supported in this edition.");
		}
	}
	[DefaultMember("Item")]
	internal sealed class CloneableDictionary : Dictionary<object, object>, ICloneable
	{
		/// <summary>
		/// The copy is a new dictionary holding the same key and value references; the values are
		/// not cloned themselves.
		/// </summary>
		public object Clone()
		{
			CloneableDictionary copy = new CloneableDictionary();
			foreach (KeyValuePair<object, object> item in this)
			{
				copy.Add(item.Key, item.Value);
			}
			return copy;
		}
	}
}
