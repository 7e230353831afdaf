/*
 * Implements JSON_MAX by scanning the values from JsonSumFunction2.SelectJsonValues and skipping
 * entries that StringUtil2.ge accepts. The rest are converted with StringUtil2.j, and the largest
 * is kept and formatted with StringUtil2.gm. A null JSON argument gives null, and a value that
 * fails conversion raises a LocalizedException naming it.
 */
using System;
using System.Collections;
namespace SqlFunctions
{
	internal class JsonMaxFunction2 : FunctionBase, TableLoader
	{
		public JsonMaxFunction2()
		{
		}

		public string GetInfoXml()
		{
			return "<mirorel:info title='JSON_MAX(json, jsonpath)' desc='Get the maximum value in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Get the maximum value in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>";
		}

		public override string Invoke(string[] args)
		{
			if (args.Length < 1)
			{
				throw LocalizedMessages.CreateException("JSON_MAX", "You must set at least one parameter.");
			}
			if (args[0] == null)
			{
				return null;
			}
			IEnumerator enumerator = JsonSumFunction2.SelectJsonValues(args).GetEnumerator();
			double max = 0;
			// found lets the first value win even when it is negative. With no values null is
			// returned.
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
						// When a value equals the current max, the earlier value is kept. Example:
						// "-5" then "-2" sets max to -5 on the first entry, and -2 then replaces
						// it because -2 > -5, giving -2.
						if (found && value <= max)
						{
							continue;
						}
						max = value;
						found = true;
					}
					catch (Exception)
					{
						throw new LocalizedException(string.Concat("The value ", current, " is not a numeric."));
					}
				}
				// found is false only when there were no entries or every entry was skipped, and
				// in that case null is returned instead of a number.
				return found ? StringUtil2.gm(max) : null;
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
