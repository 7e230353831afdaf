/*
 * Formatter that returns the directory part of a path held in the attribute value, and an empty
 * string for empty input.
 */
namespace DataAccess{
using System;

	internal class DirectoryName:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | "+StringUtil.iH(this)+"()]' desc='Returns the directory name from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The directory name.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			if ( StringUtil.IsNullOrEmpty(val) ) {
				return "";
			}

			try { 
				return StringUtil.Ha(val);
			}
			catch (Exception) {
				var indexOfSlash = Math.Max(val.LastIndexOf("\\"), val.LastIndexOf("/"));
				var rv = val;
				if ( indexOfSlash >= 0 ) {
					rv = val.Substring(0, indexOfSlash);
				}

				if ( rv.Equals("..") || rv.Equals(".") ) {
					return "";
				}

				return rv;
			}
		}
	}
}
