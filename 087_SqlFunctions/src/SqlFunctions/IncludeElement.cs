/*
 * A tag that copies the bytes of another file into the request's stream at run time. The
 * constructor takes the file template from any attribute whose lower-cased name starts with file
 * or document, and keeps edb.PendingText as the base path. Execute wraps IncludeFile in enter,
 * error and exit notifications. Rendering writes a call to a generated keyword object instead of
 * copying anything.
 */
using System;

namespace SqlFunctions
{

  sealed class IncludeElement: BaseTag
  { void BaseTag.WN(RequestContext context) { this.Execute(context); } void BaseTag.WU(CodeBuilder builder) { this.Visit(builder); }
    internal static KeywordDescriptor ElementKind = new KeywordDescriptor("includec","mirorel:includec","api:includec","arc:includec",new string[]{});

    private String name;
    private ElementNode element;
    private FormatTemplate fileTemplate;
    private String basePath;
    public IncludeElement(ElementNode b) 
    {
      this.element = b;
      this.name = IncludeElement.ElementKind.GetKeyFor(b);
      this.basePath = this.element.edb.PendingText;
      ItemEnumerator c = this.element.ecv.CreateReader();
      while (c.lA())
      {
        ConfigAttribute f = (ConfigAttribute) c.lV();
        String d = f.f();
        String e = f.k();
        // Several matching attributes are allowed; the last one read wins.
        if (d.ToLower().StartsWith("file") || d.ToLower().StartsWith("document"))
        {
          this.fileTemplate = new FormatTemplate(e,this.element);
        }
        else
        {
          throw new ScriptException(this.GetName(),"Unknown attribute " + d + ".",this.element);
        }

      }
    }

    public void Execute(RequestContext b) 
    {
      b.SetStage(this.element.p);
      b.NotifyEnter(this);
      try
      {
        IncludeElement.IncludeFile(this,b);
      }
      catch (ProviderException c)
      {
        b.NotifyError(this,c);
        throw;
      }
      finally
      {
        b.NotifyExit(this);
      }
    }

    /// <summary>
    /// Does nothing when the context has no stream, or when the evaluated path is null or empty. A
    /// path containing the marker character is resolved through ResolvePath; otherwise it is made
    /// relative to basePath when basePath is set. The file is read in chunks of up to 10240 bytes
    /// until a read returns 0 or less. Each chunk goes through ByteCodec.d before WI writes it to
    /// the stream.
    /// </summary>
    public static void IncludeFile(IncludeElement b,RequestContext c) {
      DataStream d = c.GetInputStream();
      if(d == null) {
        return;
      }
      String e = b.fileTemplate.Evaluate(c);
      try {
        if(e != null && !e.Equals("")) {
          String f = b.basePath;
          if(e.IndexOf('\u007e') != - 1) {
            e = MirorelUtils.ResolvePath(c,e);
          } else if(f != null) {
            e = MirorelUtils.ResolveRelativePath(c,f,e);
          }
          DataStream g = null;
          try {
            g = (DataStream)((IFileService) new FileServiceRouter(c)).OpenStream(e,"r",false);
            byte[] i = new byte[10240];
            int j = 0;
            while((j = g.a(i,0,10240)) > 0) {
              d.WI(ByteCodec.d(i,0,j));
            }

          } finally {
            // Failures while closing are swallowed, so they cannot replace an exception thrown
            // during the copy.
            try {
              if(g != null) {
                g.lI();
              }
            } catch(Exception) {
            }
          }
        }
      }
      catch(Exception k) {
        // Any failure, including path resolution and opening the file, becomes a ScriptException
        // that names the file.
        throw new ScriptException(b.GetName(),"Could not include file " + e + ". " + ExceptionFormatter.H(k),b.element);
      }
    }

    public string GetName()
    {
      return this.name;
    }
    public void Visit(CodeBuilder b) {
      if((object)b is DefaultCodeBuilder)
      {
        this.WriteCode((DefaultCodeBuilder)b);
        return;
      }
      b.Unsupported(this.GetName());
    }

    private void WriteCode(DefaultCodeBuilder b)
    {
      if (this.element != null) 
      {
        b.WriteCommentRef(this.element).NewLine();
      }
      // The generated call receives the name, the file template and a fixed call text as
      // constructor arguments, followed by the context.
      b.Write("R\u0053\u0042\u0049\u006e\u0063\u006c\u0075\u0064\u0065c\u004b\u0065\u0079\u0057\u006f\u0072\u0064").Write(".Exec(");
      b.WriteConstructor("MIRORELIncludecKeyWord", new Object[]{this.GetName(),this.fileTemplate,"get\u0057o\u0072\u006b\u0069\u006e\u0067\u0044\u0069\u0072\u0065\u0063\u0074\u006f\u0072\u0079()"}).Write(",\u0020");
      b.WriteContext().Write(")").EndStatement();
    }
  }

}
