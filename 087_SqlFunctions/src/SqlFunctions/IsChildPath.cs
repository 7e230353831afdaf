/*
 * Decides whether the path in the first parameter lies at or under the path in the attribute
 * value. It returns the second parameter (default true) or the third (default false). Both paths
 * are expanded through FileEntry.GetFullPath and compared as strings.
 */
using System;
using System.IO;


namespace SqlFunctions 
{
	class IsChildPath : AttributeFormatterBase, TableLoader {

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | " + StringUtil2.GetFormatterName(this) + "(path[, ifchild][, ifnotchild])]' desc='Returns true (or ifchild) if the parameter value is a child of the path represented by the attribute value, false (or ifnotchild) otherwise.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><input name='path' desc='The path to compare with the path represented by the attribute value.' required='true' /><input name='ifchild'    desc='The optional value returned if the parameter value is a child of the path represented by the attribute value.' default='true'  /><input name='ifnotchild' desc='The optional value returned if the parameter value is not a child of the path represented by the attribute value.' default='false' /><output desc='The string true/false or ifchild/ifnotchild as described.'/></mirorel:info>";
		}

		public override string Format(string attrval, string[] secondaryAttrVals) {
			if(secondaryAttrVals.Length < 1)
				throw new ProviderException(StringUtil2.GetFormatterName(this), "You must set one parameter.");

			FileEntry newfile1 = new FileEntry(attrval);
			FileEntry newfile2 = new FileEntry(secondaryAttrVals[0]);

			bool res = false;

			try
			{
				string parentPath = newfile1.GetFullPath();
				string childPath = newfile2.GetFullPath();
				// A plain prefix is not enough: the child must equal the parent, the parent must
				// end in a separator, or a separator must follow the prefix. So C:\a contains
				// C:\a\b but not C:\ab. StartsWith here is case-sensitive and culture-aware.
				res = childPath.StartsWith(parentPath) && (childPath.Length == parentPath.Length || parentPath.EndsWith(Path.DirectorySeparatorChar.ToString()) || parentPath.EndsWith(Path.AltDirectorySeparatorChar.ToString()) || childPath[parentPath.Length] == Path.DirectorySeparatorChar || childPath[parentPath.Length] == Path.AltDirectorySeparatorChar);
			}
			catch(System.Exception)
			{
				// Any exception from expanding or comparing the paths counts as not a child.
				// FileEntry construction sits outside the try, so exceptions there are not caught.
				res = false;
			}

      string IfTrue = (secondaryAttrVals!=null && secondaryAttrVals.Length > 1)?secondaryAttrVals[1]:"true";
      string IfFalse = (secondaryAttrVals!=null && secondaryAttrVals.Length > 2)?secondaryAttrVals[2]:"false";

			if (!res) {
				return IfFalse;
			}

			return IfTrue;
   	}

	}
}
