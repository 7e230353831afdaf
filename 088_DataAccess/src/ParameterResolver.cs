/*
 * Produces SQL text with parameter values written in literally. ResolveParameters walks the
 * tokens, and for each parameter token finds the matching QueryParameter and puts its formatted
 * value where the token was, copying the text between parameters through. With no parameters the
 * input string is returned unchanged.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {
 internal class ParameterResolver {
  public virtual string ResolveParameters(string sql, QueryParameterCollection parameters) {
   SqlTokenizer tokenizer = new SqlTokenizer(sql);
   TextBuffer output = new TextBuffer();
   int position = 1;
   if (parameters != null && parameters.Size() > 0)
   {
    while (!tokenizer.EOF())
    {
     try {
      SqlToken token = tokenizer.NextToken();
      if (token.IsParameter())
      {
       string name = token.Value;
       QueryParameter parameter = FindParameter(position, name, parameters);
       // Only positional ? markers advance the position, so in a = ? AND b = @x AND c = ? the two
       // ? marks fall back to positions 1 and 2.
       if (StringUtil.Iq("?", name))
       {
        position++;
       }
       int length = token.Value.Length;
       string text = tokenizer.GetStatementText();
       output.Append(StringSlicer.T(text, 0, text.Length - length));
       output.Append(FormatValue(parameter));
       if (output.GetLength() > 0 && tokenizer.CurrentPosition() < sql.Length && char.IsWhiteSpace(sql[tokenizer.CurrentPosition()]))
       {
        output.Append(" ");
       }
       tokenizer.MarkStart();
      }
     }
     catch(Exception ex) {
      throw new ProviderException("Resolver", ex.Message, ex);
     }
    }
    output.Append(tokenizer.GetStatementText());
    return output.ToString();
   }
   return sql;
  }

  protected internal virtual string FormatValue(QueryParameter parameter) {
   string value = parameter.GetValueAsString();
   if (value == null)
   {
    // A null value becomes the bare keyword NULL, never quoted.
    return "NULL";
   }
   // For the listed data type codes the value is wrapped in single quotes with embedded quotes
   // doubled, so O'Brien becomes 'O''Brien'.
   if (IsQuotedType(parameter.GetDataType()))
   {
    TextBuffer quoted = new TextBuffer(value.Length + 2);
    quoted.Append("'");
    quoted.Append(value.Replace("'", "''"));
    quoted.Append("'");
    return quoted.ToString();
   }
   return value;
  }

  protected internal bool IsQuotedType(int dataType) {
   if (dataType == 5 || dataType == 6 || dataType == 16 || dataType == 17 || dataType == 23)
   {
    return true;
   }
   return false;
  }

  public static QueryParameter FindParameter(int index, string name, QueryParameterCollection parameters) {
   if (name != null)
   {
    foreach (QueryParameter candidate in parameters)
    {
     string candidateName = candidate.GetName();
     // The name comparison starts past any leading @ on either side; if no candidate matches by
     // name, candidates are compared against the position as text, such as "2", again past any @.
     int nameOffset = name.StartsWith("@") ? 1 : 0;
     int candidateOffset = candidateName.StartsWith("@") ? 1 : 0;
     if (StringUtil.C(name, nameOffset, candidateName, candidateOffset))
     {
      return candidate;
     }
    }
   }
   foreach (QueryParameter candidate in parameters)
   {
    string candidateName = candidate.GetName();
    int candidateOffset = candidateName.StartsWith("@") ? 1 : 0;
    if (StringUtil.C(candidateName, candidateOffset, string.Concat(index), 0))
    {
     return candidate;
    }
   }
   // No match by name or by position throws, reporting only the position.
   throw new ProviderException("Resolver", ErrorFactory.a("Parameter {0} was not found in the parameter collection.", new object[]{index}));
  }
 }
}
