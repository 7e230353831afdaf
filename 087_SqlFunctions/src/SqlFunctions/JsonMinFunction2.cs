/*
 * Implements JSON_MIN by scanning the values from JsonSumFunction2.SelectJsonValues and skipping
 * entries that StringUtil2.ge accepts. The rest are converted with StringUtil2.j, and the smallest
 * is kept and formatted with StringUtil2.gm. A null JSON argument gives null, and a value that
 * fails conversion raises a LocalizedException naming it.
 */
using System;
using System.Collections;
namespace SqlFunctions
{
	internal class JsonMinFunction2 : FunctionBase, TableLoader
	{
		public JsonMinFunction2()
		{
		}

		public string GetInfoXml()
		{
			return "<mirorel:info title='JSON_MIN(json, jsonpath)' desc='Get the minimum value in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Get the minimum value in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>";
		}

		public override string Invoke(string[] args)
		{
			if (args.Length < 1)
			{
				throw LocalizedMessages.CreateException("JSON_MIN", "You must set at least one parameter.");
			}
			if (args[0] == null)
			{
				return null;
			}
			IEnumerator enumerator = JsonSumFunction2.SelectJsonValues(args).GetEnumerator();
			// Starts at double.MaxValue, so any value replaces it. With no values, null
			// is returned.
			double min = double.MaxValue;
			bool found = false;
			try
			{
				while (enumerator.MoveNext())
				{
					object current = enumerator.Current;
					string text = (string)current;
					if (StringUtil2.ge(text))
					{
						continue;
					}
					try
					{
						double value = StringUtil2.j(text, 0d);
						// found is set before the comparison, so even a value equal to
						// double.MaxValue, which does not replace min, still produces a result.
						// Example: "3" then "1" sets min to 3 and then to 1; an equal later value
						// is skipped.
						found = true;
						if (value >= min)
						{
							continue;
						}
						min = value;
					}
					catch (Exception)
					{
						throw new LocalizedException(string.Concat("The value ", current, " is not a numeric."));
					}
				}
				return found ? StringUtil2.gm(min) : null;
			}
			finally
			{
				if (enumerator as IDisposable != null)
				{
					(enumerator as IDisposable).Dispose();
				}
			}
		}
	}
}
