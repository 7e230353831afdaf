/*
 * Decides whether the path in the first parameter lies at or below the path in the attribute
 * value. Both strings are wrapped in ContentInspector, and the paths from GetPath are compared as
 * text. The result is "true" or "false", or the caller's replacements given as the second and
 * third parameters.
 */
using System;
namespace DataAccess {
	internal class IsChildPathFormatter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | " + StringUtil.GetFormatterName(this) + "(path[, ifchild][, ifnotchild])]' desc='Returns true (or ifchild) if the parameter value is a child of the path represented by the attribute value, false (or ifnotchild) otherwise.'>" + "<ns prefix='Path'           name=" + "'http://www.formatters.example/formatters/path'" + " />" + "<input name='path' desc='The path to compare with the path represented by the attribute value.' required='true' />" + "<input name='ifchild'    desc='The optional value returned if the parameter value is a child of the path represented by the attribute value.' default='true'  />" + "<input name='ifnotchild' desc='The optional value returned if the parameter value is not a child of the path represented by the attribute value.' default='false' />" + "<output desc='The string true/false or ifchild/ifnotchild as described.'/>" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			// Only the child path is required; a missing first parameter throws before any path is
			// read.
			if (parameters.Length < 1) {
				throw new ProviderException(StringUtil.GetFormatterName(this), "You must set one parameter.");
			}
			var parentPath = new ContentInspector(value);
			var childPath = new ContentInspector(parameters[0]);
			var isChild = false;
			// Any exception while reading or comparing the paths gives the not-a-child result
			// instead of a failure.
			try {
				// The parameter path must begin with the attribute path and go on, if longer, past a
				// separator, so "/a/b" is a child of "/a" and "/ab" is not.
				string parent = parentPath.GetPath();
				string child = childPath.GetPath();
				// Equal paths count as a child, and a parent that ends in either separator, such
				// as "/a/", accepts "/a/b" without checking the next character. The prefix test is
				// case-sensitive, so "/A/b" is not under "/a".
				isChild = child.StartsWith(parent) && (child.Length == parent.Length || parent.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) || parent.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()) || child[parent.Length] == System.IO.Path.DirectorySeparatorChar || child[parent.Length] == System.IO.Path.AltDirectorySeparatorChar);
			}catch (Exception) {
				isChild = false;
			}
			// The result strings are read only after the test, by position after the path
			// parameter.
			var ifChild = ((parameters == null || parameters.Length <= 1) ? "true" : parameters[1]);
			var ifNotChild = ((parameters == null || parameters.Length <= 2) ? "false" : parameters[2]);
			string result;
			if (!isChild) {
				result = ifNotChild;
			}else {
				result = ifChild;
			}
			return result;
		}
	}
}
