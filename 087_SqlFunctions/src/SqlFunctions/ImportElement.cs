/*
 * A tag that resolves a library path and registers it, with an optional namespace and prefix,
 * through the request's reporter. The constructor reads lib, prefix and ns into templates and
 * keeps the node's edb.PendingText as the base path. Execute evaluates those templates and
 * searches several locations for the library. Code generation is refused for every builder.
 */
using System;

namespace SqlFunctions
{

  sealed class ImportElement: BaseTag
  { void BaseTag.WN(RequestContext context) { this.Execute(context); } void BaseTag.WU(CodeBuilder builder) { this.Visit(builder); }
    internal static KeywordDescriptor ElementKind = new KeywordDescriptor("import","mirorel:import","api:import","arc:import",new string[]{});

    private String name;
    private FormatTemplate library;
    protected internal ElementNode Source;
    private FormatTemplate namespaceTemplate;
    private FormatTemplate prefix;
    private String basePath;
    public ImportElement(ElementNode a) 
    {
      this.Source = a;
      this.name = ImportElement.ElementKind.GetKeyFor(a);
      this.basePath = this.Source.edb.PendingText;
      KeywordFactory.CreateKeyword(a.a());
      ItemEnumerator b = this.Source.ecv.CreateReader();
      while (b.lA())
      {
        ConfigAttribute e = (ConfigAttribute) b.lV();
        String c = e.f();
        String d = e.k();
        if (StringHelper.n(c,"lib"))
        {
          this.library = new FormatTemplate(d,this.Source);
        }
        else if (StringHelper.n(c,"prefix"))
        {
          this.prefix = new FormatTemplate(d,this.Source);
        }
        else if (StringHelper.n(c,"ns"))
        {
          this.namespaceTemplate = new FormatTemplate(d,this.Source);
        }
        else
        {
          throw new ScriptException(this.GetName(),"Unknown attribute " + c + ".",this.Source);
        }

      }

      if (this.library == null)
      {
        throw new ScriptException(this.GetName(),"Attribute 'lib' must be specified for " + this.GetName() + ".",this.Source);
      }
      // A prefix without ns is refused, but ns is allowed without a prefix.
      if (this.prefix != null && this.namespaceTemplate == null)
      {
        throw new ScriptException(this.GetName(),"Attribute 'ns' must be specified with the 'prefix' attribute in " + this.GetName() + ".",this.Source);
      }
    }

    public void Execute(RequestContext a) 
    {
      String stb = this.library.Evaluate(a);

      // The loop body runs at most once, because every path through it ends in break; when
      // StringUtil2.gA reports true, it is skipped. Candidates are tried in order, and the first
      // one StringUtil2.e accepts wins. The order is: options.dzj combined with the name through
      // StringUtil2.k, and its .dll form; then, when the text contains the marker character,
      // ResolvePath and its .dll form; then basePath combined with the name, and its .dll form. If
      // no candidate is accepted, the evaluated library text is passed on unchanged.
      while (StringUtil2.gA(stb) == false)
      {
        String stm = StringUtil2.k(a.options.dzj,stb);
        if (StringUtil2.e(stm) == true)
        {
          stb = stm;
          break;
        }

        if (StringUtil2.e(stm + ".dll") == true)
        {
          stb = stm + ".dll";
          break;
        }

        if (stb.IndexOf('\u007e') != -1)
        {
          stm = MirorelUtils.ResolvePath(a,stb);
          if (StringUtil2.e(stm) == true)
          {
            stb = stm;
            break;
          }
          if (StringUtil2.e(stm + ".dll") == true)
          {
            stb = stm + ".dll";
            break;
          }
        }

        stm = StringUtil2.k(this.basePath,stb);
        if (StringUtil2.e(stm) == true)
        {
          stb = stm;
          break;
        }

        if (StringUtil2.e(stm + ".dll") == false)
        {
           break;
        }

        stb = stm + ".dll";
        break;
      }
      // A missing ns or prefix template is passed as null.
      a.GetReporter().SR(stb,(this.namespaceTemplate != null) ? this.namespaceTemplate.Evaluate(a) : null,(this.prefix != null) ? this.prefix.Evaluate(a) : null);
    }
    public string GetName()
    {
      return this.name;
    }
    public void Visit(CodeBuilder a) 
    {
      a.Unsupported(this.GetName());
    }
  }

}
