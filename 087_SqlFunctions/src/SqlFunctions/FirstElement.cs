/*
 * A tag allowed only inside a call or enumerate keyword, and only with no attributes of its own.
 * It runs its child tags in order; when rendered, it writes a comment plus each child's code.
 * Construction applies KeywordFactory.CreateKeyword to the node from element.a() before it checks
 * the type of that node's eda tag.
 */
namespace SqlFunctions
{
  sealed class FirstElement: BaseTag
  { void BaseTag.WN(RequestContext context) { this.Execute(context); } void BaseTag.WU(CodeBuilder builder) { this.Visit(builder); }
    internal static KeywordDescriptor ElementKind = new KeywordDescriptor("first","mirorel:first","api:first","arc:first",new string[]{});

    private string name;
    private ElementNode element;

    public FirstElement(ElementNode a) 
    {
      this.element = a;
      this.name = ElementKind.GetKeyFor(a);
      KeywordFactory.CreateKeyword(this.element.a());
      // This check looks at the tag object's type, not the name, so the tag fails construction
      // under a node whose tag is neither a CallKeyword nor an EnumerateKeyword.
      if ((this.element.a().eda is CallKeyword) == false && (this.element.a().eda is EnumerateKeyword) == false)
      {
        throw new ScriptException(this.GetName(),this.GetName() + " can only be within " + KeywordDescriptor.QualifyKey(this.GetName(),"call") + " or " + KeywordDescriptor.QualifyKey(this.GetName(),"enum") + ".",this.element);
      }
      // A null attribute list and an empty one are both accepted.
      if (a.ecv != null && a.ecv.GetCount() != 0)
      {
        throw new ScriptException(this.GetName(),this.GetName() + " should not have any attributes.",this.element);
      }
    }

    public void Execute(RequestContext a) 
    {
      a.SetStage(this.element.p);
      a.NotifyEnter(this);
      try
      {
        // Children whose eda holds no tag are skipped.
        ItemEnumerator b = this.element.w().CreateReader();
        while (b.lA())
        {
          BaseTag c = (BaseTag)((ElementNode) b.lV()).eda;
          if (c != null)
          {
             c.Execute(a);
          }
        }
      }
      catch (ProviderException d)
      {
        a.NotifyError(this,d);
        throw;
      }
      finally
      {
        // NotifyExit runs in finally, so it pairs with NotifyEnter even when a child or
        // NotifyError throws.
        a.NotifyExit(this);
      }
    }
    public string GetName()
    {
      return this.name;
    }
    public void Visit(CodeBuilder a) 
    {
      if((object)a is DefaultCodeBuilder)
      {
        this.WriteCode((DefaultCodeBuilder)a);
        return;
      }
      a.Unsupported(this.GetName());
    }

    /// <summary>
    /// Only DefaultCodeBuilder reaches here; Visit reports any other builder through Unsupported.
    /// </summary>
    private void WriteCode(DefaultCodeBuilder a)
    {
      a.WriteComment(this.GetName()).NewLine();
      ItemEnumerator b = this.element.w().CreateReader();
      while(b.lA())
      {
        BaseTag c = (BaseTag)((ElementNode) b.lV()).eda;
        if(c != null)
          c.Visit(a);
      }
    }
  }

}
