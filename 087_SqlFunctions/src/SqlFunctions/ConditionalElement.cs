/*
 * Implements a conditional script tag that runs its child tags only when a condition holds, and
 * otherwise runs an optional else tag. The constructor turns the node's configuration attributes
 * into templates and settings. Execute calls Matches, which calls the static Evaluate. Evaluate
 * either evaluates an expression, or looks up an item and attribute and tests them with Operator.
 * Visit writes equivalent source through a DefaultCodeBuilder instead of running anything. The
 * equality and existence tags in this namespace derive from this class, set their own Operator,
 * and reuse Execute, Evaluate and the code writer.
 */
using System;

namespace SqlFunctions
{
  partial class ConditionalElement: BaseTag,ICondition2
  { void BaseTag.WN(RequestContext context) { this.Execute(context); } void BaseTag.WU(CodeBuilder builder) { this.Visit(builder); }
    /// <summary>
    /// Descriptor for this tag's keyword names; GetKeyFor and GetKeyForName pick the name the
    /// instance reports through GetName.
    /// </summary>
    internal static KeywordDescriptor ElementKind = new KeywordDescriptor("if","mirorel:if","api:if","arc:if",new string[]{});

    /// <summary>
    /// These templates are evaluated against the RequestContext on every Evaluate call, so their
    /// results can differ from one request to the next.
    /// </summary>
    protected internal FormatTemplate AttributeValue;
    protected internal String Action	= null;				//The value may be continue or break.
    /// <summary>
    /// Default operator when the node gives none. Without a value expression it makes the condition
    /// true whenever the lookup finds the item, or finds at least one attribute value.
    /// </summary>
    protected internal String Operator = "notnull";
    /// <summary>
    /// Set only by AddChild. Execute runs it, and WriteCode writes it, when the condition fails.
    /// </summary>
    protected internal BaseTag ElseBranch = null;
    protected internal FormatTemplate ItemValue;
    protected internal FormatTemplate ValueExpression;
    protected internal FormatTemplate ExpressionAttribute;
    protected internal ElementNode Source;
    private String name;
    /// <summary>
    /// Static cache shared by every instance, including derived tags, mapping expression text to
    /// its boolean result. Keys are the text after template substitution, so different requests
    /// that produce the same text share one entry.
    /// </summary>
    private static BoundedCache<string,bool> expressionCache = new BoundedCache<string,bool>();

    public ConditionalElement() 
    {
      // Derived constructors call this one implicitly, then set Source and their own name.
      this.name = ConditionalElement.ElementKind.GetKeyForName("");
    }

    public ConditionalElement(ElementNode d) 
    {
      this.Source = d;
      this.name = ConditionalElement.ElementKind.GetKeyFor(d);
      this.ElseBranch = null;
      int e = 0;
      ItemEnumerator f = this.Source.ecv.CreateReader();
      // Each configuration attribute is matched by name through StringHelper.n. A later duplicate
      // replaces the earlier value, and any other name fails construction.
      while (f.lA())
      {
        ConfigAttribute j = (ConfigAttribute) f.lV();
        String g = j.f();
        String i = j.k();
        if (StringHelper.n(g,"attr"))
        {
          this.AttributeValue = new FormatTemplate(i,this.Source);
        }
        else if (StringHelper.n(g,"value"))
        {
          this.ValueExpression = new FormatTemplate(i,this.Source);
        }
        else if (StringHelper.n(g,"action"))
        {
          this.Action = i;
        }
        else if (StringHelper.n(g,"item"))
        {
          this.ItemValue = new FormatTemplate(i,this.Source);
        }
        else if (StringHelper.n(g,"operator"))
        {
          // Operator text is stored as StringUtil2.gI returns it. Compare and Evaluate match it
          // against fixed names such as "equals" or "lessthan", and a name neither of them knows
          // makes Compare return false.
          this.Operator = StringUtil2.gI(i);
        }
        else if (StringHelper.n(g,"exp"))
        {
          this.ExpressionAttribute = new FormatTemplate(i,this.Source);
        }
        else
        {
          throw new ScriptException(name,"Unknown attribute " + g + ".",this.Source);
        }

        e++;
      }

      // An item alone is not enough here; the tag needs either an attribute path or an expression.
      if (this.AttributeValue == null && this.ExpressionAttribute == null)
      {
        throw new ScriptException(this.name,"Attribute 'attr' or 'exp' must be specified for " + this.name + ".",this.Source);
      }
    }

