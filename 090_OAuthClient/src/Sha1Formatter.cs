/*
 * Hashes the attribute value by passing it, the parameters and the algorithm name "SHA-1" to the
 * inherited HashText; Info lists an optional base 64 flag that defaults to true.
 */
using MelmeTro;
namespace OAuthClient
{
	internal class Sha1Formatter : AlgorithmHashFormatter, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			return HashText(a, b, "SHA-1");
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | sha1hash([converttobase64])]' desc='Computes the SHA-1 hash of the attribute value.'><input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' /><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><output desc='The base 64 encoded SHA1 hash.'/></mirorel:info>";
		}
	}
}
