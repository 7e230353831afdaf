/*
 * Builds a tag tree from script markup and runs it. ScriptRunner is the event sink of a
 * MarkupParser2: text, comment and processing-instruction events become print nodes under the
 * parser's current node, and CloseBlock creates the keyword tag of each closed node. Problems are
 * collected in errors rather than thrown. ParseScript feeds the optional wrapper, prefix, script
 * text and suffix to the parser, then either raises the collected errors or picks the root
 * ScriptBlock. Execute later runs that root.
 */
using System;

namespace SqlFunctions
{

  sealed partial class ScriptRunner: IMarkupEventSink, ContextLoader
  {
    /// <summary>
    /// The print node still open for appending; currentPrintParent is the node it was added under.
    /// Text is appended to it only while the parser's current node is that same parent.
    /// </summary>
    private PrintKeyword currentPrint;
    /// <summary>
    /// Messages gathered during parsing. ParseScript resets this to empty and throws if it is
    /// non-empty after all text is written.
    /// </summary>
    private String errors;
    private ElementNode currentPrintParent;
    public ElementNode ScriptRootNode;
    public ScriptBlock Root;
    private String scriptPath;
    private String basePath;
    private MarkupParser2 parser;
    private bool hasPendingText;
    private bool enableCache;
    private String encoding;
    /// <summary>
    /// When false, AppendText drops incoming text. CloseElement clears it for the info command, and
    /// CloseBlock and ParseScript set it back.
    /// </summary>
    private bool printText = true;
    private TextBuilder textBuffer = new TextBuilder();
    private String scriptText = "";

    public ScriptRunner(String a) 
    {
      // With a path, scriptPath is resolved through ResolvePath, and basePath gets the result of
      // ReadTextFile on that path; without a path, both stay null.
      if (a != null)
      {
        scriptPath = MirorelUtils.ResolvePath(null,a);
        basePath = MirorelUtils.ReadTextFile(scriptPath);
      }
      else
      {
        a = null;
      }

      currentPrintParent = null;
      currentPrint = null;
    }

    public ScriptRunner(String a,String b) 
    {
      scriptPath = a;
      basePath = b;
      currentPrintParent = null;
      currentPrint = null;
    }

    public ScriptBlock GetRoot()
    {
      return Root;
    }

    /// <summary>
    /// basePath is handed to hostCallbacks.r before the root runs, and hostCallbacks.O is called in
    /// finally, so the pair stays balanced on failure. With no Root, nothing runs between them.
    /// </summary>
    public void Execute(RequestContext a) 
    {
      try
      {
        if (basePath != null)
        {
           a.hostCallbacks.r(basePath);
        }

        if (Root != null)
        {
           Root.Run(a);
        }
      }
      finally
      {
        if (basePath != null)
        {
           a.hostCallbacks.O();
        }

      }
    }

    private void ParseFile(String a) 
    {
      String b = null;
      // A blank encoding reads the file through ReadTextContent with the default marker; otherwise
      // the named encoding is used.
      if (MirorelUtils.IsBlank(this.encoding))
      {
        b = MirorelUtils.ReadTextContent(null,a,NullMarker.elj);
      }
      else
      {
        b = MirorelUtils.ReadTextWithEncoding(null,a,this.encoding);
      }

      this.ParseScript(basePath,a,b,null,null);
    }
    /// <summary>
    /// Prints only the buffer text before the first match that textBuffer.e finds, and steps back
    /// one more position when the character before the match is the other searched character. With
    /// no match, the whole buffer is printed.
    /// </summary>
    private void FlushText() 
    {
      int a = this.textBuffer.e("\u000a");
      String b = null;
      if (a != -1)
      {
        if (a > 0 && this.textBuffer.L(a - 1) == '\u000d')
        {
           --(a);
        }

        b = StringHelper.d(this.textBuffer,0,a);
      }
      else
      {
        b = this.textBuffer.ToString();
      }

      this.PrintText(b);
    }
    private void PrintText(String a) 
    {
      try
      {
        // Text that arrives while there is no current node is dropped.
        ElementNode b = this.parser.CurrentNode;
        if (b == null)
        {
           return;
        }

        // Consecutive text under the same node is merged into one print node; a different node, or
        // a print that has been closed, starts a new one.
        if (b == currentPrintParent && currentPrint != null)
        {
          currentPrint.AppendOutput(a);
        }
        else
        {
          ElementNode c = new ElementNode(b,"http://www.melmetro.com/ns?MirorelOps/v2/","mirorel:print","mirorel","print",new ObjectList(),new ObjectList(),-1,-1,this.parser,this.parser.LineNumber);
          c.S.oS(a);
          KeywordFactory.CreateKeyword(c);
          b.Y(c);
          currentPrintParent = b;
          currentPrint = (PrintKeyword) c.eda;
        }
      }
      catch (ProviderException d)
      {
        // The error is recorded and parsing continues; ParseScript raises all collected errors at
        // the end.
        errors = errors + "Code: " + d.G() + "\u000a" + "Message: " + ExceptionFormatter.H(d) + "\u000a";
      }
    }