    /// <summary>
    /// Tests the found value d against the expected value e using Operator. The four equality
    /// operators compare the strings directly. For lessthan and greaterthan, both sides are first
    /// parsed as doubles; if either parse throws, string CompareTo is used instead. Example: d "10"
    /// and e "9" with lessthan parse to 10 &lt; 9 and return false, while the string fallback would
    /// have returned true. Any other operator returns false.
    /// </summary>
    bool Compare(String d,String e) 
    {
      bool f = false;
      if (this.Operator.Equals("equals") == true)
      {
         return d.Equals(e);
      }
      if (this.Operator.Equals("equalsignorecase") == true)
      {
        return StringHelper.n(d,e);
      }
      if (this.Operator.Equals("notequals") == true)
      {
        return !d.Equals(e);
      }
      if (this.Operator.Equals("notequalsignorecase") == true)
      {
        return !StringHelper.n(d,e);
      }

      // Double.Parse follows the current culture, so the decimal separator in the values must
      // match that culture for the numeric path to be taken.
      try
      {
        double g = Double.Parse(d);
        double i = Double.Parse(e);
        if (this.Operator.Equals("lessthan") == true)
        {
          if (g < i)
          {
             return true;
          }
        }
        else if (this.Operator.Equals("greaterthan") == true) 
        {
          if (g > i)
          {
             return true;
          }
        }
      }
      catch(Exception)
      {//Comparing the string.
        if (this.Operator.Equals("lessthan") == true)
        {
          if (d.CompareTo(e) < 0)
          {
             f = true;
          }
        }
        else if (this.Operator.Equals("greaterthan") == true) 
        {
          if (d.CompareTo(e) > 0)
          {
             f = true;
          }
        }

      }

      return f;
    }

    /// <summary>
    /// Steps run in this order: stage and enter notification, the test, the children in node order,
    /// then the action. NotifyExit sits in finally, so it fires even when a child or the action
    /// throws.
    /// </summary>
    public virtual void Execute(RequestContext d) 
    {
      d.SetStage(this.Source.p);
      d.NotifyEnter(this);
      try
      {
        if (this.Matches(d) == true)
        {

          ItemEnumerator e = this.Source.w().CreateReader();
          while (e.lA())
          {
            // Child nodes whose eda holds no tag are skipped.
            BaseTag f = (BaseTag)((ElementNode) e.lV()).eda;
            if (f != null)
            {
               f.Execute(d);
            }
          }

          // The action is raised only after every child has run, and only when the condition held;
          // the else branch never triggers it.
          if (this.Action != null)
          {
            if (StringHelper.n(this.Action,"break") == true)
            {
               throw new BreakException(this.Source);
            }

            if (StringHelper.n(this.Action,"continue") == true)
            {
               throw new StopException(this.Source);
            }

          }

        }
        else if (this.ElseBranch != null)
        {
           this.ElseBranch.Execute(d);
        }
      }
      catch (ProviderException g)
      {
        // Provider failures are reported to the context, then rethrown unchanged; other exception
        // types pass through without NotifyError.
        d.NotifyError(this,g);
        throw;
      }
      finally
      {
        d.NotifyExit(this);
      }
    }

