/*
 * Implements JSON_COUNT by counting the non-null entries that JsonSumFormatter.CollectValues
 * returns for the document and path. The count is formatted by StringUtil2.TE.
 */
namespace OAuthClient {
	internal class JsonCountFormatter : FunctionBase, MelmeTro.MIRORELFormatter {
		public string Info()
		{ return "<mirorel:info title='JSON_COUNT(json, jsonpath)' desc='Returns the number of occurrences in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Returns the number of occurrences in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>"; }
		public override string Evaluate(string[] args) {
			if (args.Length < 1) {
				throw SqlErrors.Y("JSON_COUNT", "You must set at least one parameter.");
			}
			if (args[0] == null)
			{ return null; }
			ItemList2 values = JsonSumFormatter.CollectValues(args);
			int count = 0;
			foreach (object value in values)  {
				// CollectValues adds null for each included index whose lookup returned nothing,
				// so those positions do not count.
				if (value != null)
				{ count++; }
			}
			return StringUtil2.TE(count);
		}
	}
}
