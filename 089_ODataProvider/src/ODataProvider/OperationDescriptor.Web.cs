// The members OperationDescriptor's info mode and inputs name, read from their call sites and 087's twins: RequestContext
// Format is the run's options (087's context.options, here I), whose FormatName is the output format that the request's
// @-commands set (087's Charset: infocon, wsdl, iqy, ...), Result the body written in place of the run's output (087's
// Content, bytes: TextUtil.Encode gives a text's UTF-8 bytes), FormatOptions the formatting options (087's TraceLog:
// KeyFactory.SetOption appends one as 087's MirorelUtils.AppendLogLine, HasOption finds one as ContainsLogText) and
// QueryTable the query of the web request. GetServiceItem is the run's meta item (087 puts rss:link on "_meta");
// GetResponse the web response's headers and GetBaseUrl the web host's address: a driver runs under no web host, so
// there is none (087's GetCurrentHostUrl gives "" without a host). ValueLookup reads a value of that query by name;
// WsdlGenerator describes the operation as a WSDL document (its plainest form: one operation, its inputs and outputs).
using System;
using System.Text;

namespace ODataProvider {
    internal sealed partial class RequestContext {
        public FeatureFlags Format { get { return I; } }

        public ODataEntryDocument GetServiceItem() { return GetOrCreateInput("_meta"); }

        public ODataEntryDocument GetResponse(string name) { return null; }
    }

    internal sealed partial class FeatureFlags {
        public string FormatName;
        public byte[] Result;
        public string FormatOptions;
        public string QueryTable;
    }

    internal static partial class TextUtil {
        public static byte[] Encode(string text) { return W(text); }
    }

    internal static partial class KeyFactory {
        public static string GetBaseUrl() { return ""; }

        public static void SetOption(string option, FeatureFlags flags) {
            if (option != null && flags != null) {
                flags.FormatOptions = (flags.FormatOptions ?? "") + "\t" + option;
            }
        }

        public static bool HasOption(string option, FeatureFlags flags) {
            return option != null && flags != null && flags.FormatOptions != null && flags.FormatOptions.IndexOf(option, StringComparison.OrdinalIgnoreCase) != -1;
        }

        /// <summary>The time of the Excel workbook's Created property (UTC, ISO 8601 as Excel writes it).</summary>
        public static string GetTimestamp() { return DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"); }

        /// <summary>A value made comparable for the script/iframe check of IsSafeInput: lower case, so that "&lt;SCRIPT" is caught.</summary>
        public static string Normalize(string value) { return StringUtil.NU(value); }
    }

    public static partial class StringUtil {
        /// <summary>An operation name as a key (087's and 088's NormalizeName: lower case), trimmed as its list gives it.</summary>
        public static string NormalizeName(string name) { return name == null ? null : name.Trim().ToLowerInvariant(); }
    }

    /// <summary>A value of the web request's query ("name=value&amp;...", values URL-decoded) by name, case ignored.</summary>
    internal sealed class ValueLookup {
        private readonly string query;

        public ValueLookup(string query) { this.query = query ?? ""; }

        public string Get(string name) {
            foreach (string pair in query.TrimStart('?').Split('&')) {
                int equals = pair.IndexOf('=');
                string key = Uri.UnescapeDataString((equals < 0 ? pair : pair.Substring(0, equals)).Replace('+', ' '));
                if (name != null && key.Equals(name, StringComparison.OrdinalIgnoreCase)) {
                    return equals < 0 ? "" : Uri.UnescapeDataString(pair.Substring(equals + 1).Replace('+', ' '));
                }
            }
            return null;
        }
    }

    internal sealed class WsdlGenerator {
        public string Generate(OperationDescriptor info, ODataEntryDocument input) {
            string name = KeyFactory.XmlEscape(info.GetServiceName() ?? "");
            StringBuilder wsdl = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
            wsdl.Append("<definitions name=\"").Append(name).Append("\" xmlns=\"http://schemas.xmlsoap.org/wsdl/\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\n");
            Message(wsdl, name + "Input", info.Inputs);
            Message(wsdl, name + "Output", info.Outputs);
            wsdl.Append(" <portType name=\"").Append(name).Append("PortType\">\n  <operation name=\"").Append(name).Append("\">\n");
            wsdl.Append("   <documentation>").Append(KeyFactory.XmlEscape(info.GetDescription() ?? "")).Append("</documentation>\n");
            wsdl.Append("   <input message=\"").Append(name).Append("Input\"/>\n   <output message=\"").Append(name).Append("Output\"/>\n  </operation>\n </portType>\n</definitions>\n");
            return wsdl.ToString();
        }

        private static void Message(StringBuilder wsdl, string name, ObjectList parameters) {
            wsdl.Append(" <message name=\"").Append(name).Append("\">\n");
            foreach (OperationParameter parameter in parameters) {
                wsdl.Append("  <part name=\"").Append(KeyFactory.XmlEscape(parameter.Name)).Append("\" type=\"xsd:string\"/>\n");
            }
            wsdl.Append(" </message>\n");
        }
    }
}
