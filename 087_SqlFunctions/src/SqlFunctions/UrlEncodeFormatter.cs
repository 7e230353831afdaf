/*
 * URL-encodes an attribute value, either as a whole or, when the first parameter turns that off,
 * only the parts of its query string. In the second case everything up to and including the '?' is
 * kept as it was.
 */
using System;

namespace SqlFunctions {
      internal class UrlEncodeFormatter : AttributeFormatterBase, TableLoader {
    public string Describe() {
      return
        "<mirorel:info title='[rss:attr | urlencode([isurlcomponent])]' desc='Converts the attribute value to a URL encoded string.'>" +
            "<ns prefix=HTML             name=http://www.vendor.example/formatters/html />" +
        "<input name='isurlcomponent' desc='The optional boolean value that specifies whether the attribute value is URL component or full URL. Default is true, an URL component.' values='true, false' def='true'/>" +
        "<output desc='The result of URL encoding.'/>" +
        "</mirorel:info>";
        }
    
    public override string Format(string value, string[] parameters) {
        bool to_url_component = true;
        if (parameters != null && parameters.Length > 0)
            to_url_component = StringUtil2.cc(parameters[0], to_url_component);

      // In component mode the entire value, including any '?', goes through gD.
      if (to_url_component) 
        return StringUtil2.gD(value);

      //// split into URL and query parameters
      int query_index = value.IndexOf("?");
      // Without a '?' there is nothing to encode in full-URL mode, so the value comes back
      // unchanged; the same holds for an empty query after the '?'.
      if (query_index <= -1) 
        return value;

      string url = StringHelper.e(value, 0, query_index + 1);
      string query_string = StringHelper.Y(value, query_index + 1);

      if (StringUtil2.ge(query_string))
        return value;

      ObjectList parm_values = new ObjectList();
      ObjectList parm_names = new ObjectList();
      StringUtil2.on(query_string, parm_values, parm_names);

      TextBuilder query = new TextBuilder();
      // Each entry of the first list is encoded and joined with '&'. An '=' and the encoded entry
      // of the second list follow only when that list has a non-empty item at the same index.
      for(int pc=0; pc<parm_values.GetCount(); pc++ ) {
        if (query.P() > 0)
          query.oS('&');
        
        query.oS(StringUtil2.gD((string)parm_values.Fetch(pc)));

        if (parm_names.GetCount() > pc && !StringUtil2.ge((string)parm_names.Fetch(pc)))
          query.oS('=').oS(StringUtil2.gD((string)parm_names.Fetch(pc)));

      }

      return url + query.ToString();
    }
  }
}
