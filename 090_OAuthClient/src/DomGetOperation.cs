/*
 * Reads values from an XPath handle into outputs named after the input item's map:* entries, and
 * throws when there are none. Base paths come from each repeatelement XPath, expanded through
 * XPathHelper.SelectNodes, or from one empty base when there is no repeatelement. Each map entry's
 * value is appended to each base and resolved with HandleRegistry.SelectXPath. In ITEM repeat mode
 * every base becomes its own pushed item and null results are skipped. Otherwise results go into
 * outputs indexed by base number, with "" for a miss, and one item is pushed at the end.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
  internal class DomGetOperation : MelmeTro.MIRORELOperation {
		public String Info()
		{
      return "";
		}
		public void Exec(MelmeTro.MIRORELContext a)
		{
            IXPathSource b = HandleRegistry.GetXPathHandler(a, a.GetInput("handle"));
            HeaderCollection c = StringUtil2.Ek(a.GetInputItem(), "map:*");
            if (c.c() == 0)
            {
                throw new MelmeTro.MIRORELException("DOMGet", "At least one entry for map:* required by DOMGet operation");
            }
            ItemQueue<string> d = new ItemQueue<string>();
            if (a.GetInputCount("repeatelement") > 0)
            {
                bool g = StringUtil2.kB(a.GetInput("recursenodes"), false);
                for (int i = 0; i < a.GetInputCount("repeatelement"); i++)
                {
                    string j = StringUtil2.kq(a.GetInput("repeatelement", i), "");
                    if (StringUtil2.Tk(j))
                    {
                        // An empty repeatelement still adds an empty base, so the map paths are
                        // also resolved exactly as given.
                        d.Add("");
                    }
                    else {
                        d.M(XPathHelper.SelectNodes(b, j, g));
                    }
                }
            }
            else {
                d.Add("");
            }
            bool e = StringUtil2.kC(StringUtil2.kq(a.GetInput("repeatmode"), "ITEM"), "ITEM");
            for (int l = 0; l < d.H(); l++) {
              string n = d.P(l);
              // Joins base and map path with one slash: base /a/b and map value c give /a/b/c, and
              // so does base /a/b/.
              if (!StringUtil2.Tk(n) && !n.EndsWith("/")) {
                n += "/";
              }
              AttributeEnumerator p = c.E();
              while (p.nwb()) {
                string q = (string) p.nwm();
                string r = (string) c.k(q);
                string s = HandleRegistry.SelectXPath(b, n + r);
                if (e) {
                  if (s != null) {
                    a.SetOutput(q, s);
                  }
                } else {
                  a.SetOutput(q, s == null ? "" : s, l);
                }
             }
            if (e) {
              a.PushItem();
            }
          }
        if (!e) {
          a.PushItem();
       }
    }
  }
}
