using System;
using System.IO;

namespace SqlFunctions
{

  /// <summary>
  /// Reads a feed file at basePath plus fileName and passes it to a FeedParser.
  /// </summary>
  sealed class FileFeedSource: ICallbackInvoker
  { void ICallbackInvoker.Execute(RequestContext context, bool b) { this.Load(context, b); }
    private String basePath = "";
    private FeedParser parser;
    private String fileName = "";

    public FileFeedSource(String a) 
    {
      this.basePath = a;
    }

    public void SetFileName(String a)
    {
      this.fileName = a;
    }

    public void Load(RequestContext a,bool b) 
    {
      // The path is plain concatenation, so basePath must already end with any separator it needs.
      String c = this.basePath + this.fileName;
      DataStream d = null;
      try
      {
          Byte[] e = new byte[2048];
          int f = 0;
          String g = c;
          d = (DataStream)((IFileService) a.GetService("file.service")).OpenStream(g,"r",false);
          this.parser = new FeedParser(a);
          // Each pass reads up to 2048 bytes until the stream returns -1. The chunks are
          // collected, then decoded and parsed as a whole.
          MemoryStream m = new MemoryStream();
          while ((f = d.O(e)) != -1)
          {
            m.Write(e,0,f);
          }
          Byte[] n = m.ToArray();
          this.parser.Parse(ByteCodec.r(n,0,n.Length));

          // Parser errors are raised only after the whole file has been read.
          if (this.parser.GetErrorCode() != null)
          {
             throw new ProviderException(this.parser.GetErrorCode(),this.parser.GetErrorMessage());
          }
      }
      catch(IOException j)
      {
        throw new ProviderException("mirorel:call","The feed file " + c + " could not be read because of the following error. " + ExceptionFormatter.H(j));
      }
      finally
      {
        // Errors on close are swallowed so they cannot replace an exception from the read.
        try
        {
          if (d != null)
          {
             d.lI();
          }
        }
        catch (IOException)
        {
          //Ignore it.
        }

      }
    }

    public CommandResult GetInfo(RequestContext a)
    {
      throw new ProviderException("info_not_available","Info is not available for file calls.");
    }
  }

}
