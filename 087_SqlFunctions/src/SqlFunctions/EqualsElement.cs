/*
 * A condition tag fixed to comparing one attribute for equality with a value. The constructor
 * reads the node's attributes into the inherited fields. A case attribute that matches "ignore" or
 * "insensitive" under StringHelper.n switches the operator to equalsignorecase. Evaluation,
 * execution and code writing come from ConditionalElement.
 */
using System;

namespace SqlFunctions
{

  sealed class EqualsElement: ConditionalElement
  {
    internal static KeywordDescriptor ElementKind2 = new KeywordDescriptor("equals","mirorel:equals","api:equals","arc:equals",new string[]{"equal"});
    /// <summary>
    /// The GetName override reads this field, so inherited error messages and generated code report
    /// this tag's own name.
    /// </summary>
    private String name;
    public EqualsElement(ElementNode d) 
    {
      this.Source = d;
      this.name = EqualsElement.ElementKind2.GetKeyFor(d);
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
        else if (StringHelper.n(i,"action"))
        {
          this.Action = j;
        }
        else if (StringHelper.n(i,"item"))
        {
          this.ItemValue = new FormatTemplate(j,this.Source);
        }
        else if (StringHelper.n(i,"value"))
        {
          this.ValueExpression = new FormatTemplate(j,this.Source);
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

      // Assigned after the loop, so the operator is always equals or equalsignorecase. No "exp"
      // attribute is accepted, so Evaluate always takes the attribute path.
      this.Operator = "equals";
      if (f != null)
      {
        if (StringHelper.n(f,"ignore") || StringHelper.n(f,"insensitive"))
        {
           this.Operator = "equalsignorecase";
        }
      }

      // Both the attribute and the value are required; missing either fails construction.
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
