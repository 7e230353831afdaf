using System;

namespace OAuthClient{
  internal class ExpressionFormatter:MelmeTro.MIRORELFormatter{ 
    public string Info() { 
      return "<mirorel:info title='[rss:attr | expr(expression[, param1][, param2]...)]' desc='Evaluates the mathematical expression.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='expression' desc='The expression.'/><output desc='The value of the expression.'/></mirorel:info>";
    }
  
    public string Format(string[] values, string[] args) {
      if(args.Length < 1)
        throw new MelmeTro.MIRORELException(StringUtil2.Iq(this), "You must set one parameter.");
      
      String expression=args[0];
      if(StringUtil2.Tk(expression))
        return expression;
      
      try {
        String[] parameters=new String[args.Length - 1];
        if(args.Length > 1)
          BufferCopy.a(args, 1, parameters, 0, args.Length - 1);
        
        return ExpressionParser.r(expression, 1).c(parameters);
      } catch(ExpressionException ex) {
        String message=("Invalid expression syntax.");
        if(ex.S() > 0) {
          message+=(StringUtil2.Q + expression + StringUtil2.Q);
          for(int i=0; i < ex.S() - 1; i++) {
            message+=" ";
          }
          
          message+=("^");
        }
        
        throw new TimeParseException(message);
      }
    }
  }
}
