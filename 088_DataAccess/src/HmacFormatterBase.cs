/*
 * Computes a keyed HMAC of a string for the derived formatters, each of which calls ComputeHmac
 * from its own Format with a fixed algorithm. The first parameter is the key. The optional second
 * parameter chooses Base64 or hex output, and the optional third says whether the key text is
 * Base64. Any failure while decoding the key or hashing is rethrown as a ProviderException named
 * after the formatter.
 */
using System;
using System.Security.Cryptography;
using System.Text;
namespace DataAccess {
	internal class HmacFormatterBase : FormatterBase, IFormatter {
		public enum HmacAlgorithm {
			Md5,
			Sha256,
			Sha512,
			Sha1
		}
		public new string Describe() {
			return "<mirorel:info title='[rss:attr | algorithm([key], [toBase64])]' desc='Encrypt a string with the passed-in key and the selected algorithm.'>" + "<ns prefix=String         name=" + "http://www.formatters.example/formatters/string" + " />" + "<input name='key' desc='The string as a secret key used for encryption.' required='true' />" + "<input name='toBase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' required='false' />" + "<input name='isBase64Encoded' desc='The optional boolean value that specifies whether the input is base 64 encoded. Default is false.' required='false' />" + "<output desc='The encrypted result.'/>" + "</mirorel:info>";
		}
		/// <summary>
		/// Used directly, with no algorithm chosen, this formatter returns the value unchanged; the
		/// derived classes override this method to hash.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			return value;
		}
		public string ComputeHmac(string value, string[] parameters, HmacAlgorithm algorithm) {
			var toBase64 = true;
			var isBase64Encoded = false;
			// Each optional flag is read only when its slot exists, so parameters ["k"] keep
			// Base64 output and a UTF-8 key.
			if (parameters.Length > 2) {
				isBase64Encoded = StringUtil.ParseBoolean(parameters[2], true);
			}
			if (parameters.Length > 1) {
				toBase64 = StringUtil.ParseBoolean(parameters[1], true);
			}
			// The key is required even for an empty value, so a missing key fails before the empty
			// check below.
			if (parameters.Length <= 0) {
				throw new ProviderException(StringUtil.GetFormatterName(this), "You must provide a secret key as the first parameter.");
			}
			// Null or empty input is returned as it is, without hashing.
			if (StringUtil.IsNullOrEmpty(value)) {
				return value;
			}
			try {
				byte[] key;
				// With the third flag set, the key text is Base64-decoded to raw bytes; otherwise
				// its UTF-8 bytes are the key. The value itself is always taken as UTF-8.
				if (isBase64Encoded) {
					key = Convert.FromBase64String(parameters[0]);
				}else {
					key = Encoding.UTF8.GetBytes(parameters[0]);
				}
				var bytes = Encoding.UTF8.GetBytes(value);
				byte[] hash = null;
				switch (algorithm) {
					case HmacAlgorithm.Md5: {
						hash = new HMACMD5(key).ComputeHash(bytes);
						break;
					}
					case HmacAlgorithm.Sha256: {
						hash = new HMACSHA256(key).ComputeHash(bytes);
						break;
					}
					case HmacAlgorithm.Sha512: {
						hash = new HMACSHA512(key).ComputeHash(bytes);
						break;
					}
					case HmacAlgorithm.Sha1: {
						hash = new HMACSHA1(key).ComputeHash(bytes);
						break;
					}
					// This exception is thrown inside the try block, so it is caught below and
					// wrapped again.
					default: {
						throw new ProviderException(StringUtil.GetFormatterName(this), "An algorithm must be provided to compute the hmac.");
					}
				}
				// Hex output comes from ToHex; otherwise, by default, the hash bytes are
				// Base64-encoded.
				if (!toBase64) {
					return StringUtil.AsString(StringUtil.ToHex(hash, true));
				}
				return StringUtil.EncodeBase64(hash);
			}catch (Exception ex) {
				throw new ProviderException(StringUtil.GetFormatterName(this), ex.ToString(), ex.InnerException);
			}
		}
	}
}
