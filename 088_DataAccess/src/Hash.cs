/*
 * Formatter whose Evaluate returns the attribute value unchanged, while ComputeHash hashes that
 * value. ComputeHash picks SHA-1, MD5, SHA-256, SHA-384 or SHA-512 by matching the arg name
 * through StringUtil.Iq. An empty or unrecognised name throws a ProviderException.
 */
namespace DataAccess{
using System;
using System.Security.Cryptography;
using System.Text;

	internal class Hash:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | algorithm([converttobase64])]' desc='Computes the hash of the attribute value.'><input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' /><ns prefix=Miscellaneous    name=http://www.formatters.example/formatters/misc /><output desc='The base 64 encoded SHA1 hash.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			return val;
		}
		
		public string ComputeHash(string val, string[] pars, string arg) {
			if (StringUtil.IsNullOrEmpty(arg)) {
				throw new ProviderException(StringUtil.iH(this), "An algorithm must be provided ");
			}

			// The checks are tried in order, and the first name that StringUtil.Iq accepts decides
			// the algorithm.
			HashAlgorithm algorithm;

			if (StringUtil.Iq("SHA-1", arg)) {
				algorithm = SHA1.Create();
			} 
			else if (StringUtil.Iq("MD5", arg)) {
				algorithm = MD5.Create();
			} 
			else if (StringUtil.Iq("SHA-256", arg)) {
				algorithm = SHA256.Create();
			} 
			else if (StringUtil.Iq("SHA-384", arg)) {
				algorithm = SHA384.Create();
			} 
			else if (StringUtil.Iq("SHA-512", arg)) {
				algorithm = SHA512.Create();
			} 
			else {
				throw new ProviderException(StringUtil.iH(this), "The algorithm [" + arg + "] is not supported.");
			}
			
			// The text is hashed as its UTF-8 bytes.
			var data = algorithm.ComputeHash(Encoding.UTF8.GetBytes(val));

			// Base64 is the result when there are no parameters or StringUtil.Id reads the first
			// one as true, with true as its second argument. Otherwise the bytes go through
			// StringUtil.Yq and StringUtil.Ma instead.
			if ( pars.Length!=0 && !StringUtil.Id(pars[0], true) ) {
				return StringUtil.Ma(StringUtil.Yq(data, true));
			}

			return Convert.ToBase64String(data);
		}
	}
}
