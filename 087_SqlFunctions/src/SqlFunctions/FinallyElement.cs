/*
 * A tag that runs its child tags in order; when rendered, it writes a comment followed by each
 * child's code. Construction checks the node from element.a() against the call, try, render and
 * script keyword descriptors and refuses the tag under any other node. Execute brackets the
 * children with enter and exit notifications on the RequestContext, and reports provider failures
 * before rethrowing them.
 */
namespace SqlFunctions
{
  sealed class FinallyElement: BaseTag
  { void BaseTag.WN(RequestContext context) { this.Execute(context); } void BaseTag.WU(CodeBuilder builder) { this.Visit(builder); }
    internal static KeywordDescriptor ElementKind = new KeywordDescriptor("finally","mirorel:finally","api:finally","arc:finally",new string[]{});

    private string name;
    private ElementNode element;

    public FinallyElement(ElementNode a) 
    {
      this.element = a;
      this.name = ElementKind.GetKeyFor(a);
      KeywordFactory.CreateKeyword(this.element.a());
      // The check compares the name from n() of that node with each descriptor; a match with any
      // one of the four is enough.
      if (!CallKeyword.Descriptor.Matches(this.element.a().n()) && !TryStatement.Definition.Matches(this.element.a().n()) && !RenderKeyword.Definition.Matches(this.element.a().n()) && !ScriptBlock.ScriptKeyword.Matches(this.element.a().n()))
      {
        throw new ScriptException(this.GetName(),this.GetName() + " is not allowed as a child of " + this.element.a().T() + ".",this.element);
      }
    }

    public void Execute(RequestContext a) 
    {
      a.SetStage(this.element.p);
      a.NotifyEnter(this);
      try
      {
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
        // Runs even when a child throws, so every NotifyEnter gets its NotifyExit.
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
    /// No block is opened here, so the children's code lands in whatever block the enclosing tag
    /// opened.
    /// </summary>
    private void WriteCode(DefaultCodeBuilder a)
    {
      a.WriteComment(this.GetName()).NewLine();
      ItemEnumerator c = this.element.w().CreateReader();
      while(c.lA())
      {
        BaseTag d = (BaseTag)((ElementNode)c.lV()).eda;
        if(d != null)
          d.Visit(a);
      }
    }
  }

}
