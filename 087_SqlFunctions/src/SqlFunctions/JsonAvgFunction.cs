/*
 * Implements JSON_AVG. The values chosen by JsonSumFunction2.SelectJsonValues are converted with
 * StringUtil2.j, summed as doubles and divided by the number of non-null entries. The average is
 * formatted with StringUtil2.gm. A null JSON argument gives null, and a value that fails
 * conversion raises a LocalizedException naming it.
 */
using System;
using System.Collections;
namespace SqlFunctions
{
	internal class JsonAvgFunction : FunctionBase, TableLoader
	{
		public JsonAvgFunction()
		{
		}

		public string GetInfoXml()
		{
			return "<mirorel:info title='JSON_AVG(json, jsonpath)' desc='Compute the average value in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Compute the average value in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>";
		}

		public override string Invoke(string[] args)
		{
			if (args.Length < 1)
			{
				throw LocalizedMessages.CreateException("JSON_AVG", "You must set at least one parameter.");
			}
			if (args[0] == null)
			{
				return null;
			}
			// Example: entries "2", null and "4" give sum 6 and count 2, so the average is 3. The
			// null entry is ignored rather than counted as zero.
			ObjectList values = JsonSumFunction2.SelectJsonValues(args);
			double sum = 0;
			int count = 0;
			IEnumerator enumerator = values.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					object current = enumerator.Current;
					if (current == null)
					{
						continue;
					}
					count++;
					string text = (string)current;
					try
					{
						sum += StringUtil2.j(text, 0d);
					}
					catch (Exception)
					{
						throw new LocalizedException(string.Concat("The value ", current, " is not a numeric."));
					}
				}
			}
			finally
			{
				// The enumerator is disposed only when it implements IDisposable, as foreach would
				// do.
				if (enumerator as IDisposable != null)
				{
					(enumerator as IDisposable).Dispose();
				}
			}
			// With no counted values SQL null is returned, which avoids dividing by zero.
			if (count == 0)
			{
				return null;
			}
			return StringUtil2.gm(sum / count);
		}
	}
}