    public void AppendText(String a) 
    {
      if (printText == false || a == null || a.Length == 0)
      {
         return;
      }

      // The text is printed at once, and hasPendingText marks that CloseBlock or CloseElement must
      // flush before the next node.
      this.textBuffer.oS(a);
      this.PrintText(this.textBuffer.ToString());
      this.hasPendingText = true;
      this.textBuffer.n(0);
    }

    public void OnText(String a)
    {
      //No need to print this.
    }

    /// <summary>
    /// Called when a node ends. Pending text is flushed, printing is enabled again, and the keyword
    /// tag for the parser's current node is created. Clearing currentPrint makes text after this
    /// node start a new print node.
    /// </summary>
    public void CloseBlock(String a,String b,String c,bool e) 
    {
      if (this.hasPendingText == true && this.printText == true)
      {
         this.FlushText();
      }
      this.printText = true;
      this.textBuffer.n(0);
      this.hasPendingText = false;
      ElementNode f = this.parser.CurrentNode;
      try
      {
        KeywordFactory.CreateKeyword(f);
        if (currentPrint != null)
        {
           currentPrint = null;
        }
      }
      catch (ProviderException g)
      {
        this.errors = this.errors + g.G() + " -- " + g.Q() + " -- " + ExceptionFormatter.H(g) + "\u000a";
      }
    }

    public void OnIgnorableWhitespace(String a)
    {
    }

    public void OnUnparsedDeclaration(int a,String b) 
    {
      //XML versions are not of importance during parsing.
    }

    public void OnAttributeList(String a,String[] b) 
    {
    }

    public void AppendRaw(String a)
    {
      this.textBuffer.oS(a);
    }

    /// <summary>
    /// Wraps the comment text in markup delimiters and adds it as its own print node. currentPrint
    /// is cleared so that following text does not append to it.
    /// </summary>
    public void EmitComment(String a)
    {
      if (a == null || a.Length == 0)
      {
         return;
      }

      ElementNode b = this.parser.CurrentNode;
      if (b == null)
      {
         return;
      }

      try
      {
        ElementNode c = new ElementNode(b,"http://www.melmetro.com/ns?MirorelOps/v2/","mirorel:print","mirorel","print",new ObjectList(),new ObjectList(),-1,-1,this.parser,this.parser.LineNumber);
        c.S.oS("<!" + a + ">");
        KeywordFactory.CreateKeyword(c);
        b.Y(c);
        currentPrint = null;
      }
      catch (ProviderException d)
      {
        errors = errors + "Code: " + d.G() + "\u000a" + "Message: " + ExceptionFormatter.H(d) + "\u000a";
      }

      this.hasPendingText = true;
    }

    /// <summary>
    /// Works like EmitComment, but wraps the text as a processing instruction.
    /// </summary>
    public void EmitProcessingInstruction(String a)
    {
      if (a == null || a.Length == 0)
      {
         return;
      }

      ElementNode b = this.parser.CurrentNode;
      if (b == null)
      {
         return;
      }

      try
      {
        ElementNode c = new ElementNode(b,"http://www.melmetro.com/ns?MirorelOps/v2/","mirorel:print","mirorel","print",new ObjectList(),new ObjectList(),-1,-1,this.parser,this.parser.LineNumber);
        c.S.oS("<?" + a + "?>");
        KeywordFactory.CreateKeyword(c);
        b.Y(c);
        currentPrint = null;
      }
      catch (ProviderException d)
      {
        errors = errors + "Code: " + d.G() + "\u000a" + "Message: " + ExceptionFormatter.H(d) + "\u000a";
      }

      this.hasPendingText = true;
    }

    public void OnProcessingInstruction(String a,String b)
    {
      //Nodes are processed on CloseElement notification
    }

