/*
 * Implements JSON_MAX by scanning the values that JsonSumFormatter.CollectValues selects, keeping
 * the largest number and formatting it with StringUtil2.TV.
 */
namespace OAuthClient {
	/// <summary>
	/// JSON_MAX skips empty values. It returns null when no values remain, so an empty
	/// selection can be told from a real 0.
	/// </summary>
	internal class JsonMaxFormatter : FunctionBase, MelmeTro.MIRORELFormatter {
		public string Info()
		{ return "<mirorel:info title='JSON_MAX(json, jsonpath)' desc='Get the maximum value in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Get the maximum value in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>"; }
		public override string Evaluate(string[] args) {
			if (args.Length < 1) {
				throw SqlErrors.Y("JSON_MAX", "You must set at least one parameter.");
			}
			if (args[0] == null)
			{ return null; }
			ItemList2 values = JsonSumFormatter.CollectValues(args);
			double max = 0d;
			bool found = false;
			foreach (object value in values)  {
				string text = (string)value;
				if (!StringUtil2.Tk(text)) {
					try {
						double number = StringUtil2.ku(text, 0d);
						// The first number is taken whatever its value, so all-negative input
						// works: "-5" and "-2" give -2, not the starting 0.
						if (!found || number > max)
						{ max = number; found = true; }
					}
					catch (System.Exception) {
						// A non-empty value that fails numeric conversion ends the call with this
						// error.
						throw new TimeParseException("The value " + value + " is not a numeric.");
					}
				}
			}
			if (!found)
			{ return null; }
			return StringUtil2.TV(max);
		}
	}
}
