/*
 * Encodes the attribute value with StringUtil2.Tq. When StringUtil2.kB turns the first parameter
 * into false, the value is treated as a full URL instead. The text up to and including the first
 * '?' is kept, and each query name and value is encoded separately and rejoined with '&' and '='.
 */
using System;
using MelmeTro;
namespace OAuthClient
{
	internal class UrlEncodeFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			bool v = true;
			if (b != null && b.Length != 0)
			{
				v = StringUtil2.kB(b[0], v);
			}
			if (v)
			{
				return StringUtil2.Tq(a);
			}
			// A URL with no '?', or with nothing after it, is returned unchanged.
			int num = a.IndexOf("?");
			if (num <= -1)
			{
				return a;
			}
			string text = StringHelper.S(a, 0, num + 1);
			string text2 = StringHelper.S(a, num + 1);
			if (StringUtil2.Tk(text2))
			{
				return a;
			}
			ItemList2 names = new ItemList2();
			ItemList2 values = new ItemList2();
			StringUtil2.Eq(text2, names, values);
			TextBuilder2 builder = new TextBuilder2();
			for (int i = 0; i < names.D(); i++)
			{
				if (builder.t() > 0)
				{
					builder.nwd('&');
				}
				builder.nwd(StringUtil2.Tq((string)names.q(i)));
				// A name is written without '=' when values has no entry at i or when Tk holds for
				// that value.
				if (values.D() > i && !StringUtil2.Tk((string)values.q(i)))
				{
					builder.nwd('=').nwd(StringUtil2.Tq((string)values.q(i)));
				}
			}
			return text + builder.ToString();
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | urlencode([isurlcomponent])]' desc='Converts the attribute value to a URL encoded string.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='isurlcomponent' desc='The optional boolean value that specifies whether the attribute value is URL component or full URL. Default is true, an URL component.' values='true, false' def='true'/><output desc='The result of URL encoding.'/></mirorel:info>";
		}
	}
}
