namespace DataAccess
{
	internal partial class ByteBuilder
	{
		// 090's ByteBuffer2.i(string) (DataAccess.DnsAndCertificates's DNS record text): the text appended in the builder's charset
		public void U(string text) { l(text); }
	}
}
