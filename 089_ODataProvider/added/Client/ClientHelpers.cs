// Small types of the OData client that no part holds.
// ConnectionPropertyMapper throws ResourceResolver.CreateError("Connection", message) beside
// LocalizedMessages.CreateError("Connection", message) in the same file: one factory under two names.
global using ResourceResolver = ODataProvider.LocalizedMessages;
using System;
using System.Collections.Generic;

namespace ODataProvider {
    /// <summary>The form of a LIKE pattern that ODataQueryBuilder.BuildStringFunction can send as an OData string
    /// function: f tells it from the wildcards, as the caller trims them ("%v%" contains, "v%" startswith, "%v" endswith,
    /// no wildcard eq); a pattern with another wildcard (an inner % or an _) is None, for which the caller writes no
    /// clause.</summary>
    internal static class Pij {
        internal enum HF { None, Exact, StartsWith, EndsWith, Contains }

        public static HF f(string pattern) {
            if (pattern == null) {
                return HF.None;
            }
            bool leading = pattern.StartsWith("%");
            bool trailing = pattern.Length > (leading ? 1 : 0) && pattern.EndsWith("%");
            string inner = pattern.Substring(leading ? 1 : 0, pattern.Length - (leading ? 1 : 0) - (trailing ? 1 : 0));
            if (inner.IndexOf('%') > -1 || inner.IndexOf('_') > -1) {
                return HF.None;
            }
            if (leading && trailing) {
                return HF.Contains;
            }
            if (trailing) {
                return HF.StartsWith;
            }
            if (leading) {
                return HF.EndsWith;
            }
            return HF.Exact;
        }
    }

    /// <summary>An attribute of the element that the XML reader just read (ComponentWrapper's GetHeaderName, ...Value,
    /// ...Prefix and ...Owner): A its local name, Q its namespace, t its prefix, u its value (MetadataParser reads
    /// GetHeaderOwner as the attribute's value: EntityType, Name, ...).</summary>
    internal partial class XmlAttributeInfo {
        private readonly string name;
        private readonly string ns;
        private readonly string prefix;
        private readonly string value;

        public XmlAttributeInfo(string name, string ns, string prefix, string value) {
            this.name = name;
            this.ns = ns;
            this.prefix = prefix;
            this.value = value;
        }

        public string A() { return name; }
        public string Q() { return ns; }
        public string t() { return prefix; }
        public string u() { return value; }
    }

    /// <summary>The ReturnType of a function or action: J its qualified Type, T its EntitySet, N its EntitySetPath.</summary>
    internal class ReturnTypeInfo {
        public string J = "";
        public string T = "";
        public string N = "";
    }

    /// <summary>The parts of a multipart ($batch) response, like 090's MultipartReader (090_OAuthClient/src/StorageSupport2.cs): Q takes its
    /// Content-Type header line, A its body, N a "Name=Value" setting (MaxParts, at most that many parts, -1 all), m
    /// splits the body at the boundary the header names; B counts the parts, R(i) gives a part's header lines, o(i) its
    /// Content-Type, d(i) its content (what follows its header lines, up to the line end before the next boundary, kept
    /// whole: EvaluateBatchResponse finds a part's status line, headers and body by its "\r\n\r\n"). A changeset part is
    /// read again by the caller with its R(i) as the header.</summary>
    internal sealed class MultipartReader {
        private readonly List<string> headerList = new List<string>();
        private readonly List<string> parts = new List<string>();
        private string headers = "";
        private string body = "";
        private int maxParts = -1;

        public void Q(string headerLines) { headers = headerLines ?? ""; }

        public void A(string text) { body = text ?? ""; }

        public string N(string setting) {
            int eq = setting.IndexOf('=');
            string name = (eq < 0 ? setting : setting.Substring(0, eq)).Trim();
            if (name.Equals("MaxParts", StringComparison.OrdinalIgnoreCase)) {
                if (eq > -1) {
                    maxParts = StringUtil.Tk(setting.Substring(eq + 1).Trim(), -1);
                }
                return maxParts.ToString();
            }
            throw new ConnectorException("500", "Unknown setting: " + name + ".");
        }

        public void m() {
            headerList.Clear();
            parts.Clear();
            string boundary = Parameter(headers, "boundary");
            if (string.IsNullOrEmpty(boundary)) {
                throw new ConnectorException("500", "The multipart response names no boundary.");
            }
            string[] sections = body.Split("--" + boundary);
            for (int i = 1; i < sections.Length && (maxParts < 0 || parts.Count < maxParts); i++) {
                string section = sections[i];
                if (section.StartsWith("--")) {
                    break;
                }
                section = section.TrimStart('\r', '\n');
                int start = section.IndexOf("\r\n\r\n");
                headerList.Add(start < 0 ? "" : section.Substring(0, start));
                string content = start < 0 ? section : section.Substring(start + 4);
                parts.Add(content.EndsWith("\r\n") ? content.Substring(0, content.Length - 2) : content);
            }
        }

        public int B() { return parts.Count; }

        public string R(int index) { return headerList[index]; }

        public string o(int index) {
            foreach (string line in headerList[index].Split("\r\n")) {
                if (line.StartsWith("Content-Type:", StringComparison.OrdinalIgnoreCase)) {
                    return line.Substring(13).Trim();
                }
            }
            return "";
        }

        public string d(int index) { return parts[index]; }

        private static string Parameter(string header, string name) {
            foreach (string piece in header.Split(';', '\r', '\n')) {
                string p = piece.Trim();
                if (p.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase)) {
                    return p.Substring(name.Length + 1).Trim().Trim('"');
                }
            }
            return null;
        }
    }

    /// <summary>A streamed parameter value that ODataRequestBuilder.GetColumnValueText reads in chunks: d reads into a
    /// byte buffer, -1 at the end (the caller loops until -1, where IRequestBody's d gives 0). No part makes one; only
    /// the called member is declared.</summary>
    internal abstract class QEi {
        public abstract int d(byte[] buffer, int offset, int count);
    }
}
