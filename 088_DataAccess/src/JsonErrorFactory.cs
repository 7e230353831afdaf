/*
 * Resolves message text for error creation. For the Japanese culture, a non-empty entry in the
 * translation map replaces the given text, and any other culture keeps the given text. The static
 * helper builds provider errors through the shared instance as resolver.
 */
using System;

namespace DataAccess
{
		internal class JsonErrorFactory:IStringResolver
		{
			public static JsonErrorFactory Instance = new JsonErrorFactory();
			private KeyValueMap<string, string> translations;
			protected internal JsonErrorFactory()
			{
				translations = new KeyValueMap<string, string>();
			}
			public string ResolveString(string a, string b)
			{
				string d = b;
				if (a.Equals(Messages.JapaneseCulture))
				{
					string e = translations.J(b);
					if (!StringUtil.IsNullOrEmpty(e))
					{
						d = e;
					}
				}
				return d;
			}
			public static ProviderException CreateError(string a, string b, params object[] d)
			{
				return Messages.CreateError(JsonErrorFactory.Instance, a, b, d);
			}
		}
}
