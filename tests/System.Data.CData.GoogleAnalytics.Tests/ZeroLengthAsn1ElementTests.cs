using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The raw bytes of a decoded DER element whose content is empty.</summary>
	public class ZeroLengthAsn1ElementTests
	{
		[Fact]
		public void AnEmptyElementGivesBackItsHeaderAsRawBytes()
		{
			byte[] data = { 0x30, 0x03, 0x02, 0x01, 0x07, 0x05, 0x00 };
			Asn1Element element = new Asn1Element();

			Assert.Equal(7, element.DecodeFrom(data, 5));
			Assert.Equal(new byte[] { 0x05, 0x00 }, element.GetRawBytes(data));
		}
	}
}