    /// <summary>
    /// Overridable hook for the test; the default delegates to the static Evaluate.
    /// </summary>
    protected internal virtual bool Matches(RequestContext d)
    {
      return Evaluate(this,d);
    }
    /// <summary>
    /// Returns the condition result. When ExpressionAttribute is set, the attribute path and
    /// Operator are ignored and the expression text alone decides. Otherwise an item and an
    /// attribute name are resolved and tested against Operator, as in the branches below.
    /// </summary>
    public static bool Evaluate(ConditionalElement d,RequestContext e) 
    {
      bool f = false;
      if (d.ExpressionAttribute != null)
      {
        String g = d.ExpressionAttribute.Evaluate(e);
        // When StringUtil2.ge reports true for the text, nothing is parsed and the result stays
        // false.
        if (StringUtil2.ge(g) == false)
        {
          Boolean[] i = new bool[1];
          // On a hit, the one-slot array is filled with the cached result, and parsing and
          // evaluation are skipped.
          if (expressionCache.Y(g,i) == true)
          {
            f = i[0];
          }
          else
          {
            ExpressionParser j = null;
            try
            {
              // Parse and evaluation failures become a ScriptException that carries the expression
              // text. They are not cached, so the same text is tried again on the next call.
              j = ExpressionParser.m(g,1);
            }
            catch (ExpressionException k)
            {
              throw new ScriptException(d.GetName(),"Cannot parse expression: " + g + ". Error: " + StringUtil2.QA(k),d.Source);
            }
            if (j != null)
            {
              String l = null;
              try
              {
                l = j.P(null);
              }
              catch (ExpressionException m)
              {
                throw new ScriptException(d.GetName(),"Failed to eval expression: " + g + ". Error: " + StringUtil2.QA(m),d.Source);
              }
              try
              {
                // The evaluated text is read as a boolean through StringUtil2.cS. If that throws
                // LocalizedException, the result falls back to the ge test on the text.
                f = StringUtil2.cS(l,false);
              }
              catch (LocalizedException)
              {
                f = StringUtil2.ge(l) == false;
              }
              // Only results from a successful evaluation reach the cache.
              expressionCache.X(g,f);
            }

          }
        }


      }
      else
      {

        AttributeItem n = null;
        String p = null;
        // The item template picks the item by its evaluated name. TryGetItem may give null, which
        // the null branch below handles.
        if (d.ItemValue != null)
        {
          n = e.TryGetItem(d.ItemValue.Evaluate(e));
        }

        if (d.AttributeValue != null)
        {
          int r = -1;
          // The attribute text is split at the first separator character: the part before it names
          // the item, replacing the item template's choice, and the part after it names the
          // attribute. Without a separator, the whole text is the attribute name, looked up on the
          // current input unless an item template was given. The template is evaluated again for
          // each of these uses.
          if ((r = d.AttributeValue.Evaluate(e).IndexOf('\u002e')) != -1)
          {
            n = e.TryGetItem(d.AttributeValue.Evaluate(e).Substring(0,r));
            p =	d.AttributeValue.Evaluate(e).Substring(r + 1);
          }
          else
          {
            p = d.AttributeValue.Evaluate(e);
            if (d.ItemValue == null)
            {
               n = e.GetCurrentInput();
            }
          }
        }

        // No item was found: "null" gives true, "hasvalue" and "notnull" give false, and any other
        // operator throws because there is nothing to compare.
        if (n == null)
        {
          if (d.Operator.Equals("null"))
          {
             f = true;
          }
          else if (d.Operator.Equals("hasvalue"))
          {
             f = false;
          }
          else if (d.Operator.Equals("notnull") == false) 
          {
            String s = "";
            if (d.ItemValue != null)
            {
              s = "Item " + d.ItemValue.Evaluate(e);
            }
            else if (d.AttributeValue != null)
            {
              s = "Attribute " + d.AttributeValue.Evaluate(e);
            }
            throw new ScriptException(d.GetName(),s + " does not exist, only null and notnull operators can be evaluated.",d.Source);
          }

        }
        else
        {
          // With an item but no attribute name, only notnull (true) and null (false) are accepted;
          // any other operator throws.
          if (p != null)
          {
            String t = null;
            int u = n.CountValues(p);
            String w = (d.ValueExpression != null) ? d.ValueExpression.Evaluate(e) : null;
            // With at least one value and a value expression, the first value from GetValue goes
            // through Compare whatever the operator is. An existence operator combined with a
            // value expression therefore never reaches the checks below.
            if (u > 0 && w != null)
            {
              t = n.GetValue(p);
              f = d.Compare(t,w);
            }
            else if (d.Operator.Equals("null"))
            {
              // "null" holds only when the attribute has no values, "notnull" needs at least one
              // value, and "hasvalue" needs a non-empty first value.
              if (u == 0)
              {
                 f = true;
              }
            }
            else if (d.Operator.Equals("notnull")) 
            {
              if (u > 0)
              {
                 f = true;
              }
            }
            else if (d.Operator.Equals("hasvalue")) 
            {
              t = n.GetValue(p);
              if (t != null && t.Equals("") == false)
              {
                 f = true;
              }
            }
            else
            {
              // A comparison operator reaches here only when the attribute had no value or there
              // was no value expression, and every path here ends in a ScriptException.
              if (u > 1)
              {
                throw new ScriptException(d.GetName(),"The attribute '" + p + "' has more than one value. It cannot be compared with a single value.",d.Source);
              }
              if (t == null)
              {
                throw new ScriptException(d.GetName(),"The attribute '" + p + "' does not exist.",d.Source);
              }

              throw new ScriptException(d.GetName(),"The value '" + d.ValueExpression + "' against which the attribute '" + p + "' was being compared evaluates to null.",d.Source);
            }


          }
          else if (d.Operator.Equals("notnull")) 
          {
             f = true;
          }
          else if (d.Operator.Equals("null") == false) 
          {
            throw new ScriptException(d.GetName(),"Only null and notnull operators can be evaluated on items, attribute must be specifed for other operators.",d.Source);
          }

        }
      }
      return f;
    }

