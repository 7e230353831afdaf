/*
 * Defines five small record classes. MimeAttachment2 keeps a MIME part's headers, payload and a
 * modified flag. ErrorDetail holds one error entry and formats it as text. NameValueList keeps
 * names and values in two parallel lists. NameValuePair and TextPair hold plain strings. None of
 * them performs input or output.
 */
using System;

namespace DataAccess
{
    internal sealed class MimeAttachment2 : BaseCommand
    {
        private string charset = null;
        private string contentDescription = null;
        private DataStream payload = null;
        private byte[] data = ByteConstants.f;
        private string contentType = "application/edi-x12";
        private string contentId = "";
        private string fileName = "rfc1767.edi";
        private string contentLocation = "";
        private string contentDisposition = "";
        /// <summary>
        /// Starts true, and every setter except SetBoundary sets it true again; only SetModified
        /// can clear it.
        /// </summary>
        private bool modified = true;
        private string boundary = "";
        /// <summary>
        /// Extra headers in the order added; AddHeader appends duplicates as well.
        /// </summary>
        protected internal ObjectList3 Headers = new ObjectList3();

        public MimeAttachment2() { }

        /// <summary>
        /// Stores the array as given, null included.
        /// </summary>
        public void SetData(byte[] d)
        {
            SetModified(true);
            data = d;
        }

        /// <summary>
        /// The last charset parameter in the type wins; without one, the previous charset stays.
        /// </summary>
        public void SetContentType(string d)
        {
            SetModified(true);
            this.contentType = d;
            ObjectList3 g = OptionPair.ParseParameters(d);
            for (int h = 0; h < g.Count; h++)
            {
                OptionPair i = (OptionPair) g[h];
                if (i.MatchesKey("charset"))
                {
                    charset = i.GetValue();
                }
            }
        }

        public string GetBoundary()
        {
            return boundary;
        }

        public void SetBoundary(string d)
        {
            boundary = d;
        }

        public string GetContentDisposition()
        {
            return contentDisposition;
        }

        public void SetContentDisposition(string d)
        {
            SetModified(true);
            contentDisposition = d;
        }

        /// <summary>
        /// Derives the file name through new TempFile(d).Y(); SetRawContentId keeps the current
        /// name.
        /// </summary>
        public void SetContentId(string d)
        {
            SetModified(true);
            contentId = d;
            SetFileName(new TempFile(d).Y());
        }

        public void SetRawContentId(string d)
        {
            SetModified(true);
            contentId = d;
        }

        public void SetContentLocation(string d)
        {
            SetModified(true);
            contentLocation = d;
        }

        public DataStream GetPayload()
        {
            return payload;
        }

        public string GetFileName()
        {
            return fileName;
        }

        /// <summary>
        /// Marks the part modified even when null or empty input leaves the name unchanged. Leading
        /// and trailing double quotes are skipped before StringUtil2.o receives the bounds; a
        /// quoted single letter gives g 1 and h 2.
        /// </summary>
        public void SetFileName(string d)
        {
            SetModified(true);
            if (d != null && !d.Equals(""))
            {
                int g = 0;
                int h;
                for (h = d.Length; g < d.Length && d[g] == '"'; g++) ;
                while (h > g && d[h - 1] == '"')
                {
                    h--;
                }
                fileName = StringUtil2.o(d, g, h);
            }
        }

        public override string LN()
        {
            return charset;
        }

        public string GetContentDescription()
        {
            return contentDescription;
        }

        public void SetContentDescription(string d)
        {
            SetModified(true);
            contentDescription = d;
        }

        public void AddHeader(NameValuePair d)
        {
            SetModified(true);
            this.Headers.Add(d);
        }

        public void SetModified(bool d)
        {
            modified = d;
        }

        public bool IsModified()
        {
            return modified;
        }
    }

    internal sealed class ErrorDetail : BaseCommand
    {
        private int severity;
        private string errorCode = "";
        private string description = "";
        private string shortDescription = "";
        private string category = "";
        /// <summary>
        /// component and protocol start with fixed defaults and recoverable starts true; ToString
        /// shows none of them.
        /// </summary>
        private string component = "Communication";
        private string protocol = "ebms";
        private string context = "";
        private bool recoverable = true;

        public ErrorDetail() { }

        /// <summary>
        /// Sets code, severity, category and short description; description and context stay "".
        /// </summary>
        public ErrorDetail(string d, int g, string i, string j)
        {
            errorCode = d;
            severity = g;
            category = i;
            this.shortDescription = j;
        }

        public void SetComponent(string d)
        {
            this.component = d;
        }

        public string GetErrorCode()
        {
            return errorCode;
        }

        public void SetErrorCode(string d)
        {
            errorCode = d;
        }

        public string GetDescription()
        {
            return this.description;
        }

        public void SetDescription(string d)
        {
            this.description = d;
        }

        public void SetCategory(string d)
        {
            category = d;
        }

        public void SetProtocol(string d)
        {
            protocol = d;
        }

        public string GetContext()
        {
            return context;
        }

        public void SetContext(string d)
        {
            context = d;
        }

