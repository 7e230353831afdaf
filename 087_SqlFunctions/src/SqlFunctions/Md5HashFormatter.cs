/*
 * Hashes the UTF-8 bytes of the attribute value with MD5 and returns the digest either as base64
 * or through StringUtil2 helpers.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace SqlFunctions {
	internal class Md5HashFormatter : AttributeFormatterBase, TableLoader {

		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | md5hash([converttobase64])]' desc='Computes the MD5 hash of the attribute value.'><input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' /><ns prefix=Miscellaneous    name=http://www.vendor.example/formatters/misc /><output desc='The base 64 encoded MD5 hash.'/></mirorel:info>";
		}

		public override String Format(String value, String[] args) {
			// Computes the MD5 hash of the attribute value.

			String q = value;

			MD5 md5 = MD5.Create();
			// The 16-byte digest depends on the UTF-8 encoding, so the same text in another
			// encoding hashes differently.
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(q));

			// With no parameter, or when StringUtil2.cS(args[0], true) holds, the 16 bytes become
			// a 24-character base64 string ending in "==".
			if ((args.Length == 0) || (StringUtil2.cS(args[0], true)))
				return System.Convert.ToBase64String(hash);
			else
				return (StringUtil2.oP(StringUtil2.Si(hash, true)));
		}
	} // Md5HashFormatter
}
