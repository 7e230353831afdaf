/*
 * A condition tag fixed to the notequals comparison of one attribute against a value. A case
 * attribute that matches "ignore" or "insensitive" under StringHelper.n selects
 * notequalsignorecase instead. It accepts attr, value, item, action and case, and requires attr
 * and value. Evaluation, execution and code writing come from ConditionalElement.
 */
using System;

namespace SqlFunctions
{

  sealed class NotEqualsElement: ConditionalElement
  {
    internal static KeywordDescriptor ElementKind4 = new KeywordDescriptor("notequals","mirorel:notequals","api:notequals","arc:notequals",new string[]{"notequal"});

    private String name;
    public NotEqualsElement(ElementNode d) 
    {
      this.Source = d;
      this.name = NotEqualsElement.ElementKind4.GetKeyFor(d);
      this.ElseBranch = null;
      int e = 0;
      String f = null;
      ItemEnumerator g = this.Source.ecv.CreateReader();
      while (g.lA())
      {
        ConfigAttribute k = (ConfigAttribute) g.lV();
        String i = k.f();
        String j = k.k();
        if (StringHelper.n(i,"attr"))
        {
          this.AttributeValue = new FormatTemplate(j,this.Source);
        }
        else if (StringHelper.n(i,"value"))
        {
          this.ValueExpression = new FormatTemplate(j,this.Source);
        }
        else if (StringHelper.n(i,"item"))
        {
          this.ItemValue = new FormatTemplate(j,this.Source);
        }
        else if (StringHelper.n(i,"action"))
        {
          this.Action = j;
        }
        else if (StringHelper.n(i,"case"))
        {
          f = j;
        }
        else
        {
          throw new ScriptException(this.name,"Unknown attribute " + i + ".",this.Source);
        }

        e++;
      }

      // Assigned after the loop, so the operator can only be one of these two. If the attribute
      // has no value at run time, Evaluate throws rather than returning true.
      this.Operator = "notequals";
      if (f != null)
      {
        if (StringHelper.n(f,"ignore") || StringHelper.n(f,"insensitive"))
        {
           this.Operator = "notequalsignorecase";
        }
      }

      // Missing either attribute fails construction.
      if (this.AttributeValue == null || this.ValueExpression == null)
      {
        throw new ScriptException(this.name,"Attribute 'attr' and 'value' must be specified for " + this.name + ".",this.Source);
      }
    }

    public override string GetName()
    {
      return this.name;
    }
  }

}