        public int GetSeverity()
        {
            return severity;
        }

        public void SetSeverity(int d)
        {
            severity = d;
        }

        public string GetShortDescription()
        {
            return this.shortDescription;
        }

        public void SetShortDescription(string d)
        {
            this.shortDescription = d;
        }

        public void SetRecoverable(bool d)
        {
            recoverable = d;
        }

        /// <summary>
        /// Produces "errorCode: X, severity: N", with N from EbmsEdiComponent.SeverityName. It
        /// appends the short and long descriptions only when StringUtil2.TQ returns false for them.
        /// Category, component, protocol, context and the recoverable flag are left out.
        /// </summary>
        public override string ToString()
        {
            string d = "errorCode: ";
            d = d + GetErrorCode();
            d += ", severity: ";
            d += EbmsEdiComponent.SeverityName(GetSeverity());
            if (!StringUtil2.TQ(GetShortDescription()))
            {
                d += ", ShortDescription: ";
                d += GetShortDescription();
            }
            if (!StringUtil2.TQ(GetDescription()))
            {
                d += ", Description: ";
                d += GetDescription();
            }
            return d;
        }
    }

    internal sealed class NameValueList : BaseCommand
    {
        /// <summary>
        /// names and values are parallel lists that AddPair and RemoveAt change together, so index
        /// i in one matches index i in the other.
        /// </summary>
        private ObjectList3 names = new ObjectList3();
        private ObjectList3 values = new ObjectList3();
        private string namespaceUri = "";

        public NameValueList() { }

        /// <summary>
        /// Builds the namespace from a fixed base URI followed by "initiator" when d is true or
        /// "responder" otherwise; the parameterless constructor leaves it "".
        /// </summary>
        public NameValueList(bool d)
        {
            namespaceUri = "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/";
            namespaceUri = namespaceUri + (d ? "initiator" : "responder");
        }

        /// <summary>
        /// Returns "" on an empty list instead of throwing.
        /// </summary>
        public string GetFirstName()
        {
            if (this.names.Count > 0)
            {
                return (string) this.names[0];
            }
            return "";
        }

        public void AddPair(string d, string h)
        {
            this.names.Add(d);
            values.Add(h);
        }

        public string GetFirstValue()
        {
            if (values.Count > 0)
            {
                return (string) values[0];
            }
            return "";
        }

        public string GetNamespaceUri()
        {
            return namespaceUri;
        }

        public void SetNamespaceUri(string d)
        {
            namespaceUri = d;
        }

        public int GetCount()
        {
            return this.names.Count;
        }

        /// <summary>
        /// Removes at the same index from both lists through f; this method makes no range check.
        /// </summary>
        public void RemoveAt(int d)
        {
            this.names.f(d);
            values.f(d);
        }

        /// <summary>
        /// Out-of-range indexes, negative ones included, give "" instead of an exception.
        /// </summary>
        public string GetName(int d)
        {
            if (d >= 0 && d < this.names.Count)
            {
                return (string) this.names[d];
            }
            return "";
        }

        /// <summary>
        /// Out-of-range indexes are ignored, so this can replace a name but never append one.
        /// </summary>
        public void SetName(int d, string h)
        {
            if (d >= 0 && d < this.names.Count)
            {
                this.names.V(h, d);
            }
        }

        public string GetValue(int d)
        {
            if (d >= 0 && d < values.Count)
            {
                return (string) values[d];
            }
            return "";
        }

        public void SetValue(int d, string h)
        {
            if (d >= 0 && d < values.Count)
            {
                values.V(h, d);
            }
        }

        /// <summary>
        /// Also resets namespaceUri, so a list built with the role constructor loses its namespace.
        /// </summary>
        public void Clear()
        {
            this.names.Clear();
            values.Clear();
            namespaceUri = "";
        }
    }

    internal sealed class NameValuePair : BaseCommand
    {
        private string name = "";
        private string value = "";
        private string prefix = "";

        public NameValuePair() { }

        public NameValuePair(string d, string g) : this(d, g, "") { }

        public NameValuePair(string d, string g, string h)
        {
            name = d;
            value = g;
            prefix = h;
        }

        public string GetName()
        {
            return name;
        }

        public string GetPrefix()
        {
            return prefix;
        }

        public string GetValue()
        {
            return value;
        }

        /// <summary>
        /// Formats as "{[prefix]name=value}"; prefix "eb", name "a" and value "1" give "{[eb]a=1}".
        /// </summary>
        public override string ToString()
        {
            string d = "{[" + prefix + "]" + name + "=" + value + "}";
            return d;
        }
    }

    internal sealed class TextPair : BaseCommand
    {
        private string first = "";
        private string second = "";

        public TextPair() { }

        public void SetFirst(string d)
        {
            first = d;
        }

        public void SetSecond(string d)
        {
            second = d;
        }

        public void Clear()
        {
            first = "";
            second = "";
        }

        /// <summary>
        /// True only when StringUtil2.TQ holds for both strings.
        /// </summary>
        public bool IsEmpty()
        {
            bool d = StringUtil2.TQ(first) && StringUtil2.TQ(second);
            return d;
        }
    }
}
