using System;
namespace DataAccess {
	/// <summary>
	/// Returns the first string when one path begins with the other.
	/// </summary>
	internal class IsChildPathFormatter : FormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | " + StringUtil.GetFormatterName(this) + "(path[, ifchild][, ifnotchild])]' desc='Returns true (or ifchild) if the parameter value is a child of the path represented by the attribute value, false (or ifnotchild) otherwise.'>" + "<ns prefix='Path'           name=" + "'http://www.formatters.example/formatters/path'" + " />" + "<input name='path' desc='The path to compare with the path represented by the attribute value.' required='true' />" + "<input name='ifchild'    desc='The optional value returned if the parameter value is a child of the path represented by the attribute value.' default='true'  />" + "<input name='ifnotchild' desc='The optional value returned if the parameter value is not a child of the path represented by the attribute value.' default='false' />" + "<output desc='The string true/false or ifchild/ifnotchild as described.'/>" + "</mirorel:info>";
		}
		public override string Format(string value, string[] parameters) {
			if (parameters.Length < 1) {
				throw new ProviderException(StringUtil.GetFormatterName(this), "You must set one parameter.");
			}
			var parentPath = new ContentInspector(value);
			var childPath = new ContentInspector(parameters[0]);
			var isChild = false;
			try {
				// The test is a plain text prefix check of the attribute path against the
				// parameter path, so "/ab" begins with "/a".
				isChild = parentPath.GetPath().StartsWith(childPath.GetPath());
			}catch (Exception) {
				isChild = false;
			}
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
