/*
 * Exposes HMAC-SHA256 as a formatter. Format passes the value and its parameters (the key, an
 * optional output flag and an optional Base64-key flag) to the shared ComputeHmac with the Sha256
 * algorithm. Describe returns markup whose title lists both optional flags.
 */
using System;
using System.Security.Cryptography;
namespace DataAccess {
	internal class HmacSha256Formatter : HmacFormatterBase, IFormatter {
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | hmacsha256([key], [toBase64, isBase64Encoded])]' desc='Encrypt a string with the passed-in key and HmacSHA256 algorithm.'>" + "<ns prefix=String         name=" + "http://www.formatters.example/formatters/string" + " />" + "<input name='key' desc='The string as a secret key used for encryption.' required='true' />" + "<input name='toBase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' required='false' />" + "<input name='isBase64Encoded' desc='The optional boolean value that specifies whether the input is base 64 encoded. Default is false.' required='false' />" + "<output desc='The encrypted result.'/>" + "</mirorel:info>";
		}
		/// <summary>
		/// An empty parameter array throws a ProviderException because the key is required.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			return ComputeHmac(value, parameters, HmacAlgorithm.Sha256);
		}
	}
}
