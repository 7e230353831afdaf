/*
 * A condition tag whose operator is fixed to notnull. It holds when the named item exists, or,
 * when an attribute name is given, when that attribute has at least one value. Only attr, item and
 * action are accepted; Evaluate and Execute come from ConditionalElement.
 */
using System;

namespace SqlFunctions
{

  sealed class ExistsElement: ConditionalElement
  {
    /// <summary>
    /// Hides the base descriptor, so this tag resolves its name from its own keyword set, including
    /// the exists and notnull spellings.
    /// </summary>
    internal new static KeywordDescriptor ElementKind = new KeywordDescriptor("exist","mirorel:exist","api:exist","arc:exist",new string[]{"exists","notnull"});

    private String name;
    public ExistsElement(ElementNode d) 
    {
      this.Source = d;
      this.name = ExistsElement.ElementKind.GetKeyFor(d);
      this.ElseBranch = null;
      ItemEnumerator e = this.Source.ecv.CreateReader();
      while (e.lA())
      {
        ConfigAttribute i = (ConfigAttribute) e.lV();
        String f = i.f();
        String g = i.k();
        if (StringHelper.n(f,"attr"))
        {
          this.AttributeValue = new FormatTemplate(g,this.Source);
        }
        else if (StringHelper.n(f,"action"))
        {
          this.Action = g;
        }
        else if (StringHelper.n(f,"item"))
        {
          this.ItemValue = new FormatTemplate(g,this.Source);
        }
        else
        {
          throw new ScriptException(this.name,"Unknown attribute " + f + ".",this.Source);
        }

      }

      this.Operator = "notnull";
      // Either an item or an attribute name is enough to build the tag.
      if (this.AttributeValue == null && this.ItemValue == null)
      {
        throw new ScriptException(this.name,"Attribute 'attr' must be specified for " + this.name + ".",this.Source);
      }
    }

    public override string GetName()
    {
      return this.name;
    }
  }

}