    /// <summary>
    /// Only a ChildElement tag is taken as the else branch; it is passed to Source.i and stored. A
    /// later ChildElement replaces an earlier one, and other nodes are ignored.
    /// </summary>
    public void AddChild(ElementNode d) 
    {
      if (d.eda is ChildElement)
      {
        this.Source.i(d);
        this.ElseBranch = (ChildElement) d.eda;
      }
    }

    public virtual string GetName()
    {
      return this.name;
    }

    /// <summary>
    /// Only DefaultCodeBuilder can render this tag; any other builder is told through Unsupported,
    /// and nothing is written.
    /// </summary>
    public void Visit(CodeBuilder d) 
    {
      if((object)d is DefaultCodeBuilder)
      {
        this.WriteCode((DefaultCodeBuilder)d);
        return;
      }
      d.Unsupported(this.GetName());
    }

    /// <summary>
    /// Writes the opening from WriteOpen, each child's code, a fixed statement for break or
    /// continue, an optional else block, and the closing text. WriteOpen indents, and each Outdent
    /// here pairs with an indent, so the else part stays at the same depth.
    /// </summary>
    private void WriteCode(DefaultCodeBuilder d)
    {
      if(this.Source != null)
        d.WriteCommentRef(this.Source).NewLine();
      this.WriteOpen(d);
      ItemEnumerator e = this.Source.w().CreateReader();
      while(e.lA())
      {
        BaseTag f = (BaseTag)((ElementNode)e.lV()).eda;
        if(f != null)
          f.Visit(d);
      }
      if(this.Action != null)
      {
        if(StringHelper.n(this.Action,"break"))
          d.Write("\u0074\u0068\u0072\u006f\u0077\u0020\u006e\u0065\u0077\u0020R\u0053\u0042B\u0072\u0065\u0061\u006b\u0045\u0078\u0063\u0065\u0070\u0074\u0069\u006f\u006e(\u006e\u0075\u006c\u006c\u0029").EndStatement();
        if(StringHelper.n(this.Action,"continue"))
          d.Write("\u0074\u0068\u0072\u006f\u0077\u0020\u006e\u0065\u0077\u0020R\u0053\u0042C\u006f\u006e\u0074\u0069\u006e\u0075\u0065\u0045\u0078\u0063\u0065\u0070\u0074\u0069\u006f\u006e(\u006e\u0075\u006c\u006c\u0029").EndStatement();
      }
      if(this.ElseBranch != null)
      {
        d.Outdent().Write("} else {").NewLine().Indent();
        this.ElseBranch.Visit(d);
      }
      d.Outdent().Write("\u007d").NewLine();
    }
    /// <summary>
    /// Writes the head of the generated conditional: a new keyword object built from the name,
    /// item, attribute, operator, value, expression and action, followed by the context.
    /// </summary>
    protected internal virtual void WriteOpen(DefaultCodeBuilder d) 
    {
      d.Write("i\u0066\u0020(MIRORELIfKeyWord.Exec(");
      d.WriteConstructor("MIRORELIfKeyWord",new object[]{this.GetName(),this.ItemValue,this.AttributeValue,this.Operator,this.ValueExpression,this.ExpressionAttribute,this.Action}).Write(",\u0020");
      d.WriteContext().Write("))\u0020{").NewLine().Indent();
    }

  }

}