    /// <summary>
    /// Flushes text left pending by the previous node. An element matched by the InfoCommand
    /// descriptor switches printing off until CloseBlock or ParseScript turns it back on.
    /// </summary>
    public void CloseElement(String a,String b,String c,bool e) 
    {
      if (this.hasPendingText == true && this.printText == true)
      {
         this.FlushText(); //Print the previous node's value
      }
      if (InfoCommand.Descriptor.Matches(b))
      {
         this.printText = false;
      }

      this.textBuffer.n(0);
      this.hasPendingText = false;
    }

    public void OnEndElement(String a,String b)
    {
    }

    /// <summary>
    /// An empty path, or any failure of the file service, counts as a missing file.
    /// </summary>
    public bool FileExists() 
    {
      if (scriptPath == null || scriptPath.Equals(""))
      {
         return false;
      }
      IDirectoryFileService iu = new FileServiceRouter(null);
      try
      {
        return iu.FileExists(scriptPath,"");
      }
      catch (Exception)
      {
        //If it gives exception then it does not exist
      }
      return false;
    }

    /// <summary>
    /// Requires a script path and an existing file before the file is read and parsed.
    /// </summary>
    public void Run() 
    {
      if (scriptPath == null || scriptPath.Equals(""))
      {
        throw new ProviderException("mirorel:parse","The script filename should be specified.");
      }
      if (this.FileExists() == false)
      {
        throw new ProviderException("mirorel:parse","The file '" + scriptPath + "' does not exist.");
      }
      ParseFile(scriptPath);
    }

    /// <summary>
    /// a is the base path, b the data label (null becomes empty), c the script text, e text written
    /// before it, and i text written after it.
    /// </summary>
    public void ParseScript(String a,String b,String c,String e,String i) 
    {
      try
      {
        this.basePath = a;
        this.parser = new MarkupParser2(this,this);
        this.parser.EnableCache(this.enableCache);
        this.parser.SetBuildTree(true);
        if (b == null)
        {
           b = "";
        }

        this.parser.StringDataLabel = b;
        this.parser.PendingText = a;
        KeywordDescriptor.RegisterSchemes(this.parser);
        this.errors = "";
        this.scriptText = c;
        if (this.WrapInScriptElement == true)
        {
          this.parser.WriteString("<mirorel:script xmlns:mirorel=\u0022http://www.melmetro.com/ns?MirorelOps/v2/\u0022 xmlns:MIROREL=\u0022http://www.melmetro.com/ns?MirorelOps/v2/\u0022>");
        }
        if (e != null)
        {
           this.parser.WriteString(e);
        }
        // Records the line count minus one and the position reached after the wrapper and prefix,
        // just before the script text itself is written.
        this.parser.ExtraCounter = this.parser.LineNumber - 1;
        this.parser.ExtraIndex = this.parser.Position;
        this.printText = true;
        this.parser.WriteString(c);
        if (i != null)
        {
           this.parser.WriteString(i);
        }
        if (this.WrapInScriptElement == true)
        {
           this.parser.WriteString("</mirorel:script>");
        }
        // Errors gathered by the sink callbacks abort parsing before a root is chosen.
        if (this.errors.Equals("") == false)
        {
          throw new ProviderException("mirorel:parse","\u000a" + this.errors);
        }
        this.SelectRoot();
        if (this.Root == null)
        {
          throw new ProviderException("mirorel:parse","The MIRORELScript being parsed is not a well structured XML document.");
        }
      }
      catch (Exception k)
      {
        // Every failure, including the parse errors raised just above, is rethrown as mirorel:parse
        // with the collected errors in front.
        throw new ProviderException("mirorel:parse","\u000a" + this.errors + "\u000a " + ExceptionFormatter.H(k));
      }

    }
    /// <summary>
    /// The root is the node that is current after ValidateXPath("/"). A missing node or a tag of
    /// another type makes this method throw, and a node without a tag leaves Root null; ParseScript
    /// turns every one of these cases into a parse error.
    /// </summary>
    private void SelectRoot() 
    {
      this.parser.ValidateXPath("/");
      this.ScriptRootNode = this.parser.CurrentNode;
      this.Root = (ScriptBlock) this.ScriptRootNode.eda;
    }

    /// <summary>
    /// When true, ParseScript wraps the text in a script root element carrying the namespace
    /// declarations, so text without its own root still gets one.
    /// </summary>
    public bool WrapInScriptElement = true;
  }

}
