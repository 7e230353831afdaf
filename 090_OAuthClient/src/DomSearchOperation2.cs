/*
 * Runs an XPath search and pushes one item per matching node, with the node's path in "xpath".
 * With a "handle" input it searches that handle and outputs only paths. Otherwise it reuses the
 * context's cached "_xml" reader when MatchesSource accepts the uri, or the text when there is no
 * uri. If the reader does not match, it opens a temporary handle for the new source. In this case
 * it also outputs each node's "xname".
 */
using System;
using MelmeTro;

namespace OAuthClient
{
  internal class DomSearchOperation2 : MelmeTro.MIRORELOperation
  {
    public string Info()
    {
      return "";
    }

    public void Exec(MelmeTro.MIRORELContext a)
    {
      bool b = StringUtil2.kB(a.GetInput("recursenodes"), false);
      string c = a.GetInput("xpath");
      
      if (StringUtil2.Tk(c)) {
        throw new MelmeTro.MIRORELException("DOMSearch", "XPath required by DOMSearch operation");
      }
      c = c.Trim();
      string d = a.GetInput("handle");
      ItemQueue<string> e;
      int g;
      if (!StringUtil2.Tk(d)) {
        e = XPathHelper.SelectNodes(HandleRegistry.GetXPathHandler(a, d), c, b);
        for (g = 0; g < e.H(); g++) {
          a.SetOutput("xpath", e.P(g));
          a.PushItem();
        }
        return;
      }
      object i = a.GetObject("_xml");
      IXPathSource j = (IXPathSource)i;
      string l = a.GetInput("uri");
      string n = a.GetInput("text");
      if (!StringUtil2.Tk(l)) {
        // A reader that does not match is not replaced in the context: "_xml" is set back to i
        // afterwards, and the new reader lives only under the temporary handle d.
        if (j == null || !j.MatchesSource(l)) {
          d = HandleRegistry.RegisterHandle(1, l, a.GetInput("schemafile"), a);
          j = HandleRegistry.GetXPathHandler(a, d);
        }
      } else if (!StringUtil2.Tk(n)) {
        if (j == null || !j.MatchesSource(n)) {
          d = HandleRegistry.RegisterHandle(3, n, a.GetInput("schemafile"), a);
          j = HandleRegistry.GetXPathHandler(a, d);
        }
      } else if (j == null) {
        throw new MelmeTro.MIRORELException("DOMSearch", "Unable to find XML object, make sure the file has been loaded.");
      }
      try {
        // With a temporary handle the reader goes back to "/" after each match. A reused reader
        // goes back to what GetSender reported before the search, so later users of "_xml" see the
        // same state.
        string p = d == null ? j.GetSender() : "/";
        ItemQueue<string> q = XPathHelper.SelectNodes(j, c, b);
        a.SetObject("_xml", (object) j);
        try {
          for (int r = 0; r < q.H(); r++) {
            j.SetTitle(q.P(r));
            a.SetOutput("xpath", q.P(r));
            a.SetOutput("xname", j.GetTitle());
            a.PushItem();
            if (p != null) {
              j.SetTitle(p);
            }
          }
          return;
        } finally {
          if (p != null) {
            j.SetTitle(p);
          }
          a.SetObject("_xml", i);
        }
      } finally {
        // Only a handle opened by this call is closed. A reused reader leaves d null.
        if (d != null) {
          HandleRegistry.CloseHandle(d);
        }
      }
    }
  }
}
