/*
 * Returns a freshly generated GUID in lowercase hexadecimal and ignores the attribute value.
 */
using System;
using System.Security.Cryptography;
using System.Security;

namespace SqlFunctions 
{
	class NewGuid2 : FormatterBase2, TableLoader {

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | guid([printslashes])]' desc='Returns a new GUID.  If true is specified as a parameter, the slashes will be included.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><input name='printslashes' desc='The optional boolean value specifying whether to include slashes in the new GUID.' default='False'/><output desc='The new GUID.'/></mirorel:info>";
		}

		public override string Format(string attrval, string[] secondaryAttrVals) {
			bool excludeSlashes = false;

      if (secondaryAttrVals != null && secondaryAttrVals.Length > 0)
        excludeSlashes = StringUtil2.ToBool(secondaryAttrVals[0], false);

			string res = Guid.NewGuid().ToString();

      // The hyphens are removed unless the first parameter reads as true, giving 32 hex digits
      // instead of the 36-character hyphenated form. So excludeSlashes being true means the
      // hyphens are kept.
      if (!excludeSlashes)
        res = res.Replace("-","");

      return res;
    }

	}
}
