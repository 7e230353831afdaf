/*
 * Blocking XPath source that remembers the string it was created from, so callers can test whether
 * a cached reader already holds a given uri or text.
 */
using System;

namespace OAuthClient
{
    internal sealed partial class XmlDocumentReader : StreamClient, IXPathSource {
      private string source;
      public XmlDocumentReader(string b) {
        source = b;
        SetBlocking(true);
        Resolve("ResolveXPathOnSet=False");
      }
      /// <summary>
      /// Returns the data of the first header whose name StringHelper.i matches b, or null when
      /// none matches or StringUtil2.Tk accepts b.
      /// </summary>
      public string LookupNamespace(string b)
      {
        if (StringUtil2.Tk(b))
        {
            return null;
        }
        for (int d = GetHeaderCount(), e = 0; e < d; e++)
        {
            if (StringHelper.i(b, GetHeaderName(e)))
            {
                return GetHeaderData(e);
            }
        }
        return null;
      }
      
      public bool MatchesSource(string b)
      {
        if (source != null && source.Equals(b))
        {
            return true;
        }
        else
        {
            return false;
        }
      }
    }
}
