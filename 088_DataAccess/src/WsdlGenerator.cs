/*
 * Builds WSDL text describing one SOAP operation for a feed, in document style with literal bodies
 * over HTTP. BuildWsdl writes the sections in a fixed order: schema types, request and response
 * messages, port type, binding and service. Each section refers to the one before it by names
 * derived from a single service name. Inputs come from feed.T and outputs from feed.X, and the
 * input item can narrow both lists. Text is appended directly to a TextBuffer with CRLF line ends.
 */
using System;

namespace DataAccess {
  internal sealed class WsdlGenerator {
    /// <summary>
    /// Service name comes from the request path's last part without extension, e.g. "orders.mirorel"
    /// gives "orders"; any failure or missing context yields "MIRORELCall".
    /// </summary>
    internal static string GetServiceName() {
      // ContextProvider.CurrentContext returns null, so this method returns "MIRORELCall".
      if (ContextProvider.CurrentContext() != null) {
        ITextReader reader = ContextProvider.CurrentContext().OpenSection();
        try {
          SIM sim = new SIM(reader.ReadOptionalText());
          string text = AttributeKeys.n(sim.GetPath().TrimEnd(new char[]{'/'}));
          // Only the text before the first '.' is kept, and only when the dot is not the first
          // character, so orders.v2.x gives orders and .hidden stays whole.
          int num = text.IndexOf('.');
          if (num > 0) {
            text = StringSlicer.T(text, 0, num);
          }
          return text;
        }
        catch (Exception) {
        }
      }
      return "MIRORELCall";
    }
    public string BuildWsdl(FeedInfo feed, DataItem input) {
      string baseUrl = GetBaseUrl();
      string targetNamespace = "http://www.melmetro.com/ns?MirorelOps/v2/anonymous/";
      // Example: service name orders yields request element orders, response element and type
      // ordersResponse, item type ordersResponseItem, ordersPortType, ordersBinding, ordersService
      // and ordersPort. Renaming any of these must be matched wherever it is referenced.
      string serviceName = GetServiceName();
      string requestName = serviceName;
      string responseName = serviceName + "Response";
      var wsdl = new TextBuffer();
      wsdl.Append("<definitions name='MelmeTro' ").Append("targetNamespace='").Append(targetNamespace).Append("' ").Append("xmlns:tns='").Append(targetNamespace).Append("' ").Append("xmlns:soap='").Append("http://schemas.xmlsoap.org/wsdl/soap/").Append("' ").Append("xmlns='").Append("http://schemas.xmlsoap.org/wsdl/").Append("'>\r\n");
      wsdl.Append("<types>\r\n");
      AppendTypes(wsdl, requestName, responseName, feed.T, feed.X, input);
      wsdl.Append("</types>\r\n");
      // The message names soapReq and soapResp are fixed, and they must match the names given to
      // AppendPortType.
      AppendMessage(wsdl, "soapReq", "tns:" + requestName);
      AppendMessage(wsdl, "soapResp", "tns:" + responseName);
      AppendPortType(wsdl, serviceName, "soapReq", "soapResp");
      AppendBinding(wsdl, serviceName);
      // The endpoint address is GetBaseUrl() followed by "?@soap=", and the service documentation
      // text is feed.jxg.
      AppendService(wsdl, serviceName, feed.jxg, baseUrl + "?@soap=");
      wsdl.Append("</definitions>");
      return wsdl.ToString();
    }
    private string GetBaseUrl() {
      return AttributeKeys.n();
    }
    private bool HasMultipleAttributes(DataItem item) {
      return item.S("*").f() > 1;
    }
    private void AppendBinding(TextBuffer buffer, string serviceName) {
      // soapAction is the target namespace, then '#', then the service name. The binding type must
      // name the port type written by AppendPortType.
      buffer.Append("<binding name='").Append(serviceName).Append("Binding' ").Append("type='").Append("tns").Append(':').Append(serviceName).Append("PortType'>\r\n").Append("<soap:binding transport='").Append("http://schemas.xmlsoap.org/soap/http").Append("'/>\r\n").Append("<operation name='").Append(serviceName).Append("'>\r\n").Append("<soap:operation style='document' soapAction='").Append("http://www.melmetro.com/ns?MirorelOps/v2/anonymous/").Append('#').Append(serviceName).Append("'/>\r\n").Append("<input>").Append("<soap:body use='literal'/>").Append("</input>\r\n").Append("<output>").Append("<soap:body use='literal'/>").Append("</output>\r\n").Append("</operation>\r\n").Append("</binding>\r\n");
    }
    private void AppendMessage(TextBuffer buffer, string messageName, string elementName) {
      buffer.Append("<message name='").Append(messageName).Append("'>\r\n").Append("<part name='parameters' element='").Append(elementName).Append("'/>\r\n").Append("</message>\r\n");
    }
    private void AppendPortType(TextBuffer buffer, string serviceName, string inputMessage, string outputMessage) {
      buffer.Append("<portType name='").Append(serviceName).Append("PortType'>\r\n").Append("<operation name='").Append(serviceName).Append("'>\r\n").Append("<input message='").Append("tns").Append(':').Append(inputMessage).Append("'/>\r\n").Append("<output message='").Append("tns").Append(':').Append(outputMessage).Append("'/>\r\n").Append("</operation>\r\n").Append("</portType>\r\n");
    }
    private void AppendTypes(TextBuffer buffer, string requestName, string responseName, ObjectList inputs, ObjectList outputs, DataItem input) {
      // When HasMultipleAttributes(input) is true, a parameter is described only if input.g(name)
      // is positive, and a throwing g leaves the count at 0, which drops it. Otherwise every
      // parameter is described.
      bool filterByInput = HasMultipleAttributes(input);
      buffer.Append("<schema targetNamespace='").Append("http://www.melmetro.com/ns?MirorelOps/v2/anonymous/").Append("' ").Append("xmlns='").Append("http://www.w3.org/2001/XMLSchema").Append("' ").Append("elementFormDefault='qualified'>\r\n");
      bool anyAttributes = false;
      for (int i = 0; i < outputs.f(); i++) {
        // A single output parameter named "*" switches to the generic MIRORELAttr and MIRORELItem
        // types, which hold a name with repeated string values. This replaces the
        // one-element-per-output item type.
        if (((FeedInfoParameter) outputs.f(i)).N.Equals("*")) {
          anyAttributes = true;
        }
      }
      if (anyAttributes) {
        buffer.Append("<complexType name='MIRORELAttr'>\r\n").Append("<sequence>\r\n").Append("<element name='Name' type='string' />\r\n").Append("<element name='Value' type='string' minOccurs='0' maxOccurs='unbounded' />\r\n").Append("</sequence>\r\n").Append("</complexType>\r\n").Append("<complexType name='MIRORELItem'>\r\n").Append("<sequence>\r\n").Append("<element name='Attr' type='tns:MIRORELAttr' minOccurs='0' maxOccurs='unbounded' />\r\n").Append("</sequence>\r\n").Append("</complexType>\r\n");
      }
      else {
        buffer.Append("<complexType name='" + responseName + "Item'>\r\n").Append("<sequence>\r\n");
        for (int i = 0; i < outputs.f(); i++) {
          FeedInfoParameter output = (FeedInfoParameter) outputs.f(i);
          string attrName = output.N;
          int count = 0;
          try {
            count = input.g(attrName);
          }
          catch (Exception) {
          }
          if (!filterByInput || count > 0) {
            string maxOccurs = "1";
            // A name with '#' after its first character loses its last character and may repeat,
            // so tags# becomes element tags with maxOccurs unbounded; every element has minOccurs
            // 0.
            if (attrName.IndexOf('#') > 0) {
              attrName = StringSlicer.T(attrName, 0, attrName.Length - 1);
              maxOccurs = "unbounded";
            }
            buffer.Append("<element name='" + attrName + "' type='" + GetXmlType(output) + "' minOccurs='0' maxOccurs='" + maxOccurs + "' />\r\n");
          }
        }
        buffer.Append("</sequence>\r\n").Append("</complexType>\r\n");
      }
      // The request is a global element named after the service that holds the input parameters,
      // with the same '#' and filtering rules as the outputs.
      buffer.Append("<element name='").Append(requestName).Append("'>\r\n").Append("<complexType><sequence>\r\n");
      for (int j = 0; j < inputs.f(); j++) {
        FeedInfoParameter inputInfo = (FeedInfoParameter) inputs.f(j);
        string attrName = inputInfo.N;
        int count = 0;
        try {
          count = input.g(attrName);
        }
        catch (Exception) {
        }
        if (!filterByInput || count > 0) {
          string maxOccurs = "1";
          if (attrName.IndexOf('#') > 0) {
            attrName = StringSlicer.T(attrName, 0, attrName.Length - 1);
            maxOccurs = "unbounded";
          }
          buffer.Append("<element name='" + attrName + "' type='" + GetXmlType(inputInfo) + "' minOccurs='0' maxOccurs='" + maxOccurs + "' />\r\n");
        }
      }
      buffer.Append("</sequence></complexType>\r\n").Append("</element>\r\n").Append("<complexType name='").Append(responseName).Append("'><sequence>\r\n");
      // The response type is an unbounded sequence of Item elements of either the generic or the
      // per-feed item type, and a global element of the same name uses it.
      if (anyAttributes) {
        buffer.Append("<element name='Item' type='tns:MIRORELItem' minOccurs='0' maxOccurs='unbounded'/>");
      }
      else {
        buffer.Append("<element name='Item' type='tns:" + responseName + "Item' minOccurs='0' maxOccurs='unbounded'/>");
      }
      buffer.Append("</sequence></complexType>\r\n").Append("<element name='").Append(responseName).Append("' type='tns:").Append(responseName).Append("' />\r\n").Append("</schema>\r\n");
    }
    private void AppendService(TextBuffer buffer, string serviceName, string documentation, string location) {
      buffer.Append("<service name='").Append(serviceName).Append("Service'>\r\n").Append("<documentation>").Append(documentation).Append("</documentation>\r\n").Append("<port name='").Append(serviceName).Append("Port' binding='").Append("tns").Append(':').Append(serviceName).Append("Binding'>\r\n").Append("<soap:address location='").Append(location).Append("'/>\r\n").Append("</port>\r\n").Append("</service>\r\n");
    }
    private string GetXmlType(FeedInfoParameter attribute) {
      // attribute.C is used as the schema type unless AttributeKeys.o(attribute.C) holds, in which
      // case the type is string; the text is written as given, without a namespace prefix.
      if (AttributeKeys.o(attribute.C)) {
        return "string";
      }
      return attribute.C;
    }
  }
}
