/*
 * Loads XML from a "uri" input or from literal "text" and streams it to outputHandler. Literal
 * text is written as given. A uri is resolved to a connection type. A file is read and decoded
 * here when skipDecoding is off. Otherwise a storage reader, with an HttpHeaderCapture for HTTP(S)
 * or an XmlTextDecoder for files, is built and started through nwO. Output errors are kept in
 * pendingError and thrown when the load ends. FinishLoad, called by CharCountLimiter, ends output
 * and the reader early.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
  internal class XmlDocumentLoader
  {
    protected internal MelmeTro.MIRORELException pendingError;
    protected internal StorageBase activeReader;
    internal HttpHeaderCapture headerCapture;
    protected internal bool isLoaded;
    private bool isClosed;
    protected internal string decodeMode = "NONE";
    protected internal bool skipDecoding = true;
    internal IContentSink outputHandler;
    public static string DefaultXmlName = "pxml";
    public static string PathSeparator = "/";
    protected internal void LoadDocument(MelmeTro.MIRORELContext a)
    {
      EvdeFen.Sql.IDataConnection b = (EvdeFen.Sql.IDataConnection) a.GetObject("connection");
      string d = a.GetInput("filelocation");
      string e = a.GetInput("uri");
      string i = a.GetInput("text");
      bool j = StringUtil2.kd(a.GetInput("ignorecontenttype"), false);
      bool l = !StringUtil2.kd(a.GetInput("parsedata"), true);
      
      if (StringUtil2.Tk(e) && StringUtil2.Tk(i)) {
        throw new TimeParseException("The uri or text attribute must be specified.");
      }
      bool p = false;
      isLoaded = false;
      if (!StringUtil2.Tk(e)) {
        try {
          ConnectionType q = ConnectionTypeResolver.ResolveType(e, b);
          if (q == ConnectionType.Unknown) {
            throw new TimeParseException("Could not resolve URI " + e + ", check that a file exists there");
          }
          MIRORELItem r;
          ConnectionContext t;
          StorageItem u;
          if (q == ConnectionType.File) {
            e = StringUtil2.V(d, StringUtil2.j(e));
						  if (!skipDecoding) {
						  byte[] w = StringUtil2.S(a, e);
						  bool[] x = new bool[1];
						  int[] y = new int[1];
						  string z = XmlTextDecoder.GetTextWithEncoding(w, "utf-8", x, y);
						  // When x[0] is not set, decoding starts at byte 0 instead of at the
						  // offset in y[0].
						  if (!x[0]) {
						    y[0] = 0;
						  }
						  string aa = StringUtil2.EJ(w, y[0], w.Length - y[0], z);
						  if (decodeMode.Equals("BASE64")) {
						    aa = StringUtil2.Es(aa);
						  } else if (decodeMode.Equals("HTML")) {
						    aa = StringUtil2.Eh(aa);
						  } else if (decodeMode.Equals("XML")) {
						    aa = StringUtil2.EU(aa);
						  }
						  WriteText(aa);
						  EndOutput();
						  return;
						}
          
          }
          r = a.CreateItem();
          StringUtil2.Ji(a.GetInputItem(), r, false);
          r.SetAttr("URI", e);
          ProviderUtilities.ApplyConnectionAttributes(r, b);
          PathResolver.ConfigureConnection(a, r, (IConnection)b);
          t = new ConnectionContext(a, r);
          // Output goes to outputHandler when it is set. Without one, and with l set from
          // parsedata, a CharCountLimiter ends the load after 4096 characters.
          if (outputHandler != null) {
            t.SetCache((ITextWriter)outputHandler);
          } else if (l) {
            t.SetCache(new CharCountLimiter(this));
          }
          if (q == ConnectionType.Http || q == ConnectionType.Https) {
            headerCapture = new HttpHeaderCapture(t, outputHandler);
            headerCapture.SetCapture(j);
            activeReader = ConnectionFactory.GetInstance().CreateStorageWithFactory(t, headerCapture);
          } else if (q == ConnectionType.File) {
            activeReader = ConnectionFactory.GetInstance().CreateStorageWithFactory(t, new XmlTextDecoder(t));
          } else {
            activeReader = ConnectionFactory.GetInstance().CreateStorage(t);
          }
          u = new StorageItem(t.GetConnectionType(), t.GetPath());
          activeReader.nwO(u);
          return;
        } catch (Exception ab) {
          // A failure after FinishLoad set isClosed is swallowed. Otherwise a MIRORELException
          // passes through and anything else is wrapped.
          p = true;
          if (isClosed) {
            p = false;
          } else {
            if (ab is MelmeTro.MIRORELException) {
              throw;
            }
            throw new TimeParseException(ab);
          }
          return;
        } finally {
          // Runs on every exit, including the early file return. It closes the reader, ends
          // output, and throws a stored output error unless another exception is already leaving.
          CloseReader();
          EndOutput();
          if (!p && pendingError != null) {
            throw pendingError;
          }
        }
      }
      WriteText(i);
      EndOutput();
    }
    public void FinishLoad()
    {
      if (isClosed) {
        return;
      }
      try {
        // isClosed is set first, so any later call returns at once even if this one fails; errors
        // here are dropped.
        isClosed = true;
        EndOutput();
        if (activeReader != null) {
          activeReader.nwU();
        }
      } catch (Exception) {
      }
    }
    
    public void WriteText(string a) {
      try {
        if (outputHandler != null) {
          outputHandler.P(a);
        }
      } catch (MelmeTro.MIRORELException b) {
        // Write errors are kept rather than thrown, so the load goes on; a later error replaces an
        // earlier one.
        pendingError = b;
      }
    }
    public void EndOutput() {
      try {
        if (outputHandler != null) {
          outputHandler.c();
        }
      } catch (MelmeTro.MIRORELException a) {
        // Only the first error is kept, and other exception types are wrapped in
        // TimeParseException.
        if (pendingError == null) {
          pendingError = a;
        }
      } catch (Exception b) {
        if (pendingError == null) {
          pendingError = new TimeParseException(b);
        }
      }
    }
    private void CloseReader() {
      if (activeReader != null) {
        activeReader.On();
      }
    }
  }
}
