/*
 * Computes an HMAC-MD5 of the attribute value keyed by the first parameter, both taken as UTF-8
 * bytes. The 16-byte digest is returned as Base64 or, on request, as hex. A failure inside the
 * computation is rethrown as a ProviderException carrying the full exception text and the caught
 * exception's InnerException.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Security;

namespace SqlFunctions 
{
	class HmacMd5 : AttributeFormatterBase, TableLoader {

		public string DescribeXml() {
			return "<mirorel:info title='[rss:attr | hmacmd5([key], [toBase64])]' desc='Encrypt a string with the passed-in key and HmacMD5 algorithm.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='key' desc='The string as a secret key used for encryption.' required='true' /><input name='toBase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' required='false' /><output desc='The encrypted result.'/></mirorel:info>";
		}

		public override string Format(string attrval, string[] secondaryAttrVals) {
			// The key check runs before the empty-value check, so a missing key throws even for an
			// empty value.
			if(secondaryAttrVals.Length < 1)
				throw new ProviderException(StringUtil2.GetFormatterName(this), "You must set at least one parameter.");

			if (StringUtil2.IsNullOrEmpty(attrval)) {
				return attrval;
			}

			try {
			
				byte[] keyArray = Encoding.UTF8.GetBytes(secondaryAttrVals[0]);
				byte[] Messagetoencoding = Encoding.UTF8.GetBytes(attrval);
				
				HMACMD5 hmac = new HMACMD5(keyArray);
				byte[] MessagetoencodingBytes = hmac.ComputeHash(Messagetoencoding);
				// Hex is used only when a second parameter exists and StringUtil2.ToBool, called
				// with true as its second argument, returns false for it.
				if(secondaryAttrVals.Length > 1 && !StringUtil2.ToBool(secondaryAttrVals[1], true))
					return StringUtil2.ToOutputString(StringUtil2.ToHex(MessagetoencodingBytes, true));

				return StringUtil2.ToBase64(MessagetoencodingBytes);
			}
			catch(Exception e)
			{
				throw new ProviderException(StringUtil2.GetFormatterName(this), e.ToString(), e.InnerException);
			}
   	}

	}
}
