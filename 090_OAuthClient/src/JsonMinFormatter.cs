/*
 * Implements JSON_MIN by scanning the values that JsonSumFormatter.CollectValues selects, keeping
 * the smallest number and formatting it with StringUtil2.TV.
 */
namespace OAuthClient {
	/// <summary>
	/// JSON_MIN skips empty values. When none remain the result is null.
	/// </summary>
	internal class JsonMinFormatter : FunctionBase, MelmeTro.MIRORELFormatter {
		public string Info()
		{ return "<mirorel:info title='JSON_MIN(json, jsonpath)' desc='Get the minimum value in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Get the minimum value in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>"; }
		public override string Evaluate(string[] args) {
			if (args.Length < 1) {
				throw SqlErrors.Y("JSON_MIN", "You must set at least one parameter.");
			}
			if (args[0] == null)
			{ return null; }
			ItemList2 values = JsonSumFormatter.CollectValues(args);
			// Starting at double.MaxValue means any real number replaces it; found, rather than
			// this value, decides whether there was a result.
			double min = double.MaxValue;
			bool found = false;
			foreach (object value in values)  {
				string text = (string)value;
				// Empty entries are skipped, so "3", "" and "1" give 1.
				if (!StringUtil2.Tk(text)) {
					try {
						double number = StringUtil2.ku(text, 0d);
						found = true;
						if (number < min)
						{ min = number; }
					}
					catch (System.Exception) {
						// A non-empty value that fails numeric conversion ends the call with this
						// error.
						throw new TimeParseException("The value " + value + " is not a numeric.");
					}
				}
			}
			return found ? StringUtil2.TV(min) : null;
		}
	}
}
