/*
 * Implements JSON_COUNT by counting the non-null entries returned by
 * JsonSumFunction2.SelectJsonValues and formatting the count with StringUtil2.gN. A null JSON
 * argument gives null instead of 0.
 */
using System;
using System.Collections;
namespace SqlFunctions
{
	internal class JsonCountFunction2 : FunctionBase, TableLoader
	{
		public JsonCountFunction2()
		{
		}

		public string GetInfoXml()
		{
			return "<mirorel:info title='JSON_COUNT(json, jsonpath)' desc='Returns the number of occurrences in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Returns the number of occurrences in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>";
		}

		public override string Invoke(string[] args)
		{
			if (args.Length < 1)
			{
				throw LocalizedMessages.CreateException("JSON_COUNT", "You must set at least one parameter.");
			}
			if (args[0] == null)
			{
				return null;
			}
			IEnumerator enumerator = JsonSumFunction2.SelectJsonValues(args).GetEnumerator();
			try
			{
				int count = 0;
				while (enumerator.MoveNext())
				{
					// Only null entries are skipped. Every other entry counts, whether it is
					// numeric, non-numeric or empty, so "a", null and "3" give 2.
					if (enumerator.Current == null)
					{
						continue;
					}
					count++;
				}
				return StringUtil2.gN(count);
			}
			finally
			{
				// Disposal still runs even though the count is returned from inside the try block.
				if (enumerator as IDisposable != null)
				{
					(enumerator as IDisposable).Dispose();
				}
			}
		}
	}
}
