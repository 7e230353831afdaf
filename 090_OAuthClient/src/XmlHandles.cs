/*
 * Keeps one process-wide table of open XML readers and writers under generated string ids.
 * CreateHandle opens an object and registers it. GetReaderHandle and GetWriterHandle fetch a
 * handle and check its type, and CloseHandle flushes a writer before removing it. Without a handle
 * id, the getters open an unregistered object from the "uri" input. The static helpers evaluate
 * XPath, list numbered node paths, and replay names, values and namespaces onto a writer.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    internal class XmlHandles
    {
      public static String CreateHandle(int b, String c, String d, MelmeTro.MIRORELContext e)
      {
        // Opening happens outside the lock, so a failed open registers nothing and a slow open
        // does not hold up other handle calls.
        Object g = Open(e, b, c);
        lock (sync)
        {
          String p = NextHandleId();
          handles.t(p, g);
          return p;
        }
      }
      public static void CloseHandle(String b) {
        // The lookup, flush and removal all run inside the lock, so a concurrent close of the
        // same id cannot race with it.
        lock (sync) {
          if (b != null && handles.ContainsKey(b)) {
            Object c = handles.k(b);
            if (c is XmlWriterHandle) {
              ((XmlWriterHandle)c).Flush();
            }
            handles.Remove(b);
          } else {
            throw new TimeParseException("The handle '" + b + "' is invalid.");
          }
        }
      }
      public static IXPathSource GetReaderHandle(MelmeTro.MIRORELContext b, String c) {
        if (!StringUtil2.Tk(c)) {
          Object d = GetHandleObject(c);
          if (d is IXPathSource) {
            return (IXPathSource)d;
          } else {
            throw new TimeParseException("The mode is not matched. The handle is not a valid IXPathHandler handle.");
          }
        }
        // The object opened here is never registered, so no handle id refers to it.
        return (IXPathSource)OpenFromInput(b, 1);
      }
      public static XmlWriterHandle GetWriterHandle(MelmeTro.MIRORELContext b, String c) {
        if (!StringUtil2.Tk(c)) {
          Object d = GetHandleObject(c);
          if (d is XmlWriterHandle) {
            return (XmlWriterHandle)d;
          } else {
            throw new TimeParseException("The mode is not matched. The handle is not a valid MyXMLWriter handle.");
          }
        }
        return (XmlWriterHandle)OpenFromInput(b, 2);
      }
      private static Object OpenFromInput(MelmeTro.MIRORELContext b, int c) {
        String d = b.GetInput("uri");
        Object e;
        // An MIRORELException passes through unchanged; any other failure is wrapped with its message.
        if (!StringUtil2.Tk(d)) {
          try {
            e = Open(b, c, d);
          } catch (MelmeTro.MIRORELException) {
            throw;
          } catch (Exception bqX) {
            throw new TimeParseException("Opening the XML file failed. " + StringUtil2.wZ(bqX));
          }
        } else {
          throw new TimeParseException("The attribute handle or uri is required by the current operation.");
        }
        return e;
      }
      /// <summary>
      /// Mode 1 builds a reader and passes the source to Remove. Mode 3 passes it to Append, then
      /// calls Reset. Mode 2 creates a writer whose input comes from StringUtil2.E. Any other mode
      /// throws.
      /// </summary>
      private static Object Open(MelmeTro.MIRORELContext b, int c, String d) {
        if (c == 1) {
          XmlDocumentReader e = new XmlDocumentReader(d);
          e.Remove(d);
          return e;
        } else if (c == 2) {
          XmlWriterHandle g = new XmlWriterHandle();
          g.SetInput(StringUtil2.E(b, d, true));
          return g;
        } else if (c == 3) {
          XmlDocumentReader i = new XmlDocumentReader(d);
          i.Append(d);
          i.Reset();
          return i;
        } else {
          throw new TimeParseException("Unknown open mode");
        }
      }
      private static string NextHandleId() {
        // C# locks are re-entrant, so this can run inside CreateHandle's lock. Ids count up as
        // decimal strings, "1", "2" and so on, skipping any already taken.
        lock (sync) {
          String d = null;
          while (d == null || handles.ContainsKey(d)) {
            d = Convert.ToString(++handleCounter);
          }
          return d;
        }
      }
      private static Object GetHandleObject(String b) {
        lock (sync) {
          if (b != null && handles.ContainsKey(b)) {
            return handles.k(b);
          } else {
            throw new TimeParseException("The handle '" + b + "' is invalid.");
          }
        }
      }
      public static string EvaluateXPath(IXPathSource b, string c)
      {
        if (b == null)
        {
          throw new TimeParseException("Reader must be set");
        }
        else if (StringUtil2.Tk(c))
          {
            throw new TimeParseException("Invalid XPath.");
        }
        else
        {
          return XPathHelper.SelectValue(b, c);
        }
      }
      public static ItemQueue<string> SelectNodePaths(IXPathSource b, string c) {
        if (b == null) {
          throw new TimeParseException("Reader must be set");
        }
        ItemQueue<String> d = new ItemQueue<String>();
        if (!StringUtil2.Tk(c)) {
          String e = b.GetSender();
          try {
            if (c.Length > 1 && c.EndsWith("/*")) {
              c = StringHelper.S(c, 0, c.Length - 1);
            }
            if (XPathHelper.HasNode(b, c)) {
              String g = b.GetSender();
              char i = c[c.Length - 1];
              char j = g[g.Length - 1];
              // Aligns the trailing slash: if only the sender path ends in "/" it is dropped, and
              // if only c does, one is added.
              if (i != j) {
                if (j == '/') {
                  g = StringHelper.S(g, 0, g.Length - 1);
                } else if (i == '/') {
                  g = g + "/";
                }
              }
              if (c.EndsWith("]")) {
                d.Add(g);
              } else {
                // Example: for "/a/b" with three matching nodes, "/a/b[1]" is added without a
                // check, [2] and [3] pass Contains, and [4] ends the loop. A path ending in "]"
                // yields only itself.
                int p = 1;
                if (i != '/') {
                  d.Add(g + "[1]");
                  p = 2;
                }
                while (true) {
                  String s = g + "[" + (p++) + "]";
                  if (!b.Contains(s)) {
                    break;
                  }
                  d.Add(s);
                }
              }
            }
          } finally {
            // Restores the reader state saved before HasNode, so listing paths leaves the reader
            // unchanged.
            b.SetTitle(e);
          }
        }
        return d;
      }
      public static void WriteNodes(XmlWriterHandle b, int c, ItemQueue<String> d, ItemQueue<String> e, ItemQueue<String> g) {
        if (b == null) {
          throw new TimeParseException("Writer must be set");
        } else if (d == null || e == null || g == null) {
          throw new TimeParseException("names, values and namespaces should not be null");
        } else {
          switch (c) {
            // Codes 1 to 3 walk the names, taking value and namespace at the same index, or null
            // where those lists are shorter. Code 1 sets a pair or inserts a value, 3 appends only
            // entries that have a value, and 2 closes once per name, or once when there are no
            // names.
            case 1:
            case 3:
            case 2: {
              for (int i = 0; i < d.H(); i++) {
                String j = d.P(i);
                String p = i < e.H() ? e.P(i) : null;
                String s = i < g.H() ? g.P(i) : null;
                if (c == 1) {
                  if (p == null) {
                    b.SetPair(j, s);
                  } else {
                    b.Insert(j, s, p);
                  }
                } else if (c == 3 && p != null) {
                  b.AppendTriple(j, s, p);
                } else if (c == 2) {
                  b.Close();
                }
              }
              if (c == 2 && d.H() <= 0) {
                b.Close();
              }
              break;
            }
            default: {
              // The values list is indexed up to the names count, so it must be at least that
              // long. Codes 4 to 7 call WriteText, Set, AppendText and Discard, and other codes do
              // nothing.
              for (int t = 0; t < d.H(); t++) {
                String u = e.P(t);
                if (c == 4) {
                  b.WriteText(u);
                } else if (c == 5) {
                  b.Set(u);
                } else if (c == 6) {
                  b.AppendText(u);
                } else if (c == 7) {
                  b.Discard(u);
                }
              }
              break;
            }
          }
        }
      }
    private static int handleCounter;
    /// <summary>
    /// Shared by all callers; every read and change of it happens under sync.
    /// </summary>
    private static HeaderCollection handles = new HeaderCollection();
    private static Object sync = new Object();
      }
}
