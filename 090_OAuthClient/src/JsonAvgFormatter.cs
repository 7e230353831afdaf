/*
 * Implements JSON_AVG using the values that JsonSumFormatter.CollectValues selects. Non-null
 * values are parsed as numbers, summed and divided by how many there were, and the result is
 * formatted by StringUtil2.TV.
 */
namespace OAuthClient {
	internal class JsonAvgFormatter : FunctionBase, MelmeTro.MIRORELFormatter {
		public string Info()
		{ return "<mirorel:info title='JSON_AVG(json, jsonpath)' desc='Compute the average value in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Compute the average value in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>"; }
		public override string Evaluate(string[] args) {
			if (args.Length < 1) {
				throw SqlErrors.Y("JSON_AVG", "You must set at least one parameter.");
			}
			// A null document returns null at once, before the path is parsed or the JSON is
			// evaluated.
			if (args[0] == null)
			{ return null; }
			ItemList2 values = JsonSumFormatter.CollectValues(args);
			double sum = 0d;
			int count = 0;
			foreach (object value in values)  {
				// Null entries, which appear when an index lookup found nothing, are skipped and
				// left out of the divisor. For example, "2", "4" and null give 6 / 2 = 3.
				if (value != null) {
					count++;
					string text = (string)value;
					try {
						sum += StringUtil2.ku(text, 0d);
					}
					catch (System.Exception) {
						// A value that fails numeric conversion ends the whole call with this
						// error; it is never skipped.
						throw new TimeParseException("The value " + value + " is not a numeric.");
					}
				}
			}
			// When there are no non-null values, the formatted sum of 0 is returned rather than
			// null, unlike JSON_MAX and JSON_MIN.
			if (count == 0) {
				return StringUtil2.TV(sum);
			}
			return StringUtil2.TV(sum / count);
		}
	}
}
