/*
 * Implements JSON_SUM and provides CollectValues, which JSON_AVG, JSON_COUNT, JSON_MAX and
 * JSON_MIN also use. CollectValues turns the dotted path into a base path under "/json/", an
 * optional bracketed range and a suffix. It asks a JsonPathEvaluator how many nodes match the
 * base, then looks up each included index with the suffix appended. Evaluate parses every returned
 * value as a number, adds them up and formats the total.
 */
using System;

using MelmeTro;

namespace OAuthClient {
	internal class JsonSumFormatter : FunctionBase, MelmeTro.MIRORELFormatter {
		public string Info()
		{ return "<mirorel:info title='JSON_SUM(json, jsonpath)' desc='Compute the summary value in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Compute the summary value in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>"; }
		public override string Evaluate(string[] args) {
			if (args.Length < 1) {
				throw SqlErrors.Y("JSON_SUM", "You must set at least one parameter.");
			}
			if (args[0] == null)
			{ return null; }
			ItemList2 values = CollectValues(args);
			double sum = 0d;
			foreach (object value in values)  {
				string text = (string)value;
				try {
					// Each entry is parsed, including nulls that CollectValues added for failed
					// lookups. Any conversion failure raises the error below.
					sum += StringUtil2.ku(text, 0d);
				}
				catch (System.Exception) {
					throw new TimeParseException("The value " + value + " is not a numeric.");
				}
			}
			return StringUtil2.TV(sum);
		}
		/// <summary>
		/// Returns one entry per included index in order, with null where the indexed lookup found
		/// nothing. Every failure, including a bad range, comes out wrapped in a
		/// TimeParseException.
		/// </summary>
		public static ItemList2 CollectValues(string[] args) {
			try {
				string json = args[0];
				string path = "";

				if (args.Length >= 2)
				{ path = args[1]; }

				bool relativePath = false;
				// A path without a leading "/" is relative. That is passed to the evaluator and
				// makes indexes zero-based; an absolute path counts from 1.
				if (path.StartsWith("/") == false) {
					relativePath = true;
				}

				if (path.StartsWith("$"))
				{ path = StringHelper.S(path, 1); }

				TextBuilder2 basePath = new TextBuilder2();
				TextBuilder2 suffix = new TextBuilder2();
				string range = "";

				// Every query is rooted under "/json/".
				basePath.nwd("/json/");

				int open = path.IndexOf("[");
				int close = path.IndexOf("]");
				// "items[1..3].price" splits into the base "/json/items/", the suffix "/price" and
				// the range "1..3". Dots become slashes on both sides of the brackets.
				if (open != -1 && close != -1) {
					string prefix = StringHelper.S(path, 0, open).Replace('.', '/');
					basePath.nwd(prefix);
					if (prefix.EndsWith("/") == false && prefix.Length > 0) {
						basePath.nwd("/");
					}
					string rest = StringHelper.S(path, close+1).Replace('.', '/');
					if (rest.StartsWith("/") == false && rest.Length > 0) {
						suffix.nwd("/");
					}
					suffix.nwd(rest);
					range = StringHelper.S(path, open+1, close);
				} else {
					string prefix = path.Replace('.', '/');
					basePath.nwd(prefix);
					if (prefix.EndsWith("/") == false && prefix.Length > 0) {
						basePath.nwd("/");
					}
				}

				bool all = false;
				bool isRange = false;
				int start = -1;
				int end = -1;
				try {
					// "a..b" sets both ends, and a missing side becomes -1, so "2.." is open-ended
					// and "..8" starts from any index. A range that StringHelper.i matches against
					// "x" selects every index, as does having no brackets. Anything else is a
					// single index.
					if (range.Length > 0) {
						int dots = range.IndexOf("..");
						if (dots > -1) {
							isRange = true;
							start = StringUtil2.kW(StringHelper.S(range, 0, dots), -1);
							end = StringUtil2.kW(StringHelper.S(range, dots+2), -1);
						} else if (StringHelper.i(range, "x")) {
							all = true;
						} else {
							start = StringUtil2.kW(range, -1);
						}
					} else {
						all = true;
					}
				}
				catch (MelmeTro.MIRORELException ex) {
					throw new TimeParseException("Invalid path : " + path + ", " + ErrorText.H(ex));
				}

				JsonPathEvaluator evaluator = new JsonPathEvaluator(null, new object());
				evaluator.r(true);
				evaluator.x(json);
				evaluator.P(relativePath);
				ItemList2 values = new ItemList2();

				// The base-path query only supplies the number of matches; the values come from
				// the per-index queries below.
				JsonPathResult result = evaluator.c(basePath.ToString());
				if (result != null) {
					for (int count = result.t(), k = 0; k < count; k++) {
						// With a relative path, k = 0..3 is tested as indexes 0..3; with an
						// absolute path, as 1..4.
						int index = relativePath ? k : k+1;
						bool include = false;
						if (isRange) {
							// An end of -1 means no upper bound.
							if (index >= start && ((index <= end) || end == -1)) {
								include = true;
							}
						} else if (all) {
							include = true;
						} else if (index == start) {
							include = true;
						}
						if (include) {
							string value = null;
							// The index is placed between the base path and the suffix, and the
							// text of the match becomes the value. A missing match leaves null in
							// the list.
							JsonPathResult item = evaluator.c(basePath.ToString() + "[" + index + "]" + suffix.ToString());
							if (item != null) {
								value = item.B();
							}
							values.Add(value);
						}
					}
				}

				return values;
			}
			catch (System.Exception ex) {
				// An error from an inner step, including the range error above, is wrapped again
				// with its message taken from ErrorText.H.
				throw new TimeParseException(ErrorText.H(ex));
			}
		}
	}
}
