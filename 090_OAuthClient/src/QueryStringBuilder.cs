/*
 * Builds a URL from baseUrl and the stored parameters, writing name=value pairs with optional
 * value encoding and either joined or repeated values for a name.
 */
namespace OAuthClient
{
  using System;

  internal class QueryStringBuilder
  {
    private readonly string baseUrl;
    private bool encodeValues;
    private bool joinValues;
    private VariableDictionary<string, ItemList<string>> parameters;

    private void AppendParameter(TextBuilder2 builder, string name, string value, bool first)
    {
      // first suppresses the & before the opening pair; when encodeValues is set each value passes
      // through Tq, while names are written as given.
      if (!first)
        builder.nwd("&");
      builder.nwd(name);
      builder.nwd("=");
      builder.nwd(this.encodeValues ? StringUtil2.Tq(value) : value);
    }

    public override string ToString()
    {
      if (this.parameters.V() == 0)
        return this.baseUrl;
      TextBuilder2 builder = new TextBuilder2(this.baseUrl);
      AttributeEnumerator keys = this.parameters.W();
      // With no parameters baseUrl is returned as it is; otherwise the separator is & when baseUrl
      // already contains ? and ? when it does not.
      builder.nwd(this.baseUrl.Contains("?") ? "&" : "?");
      bool flag = true;
      while (keys.nwb())
      {
        string str1 = (string) keys.nwm();
        // With joinValues the values for a name go to uh with "," and one pair is written;
        // otherwise one pair is written per value, so tag with a and b gives tag=a&tag=b.
        if (this.joinValues)
        {
          string str2 = StringUtil2.uh(",", this.parameters.N(str1));
          this.AppendParameter(builder, str1, str2, flag);
          flag = false;
        }
        else
        {
          using (ItemEnumerator<string> enumerator = this.parameters.N(str1).a())
          {
            while (enumerator.MoveNext())
            {
              string current = enumerator.Current;
              this.AppendParameter(builder, str1, current, flag);
              flag = false;
            }
          }
        }
      }
      return builder.ToString();
    }
  }
}
