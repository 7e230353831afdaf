/*
 * Provides an MD5 variant of the hashing formatter. Info describes an optional base-64 switch, and
 * Format hands the work to the inherited HashText.
 */
using MelmeTro;

namespace OAuthClient
{
    class Md5HashFormatter : AlgorithmHashFormatter, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | md5hash([converttobase64])]' desc='Computes the MD5 hash of the attribute value.'><input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' /><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><output desc='The base 64 encoded MD5 hash.'/></mirorel:info>";
        }

		public override string Format(string dValA, string[] lObjB)
		{
			// The algorithm name 'MD5' is the only thing this class adds to the inherited hashing
			// path.
			return HashText(dValA, lObjB, "MD5");
		}
    }
}
