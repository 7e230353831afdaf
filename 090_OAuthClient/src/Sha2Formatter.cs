using System;
using MelmeTro;
namespace OAuthClient
{
	internal class Sha2Formatter : AlgorithmHashFormatter, MIRORELFormatter
	{
		/// <summary>
		/// The first parameter names the algorithm and any later ones are forwarded as hashing
		/// options; with no parameters SHA-256 is used.
		/// </summary>
		public override string Format(string a, string[] b)
		{
			string text = (b != null && b.Length != 0) ? b[0] : "SHA-256";
			try
			{
				// With more than one parameter and a non-blank first one, the options start at
				// index 1. A blank first parameter with extras falls through to the next branch.
				if (b != null && b.Length > 1 && !StringUtil2.Tk(b[0]))
				{
					return HashText(a, StringUtil2.Lt(b, 1), b[0]);
				}
				// With exactly one parameter, or a blank first parameter, it is used as the
				// algorithm name with no options; with no parameters the algorithm is SHA-256.
				return HashText(a, new string[0], text);
			}
			catch (Exception)
			{
				throw new MIRORELException(StringUtil2.Iq(this), "The algorithm [" + text + "] is not supported.");
			}
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | sha2hash([algorithm][,encodetobase64])]' desc='Computes the SHA-2 hash of the attribute value.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><input name='algorithm' desc='The algorithm name of the sha2 function. Default is SHA-256.' values='SHA-256, SHA-384, SHA-512' def='SHA-256' /><input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' /><output desc='The base 64 encoded SHA2 hash.'/></mirorel:info>";
		}
	}
}
