/*
 * Implements JSON_SUM. SelectJsonValues turns a dotted path, which may start with "$" and may hold
 * one bracketed part, into a slash path under "/json/". It picks the matching child values from
 * the parsed tree, and Invoke adds them up as numbers. The bracket chooses which children of the
 * node before it are taken, and whatever follows the bracket is appended to each chosen child.
 * SelectJsonValues is public and static, so other code can get the same selection without the
 * summing.
 */
using System;
namespace SqlFunctions
{
	internal class JsonSumFunction2 : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='JSON_SUM(json, jsonpath)' desc='Compute the summary value in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Compute the summary value in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>";
		}

		/// <summary>
		/// A null json gives null rather than zero. Each selected value, including a null stored
		/// for a child that was not found, is passed to StringUtil2.j. Any exception there becomes
		/// a "not a numeric" error that names the value. An empty selection leaves sum at 0.0 for
		/// StringUtil2.gm.
		/// </summary>
		public override string Invoke(string[] a)
		{
			if (a.Length < 1)
			{
				throw LocalizedMessages.CreateException("JSON_SUM", "You must set at least one parameter.");
			}
			if (a[0] == null)
			{
				return null;
			}
			var values = (JsonSumFunction2.SelectJsonValues(a));
			double sum = 0.0;
			foreach (var obj in values)
			{
				string text = (string)obj;
				try
				{
					sum += StringUtil2.j(text, 0.0);
				}
				catch (Exception)
				{
					throw new LocalizedException("The value " + obj + " is not a numeric.");
				}
			}
			return StringUtil2.gm(sum);
		}

		/// <summary>
		/// a[0] is the JSON text and the optional a[1] is the path. A missing path becomes empty,
		/// which selects every child of the "/json/" node itself. Any failure inside, including the
		/// path error raised below, is rewrapped as a LocalizedException with ProviderException2's
		/// message.
		/// </summary>
		public static ObjectList SelectJsonValues(string[] a)
		{
			ObjectList result;
			try
			{
				string json = a[0];
				string path = "";
				if (a.Length >= 2)
				{
					path = a[1];
				}
				// zeroBased is true for every path not starting with "/", including "$" paths. It
				// decides both the index numbers compared with the range and the value given to
				// SetOneBased.
				bool zeroBased = false;
				if (!path.StartsWith("/"))
				{
					zeroBased = true;
				}
				if (path.StartsWith("$"))
				{
					path = StringHelper.Y(path, 1);
				}
				var prefix = new TextBuilder();
				var suffix = new TextBuilder();
				string range = "";
				prefix.oS("/json/");
				int open = path.IndexOf("[");
				int close = path.IndexOf("]");
				// Only the first "[" and the first "]" are looked at, and a path without both
				// selects every child of the node the path names.
				if (open != -1 && close != -1)
				{
					// Dots become slashes on both sides of the bracket, and a slash is added
					// between head and bracket and between bracket and tail when one is missing.
					// Each child is then selected as prefix + "[index]" + suffix.
					var head = StringHelper.e(path, 0, open).Replace('.', '/');
					prefix.oS(head);
					if (!head.EndsWith("/") && head.Length > 0)
					{
						prefix.oS("/");
					}
					string tail = StringHelper.Y(path, close + 1).Replace('.', '/');
					if (!tail.StartsWith("/") && tail.Length > 0)
					{
						suffix.oS("/");
					}
					suffix.oS(tail);
					range = StringHelper.e(path, open + 1, close);
				}
				else
				{
					var head = path.Replace('.', '/');
					prefix.oS(head);
					if (!head.EndsWith("/") && head.Length > 0)
					{
						prefix.oS("/");
					}
				}
				bool all = false;
				bool isRange = false;
				int start = -1;
				int end = -1;
				try
				{
					// An empty bracket or "x" selects all children, "a..b" sets an inclusive
					// range, and anything else is read as one index. A ProviderException raised
					// while reading the numbers is reported together with the path.
					if (range.Length > 0)
					{
						int dots = range.IndexOf("..");
						if (dots > -1)
						{
							isRange = true;
							start = StringUtil2.z(StringHelper.e(range, 0, dots), -1);
							end = StringUtil2.z(StringHelper.Y(range, dots + 2), -1);
						}
						else if (StringHelper.n(range, "x"))
						{
							all = true;
						}
						else
						{
							start = StringUtil2.z(range, -1);
						}
					}
					else
					{
						all = true;
					}
				}
				catch (ProviderException ex)
				{
					throw new LocalizedException("Invalid path : " + path + ", " + ProviderException2.GetExceptionMessage(ex));
				}
				// Build-tree mode is switched on before the JSON is written in. The same parser
				// then serves the parent lookup and every per-child lookup.
				var jsonParser = new JsonParser(null, new object());
				jsonParser.SetBuildTree(true);
				jsonParser.Write(json);
				jsonParser.SetOneBased(zeroBased);
				var values = new ObjectList();
				var node = jsonParser.Select(prefix.ToString());
				if (node != null)
				{
					int count = node.ChildCount();
					for (int i = 0; i < count; i++)
					{
						// With zeroBased, children are numbered 0..count-1, otherwise 1..count.
						// For example, three children with range "1..2" pick i=1,2 in the first
						// case and i=0,1 in the second. An end of -1 means no upper limit.
						var index = zeroBased ? i : i + 1;
						bool include = false;
						if (isRange)
						{
							if (index >= start && (index <= end || end == -1))
							{
								include = true;
							}
						}
						else if (all)
						{
							include = true;
						}
						else if (index == start)
						{
							include = true;
						}
						if (include)
						{
							string value = null;
							// A child that has no node at the suffix path still adds a null entry,
							// so the list keeps one slot per picked index.
							var child = jsonParser.Select(prefix.ToString() + "[" + index + "]" + suffix.ToString());
							if (child != null)
							{
								value = child.GetValue();
							}
							values.Add(value);
						}
					}
				}
				result = values;
			}
			catch (Exception ex2)
			{
				throw new LocalizedException(ProviderException2.GetExceptionMessage(ex2));
			}
			return result;
		}
	}
}
