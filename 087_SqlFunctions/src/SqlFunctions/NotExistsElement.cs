/*
 * A condition tag whose operator is fixed to null. It holds when the named item is missing, or,
 * when an attribute name is given, when that attribute has no values or its item is missing. It
 * accepts only attr, item and action, and inherits evaluation and execution.
 */
using System;

namespace SqlFunctions
{

  sealed class NotExistsElement: ConditionalElement
  {
    internal static KeywordDescriptor ElementKind3 = new KeywordDescriptor("notexist","mirorel:notexist","api:notexist","arc:notexist",new string[]{"notexists","null"});

    private String name;
    public NotExistsElement(ElementNode d) 
    {
      this.Source = d;
      this.name = ElementKind3.GetKeyFor(d);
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

      // With only an item given, finding the item makes the condition false.
      this.Operator = "null";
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
